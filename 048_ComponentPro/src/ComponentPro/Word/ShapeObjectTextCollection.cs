using System;
using System.Collections.Generic;



namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of TextBox items which associated with a Shape.
    /// </summary>
    [CLSCompliant(false)]
    public partial class ShapeObjectTextCollection
    {
        /// <summary>
        /// Maps a shape id to the text box attached to that shape.
        /// </summary>
        private Dictionary<int, TextBox> Box = new Dictionary<int, TextBox>();

        /// <summary>
        /// Parameterless constructor.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public ShapeObjectTextCollection()
        {
        }
#endif

        /// <summary>
        /// Adds a Textbox to collection.
        /// </summary>
        /// <param name="shapeId">The shape id.</param>
        /// <param name="textBox">The TextBox.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void AddTextBox(int shapeId, TextBox textBox)
        {
            if (Box == null)
                Box = new Dictionary<int, TextBox>();
            // Dictionary.Add throws ArgumentException if the shape id is already registered.
            Box.Add(shapeId, textBox);
        }
#endif

        /// <summary>
        /// Gets a Textbox by its shape ID.
        /// </summary>
        /// <param name="shapeId">The shape id.</param>
        /// <returns>The TextBox found or null.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextBox GetTextBox(int shapeId)
        {
            // The entry is removed once it is fetched. Each text box is handed out at most once,
            // and a second call with the same id returns null.
            TextBox tb = null;
            if (Box.ContainsKey(shapeId))
            {
                tb = Box[shapeId];
                Box.Remove(shapeId);
            }
            return tb;
        }
#endif
    }
}
