using System;
using System.Drawing;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    public enum PdfLayoutType
    {
        /// <summary>
        /// The element goes on to the next pages when it does not fit.
        /// </summary>
        Paginate = 0,
        /// <summary>
        /// The element stops at the end of the page.
        /// </summary>
        OnePage = 1
    }

    public enum PdfLayoutBreakType
    {
        /// <summary>
        /// Fill the page, then break.
        /// </summary>
        FitPage = 0,
        /// <summary>
        /// A part (e.g. a table row) that does not fit goes whole to the next page.
        /// </summary>
        FitElement = 1
    }

    /// <summary>
    /// How an element is laid out over pages.
    /// </summary>
    public class PdfLayoutSettings
    {
        private RectangleF m_paginateBounds;
        private bool m_usePaginateBounds;

        public PdfLayoutSettings()
        {
        }

        public PdfLayoutSettings(PdfLayoutSettings baseFormat)
        {
            if (baseFormat != null)
            {
                Layout = baseFormat.Layout;
                Break = baseFormat.Break;
                m_paginateBounds = baseFormat.m_paginateBounds;
                m_usePaginateBounds = baseFormat.m_usePaginateBounds;
            }
        }

        public PdfLayoutType Layout { get; set; }

        public PdfLayoutBreakType Break { get; set; }

        /// <summary>
        /// The bounds on the pages after the first; once set they are used.
        /// </summary>
        public RectangleF PaginateBounds
        {
            get { return m_paginateBounds; }
            set
            {
                m_paginateBounds = value;
                m_usePaginateBounds = true;
            }
        }

        internal bool UsePaginateBounds
        {
            get { return m_usePaginateBounds; }
        }
    }

    /// <summary>
    /// Where an element is laid out: the page, the bounds on it and the settings.
    /// </summary>
    public class PdfLayoutInfo
    {
        public PdfPage Page { get; set; }

        public RectangleF Bounds { get; set; }

        public PdfLayoutSettings Format { get; set; }
    }

    /// <summary>
    /// The layout of an HTML element, with the vertical offsets of its page breaks.
    /// </summary>
    public class HtmlLayoutInfo : PdfLayoutInfo
    {
        public float[] VerticalOffsets { get; set; }
    }

    /// <summary>
    /// Where an element ended: the last page it was drawn on and its bounds there.
    /// </summary>
    public class PdfLayoutResult
    {
        private readonly PdfPage m_page;
        private readonly RectangleF m_bounds;

        internal PdfLayoutResult(PdfPage page, RectangleF bounds)
        {
            m_page = page;
            m_bounds = bounds;
        }

        public PdfPage Page
        {
            get { return m_page; }
        }

        public RectangleF Bounds
        {
            get { return m_bounds; }
        }
    }

    public class BeforePageLayoutEventArgs : CancelableEventArgs
    {
        private RectangleF m_bounds;
        private readonly PdfPage m_page;

        public BeforePageLayoutEventArgs(RectangleF bounds, PdfPage page)
        {
            m_bounds = bounds;
            m_page = page;
        }

        public RectangleF Bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }

        public PdfPage Page
        {
            get { return m_page; }
        }
    }

    public delegate void BeforePageLayoutEventHandler(object sender, BeforePageLayoutEventArgs e);

    public delegate void AfterPageLayoutEventHandler(object sender, AfterPageLayoutEventArgs e);

    /// <summary>
    /// The colours and their positions (0 to 1) of a gradient with more than two colours.
    /// </summary>
    public class PdfColorBlend
    {
        public PdfColor[] Colors { get; set; }

        public float[] Positions { get; set; }
    }

    /// <summary>
    /// A brush that runs from one colour to another between two points.
    /// </summary>
    public class PdfLinearGradientBrush : PdfBrush
    {
        private readonly PointF m_start;
        private readonly PointF m_end;

        public PdfLinearGradientBrush(PointF point1, PointF point2, PdfColor color1, PdfColor color2)
        {
            m_start = point1;
            m_end = point2;
            LinearColors = new[] { color1, color2 };
        }

        public PdfColor[] LinearColors { get; set; }

        public PdfColorBlend InterpolationColors { get; set; }

        internal override XBrush ToXBrush(float alpha)
        {
            PdfColor[] colors = LinearColors;
            if (InterpolationColors != null && InterpolationColors.Colors != null && InterpolationColors.Colors.Length > 1)
            {
                PdfColor[] blend = InterpolationColors.Colors;
                colors = new[] { blend[0], blend[blend.Length - 1] };
            }
            return new XLinearGradientBrush(new XPoint(m_start.X, m_start.Y), new XPoint(m_end.X, m_end.Y),
                colors[0].ToXColor(alpha), colors[1].ToXColor(alpha));
        }
    }
}
