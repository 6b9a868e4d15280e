/*
 * Reads a binary Word document, opened from a stream or a file name, and exposes its header data,
 * section properties, fonts, styles and document properties to code that walks its elements. Both
 * constructors open the file and then call c_NE8, which builds the table data and the section
 * iterator over it. c_UGX must be called once, before c_W9W or c_SKX. It loads the file header,
 * handles encryption through the NeedPassword callback, reads tables, styles and properties, and
 * moves the main stream to where element reading starts. Document properties come through COM
 * property-set storage, with a fallback that parses the raw property streams when that fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ComponentPro.Word;
using ComponentPro.Word.DataFile;
using ComponentPro.DF.DocumentModel.Word.Main;

namespace Word.Support {
    /// <summary>
    /// Отвечает за чтение документа
    /// </summary>
    [CLSCompliantAttribute(false)]
    internal partial class Word97Reader : Word97ReaderBase, c_LBB, c_MBB, IDisposable {
        private const int ReservedFlag = 1;

        protected bool c_SSP;
        protected bool c_GE8;

        private c_T5A sectionProperties;
        /// <summary>
        /// Set by c_UGX; c_UGX uses it to refuse a second call, and c_W9W and c_SKX use it to
        /// refuse calls made before the header is read.
        /// </summary>
        private bool headerRead = false;

        /// <summary>
        /// The story reader last created by c_SKX. c_DG8 and c_LKX forward to it, so the part being
        /// read is advanced or reset together with this reader.
        /// </summary>
        private c_NBB currentPart = null;

        /// <summary>
        /// Chosen from property ID 1 of the property set being read. ConvertPropertyValue uses it
        /// to decode VT_LPSTR strings, so it must be set before any value of that set is converted.
        /// </summary>
        private Encoding propertyEncoding;
        /// <summary>
        /// Backing field of the NeedPassword event. c_UGX calls it only for encrypted files and
        /// throws if no handler is attached.
        /// </summary>
        private c_JCB needPassword;

        /// <summary>
        /// Для сведений о документе доступных напрямую через код
        /// </summary>
        private BuiltinDocumentProperties builtinProperties = new BuiltinDocumentProperties();
        /// <summary>
        /// Both collections are replaced with fresh instances each time ReadDocumentProperties
        /// runs, so references taken before c_UGX do not see the loaded values.
        /// </summary>
        private CustomDocumentProperties customProperties = new CustomDocumentProperties();

        /// <summary>
        /// Конструктор-1
        /// </summary>
        /// <param name="stream">Поток открытого документа</param>
        public Word97Reader(Stream stream) {
            // c_LE8 must be assigned before c_NE8, because c_NE8 builds TableLoadData from it.
            c_LE8 = new WordBinaryFile(stream, false);
            c_NE8();
        }

        /// <summary>
        /// Конструктор-2
        /// </summary>
        /// <param name="fileName">Имя открытого документа файловой системы</param>
        public Word97Reader(string fileName) {
            c_LE8 = new WordBinaryFile(fileName, false);
            c_NE8();
        }

        /// <summary>
        /// Adds and removes handlers without a lock. Each pass combines the delegate with the value
        /// last read, and CompareExchange stores the result only if the field still holds that
        /// value. If another thread changed the field in between, the loop retries with the newer
        /// delegate, so no concurrent change is lost.
        /// </summary>
        public event c_JCB NeedPassword {
            add {
                var handler = this.needPassword;
                c_JCB cache;
                do {
                    cache = handler;
                    var newValue = (c_JCB)Delegate.Combine(cache, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.needPassword, newValue, cache);
                } while (handler != cache);
            }

            remove {
                var handler = this.needPassword;
                c_JCB cache;
                do {
                    cache = handler;
                    var newValue = (c_JCB)Delegate.Remove(cache, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.needPassword, newValue, cache);
                } while (handler != cache);
            }
        }

        public DocumentPropertiesRecord c_Q5W {
            get { return c_PE8.c_VGX.c_Q5W; }
        }

        public MainSectionIterator c_QE8 {
            // c_NE8 always assigns a MainSectionIterator to c_RE8, so this cast holds for every
            // instance built by the constructors.
            get { return (MainSectionIterator)c_RE8; }
        }

        public int c_E27 {
            get { return c_QE8.c_B77 + 1; }
        }

        public c_T5A c_T5A {
            get { return sectionProperties; }
        }

        public BuiltinDocumentProperties c_F5W {
            get { return builtinProperties; }
        }

        public CustomDocumentProperties c_G5W {
            get { return customProperties; }
        }

        public MemoryStream c_M5W {
            get { return c_LE8.c_M5W; }
        }

        public byte[] c_L5W {
            get { return c_PE8.c_VGX.c_L5W; }
            set { c_PE8.c_VGX.c_L5W = value; }
        }

        public byte[] c_B6W {
            get { return c_PE8.c_VGX.c_B6W; }
            set { c_PE8.c_VGX.c_B6W = value; }
        }

        public MemoryStream c_O5W {
            get { return c_LE8.c_O5W; }
        }

        public c_KBB c_P5W {
            get { return c_PE8.c_VGX.c_P5W; }
        }

        public bool c_JAX {
            // Asks the footnote table whether the entry at index c_BCX minus c_KBX.Length is
            // auto-numbered. c_KCB.c_ZM8 uses this value, together with c_HAX, to route such
            // elements to c_KAX.
            get { return c_PE8.c_VGX.Footnotes.IsAutoNumbered(c_BCX - c_KBX.Length); }
        }

        public bool c_HAX {
            // Same lookup as c_JAX, but against the comment table, with the same index.
            get { return c_PE8.c_VGX.Comments.IsAutoNumbered(c_BCX - c_KBX.Length); }
        }

        public string c_U5W {
            get { return c_PE8.c_VGX.c_U5W; }
        }

        public string c_V5W {
            get { return c_PE8.c_VGX.c_V5W; }
        }

        public string c_W5W {
            get { return c_PE8.c_VGX.c_W5W; }
        }

        public string c_X5W {
            get { return c_PE8.c_VGX.c_X5W; }
        }

        public bool c_YTD {
            // The same flag that c_UGX tests to decide whether a password is needed.
            get { return c_PE8.FileInfo.c_T57; }
        }

        internal byte[] c_S5W {
            get { return c_PE8.c_VGX.DocumentOptions; }
            set { c_PE8.c_VGX.DocumentOptions = value; }
        }

        /// <summary>
        /// Requires c_UGX to have run. Each call builds a new story reader for the requested part
        /// and stores it in currentPart. Unknown story types return null and leave currentPart
        /// unchanged.
        /// </summary>
        public c_NBB c_SKX(StoryType part) {
            if (!headerRead) {
                throw new InvalidOperationException("Call ReadDocumentHeader() before this method");
            }
            switch (part) {
                case StoryType.B:
                    return currentPart = new FootnoteStoryReader(this);
                case StoryType.C:
                    return currentPart = new HeaderStoryReader(this);
                case StoryType.E:
                    return currentPart = new CommentStoryReader(this);
                case StoryType.D:
                    return currentPart = new EndnoteStoryReader(this);
                case StoryType.F:
                    return currentPart = new TextBoxStoryReader(this);
                case StoryType.G:
                    return currentPart = new HeaderTextBoxStoryReader(this);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The order of steps matters. The file info is read from the main stream first, because it
        /// selects the table stream and tells whether the file is encrypted. Decryption replaces
        /// the streams before any table data is parsed. Fonts and styles, tables, section
        /// properties and document properties are read after that, and the section iterator is
        /// prepared last.
        /// </summary>
        public void c_UGX() {
            if (headerRead) {
                throw new InvalidOperationException("Method ReadDocumentHeader() already called!");
            }
            headerRead = true;
            c_PE8.FileInfo.c_TYB(c_LE8.c_D57);
            if (c_PE8.FileInfo.c_Y47) {
                // A file flagged with c_Y47 is rejected here, before the table stream is selected
                // or any table data is read.
                throw new NotImplementedException("Complex format is not supported");
            }
            c_LE8.SelectTableStream(c_PE8.FileInfo.c_TE8);
            if (c_PE8.FileInfo.c_T57) {
                // With no handler attached there is no way to get a password, so the encrypted
                // document cannot be opened.
                if (needPassword == null) {
                    throw new ArgumentException("Document is encrypted, password is needed to open the document");
                }
                string password = needPassword();
                DocRc4Encryption decryptor = new DocRc4Encryption(c_LE8.c_C57, c_LE8.c_D57, c_LE8.c_ZCG, c_PE8.FileInfo);
                bool passwordValid = decryptor.CheckPassword(password);
                if (passwordValid) {
                    decryptor.Decrypt();
                    // From here on the reader works only on the decrypted streams, so every later
                    // step reads plain data.
                    c_LE8.ReplaceStreams(decryptor.c_D57, decryptor.c_C57, decryptor.c_ZCG);
                } else {
                    throw new Exception("Specified password is incorrect!");
                }
            }
            c_PE8.c_VGX.c_TYB(c_LE8.c_C57);
            c_WE8();
            ReadFontsAndStyles();
            c_PE8.Tables.c_TYB(c_LE8.c_D57);
            c_YE8();
            c_ZE8();
            UpdateSectionProperties();
            ReadDocumentProperties();
            // c_QWW is created only when c_WC6 is non-zero; when it is zero, c_QWW is not assigned
            // here.
            if (c_PE8.FileInfo.c_WC6 != 0) {
                c_QWW = new c_D8A(c_LE8.c_C57, c_LE8.c_D57, c_PE8.FileInfo.c_VC6, c_PE8.FileInfo.c_WC6);
            }
            c_RE8.c_N77();
            // Leaves the main stream at RangeStart, where element reading starts.
            c_LE8.c_D57.Position = c_RE8.RangeStart;
        }

        /// <summary>
        /// Any failure in the COM path, including a nonzero result from c_JXV, clears all three
        /// dictionaries and rebuilds them from the raw property streams. The storage object is
        /// released after either path.
        /// </summary>
        private void ReadDocumentProperties() {
            IPropertySetStorage storage = null;
            try {
                int result = NativePropertyStorage.c_JXV(c_LE8.c_DVA.c_O2V, 0u, out storage);
                if (result != 0) {
                    throw new ExternalException("Cannot create Storage properties stream", result);
                }
                Guid summaryId = new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9");
                Guid documentSummaryId = new Guid("D5CDD502-2E9C-101B-9397-08002B2CF9AE");
                Guid customId = new Guid("D5CDD505-2E9C-101B-9397-08002B2CF9AE");
                // Fresh collections are created so that properties read by an earlier call cannot
                // remain.
                builtinProperties = new BuiltinDocumentProperties();
                customProperties = new CustomDocumentProperties();
                ReadPropertySet(storage, summaryId, builtinProperties.c_D11, PropertyType.Summary);
                ReadPropertySet(storage, documentSummaryId, builtinProperties.c_YV1, PropertyType.DocumentSummary);
                ReadPropertySet(storage, customId, customProperties.c_F9X, PropertyType.Custom);
            } catch {
                builtinProperties.c_YV1.Clear();
                builtinProperties.c_D11.Clear();
                customProperties.c_F9X.Clear();
                ReadPropertyStreams();
            }
            if (storage != null) {
                Marshal.ReleaseComObject(storage);
            }
        }

        /// <summary>
        /// Reads one property set into target. A nonzero result from opening the set returns with
        /// nothing added. Otherwise property ID 1 is read first to pick propertyEncoding, then
        /// properties are fetched one at a time until the enumerator returns none. Built-in entries
        /// without a name get their identity from the matching map method. Values that convert to
        /// null are dropped. Keys are the name for custom sets, the mapped value for the summary
        /// set, and, in the document-summary set, the mapped value for Company, Category and
        /// Manager but the raw ID for everything else. A failure, including a duplicate key from
        /// Add, clears all dictionaries and falls back to the raw streams.
        /// </summary>
        private void ReadPropertySet(IPropertySetStorage storage, Guid formatId, IDictionary target, PropertyType propertyType) {
            IPropertyStorage propertyStorage = null;
            IEnumSTATPROPSTG enumerator = null;
            try {
                try {
                    int result = storage.c_FBG(ref formatId, StorageMode.G, out propertyStorage);
                    // Both this result and any other nonzero result leave the set unread and
                    // target unchanged.
                    if (result == unchecked((int)0x80030002)) {
                        return;
                    }
                    if (result != 0) {
                        return;
                    }
                    c_LUA[] codePageSpec = new c_LUA[1];
                    codePageSpec[0].c_G0V = new IntPtr(1);
                    codePageSpec[0].c_E0V = new IntPtr(1);
                    PropVariant[] codePageValue = new PropVariant[1];
                    propertyStorage.c_ZYV(1u, codePageSpec, codePageValue);
                    PropVariant variant = codePageValue[0];
                    // Encoding.GetEncoding throws for an unknown code page, which sends control to
                    // the fallback below.
                    propertyEncoding = Encoding.GetEncoding(variant.IntValue);
                    propertyStorage.c_NZV(out enumerator);
                    while (true) {
                        int fetched;
                        STATPROPSTG[] stat = new STATPROPSTG[1];
                        enumerator.c_S(1, stat, out fetched);
                        // A fetch count of zero means the enumeration is finished.
                        if (fetched == 0) {
                            return;
                        }
                        int id = (int)stat[0].c_E0V;
                        c_LUA[] spec = new c_LUA[1];
                        spec[0].c_G0V = new IntPtr(1);
                        spec[0].c_E0V = new IntPtr(id);
                        PropVariant[] values = new PropVariant[1];
                        propertyStorage.c_ZYV(1u, spec, values);
                        string name = stat[0].c_D0V;
                        object value = null;
                        variant = values[0];
                        // In the built-in sets, ID 10 holds a time value and is scaled down into
                        // minutes. For example, 1,200,000,000 becomes 2.0. Only the low 32 bits in
                        // IntValue are read.
                        if (id == 10 && propertyType != PropertyType.Custom) {
                            value = variant.IntValue / 600000000f;
                        } else {
                            value = ConvertPropertyValue(variant);
                        }
                        DocumentProperty property = null;
                        // A null name marks a built-in property known only by its ID.
                        if (propertyType == PropertyType.DocumentSummary && name == null) {
                            property = new DocumentProperty(MapDocumentSummaryProperty(id), value);
                        } else if (propertyType == PropertyType.Summary && name == null) {
                            property = new DocumentProperty(MapSummaryProperty(id), value);
                        } else {
                            property = new DocumentProperty(name, value, DocumentProperty.GetStoredType(value));
                        }
                        if (value != null) {
                            if (propertyType == PropertyType.Custom) {
                                target.Add(name, property);
                            } else if (propertyType == PropertyType.Summary) {
                                target.Add((int)MapSummaryProperty(id), property);
                            } else if (property.c_QX1 == BuiltInProperty.Company || property.c_QX1 == BuiltInProperty.Category || property.c_QX1 == BuiltInProperty.Manager) {
                                target.Add((int)MapDocumentSummaryProperty(id), property);
                            } else {
                                target.Add(id, property);
                            }
                        }
                    }
                } catch {
                    builtinProperties.c_YV1.Clear();
                    builtinProperties.c_D11.Clear();
                    customProperties.c_F9X.Clear();
                    ReadPropertyStreams();
                }
            } finally {
                if (propertyStorage != null) {
                    Marshal.ReleaseComObject(propertyStorage);
                }
                if (enumerator != null) {
                    Marshal.ReleaseComObject(enumerator);
                }
            }
        }

        /// <summary>
        /// Converts a summary-set property ID to its BuiltInProperty value. IDs without a case are
        /// cast unchanged, so an unknown ID becomes a BuiltInProperty of the same number.
        /// </summary>
        private BuiltInProperty MapSummaryProperty(int id) {
            switch ((SummaryInformationPropertyId)id) {
                case SummaryInformationPropertyId.R:
                    return BuiltInProperty.ApplicationName;
                case SummaryInformationPropertyId.C:
                    return BuiltInProperty.Author;
                case SummaryInformationPropertyId.P:
                    return BuiltInProperty.CharCount;
                case SummaryInformationPropertyId.E:
                    return BuiltInProperty.Comments;
                case SummaryInformationPropertyId.M:
                    return BuiltInProperty.CreationDate;
                case SummaryInformationPropertyId.S:
                    return BuiltInProperty.Security;
                case SummaryInformationPropertyId.J:
                    return BuiltInProperty.EditTime;
                case SummaryInformationPropertyId.D:
                    return BuiltInProperty.Keywords;
                case SummaryInformationPropertyId.G:
                    return BuiltInProperty.LastAuthor;
                case SummaryInformationPropertyId.K:
                    return BuiltInProperty.LastPrinted;
                case SummaryInformationPropertyId.L:
                    return BuiltInProperty.LastSaveDate;
                case SummaryInformationPropertyId.N:
                    return BuiltInProperty.PageCount;
                case SummaryInformationPropertyId.H:
                    return BuiltInProperty.RevisionNumber;
                case SummaryInformationPropertyId.B:
                    return BuiltInProperty.Subject;
                case SummaryInformationPropertyId.F:
                    return BuiltInProperty.Template;
                case SummaryInformationPropertyId.Q:
                    return BuiltInProperty.Thumbnail;
                case SummaryInformationPropertyId.A:
                    return BuiltInProperty.Title;
                case SummaryInformationPropertyId.O:
                    return BuiltInProperty.WordCount;
                default:
                    return (BuiltInProperty)id;
            }
        }

        /// <summary>
        /// Converts a document-summary property ID; for example, 14 maps to Manager and 15 to
        /// Company. IDs 0, 1 and 3, and anything above 17, are cast unchanged.
        /// </summary>
        private BuiltInProperty MapDocumentSummaryProperty(int id) {
            switch (id) {
                case 2:
                    return BuiltInProperty.Category;
                case 4:
                    return BuiltInProperty.ByteCount;
                case 5:
                    return BuiltInProperty.LineCount;
                case 6:
                    return BuiltInProperty.ParagraphCount;
                case 7:
                    return BuiltInProperty.SlideCount;
                case 8:
                    return BuiltInProperty.NoteCount;
                case 9:
                    return BuiltInProperty.HiddenCount;
                case 10:
                    return BuiltInProperty.MultimediaClipCount;
                case 11:
                    return BuiltInProperty.ScaleCrop;
                case 12:
                    return BuiltInProperty.HeadingPair;
                case 13:
                    return BuiltInProperty.DocParts;
                case 14:
                    return BuiltInProperty.Manager;
                case 15:
                    return BuiltInProperty.Company;
                case 16:
                    return BuiltInProperty.LinksDirty;
                case 17:
                    return BuiltInProperty.CharCount;
                default:
                    return (BuiltInProperty)id;
            }
        }

        /// <summary>
        /// Turns a PROPVARIANT into a managed value. A null result makes ReadPropertySet skip the
        /// property, and that is what happens for VT_R4, VT_CF and every type not listed.
        /// </summary>
        private object ConvertPropertyValue(PropVariant variant) {
            VarEnum type = (VarEnum)variant.VarType;
            switch (type) {
                case VarEnum.VT_I2:
                    return variant.ShortValue;
                case VarEnum.VT_I4:
                    return variant.IntValue;
                case VarEnum.VT_R4:
                    return null;
                case VarEnum.VT_R8:
                    return variant.DoubleValue;
                case VarEnum.VT_BOOL:
                    return variant.BoolValue;
                case VarEnum.VT_INT:
                    return variant.IntValue;
                case VarEnum.VT_LPSTR:
                    // ANSI strings are found by scanning for the zero terminator, then decoded
                    // with the code page chosen for the current set. A null pointer yields an
                    // empty string, so the property is kept.
                    if (variant.Pointer != IntPtr.Zero) {
                        int length = 0;
                        while (Marshal.ReadByte(variant.Pointer, length) != 0) {
                            length++;
                        }
                        byte[] text = new byte[length];
                        Marshal.Copy(variant.Pointer, text, 0, length);
                        return propertyEncoding.GetString(text);
                    }
                    return string.Empty;
                case VarEnum.VT_LPWSTR:
                    return Marshal.PtrToStringUni(variant.Pointer);
                case VarEnum.VT_FILETIME:
                    // DateTime.FromFileTime returns local time, so stored dates are shifted to the
                    // machine's time zone.
                    return DateTime.FromFileTime(variant.LongValue);
                case VarEnum.VT_BLOB:
                    // For a blob, IntValue holds the byte count and BlobData points to the data.
                    byte[] data = new byte[variant.IntValue];
                    Marshal.Copy(variant.BlobData, data, 0, data.Length);
                    return data;
                case VarEnum.VT_CF:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Fallback for when COM storage fails. Each property stream is parsed only when it was
        /// loaded and is not empty.
        /// </summary>
        private void ReadPropertyStreams() {
            c_LE8.ReadSummaryInformation();
            if (c_LE8.c_UA8 != null && c_LE8.c_UA8.Length > 0L) {
                PropertySetStream summaryStream = new PropertySetStream(c_LE8.c_UA8);
                ReadPropertySets(summaryStream);
            }
            c_LE8.ReadDocumentSummaryInformation();
            if (c_LE8.c_VA8 != null && c_LE8.c_VA8.Length > 0L) {
                PropertySetStream documentSummaryStream = new PropertySetStream(c_LE8.c_VA8);
                ReadPropertySets(documentSummaryStream);
            }
        }

        /// <summary>
        /// Sends each section to the matching dictionary by its format ID and ignores sections with
        /// other IDs. Summary sections use primary IDs and are keyed by ID, document-summary
        /// sections are keyed by ID without primary IDs, and custom sections are keyed by name.
        /// </summary>
        private void ReadPropertySets(PropertySetStream propertyStream) {
            Guid summaryId = new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9");
            Guid documentSummaryId = new Guid("D5CDD502-2E9C-101B-9397-08002B2CF9AE");
            Guid customId = new Guid("D5CDD505-2E9C-101B-9397-08002B2CF9AE");
            List<PropertySection> sections = propertyStream.c_JDW;
            for (int i = 0, count = sections.Count; i < count; i++) {
                PropertySection section = sections[i];
                if (section.c_QZB == summaryId) {
                    ReadPropertySection(section, builtinProperties.c_D11, true, true);
                } else if (section.c_QZB == documentSummaryId) {
                    ReadPropertySection(section, builtinProperties.c_YV1, false, true);
                } else if (section.c_QZB == customId) {
                    ReadPropertySection(section, customProperties.c_F9X, true, false);
                }
            }
        }

        /// <summary>
        /// Adds each entry with a non-null value to target through the indexer, so a repeated key
        /// keeps the later property. A link entry (c_U5V) attaches its data to the property whose
        /// ID is c_V5V. That lookup goes through propertiesById, which exists only when keyById is
        /// false and holds only entries that came earlier in the section.
        /// </summary>
        private void ReadPropertySection(PropertySection section, IDictionary target, bool usePrimaryIds, bool keyById) {
            Dictionary<int, DocumentProperty> propertiesById = null;
            if (!keyById) {
                propertiesById = new Dictionary<int, DocumentProperty>();
            }
            List<TypedPropertyValue> entries = section.c_SMG;
            for (int i = 0, count = entries.Count; i < count; i++) {
                TypedPropertyValue entry = entries[i];
                if (entry.c_U5V) {
                    int ownerId = entry.c_V5V;
                    DocumentProperty owner = propertiesById[ownerId];
                    owner.SetLinkSource(entry);
                } else {
                    DocumentProperty property = new DocumentProperty((IDocumentProperty)entry, usePrimaryIds);
                    object key = keyById ? (object)(int)property.c_QX1 : property.Name;
                    if (!keyById) {
                        propertiesById.Add(entry.c_QZB, property);
                    }
                    if (property.Value != null) {
                        target[key] = property;
                    }
                }
            }
        }

        /// <summary>
        /// Only adds the header guard; the element reading itself is done by the base class.
        /// </summary>
        public override ReaderElementType c_W9W() {
            if (!headerRead) {
                throw new InvalidOperationException("Call ReadDocumentHeader() before this method");
            }
            ReaderElementType elementType = base.c_W9W();
            return elementType;
        }

        public void c_OAX() {
            c_LE8.Close();
        }

        public override FieldCharacter c_WEX() {
            // Both this method and c_ADX compute a position from the current section's RangeStart
            // with c_BG8, then look up the entry for the current story c_Z1M at that position.
            int position = c_BG8(c_QE8.RangeStart, 1);
            return c_PE8.c_VGX.FieldTables.GetFieldCharacter(c_Z1M, position);
        }

        public override FileShapeAddress c_ADX() {
            int position = c_BG8(c_QE8.RangeStart, 1);
            return c_PE8.c_VGX.ExistingTextBoxes.GetShapeAnchor(c_Z1M, position);
        }

        /// <summary>
        /// The current story reader is advanced first, then the main reader.
        /// </summary>
        public override void c_DG8() {
            if (currentPart != null) {
                (currentPart as Word97ReaderBase).c_DG8();
            }
            base.c_DG8();
        }

        /// <summary>
        /// Calls c_DG8, not c_LKX, on the current story reader before running the base c_LKX.
        /// </summary>
        public override void c_LKX() {
            if (currentPart != null) {
                (currentPart as Word97ReaderBase).c_DG8();
            }
            base.c_LKX();
        }

        /// <summary>
        /// Shared setup for both constructors. It starts a new section property set, builds the
        /// table data from the opened file and the section iterator over its tables, and starts in
        /// story A with both counters at zero.
        /// </summary>
        protected override void c_NE8() {
            sectionProperties = new c_T5A();
            base.c_NE8();
            c_PE8 = new TableLoadData(c_LE8);
            c_RE8 = new MainSectionIterator(c_PE8.Tables);
            c_Z1M = StoryType.A;
            c_EG8 = 0;
            c_FG8 = 0;
        }

        protected override void c_GG8(long position) {
            base.c_GG8(position);
            // Section properties are rebuilt only when the move actually crosses into a new
            // section.
            if (c_QE8.AdvanceSection(position)) {
                UpdateSectionProperties();
            }
        }

        /// <summary>
        /// Builds the properties of the current section, then copies two values from the document
        /// properties record, so each section carries them.
        /// </summary>
        private void UpdateSectionProperties() {
            sectionProperties = new c_T5A(c_QE8.CurrentSection);
            this.c_T5A.c_T5W = c_PE8.c_VGX.c_Q5W.c_T5W;
            this.c_T5A.c_KG1 = c_PE8.c_VGX.c_Q5W.c_KG1;
        }

        /// <summary>
        /// Loads the font table and style sheet from the parsed table data. The first loop places
        /// up to 15 styles at their own index with AddStyleAt and skips entries without a name. The
        /// second loop starts at c_MTW.c_D4W and appends the rest, adding an empty slot for each
        /// unnamed entry so later indexes stay aligned. Both loops copy the same style fields.
        /// </summary>
        private void ReadFontsAndStyles() {
            c_FDB info = c_PE8.c_VGX;
            StyleSheetInformation defaults = info.StyleSheetInfo;
            Ffn[] fonts = info.Fonts.Fonts;
            string[] fontNames = new string[fonts.Length];
            for (int i = 0, count = fontNames.Length; i < count; i++) {
                fontNames[i] = fonts[i].c_VUN;
                c_MTW.AddFont(fonts[i]);
            }
            c_MTW.ClearFonts();
            c_MTW.SetFontNames(fontNames);
            StyleDefinition[] styles = info.Styles;
            // Both bounds apply: a sheet with 10 styles stops at 10, and one with 40 stops at 15.
            for (int i = 0, count = styles.Length; i < 15 && i < count; i++) {
                StyleDefinition source = styles[i];
                // A character format whose font is 65535 (with c_P4W at 4095) uses the defaults;
                // all three font slots are taken from StyleSheetInfo.
                if (source.c_A16 != null && source.c_A16.c_QU5 == 65535 && source.c_P4W == 4095) {
                    source.c_A16.c_QU5 = defaults.DefaultFonts[0];
                    source.c_A16.c_U73 = defaults.DefaultFonts[1];
                    source.c_A16.c_V73 = defaults.DefaultFonts[2];
                }
                if (source.c_TWX != null) {
                    StyleSheetStyle style = c_MTW.AddStyleAt(i, source.c_TWX);
                    style.c_PMF = source.c_OQW;
                    style.c_R4W = source.c_P4W;
                    style.c_U4W = source.c_PZ6;
                    style.c_X4W = source.c_RZ6;
                    style.c_CGX = source.c_GYE == StyleKind.B;
                    style.c_M4W = source.c_SZ6;
                    style.c_L4W = source.c_L4W;
                    style.c_N4W = source.c_N4W;
                    style.c_GYE = source.c_GYE;
                    if (source.c_OZ6 == 3 && source.c_Y06 != null) {
                        // Only when c_OZ6 is 3 is c_Y06 copied into a new array, so the style does
                        // not share the source buffer.
                        style.c_O4W = new byte[source.c_Y06.Length];
                        Buffer.BlockCopy(source.c_Y06, 0, style.c_O4W, 0, source.c_Y06.Length);
                    }
                    ApplyStyleFormatting(style, source);
                }
            }
            for (int i = c_MTW.c_D4W, count = styles.Length; i < count; i++) {
                StyleDefinition source = styles[i];
                if (source.c_TWX == null) {
                    c_MTW.AddEmptySlot();
                } else {
                    StyleSheetStyle style = c_MTW.AddStyle(source.c_TWX, false);
                    style.c_PMF = source.c_OQW;
                    style.c_R4W = source.c_P4W;
                    style.c_U4W = source.c_PZ6;
                    style.c_X4W = source.c_RZ6;
                    style.c_M4W = source.c_SZ6;
                    style.c_L4W = source.c_L4W;
                    style.c_N4W = source.c_N4W;
                    style.c_CGX = source.c_GYE == StyleKind.B;
                    style.c_GYE = source.c_GYE;
                    if (source.c_OZ6 == 3 && source.c_Y06 != null) {
                        style.c_O4W = new byte[source.c_Y06.Length];
                        Buffer.BlockCopy(source.c_Y06, 0, style.c_O4W, 0, source.c_Y06.Length);
                    }
                    ApplyStyleFormatting(style, source);
                }
            }
            // The raw style data is dropped once copied; anything reading info.Styles or
            // info.StyleSheetInfo afterwards gets null, which is why this step runs only once.
            info.Styles = null;
            info.StyleSheetInfo = null;
        }

        /// <summary>
        /// A character format is always built, even when c_A16 is null. A paragraph format is added
        /// only when c_B16 exists.
        /// </summary>
        private void ApplyStyleFormatting(StyleSheetStyle style, StyleDefinition source) {
            c_G4A characterFormat = new c_G4A(source.c_A16, c_MTW);
            style.c_YG8(characterFormat);
            if (source.c_B16 != null) {
                ParagraphFormatCache paragraphFormat = new ParagraphFormatCache(source.c_B16);
                style.c_AH8(paragraphFormat);
            }
        }

        /// <summary>
        /// Copies the whole stream into memory and then puts the source position back where it was.
        /// Any failure, such as a stream that cannot seek or report its length, is rethrown as
        /// ArgumentException.
        /// </summary>
        private MemoryStream CopyToMemoryStream(Stream source) {
            try {
                byte[] data = new byte[source.Length];
                long position = source.Position;
                source.Position = 0L;
                source.Read(data, 0, data.Length);
                source.Position = position;
                return new MemoryStream(data);
            } catch {
                throw new ArgumentException("Cannot read data from stream ");
            }
        }

        public void Dispose() {
        }
    }
}
