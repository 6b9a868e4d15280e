/*
 * Writes a tree of SerializableNode objects to an XmlWriter in the form the matching deserializer
 * reads. Serialize runs c_K1A.PrepareForWrite on the root and then writes it as a "DLS" element.
 * WriteNode writes each node through c_EU1, then c_K1A.WriteStores, then c_GU1, and these write
 * nested values back through WriteObject, WriteReference and the WriteAttribute overloads. Images
 * are base64-encoded: metafiles are re-recorded as EMF through a record-replay callback, and other
 * images are saved in their own format or as PNG.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using System.IO;
using ComponentPro.Word.XML;
using System.Drawing.Imaging;

namespace ComponentPro.Word
{
    /// <summary>
    /// Default serialization helper class.
    /// </summary>
    partial class DefaultXmlSerializer : INodeWriter, INodeWriterInternal
    {
        #region Поля и конструктор

        /// <summary>
        /// A colour is written as "#" followed by two upper-case hex digits for each of A, R, G and
        /// B.
        /// </summary>
        private const string ColorPrefix = "#";
        private const string HexFormat = "X2";
        private readonly XmlWriter writer;
        /// <summary>
        /// Set by SaveImage before enumeration starts and read by PlayMetafileRecord for each
        /// record, so the two share the source metafile.
        /// </summary>
        private Metafile sourceMetafile;
        string rootName = "DLS";
        XmlValueConverter valueConverter = new XmlValueConverter();

        /// <summary>
        /// Создаёт новый экземпляр класса.
        /// </summary>
        /// <param name="xmlWriter">XmlWriter для записи.</param>
        public DefaultXmlSerializer(XmlWriter xmlWriter)
        {
            writer = xmlWriter;
        }

        #endregion


        #region Сериализация

        /// <summary><para>Сериализует объект как корневой элемент.
        /// </para></summary>
        /// <param name="node">Объект для сериализации.</param>
        public void Serialize(SerializableNode node)
        {
            // Runs over the whole tree before anything is written; WriteNode then reads c_K1A's
            // Ignored, WriteId and Id as they stand afterwards.
            node.c_K1A.PrepareForWrite();
            WriteNode(rootName, node, false);
        }

        /// <summary>
        /// Serializes a SerializableNode to the XML stream.
        /// </summary>
        /// <param name="name">Element name.</param>
        /// <param name="node">A SerializableNode to serialize.</param>
        /// <param name="isItem">Whether the node is an item of a collection.</param>
        void WriteNode(string name, SerializableNode node, bool isItem)
        {
            // An ignored node leaves no element at all, not even an empty one.
            if (node.c_K1A.Ignored == false)
            {
                writer.WriteStartElement(name);

                if (isItem)
                {
                    // The id goes only on collection items that ask for it. It must follow
                    // WriteStartElement directly, because XmlWriter accepts attributes only before
                    // any child content.
                    if (node.c_K1A.WriteId)
                    {
                        // write the unique id of this object
                        WriteAttribute("id", node.c_K1A.Id);
                    }
                }

                // Anything c_EU1 writes as attributes has to come before WriteStores, since once a
                // child element is written this element takes no more attributes.
                node.c_EU1(this);
                node.c_K1A.WriteStores(this);
                node.c_GU1(this);

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Serializes a list of SerializableNode to the XML stream.
        /// </summary>
        /// <param name="name">Element name.</param>
        /// <param name="collection">A List of SerializableNode objects to serialize.</param>
        void WriteCollection(string name, SerializableNodeCollection collection)
        {
            // An empty collection writes no element, so on reading nothing is offered to that
            // collection.
            if ((collection.Count > 0))
            {
                writer.WriteStartElement(name);
                foreach (SerializableNode item in collection)
                {
                    if (item != null)
                    {
                        // Null items are skipped, and each item element is named TagItemName,
                        // which is the name ReadCollection looks for.
                        WriteNode(collection.TagItemName, item, true);
                    }
                }
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Tries the value converter first, then IXmlSerializable; if neither applies, nothing is
        /// written for the value.
        /// </summary>
        protected virtual void WriteOther(string name, Object value)
        {

            if (!valueConverter.TryWriteValue(this.writer, name, value))
            {
                WriteXmlSerializable(name, value);
            }
        }

        private void WriteXmlSerializable(string name, Object value)
        {
            // IXmlSerializable
            System.Xml.Serialization.IXmlSerializable serializable = value as System.Xml.Serialization.IXmlSerializable;
            if (serializable != null)
            {
                serializable.WriteXml(writer);
            }
        }

        public void WriteAttribute(string name, float value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }
        public void WriteAttribute(string name, double value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }
        public void WriteAttribute(string name, int value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }
        public void WriteAttribute(string name, string value)
        {
            writer.WriteAttributeString(name, value);
        }
        public void WriteAttribute(string name, Enum value)
        {
            writer.WriteAttributeString(name, value.ToString());
        }
        public void WriteAttribute(string name, bool value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }
        /// <summary>
        /// Writes an attribute of color type.
        /// </summary>
        public void WriteAttribute(string name, Color value)
        {
            if (name == null)
            {
                throw (new ArgumentNullException("name"));
            }
            if (name.Length == 0)
            {
                throw (new ArgumentException("name - string " +
                    "can not be empty"));
            }
            // For example, Color.FromArgb(255, 0, 128, 255) becomes "#FF0080FF", and Color.Empty
            // becomes an empty attribute, which the reader turns back into Color.Empty.
            StringBuilder text = new StringBuilder();

            if (!value.IsEmpty)
            {
                text.Append(ColorPrefix);
                text.Append(value.A.ToString(HexFormat));
                text.Append(value.R.ToString(HexFormat));
                text.Append(value.G.ToString(HexFormat));
                text.Append(value.B.ToString(HexFormat));
            }

            writer.WriteAttributeString(name, text.ToString());
        }
        public void WriteAttribute(string name, DateTime value)
        {
            // Written in UTC mode, as the deserializer expects when it reads dates.
            writer.WriteAttributeString(name, XmlConvert.ToString(value, XmlDateTimeSerializationMode.Utc));
        }
        /// <summary>
        /// Writes an element with string content.
        /// </summary>
        public void WriteElementString(string name, String value)
        {
            writer.WriteStartElement(name);
            writer.WriteString(value);
            writer.WriteEndElement();
        }
        public void WriteBase64(string name, byte[] value)
        {
            if (name == null)
            {
                throw (new ArgumentNullException("name"));
            }
            if (name.Length == 0)
            {
                throw (new ArgumentException("name - string " +
                    "can not be empty"));
            }
            // The content is written through BaseWriter, which is the same writer as every other
            // method uses.
            BaseWriter.WriteStartElement(name);
            BaseWriter.WriteBase64(value, 0, value.Length);
            BaseWriter.WriteEndElement();
        }


        /// <summary>
        /// Serializes an object to the XML stream.
        /// </summary>
        /// <param name="name">Element name.</param>
        /// <param name="value">An instance of an object to serialize.</param>
        public void WriteObject(string name, object value)
        {
            // Nodes and collections are written as nested elements. Simple values become an empty
            // element with "type" and "value" attributes; for example, 5 under "Size" gives <Size
            // type="Int32" value="5" />.
            if (value is SerializableNode)
            {
                WriteNode(name, (SerializableNode)value, false);
            }
            else if (value is SerializableNodeCollection)
            {
                WriteCollection(name, (SerializableNodeCollection)value);
            }
            else if (value is String)
            {
                writer.WriteStartElement(name);
                WriteAttribute("type", "String");
                WriteAttribute("value", (String)value);
                writer.WriteEndElement();
            }
            else if (value is Int32)
            {
                writer.WriteStartElement(name);
                WriteAttribute("type", "Int32");
                WriteAttribute("value", (int)value);
                writer.WriteEndElement();
            }
            else if (value is Single) {
                writer.WriteStartElement(name);
                WriteAttribute("type", "Single");
                WriteAttribute("value", (float)value);
                writer.WriteEndElement();
            }
            else if (value is Boolean) {
                writer.WriteStartElement(name);
                WriteAttribute("type", "Boolean");
                // Uses bool.ToString, so the value is "True" or "False".
                WriteAttribute("value", value.ToString());
                writer.WriteEndElement();
            }
            else if (value is System.Enum)
            {
                writer.WriteStartElement(name);
                // For an enum, "type" holds the full type name from GetType().ToString() and
                // "value" holds the member name.
                WriteAttribute("type", value.GetType().ToString());
                WriteAttribute("value", value.ToString());
                writer.WriteEndElement();
            }
            else 
            {
                WriteOther(name, value);
            }
        }

        /// <summary>
        /// Writes an external reference attribute of SerializableNode type.
        /// </summary>
        /// <param name="name">Element name.</param>
        /// <param name="id">External node id.</param>
        public void WriteReference(string name, int id)
        {
            // Written as an empty element with only a "ref" attribute; ReadStoreElement reads that
            // attribute back as an int.
            writer.WriteStartElement(name);
            WriteAttribute("ref", id);
            writer.WriteEndElement();
        }

        internal void WriteImage(Image image)
        {
            // A null image writes nothing; otherwise the bytes go into an element named "image".
            if (image != null)
            {
                MemoryStream stream = SaveImage(image);
                byte[] bytes = new byte[stream.Length];
                // The position is reset because SaveImage leaves it at the end of what it wrote.
                stream.Position = 0;
                stream.Read(bytes, 0, bytes.Length);
                WriteBase64("image", bytes);
            }
        }

        public XmlWriter BaseWriter { get { return writer; } }

        /// <summary>
        /// A callback for EnumerateMetafile that copies each record's unmanaged data into a managed
        /// array (left zeroed when there is no data pointer) and replays it into the metafile being
        /// recorded; returning true continues the enumeration.
        /// </summary>
        private bool PlayMetafileRecord(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
        {
            Byte[] buffer = new Byte[dataSize];
            if (data != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(data, buffer, 0, dataSize);
            }
            sourceMetafile.PlayRecord(recordType, flags, dataSize, buffer);
            return true;
        }

        /// <summary>
        /// Re-records a metafile as EMF into the stream, or saves any other image in its raw
        /// format. If saving in the raw format throws, the image is saved as PNG.
        /// </summary>
        private MemoryStream SaveImage(Image image)
        {
            MemoryStream stream = new MemoryStream();

            if (image is Metafile)
            {
                sourceMetafile = image as Metafile;
                Rectangle bounds = sourceMetafile.GetMetafileHeader().Bounds;
                // The bitmap only supplies a device context as the reference for the new metafile.
                Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height, sourceMetafile.PixelFormat);

                Graphics g = Graphics.FromImage(bitmap);
                IntPtr hdc = g.GetHdc();

                // Creating the metafile on the stream starts the EMF recording, and the reference
                // hdc can then be released.
                Metafile copy = new Metafile(stream, hdc, EmfType.EmfOnly);
                g.ReleaseHdc(hdc);

                // Disposing g2 ends the recording and completes the EMF in the stream, so the
                // stream must not be used before this block ends.
                using (Graphics g2 = Graphics.FromImage(copy))
                {
                    g2.EnumerateMetafile(sourceMetafile, bounds.Location, new Graphics.EnumerateMetafileProc(PlayMetafileRecord));
                }
            }
            else
            {
                try
                {
                    image.Save(stream, image.RawFormat);
                }
                catch
                {
                    image.Save(stream, ImageFormat.Png);
                }
            }
            return stream;
        }
        #endregion
    }
}
