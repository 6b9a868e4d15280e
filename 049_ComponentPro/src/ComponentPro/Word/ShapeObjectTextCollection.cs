namespace ComponentPro.Word
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represent the collection of text box of shape.
    /// </summary>
    public partial class ShapeObjectTextCollection
    {
        #region Fields
        private Dictionary<int, TextBox> textBoxes = new Dictionary<int, TextBox>();
        #endregion
        /// <summary>
        /// Constructs text collection of shape object.
        /// </summary>
        public ShapeObjectTextCollection()
        {

        }

        /// <summary>
        /// Insert the text box that associate with VmlShape.
        /// </summary>
        /// <param name="shapeId">the identifier of VmlShape.</param>
        /// <param name="textBox">text box.</param>
        public void AddTextBox(int shapeId, TextBox textBox)
        {
            if (this.textBoxes == null)
            {
                this.textBoxes = new Dictionary<int, TextBox>();
            }
            // Dictionary.Add throws ArgumentException if the shape id already has a text box.
            this.textBoxes.Add(shapeId, textBox);
        }

        /// <summary>
        /// Get text box by identify.
        /// </summary>
        /// <param name="shapeId">shape id.</param>
        /// <returns>Returns the text box that associate with specified shape identifier.</returns>
        public TextBox GetTextBox(int shapeId)
        {
            // Each text box can be taken only once. Getting it removes the entry, so a second call
            // with the same id returns null.
            TextBox textBox = null;
            if (this.textBoxes.ContainsKey(shapeId))
            {
                textBox = this.textBoxes[shapeId];
                this.textBoxes.Remove(shapeId);
            }
            
            return textBox;
        }
    }
}
