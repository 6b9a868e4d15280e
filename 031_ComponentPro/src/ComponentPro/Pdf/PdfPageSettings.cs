using System;
using System.Drawing;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// Page sizes in points.
    /// </summary>
    public static class PdfPageSize
    {
        public static readonly SizeF A3 = new SizeF(842, 1190);
        public static readonly SizeF A4 = new SizeF(595, 842);
        public static readonly SizeF A5 = new SizeF(421, 595);
        public static readonly SizeF A6 = new SizeF(297, 421);
        public static readonly SizeF Letter = new SizeF(612, 792);
        public static readonly SizeF Legal = new SizeF(612, 1008);
    }

    public class PdfMargins
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float All
        {
            set { Left = Top = Right = Bottom = value; }
        }
    }

    /// <summary>
    /// How a page comes into view in a full screen presentation, and how long it stays.
    /// </summary>
    public class PdfTransition
    {
        public PdfTransition()
        {
            Style = PdfTransitionEffect.Replace;
            Duration = 1;
        }

        public PdfTransitionEffect Style { get; set; }

        /// <summary>
        /// Seconds the transition takes.
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// Seconds the page is shown before the viewer goes on; 0 means until the user goes on.
        /// </summary>
        public float PageDuration { get; set; }

        internal bool IsSet { get; set; }
    }

    /// <summary>
    /// Page settings: those of a section fall back to the document's for every value not set on
    /// the section, so a document setting made later still reaches the section's pages.
    /// </summary>
    public class PdfPageSettings
    {
        private readonly PdfPageSettings m_parent;
        private SizeF? m_size;
        private PdfPageOrientation? m_orientation;
        private PdfPageRotateAngle? m_rotate;
        private PdfMargins m_margins;
        private PdfTransition m_transition;

        public PdfPageSettings()
        {
            m_size = PdfPageSize.A4;
            m_orientation = PdfPageOrientation.Portrait;
            m_rotate = PdfPageRotateAngle.RotateAngle0;
            m_margins = new PdfMargins { All = 40 };
        }

        internal PdfPageSettings(PdfPageSettings parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// The paper size (portrait); <see cref="Orientation"/> turns it.
        /// </summary>
        public SizeF Size
        {
            get { return m_size ?? m_parent.Size; }
            set { m_size = value; }
        }

        public PdfPageOrientation Orientation
        {
            get { return m_orientation ?? m_parent.Orientation; }
            set { m_orientation = value; }
        }

        public PdfPageRotateAngle Rotate
        {
            get { return m_rotate ?? m_parent.Rotate; }
            set { m_rotate = value; }
        }

        public PdfMargins Margins
        {
            get { return m_margins ?? m_parent.Margins; }
            set { m_margins = value; }
        }

        public PdfTransition Transition
        {
            get
            {
                if (m_transition == null)
                {
                    if (m_parent != null && m_parent.m_transition != null)
                    {
                        return m_parent.m_transition;
                    }
                    m_transition = new PdfTransition();
                }
                m_transition.IsSet = true;
                return m_transition;
            }
            set { m_transition = value; }
        }

        internal PdfTransition GetTransition()
        {
            PdfTransition transition = m_transition ?? (m_parent != null ? m_parent.m_transition : null);
            return transition != null && transition.IsSet ? transition : null;
        }

        public float Width
        {
            get { return GetActualSize().Width; }
        }

        public float Height
        {
            get { return GetActualSize().Height; }
        }

        public void SetMargins(float margins)
        {
            Margins = new PdfMargins { All = margins };
        }

        public void SetMargins(float leftRight, float topBottom)
        {
            Margins = new PdfMargins { Left = leftRight, Right = leftRight, Top = topBottom, Bottom = topBottom };
        }

        /// <summary>
        /// The page size after the orientation: a landscape page has the longer side across.
        /// </summary>
        internal SizeF GetActualSize()
        {
            SizeF size = Size;
            bool landscape = Orientation == PdfPageOrientation.Landscape;
            if (landscape != size.Width > size.Height)
            {
                return new SizeF(size.Height, size.Width);
            }
            return size;
        }

        internal SizeF GetClientSize()
        {
            SizeF size = GetActualSize();
            PdfMargins margins = Margins;
            return new SizeF(size.Width - margins.Left - margins.Right, size.Height - margins.Top - margins.Bottom);
        }
    }

    /// <summary>
    /// The label of a section's pages: prefix and number style, counted from StartNumber.
    /// </summary>
    public class PdfPageLabel
    {
        public PdfPageLabel()
        {
            NumberStyle = PdfNumberStyle.Numeric;
            StartNumber = 1;
        }

        public string Prefix { get; set; }

        public PdfNumberStyle NumberStyle { get; set; }

        public int StartNumber { get; set; }
    }

    /// <summary>
    /// How a viewer opens the document.
    /// </summary>
    public class PdfViewerPreferences
    {
        public bool HideToolbar { get; set; }
        public bool HideMenubar { get; set; }
        public bool HideWindowUI { get; set; }
        public bool FitWindow { get; set; }
        public bool CenterWindow { get; set; }
        public PdfPageDisplayMode PageMode { get; set; }
    }
}
