namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the margins of a page or section.
    /// </summary>
    public sealed partial class MarginsF
    {
        /// <summary>
        /// Sets all margins to the same value. 
        /// If different values are assigned to individual margins then a value of zero is returned.
        /// </summary>
        public float All
        {
            get
            {
                // Equality is an exact float comparison. Sides that differ only by rounding make
                // All return 0. A NaN side also makes All return 0, because NaN never compares
                // equal.
                if (!AreAllEqual)
                    return 0;
                return left;
            }
            set
            {
                // Setting NaN always writes all four, since NaN never equals left.
                if (left != value || !AreAllEqual)
                {
                    left = right = top = bottom = value;
                }
            }
        }

        /// <summary>
        /// The left margin in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        public float Left
        {
            get
            { return left; }
            set
            {
                if (value != left)
                {
                    left = value;
                }
            }
        }

        /// <summary>
        /// The right margin in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        public float Right
        {
            get
            { return right; }
            set
            {
                if (value != right)
                {
                    right = value;
                }
            }
        }

        /// <summary>
        /// The top margin in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        public float Top
        {
            get
            { return top; }
            set
            {
                if (value != top)
                {
                    top = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the bottom margin in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        public float Bottom
        {
            get
            { return bottom; }
            set
            {
                if (value != bottom)
                {
                    bottom = value;
                }
            }
        }

        bool AreAllEqual
        {
            get
            {
                return left == right && right == top && top == bottom;
            }
        }

        float left, right, top, bottom;

        /// <summary>
        /// ExtraMargin is kept apart from the four sides. All, the equality check and Clone ignore
        /// it, so a clone starts with ExtraMargin at zero.
        /// </summary>
        internal float ExtraMargin { get { return extraMargin; } set { if (value != extraMargin) { extraMargin = value; } } }
        float extraMargin;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarginsF"/> class.
        /// </summary>
        public MarginsF()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MarginsF"/> class using the specified values in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        /// <param name="left">The left margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="top">The top margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="right">The right margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="bottom">The bottom margin in document's preview inches (0.96 inaches per default resolution).</param>
        public MarginsF(float left, float top, float right, float bottom)
        {
            // Parameter order is left, top, right, bottom, which differs from the order of the
            // properties.
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarginsF"/> class using the specified values in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        /// <param name="all">The left, top, right and bottom margins in the document's preview inches (0.96 inaches per default resolution).</param>
        public MarginsF(float all)
        {
            // Same result as setting All on a new instance.
            left = all;
            top = all;
            right = all;
            bottom = all;
        }

        /// <summary>
        /// Clones the margins into new object.
        /// </summary>
        public MarginsF Clone() { return new MarginsF(Left, Top, Right, Bottom); }
    }
}
