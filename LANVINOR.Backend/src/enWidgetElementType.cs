/*
 * Kinds of element a widget holds; the values are implicit, so Unknown is 0 and reordering changes
 * every number.
 */
namespace LANVINOR.Backend
{
    public enum enWidgetElementType
    {
        Unknown,
        WebPoint,
        WebTransformedValue,
        WebQuickGraph,
        WebHistoricalGraph
    }
}
