// Written from its callers in 048, 049 and 113 (no part holds them): the document's built-in and custom
// properties (the summary and document summary property sets of a .doc, docProps/core.xml and app.xml of a .docx),
// one property, the document variables, the document options wrapper, and the author data of a comment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.Word.DataFile;

namespace ComponentPro.Word
{
    /// <summary>The built-in properties whose values can be set by code (BuiltInProperty's ids).</summary>
    public enum BuiltinDocumentPropertyCode
    {
        PageCount = 14,
        WordCount = 15,
        CharacterCount = 16
    }

    /// <summary>
    /// The document's built-in properties: the summary set (c_D11) and the document summary set (c_YV1), each
    /// holding DocumentProperty values by their BuiltInProperty id.
    /// </summary>
    public partial class BuiltinDocumentProperties
    {
        private Dictionary<int, DocumentProperty> summary = new Dictionary<int, DocumentProperty>();
        private Dictionary<int, DocumentProperty> documentSummary = new Dictionary<int, DocumentProperty>();

        public BuiltinDocumentProperties()
        {
        }

        internal Dictionary<int, DocumentProperty> c_D11
        {
            get { return summary; }
        }

        internal Dictionary<int, DocumentProperty> c_YV1
        {
            get { return documentSummary; }
        }

        private Dictionary<int, DocumentProperty> SetOf(BuiltInProperty id)
        {
            return (int)id < (int)BuiltInProperty.Category ? summary : documentSummary;
        }

        private object Get(BuiltInProperty id)
        {
            DocumentProperty property;
            if (SetOf(id).TryGetValue((int)id, out property))
                return property.Value;
            // A .doc reader keys some document summary entries by their property set id; they are found by the
            // property they are.
            foreach (DocumentProperty entry in SetOf(id).Values)
                if (entry.c_QX1 == id)
                    return entry.Value;
            return null;
        }

        private void Set(BuiltInProperty id, object value)
        {
            // An entry a reader keyed by its property set id gives way to the new one.
            foreach (KeyValuePair<int, DocumentProperty> entry in new List<KeyValuePair<int, DocumentProperty>>(SetOf(id)))
                if (entry.Key != (int)id && entry.Value.c_QX1 == id)
                    SetOf(id).Remove(entry.Key);
            // The getters' "not given" (int.MinValue, TimeSpan.MinValue, DateTime.MinValue), as readers copy it, stores nothing.
            if (value == null || int.MinValue.Equals(value) || TimeSpan.MinValue.Equals(value) || DateTime.MinValue.Equals(value))
                SetOf(id).Remove((int)id);
            else
                SetOf(id)[(int)id] = new DocumentProperty(id, value);
        }

        private string GetString(BuiltInProperty id)
        {
            object value = Get(id);
            return value == null ? null : value.ToString();
        }

        private int GetInt(BuiltInProperty id)
        {
            object value = Get(id);
            return value == null ? int.MinValue : Convert.ToInt32(value);
        }

        private DateTime GetDate(BuiltInProperty id)
        {
            object value = Get(id);
            return value is DateTime ? (DateTime)value : DateTime.MinValue;
        }

        public string Title { get { return GetString(BuiltInProperty.Title); } set { Set(BuiltInProperty.Title, value); } }
        public string Subject { get { return GetString(BuiltInProperty.Subject); } set { Set(BuiltInProperty.Subject, value); } }
        public string Author { get { return GetString(BuiltInProperty.Author); } set { Set(BuiltInProperty.Author, value); } }
        public string Keywords { get { return GetString(BuiltInProperty.Keywords); } set { Set(BuiltInProperty.Keywords, value); } }
        public string Comments { get { return GetString(BuiltInProperty.Comments); } set { Set(BuiltInProperty.Comments, value); } }
        public string Template { get { return GetString(BuiltInProperty.Template); } set { Set(BuiltInProperty.Template, value); } }
        public string LastAuthor { get { return GetString(BuiltInProperty.LastAuthor); } set { Set(BuiltInProperty.LastAuthor, value); } }
        public string RevisionNumber { get { return GetString(BuiltInProperty.RevisionNumber); } set { Set(BuiltInProperty.RevisionNumber, value); } }
        public string ApplicationName { get { return GetString(BuiltInProperty.ApplicationName); } set { Set(BuiltInProperty.ApplicationName, value); } }
        public string Category { get { return GetString(BuiltInProperty.Category); } set { Set(BuiltInProperty.Category, value); } }
        public string Manager { get { return GetString(BuiltInProperty.Manager); } set { Set(BuiltInProperty.Manager, value); } }
        public string Company { get { return GetString(BuiltInProperty.Company); } set { Set(BuiltInProperty.Company, value); } }

