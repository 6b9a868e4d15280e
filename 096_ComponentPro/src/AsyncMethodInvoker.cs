/*
 * Declares the platform-invoke surface for a native HTML-to-PDF converter library and for three
 * gdi32 device-context calls, plus small interfaces and a delegate type for asynchronous
 * invocation. Native converter work centers on an int handle: CreateConverter returns it, the Set*
 * calls configure that converter, Convert runs a job with it, and DeleteConverter releases it.
 * Init and Exit take no handle and so act on the library as a whole. The gdi32 entries are used by
 * UnitConverter's static constructor to read display metrics.
 */
using System.Runtime.InteropServices;
using System;
internal static class NativeMethods {
    private const string DllName = "ComponentPro.HtmlToPdf.x64.ext";
    /// <summary>
    /// Both callbacks are marshaled as Cdecl function pointers, so the delegate instances passed
    /// here must stay referenced from managed code for as long as native code may call them;
    /// otherwise the garbage collector can collect them and leave dangling pointers.
    /// </summary>
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_CreateConverter", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateConverter(NativeMethods.StatusCallback statusCallback, NativeMethods.MessageCallback messageCallback);
    /// <summary>
    /// No CharSet is given, so the string parameters here and in the other entries marshal as ANSI
    /// strings by default; the int result is handed back unchanged.
    /// </summary>
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_Convert", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(int converter, string source, string output, string baseUrl, int flags, string options);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_DeleteConverter", CallingConvention = CallingConvention.Cdecl)]
    public static extern void DeleteConverter(int converter);
    /// <summary>
    /// Optional parameters are filled in at the call site, so a bare Init() passes a null path,
    /// false and a null array.
    /// </summary>
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_Init", CallingConvention = CallingConvention.Cdecl)]
    public static extern void Init(string path = null, bool debug = false, byte[] data = null);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_Exit", CallingConvention = CallingConvention.Cdecl)]
    public static extern void Exit();
    /// <summary>
    /// The bool parameters in these declarations marshal as 4-byte Win32 BOOL values, the default
    /// for DllImport.
    /// </summary>
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetImageSettings", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetImageSettings(int converter, string format, int quality, bool transparent, int left, int top, int width, int height);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetViewportSize", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetViewportSize(int converter, int width, int height);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetZoomFactor", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetZoomFactor(int converter, float zoomFactor);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_UsePortraitOrientation", CallingConvention = CallingConvention.Cdecl)]
    public static extern void UsePortraitOrientation(int converter, bool portrait);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_PrintSinglePage", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PrintSinglePage(int converter, bool enabled, float width, float height);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetDelay", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetDelay(int converter, int waitMode, int delay, int timeout);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetJavascriptEnabled", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetJavascriptEnabled(int converter, bool enabled);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetLocalStorageEnabled", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetLocalStorageEnabled(int converter, bool enabled);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetExtensionsEnabled", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetExtensionsEnabled(int converter, bool enabled);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetMediaType", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetMediaType(int converter, string mediaType);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetTimeout", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetTimeout(int converter, int timeout);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetDefaultEncoding", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetDefaultEncoding(int converter, string encoding);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetPageSize", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetPageSize(int converter, float width, float height, int unit);
    [DllImport("ComponentPro.HtmlToPdf.x64.ext", EntryPoint = "pdfcnvt_SetPageMargins", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetPageMargins(int converter, float left, float top, float right, float bottom, int unit);
    /// <summary>
    /// The device-context handle returned by CreateDC belongs to the caller and must be released
    /// with DeleteDC, as UnitConverter's static constructor does.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "CreateDC")]
    internal static extern IntPtr CreateDC(string driver, string device, string output, IntPtr initData);
    [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
    internal static extern int GetDeviceCaps(IntPtr dc, int index);
    [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
    internal static extern bool DeleteDC(IntPtr dc);
    /// <summary>
    /// The Cdecl attribute makes the function pointers built from these delegates use the same
    /// calling convention as the library's imports.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void StatusCallback(int status);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MessageCallback(string message);
}
internal interface IInvokeOptions {
    bool InvokeFromCurrentThreads
    {
        get;
    }
}
internal interface IResultProvider<TResult> {
    TResult Result
    {
        get;
    }
}
/// <summary>
/// Delegate shape taking a caller state, a System.ComponentModel.AsyncOperation (the type that
/// posts callbacks to a captured synchronization context), an operation id and variable arguments,
/// and returning the result as an object.
/// </summary>
internal delegate object AsyncMethodInvoker(object state, System.ComponentModel.AsyncOperation asyncOperation, int operationId, params object[] args);
