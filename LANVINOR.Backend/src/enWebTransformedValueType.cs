/*
 * Kinds of transformed web value, numbered explicitly from Unknown at 0 up to 5.
 */
namespace LANVINOR.Backend
{
    public enum enWebTransformedValueType
    {
        Unknown = 0,

        AlarmLastSetTimestamp = 1,

        RTUConnectionState = 2,

        DailyPointTotalFromDifference = 3,

        WeeklyPointTotalFromDifference = 4,

        DailyPointTotalEvapotranspiration = 5
    }
}
