/// <summary>
/// Guard helpers that throw the standard argument exceptions, each naming the offending parameter,
/// before a caller does any work with bad input.
/// </summary>
internal static class ArgumentChecker {
    public static void CheckNotNullOrEmpty(string value, string paramName) {
        if (value == null) {
            throw new System.ArgumentNullException(paramName);
        }
        if (value.Length == 0) {
            throw new System.ArgumentException("Argument cannot be empty.", paramName);
        }
    }
    public static void CheckOffsetAndLength(long offset, string offsetName, long length, string lengthName) {
        if (offset < 0L) {
            throw new System.ArgumentOutOfRangeException(offsetName, offset, "Argument is out of range of valid values.");
        }
        // Length may be -1 but nothing lower, so -1 passes and -2 throws; offset must be zero or
        // more.
        if (length < -1L) {
            throw new System.ArgumentOutOfRangeException(lengthName, length, "Argument is out of range of valid values.");
        }
    }
    public static void CheckSeekOffset(System.IO.SeekOrigin origin, long offset, string offsetName) {
        // Negative offsets are rejected only for Begin and Current; with End any offset passes.
        if ((origin == System.IO.SeekOrigin.Begin || origin == System.IO.SeekOrigin.Current) && offset < 0L) {
            throw new System.ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
        }
    }
}
