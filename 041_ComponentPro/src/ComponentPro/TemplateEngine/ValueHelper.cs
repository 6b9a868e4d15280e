/*
 * Shared helpers for evaluated values: ToBoolean decides whether a value counts as true and
 * Compare orders two values.
 */
using ComponentPro.TemplateEngine;

namespace ComponentPro.TemplateEngine
{
    internal static class ValueHelper
    {
        /// <summary>
        /// Zero of the listed numeric types, '\0', and null or empty strings are false; any other
        /// non-null object is true. So "0" is true, 0.0 is false, and NaN is true because NaN != 0.
        /// </summary>
        public static bool
        ToBoolean(object value)
        {
            if (value is bool)
                return (bool) value;
            else if (value is int)
                return (int) value != 0;
            else if (value is char)
                return (char) value != '\0';
            else if (value is byte)
                return (byte) value != 0;
            else if (value is long)
                return (long) value != 0;
            else if (value is short)
                return (short) value != 0;
            else if (value is uint)
                return (uint) value != 0;
            else if (value is ulong)
                return (ulong) value != 0;
            else if (value is ushort)
                return (ushort) value != 0;
            else if (value is float)
                return (float) value != 0;
            else if (value is double)
                return (double) value != 0;
            else if (value is string)
                return !string.IsNullOrEmpty((string) value);
            else
                return (value != null);
        }
        /// <summary>
        /// Uses left's IComparable.CompareTo(right); a null or non-comparable left gives -1.
        /// Built-in types throw ArgumentException when right is a different type, as in Compare(1,
        /// 2L).
        /// </summary>
        public static int
        Compare(object left, object right)
        {
            System.IComparable comparable;
            if((comparable = left as System.IComparable) != null) {
                return comparable.CompareTo(right);
            } else {
                return -1;
            }
        }
    }
}
