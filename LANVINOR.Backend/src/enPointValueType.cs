/*
 * Kinds of value a point can hold, named after .NET types plus DBNull; Unknown is the zero
 * default.
 */
using System;

namespace LANVINOR.Backend
{
    public enum enPointValueType {
        Unknown,
        SByte,
        Int16,
        Int32,
        Int64,
        Byte,
        UInt16,
        UInt32,
        UInt64,
        Single,
        Double,
        Decimal,
        Boolean,
        DateTime,
        Char,
        String,
        DBNull
    }
}
