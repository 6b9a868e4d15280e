/*
 * Declares a bind-progress enum and two interop structs, one for URL binding and one for cache
 * entries. BindInfo matches the URL moniker BINDINFO layout: strings as wide-character pointers,
 * an embedded STGMEDIUM, and the interface ID inline. InternetCacheEntryInfo holds a cache entry's
 * URL, its local file, counters, four timestamps and header data.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

internal enum BindState
{
    None = 0,
    Started = 1,
    Completed = 2
}

[CLSCompliant(false)]
internal struct BindInfo
{
    [MarshalAs(UnmanagedType.U4)]
    public uint Size;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string ExtraInfo;
    [MarshalAs(UnmanagedType.Struct)]
    public STGMEDIUM DataMedium;
    [MarshalAs(UnmanagedType.U4)]
    public uint BindInfoFlags;
    [MarshalAs(UnmanagedType.U4)]
    public uint BindVerb;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string CustomVerb;
    [MarshalAs(UnmanagedType.U4)]
    public uint DataMediumSize;
    [MarshalAs(UnmanagedType.U4)]
    public uint Options;
    [MarshalAs(UnmanagedType.U4)]
    public uint OptionsFlags;
    [MarshalAs(UnmanagedType.U4)]
    public uint CodePage;
    [MarshalAs(UnmanagedType.Struct)]
    public c_WOO SecurityAttributes;
    /// <summary>
    /// A Guid is blittable, so it is laid out inline as 16 bytes.
    /// </summary>
    public Guid InterfaceId;
    /// <summary>
    /// The object is marshalled as a raw IUnknown pointer.
    /// </summary>
    [MarshalAs(UnmanagedType.IUnknown)]
    public object Unknown;
    [MarshalAs(UnmanagedType.U4)]
    public uint Reserved;
}

[CLSCompliant(false)]
internal struct InternetCacheEntryInfo
{
    /// <summary>
    /// The string fields carry no MarshalAs, so under the default ANSI character set they marshal
    /// as char pointers.
    /// </summary>
    public uint StructSize;
    public string SourceUrlName;
    public string LocalFileName;
    public uint CacheEntryType;
    public uint UseCount;
    public uint HitRate;
    /// <summary>
    /// The entry size is split across two fields and equals SizeHigh times 2^32 plus SizeLow. For
    /// example, high 1 and low 16 give 4294967312.
    /// </summary>
    public uint SizeLow;
    public uint SizeHigh;
    public c_DDO LastModifiedTime;
    public c_DDO ExpireTime;
    public c_DDO LastAccessTime;
    public c_DDO LastSyncTime;
    public nint HeaderInfo;
    public uint HeaderInfoSize;
    public string FileExtension;
    public uint ExemptDelta;
}
