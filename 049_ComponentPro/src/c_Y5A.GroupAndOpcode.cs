// Written from their callers (ParagraphFormatCache): the sprm's group and opcode under the names ParagraphFormatCache reads.
using ComponentPro.Word;

internal partial class c_Y5A
{
    // The sprm's group (sgc: paragraph, character, picture, section, table as c_M7A A to E).
    internal c_M7A c_PP6
    {
        get { return (c_M7A)Group; }
    }

    // The opcode as a number.
}
