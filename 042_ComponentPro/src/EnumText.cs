using System;

internal static class EnumText
{
    /// <summary>
    /// Only the YMODEM value has a text. Any other value throws.
    /// </summary>
    public static string GetProtocolText(c_bl value)
    {
        if (value == c_bl.a)
            return "Ymodem";
        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }

    /// <summary>
    /// Maps each transfer event value to its name. An undefined value throws rather than returning
    /// null.
    /// </summary>
    public static string GetEventText(c_x value)
    {
        switch (value)
        {
            case c_x.a:
                return "NewFile";
            case c_x.b:
                return "DataBlock";
            case c_x.c:
                return "FileTransferred";
            case c_x.d:
                return "Cancelled";
            case c_x.e:
                return "Finished";
            case c_x.f:
                return "Failed";
        }
        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }
}
