// Written from its callers (WordDocument's DOCX open): the DOCX reader under the name WordDocument uses for Word
// 2007 documents, joined with DocxDocumentReader, the package reader it opens Word 2010 documents with (c_TYB: a path or a stream).
namespace ComponentPro.Word
{
    internal class c_SXA : DocxDocumentReader
    {
    }
}
