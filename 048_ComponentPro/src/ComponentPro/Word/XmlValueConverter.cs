// Written from its callers (DefaultXmlSerializer.WriteOther, DefaultXmlDeserializer.ReadObject(Type)): the values of
// the node XML format that are no node, collection, string, Int32, Single, Boolean or enum.
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a Double, Color, DateTime or byte array as an element whose "type" attribute names the type and whose
    /// "value" attribute holds the text (base64 for bytes), and reads one back as the type asked for.
    /// </summary>
    internal class XmlValueConverter
    {
        internal bool TryWriteValue(XmlWriter writer, string name, object value)
        {
            string text;
            if (value is double)
                text = XmlConvert.ToString((double)value);
            else if (value is Color)
                text = ((Color)value).ToArgb().ToString("X8", CultureInfo.InvariantCulture);
            else if (value is DateTime)
                text = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc);
            else if (value is byte[])
                text = Convert.ToBase64String((byte[])value);
            else
                return false;

            writer.WriteStartElement(name);
            writer.WriteAttributeString("type", value.GetType().Name);
            writer.WriteAttributeString("value", text);
            writer.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Reads the "value" attribute of the element the reader stands on; null when it has none or the type is not
        /// one the converter writes.
        /// </summary>
        internal object ReadValue(XmlReader reader, Type type)
        {
            string text = reader.GetAttribute("value");
            if (text == null)
                return null;
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Color))
                return Color.FromArgb(int.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime))
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
            if (type == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (type == typeof(double) || type == typeof(float) || type == typeof(int) || type == typeof(bool))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return null;
        }
    }
}
