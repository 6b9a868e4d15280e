using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Contains a set of constants used by the native Windows (not .NET) file and folder management API.
    /// </summary>
    internal static partial class Native
    {
        /// <summary>
        /// Value returned by CreateFile and FindFirstFile on failure; it is -1, not zero.
        /// </summary>
        public static readonly IntPtr InvalidHandleValue = new IntPtr((-1));
    }
}
