/*
 * Display and input kinds of a web point, numbered explicitly from Unknown at 0 up to String at
 * 16.
 */
using System;

namespace LANVINOR.Backend
{
    public enum enWebPointType
    {
        Unknown = 0,

        Boolean = 1,

        Integer = 2,

        Float = 3,

        IntegerList = 4,

        SetButton = 5,

        ResetButton = 6,

        IntegerButton = 7,

        TimeString = 8,

        DateString = 9,

        IntegerTimer = 10,

        JSONDataTable = 11,

        IntegerBarGraph = 12,

        FloatBarGraph = 13,

        IntegerImageList = 14,

        StringImageList = 15,

        String = 16
    }
}
