/*
 * Declares a COM interface for an embedded control: a source string, load state, content and
 * settings objects, load and error handlers, object creation, a version check and init parameters.
 * Because the interface has no InterfaceType attribute, it defaults to dual. Calls therefore go
 * through the vtable in declaration order, so reordering or inserting members would send calls to
 * the wrong slots. No member is PreserveSig, so a failing HRESULT is raised as an exception. All
 * strings cross as BSTRs.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComponentPro.HtmlConverter.Natives
{
    /// <summary>
    /// The runtime uses this GUID as the interface ID when it queries a COM object for this
    /// interface.
    /// </summary>
    [Guid("1FB839CC-116C-4C9B-AE8E-3DBB6496E326")]
    [TypeLibType(4288)]
    [ComImport]
    public interface IXcpControl
    {
        /// <summary>
        /// The DispId values are kept exactly as given, because late-bound callers dispatch by
        /// them.
        /// </summary>
        [DispId(1610743808)]
        string Source { [DispId(1610743808), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc((short) 12)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610743808), TypeLibFunc((short) 12), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1610743810)]
        bool IsLoaded { [DispId(1610743810), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc((short) 12)] get; }

        /// <summary>
        /// Content and Settings come back as IDispatch pointers wrapped in an object.
        /// </summary>
        [DispId(1610743811)]
        object Content { [DispId(1610743811), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc((short) 12)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(1610743812)]
        object Settings { [DispId(1610743812), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc((short) 12)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        /// <summary>
        /// OnLoad and OnError are marshalled as VARIANTs in both directions.
        /// </summary>
        [DispId(1610743813)]
        object OnLoad { [DispId(1610743813), TypeLibFunc((short)12), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1610743813), TypeLibFunc((short)12), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }

        [DispId(1610743815)]
        object OnError { [DispId(1610743815), TypeLibFunc((short)12), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1610743815), TypeLibFunc((short)12), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }

        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1610743817), MethodImpl(MethodImplOptions.InternalCall)]
        object CreateObject([In] [MarshalAs(UnmanagedType.BStr)] string id);

        /// <summary>
        /// A bool return on a COM interface marshals by default as VARIANT_BOOL.
        /// </summary>
        [DispId(1610743818), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsVersionSupported([In] [MarshalAs(UnmanagedType.BStr)] string v);

        [DispId(1610743819)]
        string InitParams { [DispId(1610743819), TypeLibFunc((short) 12), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1610743819), TypeLibFunc((short) 12), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
