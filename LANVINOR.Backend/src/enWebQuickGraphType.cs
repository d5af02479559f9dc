/*
 * Chart styles for a quick graph, with Unknown at 0.
 */
namespace LANVINOR.Backend
{
    public enum enWebQuickGraphType { Unknown = 0, Line = 1, Column = 2 }
}