        /// <summary>The time spent editing (TimeSpan.MinValue: not given).</summary>
        public TimeSpan TotalEditingTime
        {
            get
            {
                object value = Get(BuiltInProperty.EditTime);
                // A .doc's summary information stores the time as a FILETIME, which its reader (Word97Reader) hands on as
                // the DateTime of that many 100 ns ticks.
                if (value is DateTime)
                    return TimeSpan.FromTicks(((DateTime)value).ToFileTime());
                return value is TimeSpan ? (TimeSpan)value : value == null ? TimeSpan.MinValue : TimeSpan.FromMinutes(Convert.ToDouble(value));
            }
            set { Set(BuiltInProperty.EditTime, value); }
        }

        public DateTime LastPrinted { get { return GetDate(BuiltInProperty.LastPrinted); } set { Set(BuiltInProperty.LastPrinted, value); } }
        public DateTime CreateDate { get { return GetDate(BuiltInProperty.CreationDate); } set { Set(BuiltInProperty.CreationDate, value); } }
        public DateTime LastSaveDate { get { return GetDate(BuiltInProperty.LastSaveDate); } set { Set(BuiltInProperty.LastSaveDate, value); } }

        // The counts read int.MinValue while they are not given.
        public int PageCount { get { return GetInt(BuiltInProperty.PageCount); } set { Set(BuiltInProperty.PageCount, value); } }
        public int WordCount { get { return GetInt(BuiltInProperty.WordCount); } set { Set(BuiltInProperty.WordCount, value); } }
        public int CharCount { get { return GetInt(BuiltInProperty.CharCount); } set { Set(BuiltInProperty.CharCount, value); } }
        public int DocSecurity { get { return GetInt(BuiltInProperty.Security); } set { Set(BuiltInProperty.Security, value); } }
        public int BytesCount { get { return GetInt(BuiltInProperty.ByteCount); } set { Set(BuiltInProperty.ByteCount, value); } }
        public int LinesCount { get { return GetInt(BuiltInProperty.LineCount); } set { Set(BuiltInProperty.LineCount, value); } }
        public int ParagraphCount { get { return GetInt(BuiltInProperty.ParagraphCount); } set { Set(BuiltInProperty.ParagraphCount, value); } }
        public int SlideCount { get { return GetInt(BuiltInProperty.SlideCount); } set { Set(BuiltInProperty.SlideCount, value); } }
        public int NoteCount { get { return GetInt(BuiltInProperty.NoteCount); } set { Set(BuiltInProperty.NoteCount, value); } }
        public int HiddenCount { get { return GetInt(BuiltInProperty.HiddenCount); } set { Set(BuiltInProperty.HiddenCount, value); } }

        /// <summary>The document's thumbnail as stored.</summary>
        public object Thumbnail { get { return Get(BuiltInProperty.Thumbnail); } set { Set(BuiltInProperty.Thumbnail, value); } }

        public void SetPropertyValue(BuiltinDocumentPropertyCode code, object value)
        {
            Set((BuiltInProperty)(int)code, value);
        }

        /// <summary>Sets a summary property by its property set id.</summary>
        internal void SetSummaryProperty(SummaryInformationPropertyId id, int value)
        {
            Set((BuiltInProperty)(int)id, value);
        }

        public BuiltinDocumentProperties Clone()
        {
            BuiltinDocumentProperties clone = new BuiltinDocumentProperties();
            foreach (KeyValuePair<int, DocumentProperty> entry in summary)
                clone.summary.Add(entry.Key, entry.Value.Clone());
            foreach (KeyValuePair<int, DocumentProperty> entry in documentSummary)
                clone.documentSummary.Add(entry.Key, entry.Value.Clone());
            return clone;
        }
    }

    /// <summary>The document's custom properties, by name.</summary>
    public partial class CustomDocumentProperties
    {
        private Dictionary<string, DocumentProperty> properties = new Dictionary<string, DocumentProperty>();

        public CustomDocumentProperties()
        {
        }

        internal Dictionary<string, DocumentProperty> c_F9X
        {
            get { return properties; }
        }

        internal Dictionary<string, DocumentProperty> PropertyTable
        {
            get { return properties; }
        }

        public int Count
        {
            get { return properties.Count; }
        }

