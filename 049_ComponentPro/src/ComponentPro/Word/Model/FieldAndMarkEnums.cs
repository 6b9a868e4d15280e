// Written from its callers (048/049): no part holds it.
namespace ComponentPro.Word
{
    /// <summary>
    /// A comment mark's end: where the commented range starts or ends.
    /// </summary>
    public enum CommentMarkType
    {
        CommentStart = 0,
        Start = CommentStart,
        CommentBegin = CommentStart,
        CommentEnd = 1
    }

    /// <summary>
    /// A field character of a WordML or DOCX reader: the begin, separator or end of a field, or a simple field.
    /// </summary>
    public enum FieldCharType
    {
        Unknown,
        Begin,
        Seperate,
        End,
        SimpleField
    }

    /// <summary>
    /// The kind of a form field, as the FFData flags store it (bits 0-1).
    /// </summary>
    public enum FormFieldType
    {
        TextInput = 0,
        TextFormField = TextInput,
        CheckBox = 1,
        DropDown = 2
    }

    /// <summary>
    /// The kind of a field mark: the field's start, separator or end.
    /// </summary>
    public enum FieldMarkType
    {
        FieldStart,
        FieldSeparator,
        FieldEnd
    }
}

namespace ComponentPro.Word
{
    /// <summary>
    /// The direction of a section's text: horizontal (not rotated), or one of the vertical flows.
    /// </summary>
    public enum DocTextDirection
    {
        LeftToRight = 0,
        NotRotated = LeftToRight,
        TopToBottom = 1,
        RightToLeft = 2,
        LeftToRightRotated = 3,
        TopToBottomRotated = 4,
        RightToLeftRotated = 5
    }
}

namespace ComponentPro.Word
{
    /// <summary>
    /// Whether a check box takes the size of its text or a size of its own.
    /// </summary>
    public enum CheckBoxSizeType
    {
        Auto,
        Automatic = Auto,
        Exactly
    }

    /// <summary>
    /// What a hyperlink leads to.
    /// </summary>
    public enum HyperlinkType
    {
        None,
        WebLink,
        WebUri = WebLink,
        EMailLink,
        Email = EMailLink,
        FileLink,
        File = FileLink,
        Bookmark
    }

    /// <summary>
    /// Whether a note is a footnote or an endnote.
    /// </summary>
    public enum FootnoteType
    {
        Footnote,
        Endnote,
        /// <summary>The .doc writers' name for a footnote (a "normal" note, as against an endnote).</summary>
        Normal = Footnote
    }
}
