// Written from their callers (DefaultXmlSerializer, DefaultXmlDeserializer, NodeSerializationInfo): the node XML
// writer and reader under their readable names. The nodes see them as INodeAttributeWriter/INodeElementWriter (attributes and elements
// written) and INodeAttributeReader/INodeXmlReader (read); the serializer's stores see the members below.
using System.Xml;

namespace ComponentPro.Word
{
    internal interface INodeWriter : INodeAttributeWriter, INodeElementWriter
    {
    }

    internal interface INodeWriterInternal
    {
        void WriteObject(string name, object value);

        void WriteReference(string name, int id);
    }

    internal interface INodeReader : INodeAttributeReader
    {
    }

    internal interface INodeReaderInternal : INodeXmlReader, ReadingContext
    {
        XmlNodeType NodeType { get; }

        string LocalName { get; }

        bool ReadObject(object value);
    }
}
