// Written from its callers in 048, 049 and 113 (no part holds them): a section's page setup, the document's view
// setup, and the enums of their line numbering, document grid and view.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// A section's page: size, orientation, margins, header and footer distances, page borders, page numbering,
    /// line numbering and the document grid. Sizes are in points.
    /// </summary>
    public partial class PageSetup : FormatBase
    {
        internal const int BordersKey = 1;

        private SizeF pageSize = new SizeF(612f, 792f);
        private MarginsF margins = new MarginsF(90f, 72f, 90f, 72f);

        public PageOrientation Orientation = PageOrientation.Portrait;
        public float HeaderDistance = 36f;
        public float FooterDistance = 36f;
        public bool DifferentFirstPage;
        public bool Bidi;
        public float DefaultTabWidth = 36f;
        public PageAlignment VerticalAlignment = PageAlignment.Top;
        public PageBorderAppliesTo PageBordersApplyType = PageBorderAppliesTo.AllPages;
        public PageBorderDistanceFrom PageBorderDistanceFrom = PageBorderDistanceFrom.Text;
        public bool IsFrontPageBorder;
        public bool RestartPageNumbering;
        public int PageStartingNumber = 1;
        public PageNumberStyle PageNumberStyle;
        public LineNumberRestartMode LineNumberingMode = LineNumberRestartMode.None;
        public int LineNumberingStartValue;
        public int LineNumberingStep;
        public float LineNumberingDistanceFromText;
        public bool LineNumberingActive;
        /// <summary>The distance between the lines of the document grid, in points.</summary>
        public float LinePitch;
        public GridPitchType GridPitchType = GridPitchType.None;
        /// <summary>The default width of a table grid column, in points.</summary>
        internal float c_CJY;
        /// <summary>True when a line separates the section's columns.</summary>
        internal bool c_HJY;
        /// <summary>True when the section's columns are of equal width.</summary>
        internal bool c_KJY = true;
        public bool DifferentOddAndEvenPages;
        /// <summary>True once a reader has given the section its own page setup.</summary>
        internal bool c_ZHY;

        public PageSetup() : base()
        {
        }

        internal PageSetup(WordDocument doc) : base(doc)
        {
        }

        public SizeF PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public MarginsF Margins
        {
            get { return margins; }
            set { margins = value; }
        }

        /// <summary>The width between the left and right margins.</summary>
        public float ClientWidth
        {
            get { return pageSize.Width - margins.Left - margins.Right; }
        }

        public BorderCollection Borders
        {
            get { return (BorderCollection)this[BordersKey]; }
        }

        internal bool LineBetweenColumns
        {
            get { return c_HJY; }
            set { c_HJY = value; }
        }

        /// <summary>The document grid's line pitch in points (as the DOCX writer names it).</summary>
        internal float LinesPerPage
        {
            get { return LinePitch; }
            set { LinePitch = value; }
        }

        internal PageBorderDistanceFrom PageBorderOffsetFrom
        {
            get { return PageBorderDistanceFrom; }
            set { PageBorderDistanceFrom = value; }
        }

        internal GridPitchType c_DJY
        {
            get { return GridPitchType; }
            set { GridPitchType = value; }
        }

        internal bool LineNumberingInfoSpecified
        {
            get { return LineNumberingActive || LineNumberingStep != 0; }
        }

        /// <summary>The page size.</summary>
        internal SizeF GetPageSize()
        {
            return pageSize;
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }

        protected override FormatBase GetDefComposite(int key)
        {
            if (key == BordersKey)
                return GetDefComposite(BordersKey, new BorderCollection(this, BordersKey));
            return null;
        }

        internal override object c_NV1()
        {
            PageSetup clone = (PageSetup)base.c_NV1();
            clone.margins = margins.Clone();
            clone.CopyValues(this);
            return clone;
        }
    }

    /// <summary>How the document is shown when opened: its view and zoom.</summary>
    public partial class ViewSetup : SerializableNode
    {
        public DocumentLayout DocumentViewType = DocumentLayout.PrintLayout;
        public int ZoomPercent = 100;
        public ZoomType ZoomType = ZoomType.None;

        internal ViewSetup(WordDocument doc) : base(doc, null)
        {
        }

        /// <summary>A copy for another document.</summary>
        internal ViewSetup c_HBC(WordDocument doc)
        {
            ViewSetup clone = new ViewSetup(doc);
            clone.DocumentViewType = DocumentViewType;
            clone.ZoomPercent = ZoomPercent;
            clone.ZoomType = ZoomType;
            return clone;
        }
    }

    /// <summary>When line numbers start again (None: the lines are not numbered).</summary>
    public enum LineNumberRestartMode
    {
        None = -1,
        RestartPage = 0,
        RestartSection = 1,
        Continuous = 2
    }

    /// <summary>The document grid of a section (the .doc clm values).</summary>
    public enum GridPitchType
    {
        None = 0,
        CharsAndLine = 1,
        LinesOnly = 2,
        SnapToChars = 3
    }

    /// <summary>The view a document opens in.</summary>
    public enum DocumentLayout
    {
        None,
        PrintLayout,
        OutlineLayout,
        NormalLayout,
        WebLayout
    }
}
