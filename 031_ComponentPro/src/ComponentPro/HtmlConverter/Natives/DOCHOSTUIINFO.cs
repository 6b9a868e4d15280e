/*
 * Mirrors the MSHTML DOCHOSTUIINFO structure: three unsigned 32-bit fields followed by two UTF-16
 * string pointers.
 */
using System.Runtime.InteropServices;

namespace ComponentPro.HtmlConverter.Natives
{
    [ComVisible(true)]
    public struct DOCHOSTUIINFO
    {
        [MarshalAs(UnmanagedType.U4)] public uint cbSize;
        [MarshalAs(UnmanagedType.U4)] public uint dwFlags;
        [MarshalAs(UnmanagedType.U4)] public uint dwDoubleClick;
        /// <summary>
        /// Both strings are marshalled as native wide-character pointers.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)] public string pchHostCss;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pchHostNS;
    }
}
