namespace ComponentPro.Word
{
    ///<summary>
    /// Information about the column.
    ///</summary>
    public partial class Column : SerializableNode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="Column"/>.
        /// </summary>
        public Column(WordDocument doc) : base(doc, null)
        {
        }

        #endregion

        #region Events

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        /// <remarks>
        /// The width unit is points
        /// </remarks>
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or sets the space between columns.
        /// </summary>
        /// <remarks>
        /// The space unit is points
        /// </remarks>
        public float Space
        {
            get { return space; }
            set { space = value; }
        }

        #endregion

        #region Public Methods

        #endregion

        #region Internal Methods

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // Space is stored under the key "Spacing". The reader uses the same key, so renaming
            // it on one side only breaks the round trip.
            writer.WriteAttribute("Width", this.Width);
            writer.WriteAttribute("Spacing", this.Space);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // Both keys are read unconditionally, unlike the optional keys in Background.
            this.Width = reader.ReadSingle("Width");
            this.Space = reader.ReadSingle("Spacing");
        }

        /// <summary>
        /// A shallow copy is enough here: width and space are value types, so the clone is
        /// independent.
        /// </summary>
        internal Column c_HBC()
        {
            return ((Column)base.c_NV1());
        }

        #endregion

        #region Fields

        private float width;

        private float space;
        #endregion
    }
}
