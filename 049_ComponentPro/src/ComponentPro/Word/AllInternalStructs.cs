/*
 * Sequential-layout structs passed to and from the COM interop interfaces. Their field order and
 * types form the native memory layout, so reordering or retyping a field shifts every field after
 * it. String fields are marshaled as pointers to wide-character text.
 */
using System;
using System.Runtime.InteropServices;
using ComponentPro.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// CharSet.Unicode together with the LPWStr attribute marshals Name as a pointer to a
    /// wide-character string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [CLSCompliant(false)]
    internal struct ComStatPropStg
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        public uint PropertyId;
        public VARTYPE VarType;
    }

    [StructLayout(LayoutKind.Sequential)]
    [CLSCompliant(false)]
    internal struct ComStatStg
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        /// <summary>
        /// The three FILETIME fields and the Guid are blittable value types, laid out inline in
        /// declaration order.
        /// </summary>
        public c_OTA Type;
        public ulong Size;
        public System.Runtime.InteropServices.ComTypes.FILETIME ModificationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME AccessTime;
        public uint Mode;
        public c_QTA LocksSupported;
        public Guid ClassId;
        public uint StateBits;
        public uint Reserved;
    }


    [StructLayout(LayoutKind.Sequential)]
    [CLSCompliant(false)]
    internal struct ComStatPropSetStg
    {
        public Guid FormatId;
        public Guid ClassId;
        public uint Flags;
        public System.Runtime.InteropServices.ComTypes.FILETIME ModificationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME AccessTime;
        public uint OSVersion;
    }

    /// <summary>
    /// Both fields are IntPtr, so their size follows the process: 4 bytes each in a 32-bit process
    /// and 8 in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [CLSCompliant(false)]
    internal struct ComPropSpec
    {
        public IntPtr Kind;
        public IntPtr PropertyId;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ComPropertyItem
    {
        private ushort Kind;
        private ushort Reserved;
        private uint Size;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string Text;
    }


    /// <summary>
    /// Data is a raw pointer copied as is; nothing here owns or frees the memory it points to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [CLSCompliant(false)]
    internal struct ComClipData
    {
        public uint Size;
        public uint Format;
        public IntPtr Data;
    }
}
