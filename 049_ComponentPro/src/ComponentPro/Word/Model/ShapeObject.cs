// Written from its callers (048/049's readers, writers and the shape table): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A floating shape in a paragraph (a picture, text box or drawing): its anchor record and shape data.
    /// </summary>
    public class ShapeObject : ParagraphItem
    {
        private FileShapeAddress anchor;

        public ShapeObject(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Shape; }
        }

        /// <summary>
        /// The shape's anchor record (FSPA: shape id, bounds, wrapping), made when first asked for.
        /// </summary>
        internal FileShapeAddress ShapeAddress
        {
            get { return anchor ?? (anchor = new FileShapeAddress()); }
            set { anchor = value; }
        }

        /// <summary>
        /// True when the shape is in a header or footer (its drawing is the header document's).
        /// </summary>
        internal bool IsInHeaderFooter { get; set; }

        private TextBoxList textBoxes;

        /// <summary>
        /// The text boxes the shape holds (the RTF reader adds them as it meets them; the writers walk them), made
        /// when first asked for.
        /// </summary>
        internal TextBoxList TextBoxes
        {
            get { return textBoxes ?? (textBoxes = new TextBoxList(Document)); }
        }
    }
}
