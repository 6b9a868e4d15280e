/*
 * Converts XML read from an XmlReader back into a tree of SerializableNode objects and
 * collections, and offers typed attribute readers that node code calls through INodeReader.
 * Deserialize moves to the first element and reads it with ReadNode. ReadNode reads the element's
 * attributes, then offers each child element first to c_K1A.ReadStoreElement and then to c_JU1,
 * and skips the child if neither consumes it. Nested nodes and collections are read recursively
 * through ReadObject and ReadCollection, all advancing the one shared reader. Cross-references are
 * resolved only after the whole tree has been read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Default deserialization helper class.
    /// </summary>
    partial class DefaultXmlDeserializer : INodeReader, INodeReaderInternal
    {
        #region Private Fields

        /// <summary>
        /// The single cursor shared by every method: the attribute readers work on whatever element
        /// it is on, and ReadNode, ReadCollection and ReadBase64 move it past what they consume.
        /// </summary>
        XmlReader reader;
        XmlValueConverter valueConverter = new XmlValueConverter();

        #endregion

        #region Constructor

        public DefaultXmlDeserializer(XmlReader xmlReader)
        {
            reader = xmlReader;
        }

        #endregion

        #region Methods

        public void Deserialize(SerializableNode node)
        {
            // Skips anything before the root element, such as an XML declaration or whitespace, so
            // ReadNode starts on an element.
            while (reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }

            ReadNode(node);
            // Runs only after the whole tree is read, so the ref ids recorded anywhere in the
            // document are all in place before references are resolved.
            node.c_K1A.ResolveReferences(node);
        }
        public bool HasAttribute(string name)
        {
            return (reader.GetAttribute(name) != null);
        }
        public string ReadString(string name)
        {
            return reader.GetAttribute(name);
        }
        /// <summary>
        /// Absent attributes are not defaulted: the null from GetAttribute is passed straight to
        /// XmlConvert, so check HasAttribute first when a value is optional.
        /// </summary>
        public int ReadInt32(string name)
        {
            return XmlConvert.ToInt32(reader.GetAttribute(name));
        }
        public short ReadInt16(string name)
        {
            return XmlConvert.ToInt16(reader.GetAttribute(name));
        }
        public double ReadDouble(string name)
        {
            return XmlConvert.ToDouble(reader.GetAttribute(name));
        }
        public float ReadSingle(string name)
        {
            return XmlConvert.ToSingle(reader.GetAttribute(name));
        }
        public bool ReadBoolean(string name)
        {
            String text = reader.GetAttribute(name);
            return XmlConvert.ToBoolean(text);
        }
        public byte ReadByte(string name)
        {
            String text = reader.GetAttribute(name);
            return XmlConvert.ToByte(text);
        }
        public Enum ReadEnum(string name, Type type)
        {
            string text = reader.GetAttribute(name);
            // Enum.Parse is case-sensitive here and also accepts a numeric value or
            // comma-separated flag names.
            return (Enum)Enum.Parse(type, text);
        }
        public Color ReadColor(string name)
        {
            if (name == null)
            {
                throw (new ArgumentNullException("name"));
            }
            if (name.Length == 0)
            {
                throw (new ArgumentException("name - string " + "can not be empty"));
            }

            // The writer gives "#" and AARRGGBB in hex, or an empty value for an empty colour.
            string text = reader.GetAttribute(name);
            // For example "#FFFF0000" drops the "#", and "FFFF0000" parsed as hex gives the ARGB
            // int for opaque red; a missing or empty attribute gives Color.Empty.
            if (string.IsNullOrEmpty(text))
                return Color.Empty;
            return Color.FromArgb(int.Parse(text.Substring(1), System.Globalization.NumberStyles.HexNumber));
        }
        public DateTime ReadDateTime(string name)
        {
            if (name == null)
            {
                throw (new ArgumentNullException("name"));
            }
            if (name.Length == 0)
            {
                throw (new ArgumentException("name - string " + "can not be empty"));
            }

            String text = reader.GetAttribute(name);
            // Utc mode matches the serializer's DateTime attribute writer, so the value
            // round-trips as UTC.
            DateTime result = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
            return result;
        }
        public String LocalName
        {
            get {
                return reader.LocalName;
            }
        }
        public XmlNodeType NodeType
        {
            get {
                return reader.NodeType;
            }
        }
        public String GetAttribute(String name)
        {
            return reader.GetAttribute(name);
        }
		
        /// <summary>
        /// Shared by all instances and keyed by enum type; each entry is an object[] holding the
        /// parallel names and values arrays, so names[i] belongs to values[i].
        /// </summary>
        static Dictionary<Type, Object> enumCache = new Dictionary<Type, Object>();
        /// <summary>
        /// Matches the current element's "type" attribute against the enum's member names exactly.
        /// For example, with names {A, B} and type="B" it returns values[1] and true; a missing or
        /// unknown name gives values[0] and false.
        /// </summary>
        public bool TryReadEnumType(Type enumType, out Enum value)
        {
            string[] names = null;
            Array values = null;

            Object cached = null;
            if (enumCache.ContainsKey(enumType))
            {
                cached = enumCache[enumType];
            }

            if (cached == null)
            {
                names = Enum.GetNames(enumType);
                values = Enum.GetValues(enumType);
                cached = new object[]{names, values};
                enumCache.Add(enumType, cached);
            }
            else
            {
                names = ((String[])((Object[])cached)[0]);
                values = ((Array)((Object[])cached)[1]);
            }

            string typeName = GetAttribute("type");

            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == typeName)
                {
                    value = (Enum)values.GetValue(i);
                    return true;
                }
            }

            value = (Enum)values.GetValue(0);

            return false;
        }
        /// <summary>
        /// Fills an existing node or collection in place and returns true; any other object gives
        /// false without moving the reader, so ReadNode then tries c_JU1 or skips the element.
        /// </summary>
        public bool ReadObject(object value)
        {
            SerializableNode node = value as SerializableNode;
            if (node != null)
            {
                ReadNode(node);
            }
            else
            {
                SerializableNodeCollection collection = value as SerializableNodeCollection;
                if (collection != null)
                {
                    ReadCollection(collection);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        public object ReadObject(Type type)
        {
            // Other values are read by the value converter from the reader's current position.
            Object result = valueConverter.ReadValue(reader, type);
            return result;
        }
        public String ReadContent()
        {
            String result = reader.ReadContentAsString();
            return result;
        }
        /// <summary>
        /// Gathers an element's base64 content into one array, appending each chunk to the bytes
        /// collected so far.
        /// </summary>
        public byte[] ReadBase64()
        {
            XmlReader xmlReader = reader;

            int count = 0; // The number of bytes actually read.
            byte[] result = new byte[0]; // all read bytes.
            byte[] buffer = new byte[1000]; // The buffer

            do
            {
                // Actually read
                count = xmlReader.ReadElementContentAsBase64(buffer, 0, buffer.Length);

                // Buffer stores read bytes.
                byte[] combined = new byte[result.Length + count];
                result.CopyTo(combined, 0);
                Array.Copy(buffer, 0, combined, result.Length, count);
                result = combined;

                // Read all bytes.
                if (count < buffer.Length)
                {
                    break;
                }
                // If data is too many,to modify the buffer size
                buffer = new byte[result.Length * 2];
            }
            while (!xmlReader.EOF);

            return result;
        }
        internal Image ReadImage()
        {
            return ReadImage(false);
        }
        /// <summary>
        /// isMetafile must match how the image was written; an element with no content gives null.
        /// </summary>
        internal Image ReadImage(bool isMetafile)
        {
            Image image = null;
            byte[] data = this.ReadBase64();

            if (data.Length > 0)
            {
                // The stream is not disposed: an Image built from a stream needs that stream to
                // stay open for the image's lifetime.
                MemoryStream stream = new MemoryStream(data);

                if (isMetafile)
                {
                    image = new Metafile(stream);
                }
                else
                {
                    image = new Bitmap(stream);
                }
            }

            return image;
        }
        public XmlReader BaseReader
        {
            get { return reader; }
        }
        public INodeReader Deserializer
        {
            get { return this; }
        }

        /// <summary>
        /// Reads the element the reader is on into node and leaves the reader just after that
        /// element's end tag.
        /// </summary>
        void ReadNode(SerializableNode node)
        {
            if (node == null)
            {
                // A null target still consumes the element, so the parent loop stays aligned.
                reader.Skip();
                return;
            }

            // Attributes for current element
            if (reader.HasAttributes)
            {
                if (reader.MoveToAttribute("id"))
                {
                    // The id is read whenever it is present, although the serializer writes it
                    // only for collection items.
                    node.c_K1A.Id = XmlConvert.ToInt32(reader.GetAttribute("id"));
                }

                // c_XT1 is called only when the element has attributes; MoveToElement then returns
                // from the "id" attribute node, because ReadStartElement must start on the element
                // itself.
                node.c_XT1(this);
                reader.MoveToElement();
            }

            // Both values are taken before ReadStartElement, which moves to the next node. For
            // <a/>, ReadStartElement consumes the whole element and nothing else is read.
            bool hasContent = !reader.IsEmptyElement;
            int depth = reader.Depth;

            // content element
            reader.ReadStartElement();

            if (hasContent)
            {
                // Read sub-Element
                while (reader.Depth > depth && !reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                    }
                    else if (!node.c_K1A.ReadStoreElement(this) && !node.c_JU1(this))
                    {
                        reader.Skip();
                        continue;
                    }
                }

                // End of the sub-element
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Consumes this element's own end tag, so the caller's loop continues with the
                    // next sibling.
                    reader.ReadEndElement();
                }
            }
        }
        /// <summary>
        /// Reads each child named TagItemName as one item and skips any other children. LoadItem is
        /// called while the reader is still on the item's start tag, so it can see that tag's
        /// attributes; if it returns null, ReadNode skips the item.
        /// </summary>
        void ReadCollection(SerializableNodeCollection collection)
        {
            bool hasContent = !reader.IsEmptyElement;
            int depth = reader.Depth;

            // content element
            reader.ReadStartElement();
            if (hasContent)
            {
                while (reader.Depth > depth && !reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                    }
                    else if (reader.LocalName == collection.TagItemName)
                    {
                        SerializableNode item = collection.LoadItem(this);
                        ReadNode(item);
                    }
                    else
                    {
                        reader.Skip();
                    }
                }

                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                }
            }
        }
        #endregion
    }
}
