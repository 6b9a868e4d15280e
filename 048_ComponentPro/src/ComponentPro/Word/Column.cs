namespace ComponentPro.Word
{
    /// <summary>
    /// 	<para>Represents a column in the section.</para>
    /// 	<example>
    /// 		This sample shows how to specify columns of the section.
    /// 		<code source="..\..\Examples\ComponentPro.Word.CS\Columns.cs" lang="cs" title="[C#] Columns"/>
    /// 		<code source="..\..\Examples\ComponentPro.Word.VB\Columns.vb" lang="vbnet" title="[VB.NET] Columns "/>
    ///    </example>
    /// </summary>
    public partial class Column : SerializableNode
    {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private float width;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private float space;
#endif

        /// <summary>
        /// 	<para>Gets or sets the width of the current column.</para>
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public float Width
        {
            get { return width; }
            set { width = value; }
        }
#endif

        /// <summary>
        /// 	<para>Gets or sets space width between the current column and the next column.</para>
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public float Space
        {
            get { return space; }
            set { space = value; }
        }
#endif

        /// <summary>
        /// 	<para>Creates a column.</para>
        /// </summary>
        /// <param name="doc">The document which contains the section.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Column(WordDocument doc)
            : base(doc, null)
        {

        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            // The base call runs before the column's own values are written, and c_XT1 keeps the
            // same order when reading.
            base.c_EU1(writer);
            writer.WriteAttribute("Width", Width);
            // Space is stored under the name "Spacing", not "Space"; c_XT1 reads the same key, so
            // renaming either side alone would leave stored values unread.
            writer.WriteAttribute("Spacing", Space);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            Width = reader.ReadSingle("Width");
            Space = reader.ReadSingle("Spacing");
        }
#endif

        internal Column CloneColumn()
        {
            // The cast only succeeds when the base call returns a Column.
            return (Column)base.c_NV1();
        }
    }
}
