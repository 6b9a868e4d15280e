// Written from its callers in 049 (WordWriter): the namespace of the WordprocessingML 2006 main part.
namespace ComponentPro.Word
{
    internal static class WordMLConsts
    {
        internal const string WordML2006MainNameSpace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    }
}
