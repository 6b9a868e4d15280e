// Written from its callers (c_HCB, DocWriter, DocFileWriter): the .doc text's special characters as the reader and writer use
// them.
namespace ComponentPro.Word
{
    internal static class DocSpecialCharacters
    {
        /// <summary>The characters the reader cuts a run of text at, each classified on its own (Word97ReaderBase.c_CJ8):
        /// picture, auto-numbered note mark, annotation mark, cell end, drawn object, line break, page break,
        /// paragraph end, column break, field begin, separator and end, and the symbol character.</summary>
        internal static readonly char[] c_KK8 =
        {
            '\x01', '\x02', '\x05', '\x07', '\x08', '\v', '\f', '\r', '\x0E', '\x13', '\x14', '\x15', '\x28'
        };

        /// <summary>The text of an auto-numbered note mark.</summary>
        internal const string c_WWW = "\x02";

        /// <summary>The text of a page break.</summary>
        internal const string c_CP8 = "\f";
    }
}
