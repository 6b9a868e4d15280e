// Written from its callers (WordDocument's RTF open): the RTF reader under the name WordDocument uses, joined with
// RtfReader, which reads an RTF stream into the document.
using System.IO;

namespace ComponentPro.Word
{
    internal class c_MYA : RtfReader
    {
        internal c_MYA(WordDocument document, Stream stream) : base(document, stream)
        {
        }

        internal void c_YB1()
        {
            Read();
        }
    }
}