        public DocumentProperty this[string name]
        {
            get
            {
                DocumentProperty property;
                return properties.TryGetValue(name, out property) ? property : null;
            }
        }

        /// <summary>Adds a property, or gives an existing one a new value.</summary>
        public DocumentProperty Add(string name, object value)
        {
            DocumentProperty property = new DocumentProperty(name, value);
            properties[name] = property;
            return property;
        }

        public CustomDocumentProperties Clone()
        {
            CustomDocumentProperties clone = new CustomDocumentProperties();
            foreach (KeyValuePair<string, DocumentProperty> entry in properties)
                clone.properties.Add(entry.Key, entry.Value.Clone());
            return clone;
        }
    }

    /// <summary>
    /// One document property: a built-in one (its BuiltInProperty id) or a custom one (its name), its value and the
    /// type the property sets store the value as (VariantType, the VARENUM codes).
    /// </summary>
    public partial class DocumentProperty
    {
        private string name;
        private BuiltInProperty id;
        private object value;
        private VariantType type;
        /// <summary>The name of the bookmark a linked custom property takes its value from.</summary>
        internal string c_YX1;

        internal DocumentProperty(BuiltInProperty id, object value)
        {
            this.id = id;
            this.value = value;
            type = GetStoredType(value);
        }

        public DocumentProperty(string name, object value) : this(name, value, GetStoredType(value))
        {
        }

        internal DocumentProperty(string name, object value, VariantType type)
        {
            this.name = name;
            this.value = value;
            this.type = type;
        }

        /// <summary>A property read from a property set entry: its name if it has one, and its id (as the summary and
        /// custom sets give it when usePrimaryIds, else a document summary id, which BuiltInProperty holds as 998 + it).</summary>
        internal DocumentProperty(IDocumentProperty entry, bool usePrimaryIds)
        {
            TypedPropertyValue property = (TypedPropertyValue)entry;
            value = property.c_GBC;
            type = property.VariantType;
            id = (BuiltInProperty)(usePrimaryIds ? property.c_QZB : property.c_QZB + 998);
            name = property.c_OZ;
            if (type == VariantType.L && value is double && id == BuiltInProperty.EditTime)
                value = TimeSpan.FromMinutes((double)value);
        }

        public string Name
        {
            get { return name ?? id.ToString(); }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; type = GetStoredType(value); }
        }

        internal BuiltInProperty c_QX1
        {
            get { return id; }
        }

        internal VariantType c_LU
        {
            get { return type; }
            set { type = value; }
        }

        internal int c_H5V
        {
            get { return Convert.ToInt32(value); }
        }

        internal int c_ZAQ
        {
            get { return Convert.ToInt32(value); }
        }

        internal double c_S5V
        {
            get { return Convert.ToDouble(value); }
        }

        internal bool c_BBQ
        {
            get { return Convert.ToBoolean(value); }
        }

        internal string c_VSG
        {
            get { return value == null ? null : value.ToString(); }
        }

        internal DateTime c_P5V
        {
            get { return ToDateTime(); }
        }

        public DateTime ToDateTime()
        {
            return Convert.ToDateTime(value);
        }

        /// <summary>The type a value is stored as: 4-byte integer, double (a time span as its minutes, as FillEntry writes it), bool, date or (by default) a string.</summary>
        internal static VariantType GetStoredType(object value)
        {
            if (value is int || value is short || value is byte)
                return VariantType.C;
            if (value is double || value is float || value is TimeSpan)
                return VariantType.L;
            if (value is bool)
                return VariantType.A;
            if (value is DateTime)
                return VariantType.H;
            if (value is byte[])
                return VariantType.J;
            return VariantType.F;
        }

        /// <summary>A link entry that follows the property: the name of its source.</summary>
        internal void SetLinkSource(TypedPropertyValue entry)
        {
            c_YX1 = entry.c_GBC as string;
        }

        /// <summary>Fills a property set entry with the property's id and value: a custom (named) property takes
        /// entryId, a built-in one its own id in its set (a document summary one BuiltInProperty - 998).</summary>
        internal void FillEntry(TypedPropertyValue entry, int entryId)
        {
            entry.c_QZB = name != null ? entryId : (int)id < (int)BuiltInProperty.Category ? (int)id : (int)id - 998;
            entry.c_TMG(value is TimeSpan ? (object)((TimeSpan)value).TotalMinutes : value, type);
            if (name != null)
                entry.c_OZ = name;
        }

