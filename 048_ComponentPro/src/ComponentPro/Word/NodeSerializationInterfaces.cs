// Written from their callers (DefaultXmlSerializer, DefaultXmlDeserializer, NodeSerializationInfo): the node XML
// writer and reader under their readable names. The nodes see them as c_C1A/c_E1A (attributes and elements
// written) and c_D1A/c_F1A (read); the serializer's stores see the members below.
using System.Xml;

namespace ComponentPro.Word
{
    internal interface INodeWriter : c_C1A, c_E1A
    {
    }

    internal interface INodeWriterInternal
    {
        void WriteObject(string name, object value);

        void WriteReference(string name, int id);
    }

    internal interface INodeReader : c_D1A
    {
    }

    internal interface INodeReaderInternal : c_F1A, ReadingContext
    {
        XmlNodeType NodeType { get; }

        string LocalName { get; }

        bool ReadObject(object value);
    }
}
