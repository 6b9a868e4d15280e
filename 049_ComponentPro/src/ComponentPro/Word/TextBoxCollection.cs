using System.Collections.Generic;

using ComponentPro.Word.XML;


namespace ComponentPro.Word
{
    /// <summary>
    /// Represent the collection that contains text box in paragraph.
    /// </summary>
    public partial class TextBoxCollection : NodeCollection
    {
        /// <summary>
        /// Constructs TextBox collection.
        /// </summary>
        /// <param name="doc">document object.</param>
        internal TextBoxCollection(WordDocument doc) : base(doc, doc) { }

        /// <summary>
        /// Gets the text box at specified index.
        /// </summary>
        /// <param name="index">specified index.</param>
        /// <returns>the text box at specified index.</returns>
        public TextBox this[int index]
        {
            get { return this.InnerList[index] as TextBox; }
        }

        /// <summary>
        /// Remove the text box at specified index.
        /// </summary>
        /// <param name="index">index of removed text box.</param>
        public void RemoveAt(int index)
        {
            // Removes the box from its paragraph, not from InnerList. Clear's loop ends only if
            // InnerList shrinks as a result.
            TextBox textBox = this.InnerList[index] as TextBox;
            textBox.OwnerParagraph.Items.Remove(textBox);
        }

        /// <summary>
        /// Clear all of text box in this collection.
        /// </summary>
        public void Clear()
        {
            while(this.InnerList.Count > 0)
            {
                // Removing from the end keeps the remaining indices valid.
                int index = this.InnerList.Count - 1;
                this.RemoveAt(index);
            }
        }

        internal void Add(TextBox textBox)
        {
            // No owner is set and duplicates are not checked.
            this.InnerList.Add(textBox);
        }

        internal void Remove(TextBox textBox)
        {
            this.InnerList.Remove(textBox);
        }
    }
}
