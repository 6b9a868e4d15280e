namespace ComponentPro.Word
{
    /// <summary>
    /// A Break instance specifies a break location, such as a line break.
    /// </summary>
    public partial class Break : ParagraphItem
    {
        private BreakType type;
        private TextRange textRange;
        /// <summary>
        /// Gets the type of this node.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get
            {
                return NodeType.Break;
            }
        }
#endif

        /// <summary>
        /// Gets the type of this break instance.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BreakType BreakType
        {
            get { return type; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal TextRange c_C1W
        {
            get { return textRange; }
            set { textRange = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override int c_UPW
        {
            get
            {
                // This relies on textRange being non-null. The constructor always creates one, but
                // c_C1W can replace it.
                return base.c_UPW + textRange.Text.Length;
            }
        }
#endif

        /// <summary>
        /// Initializes a new instance of the Break class with line break type.
        /// </summary>
        /// <param name="doc">The document.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Break(WordDocument doc)
            : this(doc, BreakType.LineBreak)
        {
        }
#endif

        /// <summary>
        /// Initializes a new instance of the Break class with the specified break type.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="breakType">The break type.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Break(WordDocument doc, BreakType breakType)
            : base(doc)
        {
            type = breakType;
            textRange = new TextRange(doc);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_VPW(Paragraph owner, int index)
        {
            base.c_VPW(owner, index);
            // Only line breaks change the paragraph text; other break types leave it as is.
            if (OwnerParagraph != null && type == BreakType.LineBreak)
            {
                // Insertion passes offset 0 and the break's text.
                OwnerParagraph.ReplaceRangeText(this, 0, textRange.Text);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_WPW()
        {
            base.c_WPW();
            if (OwnerParagraph != null && type == BreakType.LineBreak)
            {
                // Removal passes the length of that same text and an empty string, mirroring the
                // insertion call.
                OwnerParagraph.ReplaceRangeText(this, textRange.Text.Length, string.Empty);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.Break);
            // Only the break type is saved. The text range is not written here.
            writer.WriteAttribute("BreakType", this.BreakType);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // Loading restores only the type and keeps the empty text range created by the
            // constructor.
            type = (BreakType)reader.ReadEnum("BreakType", typeof(BreakType));
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_LU1()
        {
            c_K1A.SetStoreValue("text-range", textRange);
        }
#endif
    }
}