        internal DocumentProperty Clone()
        {
            return (DocumentProperty)MemberwiseClone();
        }
    }

    /// <summary>The document's variables (name and value), as DOCVARIABLE fields read them.</summary>
    public partial class DocVariables
    {
        private Dictionary<string, string> variables = new Dictionary<string, string>();

        public DocVariables()
        {
        }

        public int Count
        {
            get { return variables.Count; }
        }

        public Dictionary<string, string> Variables
        {
            get { return variables; }
        }

        internal Dictionary<string, string> VariableTable
        {
            get { return variables; }
        }

        internal Dictionary<string, string> c_FTD
        {
            get { return variables; }
        }

        public string this[string name]
        {
            get
            {
                string value;
                return variables.TryGetValue(name, out value) ? value : null;
            }
            set { variables[name] = value; }
        }

        /// <summary>Reads the variables from their .doc form (as GetStwUserBytes writes it); other bytes leave them as they are.</summary>
        internal void ReadVariables(byte[] data)
        {
            if (data == null || data.Length < 6 || data[0] != 0xFF || data[1] != 0xFF)
                return;
            int count = data[2] | (data[3] << 8);
            int offset = 6;
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = ReadString(data, ref offset);
            for (int i = 0; i < count; i++)
            {
                string value = ReadString(data, ref offset);
                if (names[i] == null || value == null)
                    return;
                variables[names[i]] = value;
            }
        }

        private static string ReadString(byte[] data, ref int offset)
        {
            if (offset + 2 > data.Length)
                return null;
            int length = data[offset] | (data[offset + 1] << 8);
            offset += 2;
            if (offset + length * 2 > data.Length)
                return null;
            string text = Encoding.Unicode.GetString(data, offset, length * 2);
            offset += length * 2;
            return text;
        }

        /// <summary>
        /// The variables as a .doc stores them (StwUser): an extended string table of the names (0xFFFF, count,
        /// no extra data, each name with its UTF-16 length), then each value with its length.
        /// </summary>
        internal byte[] GetStwUserBytes()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.Unicode);
            writer.Write((ushort)0xFFFF);
            writer.Write((ushort)variables.Count);
            writer.Write((ushort)0);
            foreach (string name in variables.Keys)
            {
                writer.Write((ushort)name.Length);
                writer.Write(Encoding.Unicode.GetBytes(name));
            }
            foreach (string value in variables.Values)
            {
                string text = value ?? string.Empty;
                writer.Write((ushort)text.Length);
                writer.Write(Encoding.Unicode.GetBytes(text));
            }
            writer.Flush();
            return stream.ToArray();
        }
    }

    /// <summary>The document options (the .doc DOP) seen as document properties, and the Word version that wrote it.</summary>
    public partial class DocumentProperties
    {
        private readonly DocumentPropertiesRecord options;
        private DocumentVersion version = DocumentVersion.Word2007;

        internal DocumentProperties(DocumentPropertiesRecord options)
        {
            this.options = options;
        }

        /// <summary>The version of Word the document was read from.</summary>
        public DocumentVersion Version
        {
            get { return version; }
        }

        internal void c_HJX(DocumentVersion readVersion)
        {
            version = readVersion;
        }
    }

    /// <summary>The author data of a comment: author, initials, the commented span and the comment's identifier.</summary>
    public partial class CommentFormat
    {
        private static int lastId;

        public string User;
        public string UserInitials;
        /// <summary>How far the commented text starts before the comment mark, and ends after it.</summary>
        internal int c_H7W;
        internal int c_J7W;
        /// <summary>The character positions where the commented text starts and ends.</summary>
        internal int c_WJX;
        internal int c_FCC;
        /// <summary>The comment's identifier (-1: none yet; AssignUniqueId gives one).</summary>
        internal int c_K7W = -1;

        internal int Id
        {
            get { return c_K7W; }
        }

        /// <summary>Gives the comment an identifier no other comment has.</summary>
        internal void AssignUniqueId()
        {
            c_K7W = System.Threading.Interlocked.Increment(ref lastId);
        }
    }
}

/// <summary>The ids of the summary information property set (PIDSI), as the .doc and XML readers name them.</summary>
internal enum SummaryInformationPropertyId
{
    A = 2,
    B = 3,
    C = 4,
    D = 5,
    E = 6,
    F = 7,
    G = 8,
    H = 9,
    J = 10,
    K = 11,
    M = 12,
    L = 13,
    N = 14,
    O = 15,
    P = 16,
    Q = 17,
    R = 18,
    S = 19
}
