/*
 * COM interop contracts for property storages, their enumerators, streams and lock-byte objects
 * sit here alongside managed interfaces. The managed ones cover a compound-file storage tree, XML
 * element and attribute reading and writing, and document sources and readers. The COM interfaces
 * have no managed body: the runtime binds each method to a native vtable slot in declaration
 * order, and the Guid attribute is the identifier requested from the object when casting to the
 * interface. IDocumentReader builds on IDocumentSource, and IStorageFile exposes its root as an
 * IStorageNode.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.IO.Cfb;
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ComponentPro.IO;
using System.Xml;
using System.IO;
using System.Drawing;
namespace ComponentPro.Word
{
    /// <summary>
    /// With ComImport and InterfaceIsIUnknown, method order is the vtable layout. The first three
    /// slots belong to IUnknown and each declared method takes the next one, so reordering or
    /// inserting a member shifts every call after it. Methods without PreserveSig turn a failing
    /// HRESULT into an exception.
    /// </summary>
    [CLSCompliant(false)]
    [ComImport]
    [Guid("00000138-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComPropertyStorage
    {
        /// <summary>
        /// The caller allocates both arrays with at least count entries; values is [In, Out], so
        /// entries the native side fills come back in the same array.
        /// </summary>
        void ReadMultiple(uint count, [In, MarshalAs(UnmanagedType.LPArray)] ComPropSpec[] specs, [In, Out, MarshalAs(UnmanagedType.LPArray)] PropVariant[] values);
        void WriteMultiple(uint count, [In, MarshalAs(UnmanagedType.LPArray)] ComPropSpec[] specs, [In, MarshalAs(UnmanagedType.LPArray)] PropVariant[] values, int firstPropertyId);
        void DeleteMultiple(uint count, ref ComPropSpec specs);
        void ReadPropertyNames(uint count, ref uint propertyIds, [MarshalAs(UnmanagedType.LPWStr)] out string names);
        void WritePropertyNames(uint count, ref uint propertyIds, [MarshalAs(UnmanagedType.LPWStr)] ref string names);
        void DeletePropertyNames(uint count, ref uint propertyIds);
        void Commit(uint commitFlags);
        void Revert();
        void EnumerateProperties(out IComEnumStatPropStg enumerator);
        void SetTimes(ref System.Runtime.InteropServices.ComTypes.FILETIME creationTime, ref System.Runtime.InteropServices.ComTypes.FILETIME accessTime, ref System.Runtime.InteropServices.ComTypes.FILETIME modificationTime);
        void SetClass(ref Guid classId);
        void Stat(ref ComStatPropSetStg stat);
        /// <summary>
        /// Overloads do not share a slot: this ReadMultiple, and the WriteMultiple and Commit after
        /// it, each take their own slot following Stat.
        /// </summary>
        void ReadMultiple(uint count, ref ComPropSpec specs, IntPtr values);
        void WriteMultiple(uint count, ref ComPropSpec specs, IntPtr values, c_XTA firstPropertyId);
        void Commit(STGC commitFlags);
    }

    [CLSCompliant(false)]
    [Guid("00000139-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComEnumStatPropStg
    {
        /// <summary>
        /// SizeParamIndex = 0 makes the marshaled length of elements equal to the count argument,
        /// so the array must hold at least count entries; fetched reports how many were filled.
        /// </summary>
        void Next(int count, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] ComStatPropStg[] elements, out int fetched);
        void Skip(uint count);
        void Reset();
        void Clone(out IComEnumStatPropStg clone);
    }


    [Guid("0000013a-0000-0000-c000-000000000046")]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComPropertySetStorage
    {
        /// <summary>
        /// Without PreserveSig, Create throws on a failing HRESULT.
        /// </summary>
        void Create(ref Guid formatId, ref Guid classId, uint flags, StorageMode mode, out IComPropertyStorage storage);

        /// <summary>
        /// PreserveSig makes Open return the raw HRESULT instead of throwing. A negative result
        /// means failure, and storage is only meaningful when the result is non-negative.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Open(ref Guid formatId, StorageMode mode, out IComPropertyStorage storage);
        void Delete(ref Guid formatId);
        void EnumeratePropertySets(out IComEnumStatPropSetStg enumerator);
    }


    /// <summary>
    /// IUnknown-based, like the neighbouring
    /// contracts.
    /// </summary>
    [Guid("0000013b-0000-0000-c000-000000000046")]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComEnumStatPropSetStg
    {
        /// <summary>
        /// Fetches through a single out element; a fetched value below count marks the end of the
        /// enumeration.
        /// </summary>
        void Next(uint count, out ComStatPropSetStg element, out uint fetched);
        void Skip(uint count);
        void Reset();
        void Clone(out IComEnumStatPropSetStg clone);
    }
    /// <summary>
    /// Every method keeps its HRESULT through PreserveSig, so none throws on a native failure and
    /// each return value must be checked, with negative meaning failure.
    /// </summary>
    [CLSCompliant(false)]
    [Guid("0000000c-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComStream
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint count, ref uint bytesRead);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint count, ref uint bytesWritten);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Seek(long offset, System.IO.SeekOrigin origin, out long newPosition);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetSize(ulong newSize);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CopyTo(IComStream target, ulong count, ref ulong bytesRead, ref ulong bytesWritten);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Commit(uint commitFlags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Revert();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LockRegion(ulong offset, ulong count, uint lockType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UnlockRegion(ulong offset, ulong count, uint lockType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Stat(ref ComStatStg stat, uint statFlag);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone(ref IComStream clone);
    }

    [CLSCompliant(false)]
    [Guid("0000000d-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IComEnumStatStg
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(uint count, ref ComStatStg elements, ref uint fetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(uint count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone(ref IComEnumStatStg clone);
    }
    /// <summary>
    /// Reads and writes take an absolute ulong offset rather than a seek position, so no cursor is
    /// shared between calls; every method returns its HRESULT.
    /// </summary>
    [CLSCompliant(false)]
    [Guid("0000000a-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IComLockBytes
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadAt(ulong offset, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint count, out uint bytesRead);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int WriteAt(ulong offset, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, uint count, out uint bytesWritten);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Flush();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetSize(ulong count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LockRegion(ulong offset, ulong count, uint lockType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UnlockRegion(ulong offset, ulong count, uint lockType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Stat(out ComStatStg stat, uint statFlag);
    }


    internal interface IPartWriter
    {
        DirectoryEntry Part {get;} 

        void Flush();
    }

    /// <summary>
    /// Disposable root of a storage tree: RootStorage gives the top node, and Save has path and
    /// stream overloads.
    /// </summary>
    internal interface IStorageFile : IDisposable
    {
        IStorageNode RootStorage {get;}
        CompoundFileDirectory Properties {get;}
        void Flush();
        void Save(string path);
        void Save(Stream stream);
    }

    /// <summary>
    /// Elements and child storages are addressed separately: elements by key through the Element
    /// methods and AllElementKeys, and child storages by name through the Storage methods and
    /// AllStorageKeys. Each child node returned is itself IDisposable.
    /// </summary>
    internal interface IStorageNode : IDisposable
    {
        CompoundFileStream OpenElementForRead(string key);
        CompoundFileStream OpenElementForWrite(string key);
        void DeleteElement(string key);
        bool ElementExists(string key);
        IStorageNode OpenStorageForRead(string name);
        IStorageNode OpenStorageForWrite(string name);
        void DeleteStorage(string name);
        bool StorageExists(string name);

        /// <summary>
        /// The copy target is either another node or a single stream.
        /// </summary>
        void CopyTo(IStorageNode target);
        void CopyTo(CompoundFileStream target);

        void Flush();

        string[] AllElementKeys {get;}
        string[] AllStorageKeys { get; }
        string Name { get; }
    }

    /// <summary>
    /// Besides typed reads, it exposes the underlying XmlReader and an attribute reader, so callers
    /// can step down to raw XML.
    /// </summary>
    internal interface IXmlElementReader
    {
        string ElementName {get;}
        XmlNodeType NodeType { get; }
        string ReadValue(string name);
        bool ReadObject(object target);
        object ReadObject(System.Type type);
        string ReadString();
        byte[] ReadBytes();
        XmlReader Reader{get;}
        IXmlAttributeReader Attributes{get;}
    }

    /// <summary>
    /// Each write pairs an element name with its value, and the raw XmlWriter is exposed for
    /// anything the helpers don't cover.
    /// </summary>
    internal interface IXmlElementWriter
    {
        void WriteBytes(string name, byte[] value);
        void WriteString(string name, string value);
        void WriteObject(string name, object value);
        void WriteCount(string name, int count);        
        XmlWriter Writer { get; }        
    }

    /// <summary>
    /// There is one overload per value type, and the compiler picks by argument type: a byte or
    /// short binds to the int overload, and any enum value binds to the Enum overload.
    /// </summary>
    internal interface IXmlAttributeWriter
    {
        void WriteAttribute(string name, float value);
        void WriteAttribute(string name, double value);
        void WriteAttribute(string name, int value);
        void WriteAttribute(string name, string value);
        void WriteAttribute(string name, Enum value);
        void WriteAttribute(string name, bool value);
        void WriteAttribute(string name, Color value);
        void WriteAttribute(string name, DateTime value);
    }

    /// <summary>
    /// Reads typed values by attribute name; HasAttribute lets a caller check for an attribute
    /// before a typed read.
    /// </summary>
    internal interface IXmlAttributeReader
    {
        bool HasAttribute(string name);
        string ReadString(string name);
        int ReadInt32(string name);
        short ReadInt16(string name);
        float ReadSingle(string name);
        bool ReadBoolean(string name);
        byte ReadByte(string name);
        System.Enum ReadEnum(string name, System.Type enumType);
        Color ReadColor(string name);
    }

    /// <summary>
    /// A widget that is itself a list of widgets, read through Count and the int indexer.
    /// </summary>
    internal interface IElementList : ILayoutWidget
    {
        int Count {get;}
        ILayoutWidget this[int index] {get;}
    }

    internal interface ITextTranslator
    {
        string Translate(string text);
    }

    /// <summary>
    /// The handler returns the password as a string when a reader raises NeedPassword.
    /// </summary>
    internal delegate string PasswordRequestHandler();

    /// <summary>
    /// Adds encryption and protection state, the NeedPassword event, and Read and Close to the
    /// source contract.
    /// </summary>
    [CLSCompliant(false)]
    internal interface IDocumentReader : IDocumentSource
    {
        bool IsEncrypted { get; }
        bool IsProtected { get; }
        event PasswordRequestHandler NeedPassword;
        int Version { get; }
        c_T5A Properties { get; }
        DocumentPropertiesRecord Summary { get; }
        c_NBB OpenPart(StoryType part);
        void Read();
        void Close();
        BookmarkInfo[] GetItems();
    }

    /// <summary>
    /// Exposes the body, settings, lists and bookmark items, with factory methods for bodies,
    /// readers, tables and fields, and Import of a WordDocument.
    /// </summary>
    [CLSCompliant(false)]
    internal interface IDocumentSource
    {
        bool IsEmpty { get; }
        StyleSheet Settings { get; }
        int ItemCount { get; }
        ReaderElementType Body { get; }
        string Title { get; set; }
        c_G4A Info { get; }
        ParagraphFormatCache PrimaryList { get; }
        ParagraphFormatCache SecondaryList { get; }
        int CurrentIndex { get; set; }
        BookmarkInfo[] Items { get; }
        ReaderElementType CreateBody();
        c_OBB CreateReader();
        c_W9A CreateTable();
        c_V4A CreateField(FieldType fieldType);
        bool Import(WordDocument document);
    }
}
