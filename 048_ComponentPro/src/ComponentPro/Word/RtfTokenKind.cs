namespace ComponentPro.Word
{
    /// <summary>
    /// The kind of the RTF token last handled (RtfReader sets it on its tokenizer as it goes): A a group start '{',
    /// B a group end '}', C a control word, D text, F a ';' delimiter.
    /// </summary>
    internal enum RtfTokenKind
    {
        A,
        B,
        C,
        D,
        E,
        F
    }
}
