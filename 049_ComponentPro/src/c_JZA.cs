using System;
using ComponentPro.Word;

/// <summary>
/// Serialization error type. It derives from WordException, so handlers catching that also catch
/// this.
/// </summary>
internal class c_JZA : WordException
{
    private const string c_NVV = "Exception during xml serialization";
    public c_JZA()
        : base(c_NVV)
    {
    }

    public c_JZA(Exception innerException)
        : this(c_NVV, innerException)
    {
    }

    public c_JZA(string message)
        : base(message)
    {
    }

    public c_JZA(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
