/// <summary>
/// The RTF tokenizer as RtfReader names it: RtfTokenReader, with c_R60 its NextToken, c_Q60 its Owner (the kind of
/// token the reader handles), c_O60 its TextMode and c_P60 its TableType.
/// </summary>
internal class RtfTokenizer : RtfTokenReader
{
    public RtfTokenizer(RtfCharacterBuffer reader)
        : base(reader)
    {
    }

    public string c_R60()
    {
        return NextToken();
    }

    public ComponentPro.Word.RtfTokenKind c_Q60
    {
        get { return Owner; }
        set { Owner = value; }
    }

    public bool c_O60
    {
        get { return TextMode; }
        set { TextMode = value; }
    }

    public ComponentPro.Word.RtfTableType c_P60
    {
        get { return TableType; }
        set { TableType = value; }
    }
}
