/*
 * Exception carrying a numeric error code that only this class sets.
 */
using System;

internal class NativeFileSystemException : Exception
{
    private int errorCode;

    public int ErrorCode
    {
        get => errorCode;

        private set => errorCode = value;
    }
}
