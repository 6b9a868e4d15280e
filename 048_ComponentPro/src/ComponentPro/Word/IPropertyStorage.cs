/*
 * Declares a COM-imported interface, reached through IUnknown, whose methods pass c_LUA spec
 * arrays with PropVariant arrays, property id arrays with names, commit flags, three FILETIME
 * values, a class GUID and a c_KUA struct filled by reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// A ComImport interface maps its methods to vtable slots in declaration order, so reordering,
    /// inserting or removing members changes which native method each call reaches.
    /// </summary>
    [ComImport]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000138-0000-0000-C000-000000000046")]
    internal interface IPropertyStorage
    {
        /// <summary>
        /// The value array is marked In and Out, so the callee can fill it and the marshaler copies
        /// the results back to the caller's array.
        /// </summary>
        void c_ZYV(uint count, [In] [MarshalAs(UnmanagedType.LPArray)] c_LUA[] specs, [In] [Out] [MarshalAs(UnmanagedType.LPArray)] PropVariant[] values);
        void c_DZV(uint count, [In] [MarshalAs(UnmanagedType.LPArray)] c_LUA[] specs, [In] [MarshalAs(UnmanagedType.LPArray)] PropVariant[] values, int firstPropertyId);
        void c_FZV(uint count, ref c_LUA specs);
        void c_GZV(uint count, ref uint propertyIds, [MarshalAs(UnmanagedType.LPWStr)] out string names);
        void c_MZV(uint count, ref uint propertyIds, [MarshalAs(UnmanagedType.LPWStr)] ref string names);
        void c_LZV(uint count, ref uint propertyIds);
        void c_EXV(uint commitFlags);
        void c_UXV();
        void c_NZV(out IEnumSTATPROPSTG enumerator);
        void c_OZV(ref FILETIME creationTime, ref FILETIME accessTime, ref FILETIME modificationTime);
        void c_UYV(ref Guid classId);
        void c_SGU(ref c_KUA statistics);
        /// <summary>
        /// This overload passes values as a raw IntPtr, so the caller must supply and manage that
        /// unmanaged memory.
        /// </summary>
        void c_ZYV(uint count, ref c_LUA specs, IntPtr values);
        void c_DZV(uint count, ref c_LUA specs, IntPtr values, c_XTA firstPropertyId);
        void c_EXV(STGC commitFlags);
    }
}
