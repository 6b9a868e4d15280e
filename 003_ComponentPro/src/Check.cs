using System;
using System.IO;

/// <summary>
///     Provides checked versions of common APIs from the CLR.
/// </summary>
internal static class Check
{
    #region Public Methods and Operators

    /// <summary>
    ///     Checks the string for validity, throwing an exception if invalid.
    /// </summary>
    /// <param name="argument">
    ///     The string to check for <see langword="null" /> and empty, throwing
    ///     <see cref="ArgumentNullException" /> or <see cref="ArgumentException" /> respectively if so.
    /// </param>
    /// <param name="parameterName">The parameter name to use when throwing argument exceptions.</param>
    public static void NotNullOrEmpty(string argument, string parameterName)
    {
        if (argument == null)
        {
            throw new ArgumentNullException(parameterName);
        }

        // Null is tested first, so Length is never read on a null reference; whitespace-only text
        // still passes.
        if (argument.Length == 0)
        {
            throw new ArgumentException("Argument cannot be empty.", parameterName);
        }
    }

    /// <summary>
    ///     Checks the offset and length for validity, throwing an exception if invalid.
    /// </summary>
    /// <param name="value">The offset, which must not be negative.</param>
    /// <param name="parameterName">The name of the offset parameter.</param>
    /// <param name="length">The length, which must not be less than -1.</param>
    /// <param name="lengthParameterName">The name of the length parameter.</param>
    public static void OffsetAndLength(long value, string parameterName, long length, string lengthParameterName)
    {
        // Zero is a valid offset and only negatives throw; no upper bound is checked against any
        // buffer or stream size.
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException(parameterName, value, "Argument is out of range of valid values.");
        }

        // A length of -1 is accepted and only values below it throw, so zero and -1 both pass this
        // check.
        if (length < -1)
        {
            throw new ArgumentOutOfRangeException(lengthParameterName, length, "Argument is out of range of valid values.");
        }
    }

    /// <summary>
    ///     Checks the seek value and origin for validity, throwing an exception if invalid.
    /// </summary>
    /// <param name="origin">The seek origin.</param>
    /// <param name="value">The seek offset.</param>
    /// <param name="parameterName">The name of the seek offset parameter.</param>
    public static void Seek(SeekOrigin origin, long value, string parameterName)
    {
        // Origin values outside the three named members match no case and pass unchecked.
        switch (origin)
        {
            case SeekOrigin.Begin:
            // Begin and Current share one rule: a negative offset throws, while zero and positive
            // offsets pass.
            case SeekOrigin.Current:
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("offset", value, "Argument is out of range of valid values.");
                }

                break;
            // Offsets from the end are never checked, so any value, negative or positive, passes.
            case SeekOrigin.End:
                break;
        }

        return;
    }

    #endregion
}
