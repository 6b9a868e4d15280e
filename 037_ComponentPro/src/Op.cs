/// <summary>
/// Interprets arbitrary objects without keeping any state. IsTrue turns a value into a boolean by
/// testing its runtime type in order, and Compare orders two values through the left one's
/// IComparable.
/// </summary>
internal static class Op
{
    /// <summary>
    ///检查对象是否为真。布尔值按其本身；数值和字符非零为真；
    ///字符串非空为真；其他对象非 null 为真
    /// </summary>
    public static bool IsTrue(object value)
    {
        if (value is bool)
        {
            return (bool) value;
        }

        if (value is int)
        {
            return ((int) value != 0);
        }

        if (value is char)
        {
            return ((char) value != '\0');
        }

        if (value is byte)
        {
            return ((byte) value != 0);
        }

        if (value is long)
        {
            return ((long) value != 0);
        }

        if (value is short)
        {
            return ((short) value != 0);
        }

        if (value is uint)
        {
            return ((uint) value != 0);
        }

        if (value is ulong)
        {
            return ((ulong) value != 0);
        }

        if (value is ushort)
        {
            return ((ushort) value != 0);
        }

        if (value is float)
        {
            // NaN is not equal to zero, so a float or double NaN counts as true.
            return ((float) value != 0f);
        }

        if (value is double)
        {
            return ((double) value != 0);
        }

        if (value is string)
        {
            return (((string) value).Length > 0);
        }

        // Reached for null and for every type not tested above, so an empty array, for example, is
        // true.
        return value != null;
    }

    /// <summary>
    ///比较两个对象；第一个对象须实现 IComparable
    /// </summary>
    /// <returns>IComparable.CompareTo 的结果；第一个对象不可比较时返回 -1</returns>
    public static int Compare(object left, object right)
    {
        var comparable = left as System.IComparable;
        if (comparable != null)
        {
            // Built-in types such as int throw ArgumentException when right has another type, e.g.
            // Compare(1, 1L).
            return comparable.CompareTo(right);
        }

        return -1;
    }
}
