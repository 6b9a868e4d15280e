// Written from its callers (WordDocument.Open for .doc and .dot): the binary document reader under the name
// WordDocument uses, joined with RtfDocumentReader, which reads a document from the .doc reading state Word97Reader.
using Word.Support;

namespace ComponentPro.Word
{
    internal class c_VWA : Deserialization.RtfDocumentReader
    {
        internal void c_TYB(Word97Reader state, WordDocument document)
        {
            Read(state, document);
        }
    }
}
