// Written from its callers (048's text boxes and pictures moving into another document, both CellCollections, 049's WordField, 048's
// reader, both bodies' replace with a document): WordDocument's members under the names they call.
namespace ComponentPro.Word
{
    public partial class WordDocument
    {
        /// <summary>
        /// The section of another document being inserted by a replace (049's bodies set the field, 048's the
        /// property; no caller reads it back yet).
        /// </summary>
        internal Section m_StartSectionForReplacingString;

        internal Section SrcPresentSection
        {
            get { return m_StartSectionForReplacingString; }
            set { m_StartSectionForReplacingString = value; }
        }

        /// <summary>
        /// Whether the document is being read: the flag the openers raise while a reader fills the document
        /// (isLoading). 048's reader sets it under this name; the rows' cell collections skip their change
        /// preparation while it is set.
        /// </summary>
        internal bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; }
        }

        /// <summary>
        /// 049's field's name for the same flag: while it is set, a field keeps its cached result (048's twin,
        /// ClearOldResult, tests isLoading itself).
        /// </summary>
        internal bool IgnoreDataField
        {
            get { return isLoading; }
        }

        /// <summary>
        /// 048's cell collection's name for the same flag.
        /// </summary>
        internal bool FromSerializer
        {
            get { return isLoading; }
        }

        /// <summary>
        /// A picture moves into the target document: its shape data goes along (as c_Q1W does for shapes).
        /// </summary>
        internal void CheckInsertNode(WordDocument targetDoc, ParagraphItem item)
        {
            c_Q1W(targetDoc, item);
        }

        /// <summary>
        /// A text box moves from this document into the target: the target's text box list takes it.
        /// </summary>
        internal void RegisterTextBox(WordDocument targetDoc, TextBox textBox)
        {
            if (targetDoc != this)
            {
                TextBoxes.RemoveInternal(textBox);
            }
            targetDoc.TextBoxes.AddInternal(textBox);
        }
    }
}
