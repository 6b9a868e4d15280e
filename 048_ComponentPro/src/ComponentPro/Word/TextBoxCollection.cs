namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of textbox items in a Word document.
    /// </summary>
    public partial class TextBoxCollection : NodeCollection
    {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal TextBoxCollection(WordDocument doc)
            : base(doc, doc) { }
#endif

        /// <summary>
        /// Gets the TextBox at the specified index.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextBox this[int index]
        {
            get { return InnerList[index] as TextBox; }
        }
#endif

        /// <summary>
        /// Removes the TextBox at the specified index.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void RemoveAt(int index)
        {
            // Removes the text box from its owning paragraph's items and does not touch InnerList
            // directly.
            TextBox item = InnerList[index] as TextBox;
            item.OwnerParagraph.Items.Remove(item);
        }
#endif

        /// <summary>
        /// Removes all TextBoxes in the collection.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Clear()
        {
            // The loop ends only if each RemoveAt shortens InnerList. Taking the last index keeps
            // every index valid as the list shrinks.
            while (InnerList.Count > 0)
            {
                int index = InnerList.Count - 1;
                RemoveAt(index);
            }
        }
#endif

        internal void AddTextbox(TextBox textBox)
        {
            // Appends without owner setup or duplicate check. RemoveTextbox drops only the first
            // occurrence.
            InnerList.Add(textBox);
        }

        internal void RemoveTextbox(TextBox textBox)
        {
            InnerList.Remove(textBox);
        }
    }
}
