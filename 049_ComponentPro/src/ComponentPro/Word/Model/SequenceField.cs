// Written from its callers (048's picture captions, 048/049's writers): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A SEQ field: the number of an item of a named sequence (a caption's "Figure 1").
    /// </summary>
    public class SequenceField : WordField
    {
        private string captionName = string.Empty;

        public SequenceField(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.SeqField; }
        }

        /// <summary>
        /// Gets or sets the name of the sequence.
        /// </summary>
        public string CaptionName
        {
            get { return captionName; }
            set { captionName = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the format of the number.
        /// </summary>
        public NumberingFormat NumberFormat { get; set; }
    }
}
