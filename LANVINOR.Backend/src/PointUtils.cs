/*
 * Maps between type names, boxed values and enPointValueType values, and converts a value into the
 * CLR type that an enPointValueType names. The three static methods share no state. One reads a
 * type name such as "int(16)", one inspects a value's runtime type, and one converts a value to a
 * chosen type through System.Convert. When no case matches, the first two return
 * enPointValueType.Unknown, and the conversion returns the value unchanged, or null for a null
 * value.
 */
using System;
using System.Security.Cryptography;

namespace LANVINOR.Backend
{
    public static class PointUtils
    {
        /// <summary>
        /// Return a Point Value Type from a String value representation
        /// </summary>
        /// <param name="valuetype"></param>
        /// <returns></returns>
        public static enPointValueType GetPointValueTypeFromString(string valuetype)
        {
            if (valuetype != null)
            {
                // Matching ignores case: "UInt(16)" lowers to "uint(16)" and maps to UInt16. The
                // number in parentheses is the bit width, so "int(8)" is SByte and "uint(8)" is
                // Byte. Spaces are not trimmed, so " int(8)" and "int8" both give Unknown.
                switch (valuetype.ToLower())
                {
                    case "int(8)":
                        return enPointValueType.SByte;
                    case "int(16)":
                        return enPointValueType.Int16;
                    case "int(32)":
                        return enPointValueType.Int32;
                    case "int(64)":
                        return enPointValueType.Int64;

                    case "uint(8)":
                        return enPointValueType.Byte;
                    case "uint(16)":
                        return enPointValueType.UInt16;
                    case "uint(32)":
                        return enPointValueType.UInt32;
                    case "uint(64)":
                        return enPointValueType.UInt64;

                    case "single":
                        return enPointValueType.Single;
                    case "double":
                        return enPointValueType.Double;
                    case "decimal":
                        return enPointValueType.Decimal;
                    case "boolean":
                        return enPointValueType.Boolean;
                    case "datetime":
                        return enPointValueType.DateTime;
                    case "char":
                        return enPointValueType.Char;
                    case "string":
                        return enPointValueType.String;
                    case "dbnull":
                        return enPointValueType.DBNull;
                }
            }
            // Null and any unlisted name reach this line and give Unknown.
            return enPointValueType.Unknown;
        }

        /// <summary>
        /// Return a Point Value Type from a Value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static enPointValueType GetPointValueTypeFromValue(object value)
        {
            // Each is test matches the exact boxed type, so a boxed int gives Int32 and is never
            // widened to Int64. Null fails every test and gives Unknown, as does any other type,
            // such as a byte array.
            if (value is sbyte)
            {
                return enPointValueType.SByte;
            }
            else if (value is short)
            {
                return enPointValueType.Int16;
            }
            else if (value is int)
            {
                return enPointValueType.Int32;
            }
            else if (value is long)
            {
                return enPointValueType.Int64;
            }

            else if (value is byte)
            {
                return enPointValueType.Byte;
            }
            else if (value is ushort)
            {
                return enPointValueType.UInt16;
            }
            else if (value is uint)
            {
                return enPointValueType.UInt32;
            }
            else if (value is ulong)
            {
                return enPointValueType.UInt64;
            }

            else if (value is float)
            {
                return enPointValueType.Single;
            }
            else if (value is double)
            {
                return enPointValueType.Double;
            }
            else if (value is decimal)
            {
                return enPointValueType.Decimal;
            }

            else if (value is bool)
            {
                return enPointValueType.Boolean;
            }

            else if (value is DateTime)
            {
                return enPointValueType.DateTime;
            }

            else if (value is char)
            {
                return enPointValueType.Char;
            }

            else if (value is string)
            {
                return enPointValueType.String;
            }
            return enPointValueType.Unknown;
        }

        /// <summary>
        /// Return a Point Value as a System Type
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object GetPointValueByValueType(object value, enPointValueType type)
        {
            if (value != null)
            {
                // Every branch except Boolean, DBNull and default delegates to System.Convert,
                // which throws on bad input. Text such as "abc" throws FormatException, an
                // out-of-range number such as 300 to Byte throws OverflowException, and an
                // unsupported pair throws InvalidCastException.
                switch (type)
                {
                    case enPointValueType.Boolean:
                        if (value is bool)
                        {
                            return value;
                        }
                        else
                        {
                            // A value that is not a bool becomes true only for text equal to
                            // "true" in any case, or exactly "1". So 1 and "TRUE" give true, while
                            // "1.0", " true", "yes" and 2 give false rather than throwing.
                            if ((value.ToString().ToLower() == "true") || (value.ToString() == "1"))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }

                    case enPointValueType.Byte:
                        return Convert.ToByte(value);

                    case enPointValueType.Char:
                        return Convert.ToChar(value);

                    case enPointValueType.DateTime:
                        // Text is parsed with the current culture, so the same day and month
                        // string can read differently on machines with different regional
                        // settings.
                        return Convert.ToDateTime(value);

                    case enPointValueType.DBNull:
                        // DBNull yields null whatever value is passed in.
                        return null;

                    case enPointValueType.Decimal:
                        return Convert.ToDecimal(value);

                    case enPointValueType.Double:
                        return Convert.ToDouble(value);

                    case enPointValueType.Int16:
                        return Convert.ToInt16(value);

                    case enPointValueType.Int32:
                        // Integer conversions from fractional values round to even: 2.5 gives 2
                        // and 3.5 gives 4. Text is parsed with the current culture.
                        return Convert.ToInt32(value);

                    case enPointValueType.Int64:
                        return Convert.ToInt64(value);

                    case enPointValueType.SByte:
                        return Convert.ToSByte(value);

                    case enPointValueType.Single:
                        return Convert.ToSingle(value);

                    case enPointValueType.String:
                        return Convert.ToString(value);

                    case enPointValueType.UInt16:
                        return Convert.ToUInt16(value);

                    case enPointValueType.UInt32:
                        return Convert.ToUInt32(value);

                    case enPointValueType.UInt64:
                        return Convert.ToUInt64(value);

                    default:
                        // Unknown and any other unlisted type return the value untouched, with no
                        // conversion.
                        return value;
                }
            }
            // A null value returns null for every requested type, including String and Boolean,
            // before any conversion is tried.
            return null;
        }
    }
}
