namespace ComponentPro.Net.Mail.Rtf
{
    using System;
    using System.Text;

    /// <summary>
    /// Cell formatting for a table cell; GetHtml turns it into an inline CSS style string with a
    /// fixed border, optional shading and a width.
    /// </summary>
    internal class RtfCellFormatting : RtfParagraphFormatting
    {
        private int _backgroundColor;
        private int _cellBorder_bk;
        private bool _cellShadingEnabled_bk;
        private int _cellX_bk;
        private bool _rightBorder_bk;
        private bool _bottomBorder_bk;
        private bool _leftBorder_bk;
        private bool _ignoreNewerWidth_bk;
        private string _newerWidthUnits_bk;
        private RtfTableRow _parentRow_bk;
        private bool _topBorder_bk;
        /// <summary>
        /// Starts at -1 so GetHtml can tell a width that was never set; the setter ignores negative
        /// values, so once set it stays non-negative.
        /// </summary>
        private double _width = -1;
        private double _widthNewer_bk;

        public RtfCellFormatting(RtfModel model, RtfTableRow parent)
            : base(model)
        {
            this.ParentRow = parent;
        }

        internal override string GetHtml()
        {
            StringBuilder style = new StringBuilder();

            // The border is always written as solid black 1pt; the HasTopBorder, HasRightBorder,
            // HasBottomBorder, HasLeftBorder and CellBorder values are not used here.
            style.Append("border-style:solid; padding: 1pt; border-color:black; border-width:1pt;");

            // Shading is appended only when enabled, which assigning BackgroundColor does.
            if(this.CellShadingEnabled)
            {
                string bkColor = base.Model.GetBackgroundColorInCss(this.BackgroundColor);

                style.Append(bkColor);
            }

            // WidthNewer wins when it is non-zero and not ignored, or when Width was never set; in
            // that last case a zero WidthNewer is written as "width:0" plus the units.
            if((!this.IgnoreNewerWidth && (this.WidthNewer != 0)) || this.Width < 0)
            {
                // Unlike the point branch this one adds no trailing semicolon, and a null
                // NewerWidthUnits is written as nothing, so 1440 with units "tw" gives
                // "width:1440tw".
                style.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                    "width:{0}{1}",
                    this.WidthNewer,
                    this.NewerWidthUnits);
            }
            else
            {
                // Invariant culture keeps the decimal point as '.', so 72.5 becomes
                // "width:72.5pt;" under any locale.
                style.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                    "width:{0}pt;",
                    this.Width);
            }

            return style.ToString();
        }

        /// <summary>
        /// Gets or sets the background color of cell.
        /// </summary>
        internal int BackgroundColor
        {
            get => this._backgroundColor;
            set
            {
                // Setting a color switches shading on, even when the color is 0.
                this.CellShadingEnabled = true;

                this._backgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the cell border.
        /// </summary>
        public int CellBorder
        {
            get => this._cellBorder_bk;
            set
            {
                this._cellBorder_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the cell should be shaded.
        /// </summary>
        internal bool CellShadingEnabled
        {
            get => this._cellShadingEnabled_bk;
            set
            {
                this._cellShadingEnabled_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets the cell x.
        /// </summary>
        public int CellX
        {
            get => this._cellX_bk;
            set
            {
                this._cellX_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the cell has border on top.
        /// </summary>
        internal bool HasTopBorder
        {
            get => this._topBorder_bk;
            set
            {
                this._topBorder_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the cell has a right border.
        /// </summary>
        internal bool HasRightBorder
        {
            get => this._rightBorder_bk;
            set
            {
                this._rightBorder_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the cell has a bottom border.
        /// </summary>
        internal bool HasBottomBorder
        {
            get => this._bottomBorder_bk;
            set
            {
                this._bottomBorder_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the cell has a left border.
        /// </summary>
        internal bool HasLeftBorder
        {
            get => this._leftBorder_bk;
            set
            {
                this._leftBorder_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the WidthNewer should be ignored.
        /// </summary>
        public bool IgnoreNewerWidth
        {
            get => this._ignoreNewerWidth_bk;
            set
            {
                this._ignoreNewerWidth_bk = value;
            }
        }

        /// <summary>
        /// Gets or sets the units of WidthNewer.
        /// </summary>
        public string NewerWidthUnits
        {
            get => this._newerWidthUnits_bk;
            set
            {
                this._newerWidthUnits_bk = value;
            }
        }

        /// <summary>
        /// Gets the parent row of the cell.
        /// </summary>
        internal RtfTableRow ParentRow
        {
            get => this._parentRow_bk;
            private set
            {
                this._parentRow_bk = value;
            }
        }

        /// <summary>
        /// Gets the parent table of cell.
        /// </summary>
        internal RtfTable ParentTable => this.ParentRow.ParentTable;

        /// <summary>
        /// Gets or sets the width of the cell.
        /// </summary>
        public double Width
        {
            get => this._width;
            set
            {
                // Negative values are dropped silently, keeping -1 as the only "unset" marker.
                if (value >= 0)
                {
                    this._width = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the unconverted width of the cell.
        /// </summary>
        public double WidthNewer
        {
            get => this._widthNewer_bk;
            set
            {
                this._widthNewer_bk = value;
            }
        }
    }
}
