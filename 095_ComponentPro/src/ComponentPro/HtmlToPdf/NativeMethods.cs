/*
 * Declares P/Invoke entry points into the native converter library and three GDI device-context
 * functions. pdfcnvt_CreateConverter returns an Int32, and most other converter functions take an
 * Int32 cnvId first, so callers pass that value to the setters, pdfcnvt_Convert and
 * pdfcnvt_DeleteConverter. None of the imports sets CharSet, so every string argument is marshaled
 * as an ANSI char*. Every bool crosses as the default 4-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ComponentPro.HtmlToPdf
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Each DllImport attribute below repeats this literal instead of referring to the
        /// constant, so renaming the library means editing every attribute as well.
        /// </summary>
        private const string LibraryName = "ComponentPro.HtmlToPdf.ext";

        /// <summary>
        /// The native library calls this with Cdecl. A delegate instance handed to native code must
        /// stay referenced from managed code for as long as native code may call it, otherwise the
        /// garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TJobCompletedCbk(Int32 jobId);

        /// <summary>
        /// With no CharSet, the message arrives as an ANSI char* and is converted to a managed
        /// String for each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TStatusChangedCbk(String message);

        /// <summary>
        /// Both callbacks are passed as native function pointers. The returned Int32 is the id the
        /// other pdfcnvt calls take as cnvId.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_CreateConverter", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pdfcnvt_CreateConverter(TJobCompletedCbk jobCompletedCbk, TStatusChangedCbk statusChangedCbk);
        /// <summary>
        /// The input, output, user-agent and progress strings are converted to ANSI. pageWaitMode
        /// crosses as a raw Int32, so whatever enum is cast into it must keep its numeric values.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_Convert", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 pdfcnvt_Convert(Int32 cnvId, string inputUrlOrPath, string outputPath, string userAgent, Int32 pageWaitMode, string progressMessage);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_DeleteConverter", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_DeleteConverter(Int32 cnvId);
        /// <summary>
        /// The C# default values apply only at managed call sites. The byte array is passed as a
        /// pointer to its first element, and no length travels with it.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_Init(string applicationDataDir = null, bool emptyCacheOnStartup = false, byte[] licenseBytes = null);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_Exit", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_Exit();
        /// <summary>
        /// Colour is passed as a string, while the alpha, quality, subsampling, bit-depth and width
        /// values are plain Int32s the native side reads by number.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetImageSettings", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetImageSettings(Int32 cnvId, string backgroundColor, Int32 backgroundAlpha, bool allowJpeg, Int32 jpegQuality, Int32 jpegSubsampling, Int32 grayscaleBits, Int32 monochromeMinWidth);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetViewportSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetViewportSize(Int32 cnvId, Int32 w, Int32 h);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetZoomFactor", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetZoomFactor(Int32 cnvId, float zf);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_UsePortraitOrientation", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_UsePortraitOrientation(Int32 cnvId, bool value);
        /// <summary>
        /// The float width and height travel by value alongside the BOOL flag.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_PrintSinglePage", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_PrintSinglePage(Int32 cnvId, bool value, float w, float h);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetDelay", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetDelay(Int32 cnvId, Int32 secStart, Int32 secStep, Int32 secMax);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetJavascriptEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetJavascriptEnabled(Int32 cnvId, bool value);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetLocalStorageEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetLocalStorageEnabled(Int32 cnvId, bool value);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetExtensionsEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetExtensionsEnabled(Int32 cnvId, bool value);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetMediaType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetMediaType(Int32 cnvId, string mediaTypeName);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetTimeout", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetTimeout(Int32 cnvId, Int32 msec);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetDefaultEncoding", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetDefaultEncoding(Int32 cnvId, string encoding);
        /// <summary>
        /// unit crosses as a bare Int32, so the native side sees only the number. Reordering the
        /// members of whichever enum is cast here would silently change the unit.
        /// </summary>
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetPageSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetPageSize(Int32 cnvId, float width, float height, Int32 unit);
        [DllImport("ComponentPro.HtmlToPdf.ext", EntryPoint = "pdfcnvt_SetPageMargins", CallingConvention = CallingConvention.Cdecl)]
        public static extern void pdfcnvt_SetPageMargins(Int32 cnvId, float left, float top, float right, float bottom, Int32 unit);


        /// <summary>
        /// With no CharSet or ExactSpelling, the marshaler resolves "CreateDC" to the ANSI export.
        /// The returned HDC must be released with DeleteDC, as the Units static constructor does.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateDC")]
        internal static extern IntPtr CreateDC(String lpszDriver, String lpszDevice, String lpszOutput, IntPtr lpInitData);

        /// <summary>
        /// nIndex is a GetDeviceCaps capability index such as the constants declared in Units.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        internal static extern int GetDeviceCaps(IntPtr hdc, Int32 nIndex);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        internal static extern bool DeleteDC(IntPtr hdc);
    }
}
