// Written from its callers (048/049's finders, replacers and bodies): TextSelection's members under the names they call.
namespace ComponentPro.Word
{
    public partial class TextSelection
    {
        /// <summary>
        /// The matches of one search the selection is one of (SelectionList, which the selection updates when it
        /// splits its ranges).
        /// </summary>
        internal c_GDB c_E94
        {
            get { return SelectionList as c_GDB; }
            set { SelectionList = value; }
        }

        internal Paragraph c_VEZ
        {
            get { return OwnerParagraph; }
        }

        internal TextRange c_WA2
        {
            get { return StartRange; }
        }

        internal TextRange FirstItem
        {
            get { return StartRange; }
        }

        internal TextRange ParaItemRange
        {
            get { return StartRange; }
        }

        /// <summary>
        /// The index of the paragraph item the selection starts at.
        /// </summary>
        internal int FirstItemIndex()
        {
            return startIndex;
        }

        internal int GetStartIndexFirst()
        {
            return startIndex;
        }

        /// <summary>
        /// Takes the selected text out of its paragraph, and returns the index of the item it started at.
        /// </summary>
        internal int CutSelectedText()
        {
            return Delete();
        }

        /// <summary>
        /// Inserts copies of the selected ranges into a paragraph at the item index.
        /// </summary>
        internal void InsertSelectedCopies(Paragraph target, int index, bool applyFormat, CharacterFormat format)
        {
            InsertCopy(target, index, applyFormat, format);
        }

        /// <summary>
        /// Keeps copies of the selected ranges, before the text they came from changes.
        /// </summary>
        internal void CopySelectedRanges()
        {
            CacheRanges();
        }
    }
}
