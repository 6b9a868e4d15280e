namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the margins of a page or section.
    /// </summary>
    public sealed class Margins
    {
        /// <summary>
        /// Sets all margins to the same value.
        /// If different values are assigned to individual margins then a value of zero is returned.
        /// </summary>
        public int All
        {
            get
            {
                // Zero is returned both when the margins differ and when all four are set to zero,
                // so the two cases cannot be told apart.
                if (!AreAllEqual)
                    return 0;
                return left;
            }
            set
            {
                // All four are written unless they already all equal value.
                if (left != value || !AreAllEqual)
                {
                    left = right = top = bottom = value;
                }
            }
        }

        /// <summary>
        /// The left margin in document preview inches (0.96 inaches per default resolution).
        /// </summary>
        public int Left
        {
            get
            { return left; }
            // No range check is made; negative values are stored as given.
            set
            {
                if (value != left)
                {
                    left = value;
                }
            }
        }
        /// <summary>
        /// The right margin in document preview inches (0.96 inaches per default resolution).
        /// </summary>
        public int Right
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
        /// The top margin in document preview inches (0.96 inaches per default resolution).
        /// </summary>
        public int Top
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
        public int Bottom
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

        int left, right, top, bottom;

        /// <summary>
        /// Initializes a new instance of the <see cref="Margins"/> class.
        /// </summary>
        public Margins()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Margins"/> class using the specified values in the document's preview inches (0.96 inaches per default resolution).
        /// </summary>
        /// <param name="left">The left margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="top">The top margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="right">The right margin in the document's preview inches (0.96 inaches per default resolution).</param>
        /// <param name="bottom">The bottom margin in document's preview inches (0.96 inaches per default resolution).</param>
        public Margins(int left, int top, int right, int bottom)
        {
            // Parameter order is left, top, right, bottom, which differs from the order of the
            // properties.
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }
}
