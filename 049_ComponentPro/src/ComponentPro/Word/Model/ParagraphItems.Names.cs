// Written from their callers (048/049's readers, writers, text box list and merge field lines): paragraph items'
// members under the names they call.
namespace ComponentPro.Word
{
    public abstract partial class ParagraphItem
    {
        /// <summary>
        /// The item's index in its paragraph.
        /// </summary>
        internal int IndexOfSelf()
        {
            return c_WMW();
        }

        internal int GetThisNodeIndex()
        {
            return c_WMW();
        }

        /// <summary>
        /// The readers' marks of a deleted (start boundary) or inserted (end boundary) run, as SetDeleted and SetInserted.
        /// </summary>
        internal void SetBoundaryAtStartOfText(bool value)
        {
            SetDeleted(value);
        }

        internal void SetBoundaryAtEndOfText(bool value)
        {
            SetInserted(value);
        }

        /// <summary>
        /// Set on a picture or text box whose header is copied, so the copy takes its shape data along (c_P1W).
        /// </summary>
        internal bool m_CloneAsObject
        {
            get { return c_P1W; }
            set { c_P1W = value; }
        }

        internal bool CanSplit
        {
            get { return c_P1W; }
            set { c_P1W = value; }
        }
    }

    public abstract partial class OwnerHolder
    {
        /// <summary>
        /// The object that holds this one (a node's owner).
        /// </summary>
        internal OwnerHolder Owner
        {
            get { return c_NLW; }
        }
    }

    public partial class TextRange
    {
        /// <summary>
        /// The range's text, under the merge field lines' name.
        /// </summary>
        internal string mText
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The range's text as it was before layout.
        /// </summary>
        internal string c_BY3
        {
            get { return _backupText; }
            set { _backupText = value; }
        }
    }

    public partial class Break
    {
        /// <summary>
        /// The text range that holds the break's character (a line break's "\v").
        /// </summary>
        internal TextRange range
        {
            get { return c_C1W; }
            set { c_C1W = value; }
        }
    }

    public partial class Symbol
    {
        /// <summary>
        /// The symbol's 16-bit character code as the .doc reader and writer hand it (sprmCSymbol's xchar, as
        /// SymbolCharacter.c_G1W): the extended code (SymChar2) in the high byte, the character code in the low.
        /// </summary>
        internal ushort c_G1W
        {
            get { return (ushort)((SymChar2 << 8) | CharacterCode); }
            set { CharacterCode = (byte)value; SymChar2 = (byte)(value >> 8); }
        }
    }

    public partial class CommentMark
    {
        /// <summary>
        /// The id of the comment the mark refers to.
        /// </summary>
        internal int Id
        {
            get { return c_N2W; }
        }
    }

    public partial class TextBoxCollection
    {
        /// <summary>
        /// A text box joined the document: the collection takes it (once).
        /// </summary>
        internal void AddInternal(TextBox textBox)
        {
            if (!InnerList.Contains(textBox))
            {
                InnerList.Add(textBox);
            }
        }

        /// <summary>
        /// A text box left the document.
        /// </summary>
        internal void RemoveInternal(TextBox textBox)
        {
            InnerList.Remove(textBox);
        }
    }
    public partial class TextBox
    {
        /// <summary>
        /// The shape id the .doc writer gives the text box.
        /// </summary>
        internal int ShapeId { get; set; }

        /// <summary>
        /// The character format of the text box's run.
        /// </summary>
        internal CharacterFormat DestinationFormat
        {
            get { return InternalCharacterFormat; }
        }

    }
    public partial class TableOfContent
    {
        /// <summary>
        /// The table of contents' field, its switches rebuilt from its settings, and the switches, under the DOCX
        /// writer's names.
        /// </summary>
        internal WordField m_fc
        {
            get { return c_K2W; }
        }

        internal void GetFieldCode()
        {
            c_J2W();
        }

        internal string FieldStr
        {
            get { return c_QFX; }
        }
    }
}
