// Written from its callers (048's text boxes and pictures moving into another document): WordDocument's members
// under the names they call.
namespace ComponentPro.Word
{
    public partial class WordDocument
    {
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
