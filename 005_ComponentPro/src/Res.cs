using System;

/// <summary>
/// Fixed English message texts shared across the library, kept as const so each use is compiled
/// into the calling code; changing a text means rebuilding every caller. ArgumentOutOfRangeBetween
/// expects two format arguments, the lower and upper bound, so string.Format with 1 and 10 yields
/// "...from 1 to 10.". The spellings in the platform and path messages are part of the exact text
/// callers receive.
/// </summary>
internal static class Res
{
    #region Public constants

    /// <summary>
    /// "Argument is out of range of valid values."
    /// </summary>
    public const string ArgumentOutOfRange = "Argument is out of range of valid values.";

    /// <summary>
    /// "Argument is out of range of valid values. It must be in a range from {0} to {1}."
    /// </summary>
    public const string ArgumentOutOfRangeBetween = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";

    /// <summary>
    /// "Argument cannot be empty."
    /// </summary>
    public const string ArgumentEmpty = "Argument cannot be empty.";

    /// <summary>
    /// "Object was disposed."
    /// </summary>
    public const string ObjectDisposed = "Object was disposed.";

    /// <summary>
    /// "Timeout exceeded."
    /// </summary>
    public const string TimeoutExceeded = "Timeout exceeded.";

    /// <summary>
    /// "This component has been compiled for .NET Compact Framework. Please use assemblies compiled for your plaftorm."
    /// </summary>
    public const string CompiledForCompactFramework = "This component has been compiled for .NET Compact Framework. Please use assemblies compiled for your plaftorm.";

    /// <summary>
    /// "Local path is not a file path or you do not have permission to access it."
    /// </summary>
    public const string LocalPathAccessDenied = "Local path is not a file path or you do not have permission to access it.";

    /// <summary>
    /// "Local path is not a file path or a part of the path doesn't exists."
    /// </summary>
    public const string LocalPathNotFound = "Local path is not a file path or a part of the path doesn't exists.";

    /// <summary>
    /// "Local path is not a file but a directory."
    /// </summary>
    public const string LocalPathIsDirectory = "Local path is not a file but a directory.";

    #endregion
}
