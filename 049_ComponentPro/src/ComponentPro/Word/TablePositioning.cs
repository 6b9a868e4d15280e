namespace ComponentPro.Word
{
    /// <summary>Specifies positioning parameters for the floating table. </summary>
    public partial class TablePositioning : FormatBase
    {
        /// <summary>
        /// Keys are stored in the owner row's value store, so they must stay distinct from
        /// RowFormat's own keys.
        /// </summary>
        internal const int HorizPositionAbsKey = 109;
        internal const int VertPositionAbsKey = 110;
        internal const int HorizPositionKey = 111;
        internal const int VertPositionKey = 112;
        internal const int HorizRelationToKey = 113;
        internal const int VertRelationToKey = 114;
        internal const int DistanceFromTopKey = 115;
        internal const int DistanceFromBottomKey = 116;
        internal const int DistanceFromLeftKey = 117;
        internal const int DistanceFromRightKey = 118;

        /// <summary>
        /// Matches the 9-point left and right default that RowFormat.GetDefaultValue returns.
        /// </summary>
        internal const float DefaultDistance = 9;
        
        #region Fields

        internal RowFormat ownerRowFormat;

        #endregion

        #region Properties

        /// <summary>Gets or sets absolute position of the table regarding the page horizontal left edge. </summary>
        public AbsoluteHorizontalPosition HorizPositionAbs
        {
            get { return (AbsoluteHorizontalPosition)(GetValue(HorizPositionAbsKey)); }
            set { SetValue(HorizPositionAbsKey, value); }
        }

        /// <summary>Gets or sets absolute position of the table regarding the page vertical edge. </summary>
        public AbsoluteVerticalPosition VertPositionAbs
        {
            get { return (AbsoluteVerticalPosition)(GetValue(VertPositionAbsKey)); }
            set { SetValue(VertPositionAbsKey, value); }
        }

        /// <summary>Gets or sets horizontal position of the floating shape. Position depends on <b>HorizRelationTo</b>. </summary>
        public float HorizPosition
        {
            get { return (float)GetValue(HorizPositionKey); }
            set { SetValue(HorizPositionKey, value); }
        }

        /// <summary>Gets or sets vertical position of the floating shape. Position depends on <b>VertRelationTo</b>. </summary>
        public float VertPosition
        {
            get { return (float)(GetValue(VertPositionKey)); }
            set { SetValue(VertPositionKey, value); }
        }

        /// <summary>Gets or sets anchor of the horizontal position of the floating shape. </summary>
        public RelativeHorizontalPosition HorizRelationTo
        {
            get { return (RelativeHorizontalPosition)(GetValue(HorizRelationToKey)); }
            set { SetValue(HorizRelationToKey, value); }
        }

        /// <summary>Gets or sets anchor of the vertical position of the floating shape. </summary>
        public RelativeVerticalPosition VertRelationTo
        {
            get
            {
                // A vertical position relative to the page edge always reports Margin; the stored
                // anchor is used only when VertPositionAbs is None.
                if (VertPositionAbs == AbsoluteVerticalPosition.None)
                    return (RelativeVerticalPosition)GetValue(VertRelationToKey);
                else
                    return RelativeVerticalPosition.Margin;
            }
            set { SetValue(VertRelationToKey, value); }
        }

        /// <summary>Gets or sets the distance between the rows of the floating table and the text above it. </summary>
        public float DistanceFromTop
        {
            get { return (float)GetValue(DistanceFromTopKey); }
            set { SetValue(DistanceFromTopKey, value); }
        }

        /// <summary>Gets or sets the distance between the rows of the floating table and the text below it. </summary>
        public float DistanceFromBottom
        {
            get { return (float)GetValue(DistanceFromBottomKey); }
            set { SetValue(DistanceFromBottomKey, value); }
        }

        /// <summary>Gets or sets the distance between the rows of the floating table and the text to the left of it. </summary>
        public float DistanceFromLeft
        {
            get { return (float)GetValue(DistanceFromLeftKey); }
            set { SetValue(DistanceFromLeftKey, value); }
        }

        /// <summary>Gets or sets the distance between the rows of the floating table and the text to the right of it. </summary>
        public float DistanceFromRight
        {
            get { return (float)GetValue(DistanceFromRightKey); }
            set { SetValue(DistanceFromRightKey, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor sets no owner composite; values still go through the given RowFormat.
        /// </summary>
        internal TablePositioning(RowFormat rowFormat)
        {
            ownerRowFormat = rowFormat;
        }
        internal TablePositioning(FormatBase owner, int key)
            : base(owner, key)
        {
            // The owner must be a RowFormat; any other FormatBase throws InvalidCastException.
            ownerRowFormat = (RowFormat)owner;
        }
        #endregion


        internal object GetValue(int key)
        {
            // Values and defaults live in the owner row, so reads here and reads through the row
            // see the same data.
            return ownerRowFormat.GetValue(key);
        }

        private void SetValue(int key, object value)
        {
            ownerRowFormat.SetValue(key, value);

            // Writing back to the parsed properties is skipped under the document flag, while the
            // row is loading, or when the row has no property list (TableProperties then stays
            // null).
            if (ownerRowFormat.Document.isLoading || ownerRowFormat.IsUpdating || ownerRowFormat.TableProperties == null) {
                return;
            }
            c_B0A.c_SC3(ownerRowFormat.TableProperties, this);
        }

        internal override object GetDefaultValue(int key)
        {
            // Defaults come from the owner so both classes report the same values.
            return ownerRowFormat.GetDefaultValue(key);
        }
    }
}
