using System;
using System.Runtime.InteropServices;
using Drawing = System.Drawing;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Diagnostics;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.UIImaging;

using Microsoft.WindowsCE.Forms;

namespace Agilent.Instrumentation.Framework.UI.UIGraph
{
    /// <summary>
    /// Touch-screen graph control; the grid, labels and plotted lines are all drawn into one cached
    /// image that is copied to the screen on paint.
    /// </summary>
    public class UIGraph : UIBase
    {
        #region Member Variable - Constant

        // Plotter Offset for deciding the margin of the plotter
        private const int PLOTTER_RIGHT_OFFSET  = 5; 
        /// <summary>
        /// The top offset also sizes the single-point square and the height of the end-marker
        /// triangle.
        /// </summary>
        private const int PLOTTER_TOP_OFFEST    = 10; 
        private const int PLOTTER_LEFT_OFFSET   = 50; 
        private const int PLOTTER_BOTTOM_OFFSET = 30; 

        // Plotter Boundaries, the 'actual' drwaing region of the plotter
        private int PLOTTER_TOP;
        /// <summary>
        /// Set only in OnResize; until then all four bounds are zero.
        /// </summary>
        private int PLOTTER_BOTTOM;
        private int PLOTTER_LEFT;
        private int PLOTTER_RIGHT;

        #endregion

        #region Member Variable - Mutable

        /// <summary>
        /// With an incremental update this holds only the two newest revolutions; after a clear it
        /// holds every revolution passed in.
        /// </summary>
        private ushort[][][] m_array;             // Array of Data to be plotted, [x][y][z] , x = any "revolution", y = material number, z = dye spot number
        private int m_YInterval;                  // Interval by value on Y Axis
        private int m_XInterval;                  // Interval by value on X Axis
        private int m_NumOfYInterval;             // Max # of Interval on Y Axis
        private int m_NumOfXInterval;             // Max # of Interval on X Axis
        private float m_YPointGap;                // Gap between consecutive Y label/ this is for grid only
        private float m_XPointGap;                // Gap between consecutive X label/ this is for grid only
        private float m_YMax;                     // Maximum point on Y Axis - based on Data Passed
        private float m_YMin;                     // Minimum point on Y Axis - based on Data Passed
        private int m_StartFillIndex;             // since it may be necessary to draw the line two points at a time, but we may only want the line to start two
                                                  // points in from the left side of the display if there are only 3 old points(so it only goes across 1/3 of
                                                  // the graph until there are multiple of old points-- need to check to ensure division of points is even for 
                                                  // full graph.  In other words, line should not 'move full window width' to catch up, but should slowly buid
                                                  // across the screen as points are added until it reaches the full window.

        // Grapher Settings
        private UIGraphSettings dv;

        #endregion

        #region Public Property

        public UIGraphSettings Settings
        {
            get
            {
                return this.dv;
            }
            set
            {
                this.dv = value;
            }
        }

        /// <summary>
        /// The newest maximum point on Y will be calculated based on these legends
        /// </summary>
        public List<int> LegendFilter
        {
            get
            {
                return m_legendFilter;
            }

            set
            {
                m_legendFilter = value;
            }
        }

        /// <summary>
        /// The newest maximum point on Y will be calculated based on these units
        /// </summary>
        public List<int> UnitFilter
        {
            get
            {
                return m_unitFilter;
            }

            set
            {
                m_unitFilter = value;
            }
        }

        /// <summary>
        /// The legends whose lines are drawn; when null, all legends are drawn
        /// </summary>
        public List<int> DyeFilter
        {
            get
            {
                return m_dyeFilter;
            }

            set
            {
                m_dyeFilter = value;
            }
        }

        /// <summary>
        /// The tracking plot/line color to use.  List is ordered by legend.
        /// For each dye/legend, it will be assume that a line(s) for that
        /// dye will exist for each unit assigned to it.
        /// </summary>
        public List<Drawing.Color> LineColor
        {
            get
            {
                return m_lineColor;
            }

            set
            {
                m_lineColor = value;
            }
        }

        #endregion

        #region Private Property

        /// <summary>
        /// Single image contain both grid and axis label, used as a cache
        /// to prevent redundant drawing
        /// Note that the cache image need to check dispose because
        /// if its assign to createGraphics() then the image may be
        /// "out-of-synch" for updated pixel matching between the Graphics and the Bitmap
        /// </summary>
        private UIImage ImgGridLabel
        {
            get
            {
                if (m_imgGridLabel == null)
                {
                    // Rebuilt lazily after any assignment of null, so setting null is how callers
                    // force the grid to be redrawn with new Y limits.
                    m_imgGridLabel = new UIImage(this.Width, this.Height);

                    m_imgGridLabel.Graphics.Clear(Drawing.Color.White);
                    this.DrawGrid(m_imgGridLabel);
                    this.DrawLabel(m_imgGridLabel);

                    // Estimates three bytes per pixel for the debug memory tally; the setter
                    // subtracts the same amount so the running total stays balanced.
                    long l = ((Drawing.Image)m_imgGridLabel.Bitmap).Height * ((Drawing.Image)m_imgGridLabel.Bitmap).Width * 3;
                    DebugMode.Instance.SetGraphicMemory(l, true);
                }

                return m_imgGridLabel;
            }
            set
            {
                long l = 0;

                if (m_imgGridLabel != null)
                {
                    l = ((Drawing.Image)m_imgGridLabel.Bitmap).Height * ((Drawing.Image)m_imgGridLabel.Bitmap).Width * 3;
                    DebugMode.Instance.SetGraphicMemory(l, false);
                    m_imgGridLabel.Dispose();
                }

                // The old marker position lives only in the image being dropped, so it must be
                // forgotten here, otherwise the next XOR draw would erase nothing and leave a
                // stray line.
                this.m_XEndMarkLine = null;
                m_imgGridLabel = value;

                if (m_imgGridLabel != null)
                {
                    l = ((Drawing.Image)m_imgGridLabel.Bitmap).Height * ((Drawing.Image)m_imgGridLabel.Bitmap).Width * 3;
                    DebugMode.Instance.SetGraphicMemory(l, true);
                }
            }
        }
        #endregion

        #region Member Variables

        // DrawLine delegate ushort[lengend][unit]
        public delegate void DrawLineDel(UIImage img, int legend, int unit);
        private List<int> m_unitFilter = null;
        private List<int> m_legendFilter = null;
        private List<int> m_dyeFilter = null;

        private IntPtr hPenXEndMarkLine = IntPtr.Zero;
        private Drawing.Point[] m_XEndMarkLine = null;

        // Variable used for drawing grid
        private Drawing.StringFormat m_YLabelAlignment = new Drawing.StringFormat()
        {
            Alignment = Drawing.StringAlignment.Near,
            LineAlignment = Drawing.StringAlignment.Center
        };
        private Drawing.StringFormat m_XLabelAlignment = new Drawing.StringFormat()
        {
            Alignment = Drawing.StringAlignment.Center,
            LineAlignment = Drawing.StringAlignment.Center
        };
        private Drawing.Font tahomaFont = null;
        private Drawing.Font rotatedFont = null;

        /// <summary>
        /// Specify the line color of the plotter
        /// </summary>
        private List<Drawing.Color> m_lineColor = new List<Drawing.Color>();

        // Cache image to keep track of grid
        private UIImage m_imgGridLabel = null;

        // Pen and Brush
        private Drawing.Pen blackPen = new Drawing.Pen(Drawing.Color.Black);
        private Drawing.SolidBrush blackBrush = new Drawing.SolidBrush(Drawing.Color.Black);
        private Drawing.Pen gainsboroPen = new Drawing.Pen(Drawing.Color.Gainsboro);
        private Drawing.Pen linePen = new Drawing.Pen(Drawing.Color.Empty);
        private Drawing.SolidBrush customBrush = new Drawing.SolidBrush(Drawing.Color.Empty);

        // Array of Point used for plot
        private Drawing.Point[] baseline = null;            // Baseline from zero value
        private Drawing.Point[] line = null;                // Actual line connecting the old and new point

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Settings come from the properties object by reference, so scale changes made here are
        /// visible to the owner.
        /// </summary>
        public UIGraph(UIGraphProperties p)
            : base(p)
        {
            // Init Settings object
            this.Settings = p.Settings;

            //---Setup Pen---//
            this.hPenXEndMarkLine = GDI.CreatePen(
                GDI.PS.DASH,
                1,
                GDI.ToWin32Color(Drawing.Color.Blue) ^ GDI.ToWin32Color(this.BackColor));

            //---Setup Fonts---//
            this.tahomaFont = new Drawing.Font("Tahoma", 8.5f, Drawing.FontStyle.Regular);
            using (Drawing.Graphics g = base.CreateGraphics())
            {
                this.rotatedFont = UIGraph.CreateRotatedFont("Tahoma", 9, 90, g);
            }
        }

        #endregion

        #region Public Method

        public override void RaiseRemoteAccessAction()
        {
        }

        public Drawing.Bitmap BackgroundPaint()
        {
            return this.ImgGridLabel.Bitmap;
        }

        /// <summary>
        /// Draw the cached grid image, holding the graph lines, to the UI
        /// </summary>
        /// <param name="e">Paint arguments</param>
        protected override void UIBeginPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Draw the Grid Background Image
                this.DrawImage(ImgGridLabel.Bitmap, e.Graphics, Drawing.Point.Empty);
                // A copy of the cache is kept as the background image; Refresh disposes it before
                // each repaint.
                Drawing.Image oldBackground = this.BackgroundImage;
                this.BackgroundImage = new Drawing.Bitmap(ImgGridLabel.Bitmap);
                if (oldBackground != null) oldBackground.Dispose();
            }
            catch (OutOfMemoryException ex)
            {
                HandleException.Process("UIGraph.cs - UIBeginPaint() - (" + base.Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGraph.cs - UIBeginPaint() - (" + base.Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        protected override void UIBaseClicked()
        {
        }

        // Update point from new Array
        public void UpdatePoint(ushort[][][] array)
        {
            this.UpdatePoint(array, true);
        }

        /// <summary>
        /// With plotAll false, only the segment between the two newest revolutions is added to the
        /// existing image, unless DrawLine decides the scale changed and forces a full redraw.
        /// </summary>
        public void UpdatePoint(ushort[][][] array, bool plotAll)
        {
            // when plotAll is set, clear the existing graph, then redraw a new one.
            this.Settings.ClearGraph = plotAll;

            // Draw Value from the Array
            DrawLineDel l = this.DrawLine(
                    new Drawing.Rectangle(this.PLOTTER_LEFT + 1, this.PLOTTER_TOP, this.PLOTTER_RIGHT - this.PLOTTER_LEFT - 1, this.PLOTTER_BOTTOM - this.PLOTTER_TOP - 1),
                    array,
                    this.Settings);

            // if clear graph, remove the background image 
            if (this.Settings.ClearGraph)
                this.ImgGridLabel = null;

            // Draw End Marker Line
            if (Settings.XEndMarkLine == true)
            {
                // Drawing the previous marker again with XOR erases it before the new one is
                // drawn.
                if (this.m_XEndMarkLine != null)
                {
                    DrawXEndMarkLine(this.ImgGridLabel, this.m_XEndMarkLine);
                }

                // Example: 10 revolutions with a gap of 20 px put the marker at 50 + 9 * 20 + 2 =
                // 232.
                int x = (int)(this.PLOTTER_LEFT + ((array.Length - 1) * m_XPointGap) + 2);
                this.m_XEndMarkLine = new Drawing.Point[]{
                    new Drawing.Point(x, this.PLOTTER_TOP),
                    new Drawing.Point(x, this.PLOTTER_BOTTOM - 1)};
                DrawXEndMarkLine(this.ImgGridLabel, this.m_XEndMarkLine);
            }

            // *** draw lines for all legends/dyes *** //
            int legend;
            int unit;
            // Throws if LegendFilter or UnitFilter is still null, because both are iterated
            // without a check.
            foreach (int tmpVarLegend in this.m_legendFilter)
            {
                legend = tmpVarLegend;
                foreach (int tmpVarUnit in this.m_unitFilter)
                {
                    unit = tmpVarUnit;
                    if (m_dyeFilter != null)
                    {
                        if (m_dyeFilter.Contains(legend))
                        {
                            l(this.ImgGridLabel, legend, unit);
                        }
                    }
                    else
                    {
                        l(this.ImgGridLabel, legend, unit);
                    }
                }
            }

            this.Refresh();
        }

        // Clear Grapher
        public void ClearGraph()
        {
            this.ImgGridLabel = null;
            DrawLineDel l = this.DrawLine(
                    new Drawing.Rectangle(this.PLOTTER_LEFT + 1, this.PLOTTER_TOP, this.PLOTTER_RIGHT - this.PLOTTER_LEFT - 1, this.PLOTTER_BOTTOM - this.PLOTTER_TOP - 1),
                    null,
                    this.Settings);
        }

        // Used to Draw String onto Graphics
        public void DrawString(String text, Drawing.StringFormat sf)
        {
            Drawing.Graphics gg = this.CreateGraphics();
            Drawing.Font typeFace = new Drawing.Font("Tahoma", 14f, Drawing.FontStyle.Regular);
            gg.DrawString(text, typeFace, this.blackBrush,
                            new Drawing.RectangleF(this.PLOTTER_LEFT + 1, this.PLOTTER_TOP, this.PLOTTER_RIGHT - this.PLOTTER_LEFT - 1, this.PLOTTER_BOTTOM - this.PLOTTER_TOP - 1),
                            sf);
        }

        // Public call for DrawLine
        public DrawLineDel DrawLine(Drawing.Size size, ushort[][][] array, UIGraphSettings settings)
        {
            return this.DrawLine(new Drawing.RectangleF(0, 0, size.Width, size.Height), array, settings);
        }

        /// <summary>
        /// Main method to draw graph/lines
        /// </summary>
        /// <param name="bound"></param>
        /// <param name="array"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public DrawLineDel DrawLine(Drawing.RectangleF bound, ushort[][][] array, UIGraphSettings settings)
        {
            // IF NO DATA RECEIVE, CLEAR PLOTTER
            if (array == null)
            {
                // Passing null resets the current Y range to the stored limits and yields no draw
                // delegate.
                settings.ClearGraph = true;
                settings.YMaxCurrent = settings.YMaxValue;
                settings.YMinCurrent = settings.YMinValue;
            }
            else
            {
                // IF THE GRAPH IS NOT CLEARED, ONLY THE TWO NEWEST REVOLUTIONS ARE DRAWN, OTHERWISE CLEAR PLOTTER
                if (!settings.ClearGraph && array.Length > 2)
                {
                    m_array = new ushort[2][][];
                    m_array[0] = array[array.Length - 2];
                    m_array[1] = array[array.Length - 1];
                }
                else
                {
                    settings.ClearGraph = true;
                }

                settings.YMaxCurrent = settings.YMaxValue;
                settings.YMinCurrent = settings.YMinValue;

                // Calculate YMax and YMin, filtered if the Y auto scale enabled 
                CalculateYMinMaxValue(array, settings.YAutoScale, out m_YMax, out m_YMin);

                // if the Y axis scale is set to be auto
                if (settings.YAutoScale)
                {
                    // Grows the maximum by YGrowthFactor at each step until it covers the data, so
                    // the scale moves in coarse steps and redraws less often. Example: current
                    // 100, factor 1.5, data 200 gives 150, then 200 because 225 would overshoot. A
                    // step that does not grow goes straight to the data maximum.
                    while (settings.YMaxCurrent < m_YMax)
                    {
                        // * settings.YGrowthFactor only allow the Y auto adjust when Y Max value grow beyond less than 
                        // *	settings.YGrowthFactor * current YMax value
                        float tempVar = settings.YMaxCurrent * settings.YGrowthFactor;

                        // With no filtered data m_YMax stays negative infinity, so this loop does
                        // not run.
                        if ((m_YMax > tempVar) && (tempVar > settings.YMaxCurrent) && (!float.IsNaN(tempVar)))
                            settings.YMaxCurrent = tempVar;
                        else
                            settings.YMaxCurrent = m_YMax;

                        settings.ClearGraph = true;
                        settings.YMaxValue = settings.YMaxCurrent;
                    }

                    while (settings.YMinCurrent > m_YMin)
                    {
                        // * settings.YGrowthFactor only allow the Y auto adjust when Y Min value grow beyond less than 
                        // *	settings.YGrowthFactor * current YMin value
                        float tempVar2 = settings.YMinCurrent * (2 - settings.YGrowthFactor);

                        if ((m_YMin < tempVar2) && (tempVar2 < settings.YMinCurrent) && (!float.IsNaN(tempVar2)))
                            settings.YMinCurrent = tempVar2;
                        else
                            settings.YMinCurrent = m_YMin;

                        settings.ClearGraph = true;
                        settings.YMinValue = settings.YMinCurrent;
                    }
                }
                else
                {
                    if (settings.YMaxCurrent < m_YMax)
                    {
                        settings.YMaxCurrent = m_YMax;
                        settings.ClearGraph = true;
                        settings.YMaxValue = settings.YMaxCurrent;
                    }

                    if (settings.YMinCurrent > m_YMin)
                    {
                        settings.YMinCurrent = m_YMin;
                        settings.ClearGraph = true;
                        settings.YMinValue = settings.YMinCurrent;
                    }
                }

                // this array is used to store, either the last 2 revolution, or all revolution
                if (settings.ClearGraph)
                {
                    this.m_array = array;
                }

                // In the incremental case the two points are placed at the last two X positions of
                // the full series rather than at the left edge.
                if (m_array.Length == 2)
                    m_StartFillIndex = array.Length - 2;
                else
                    m_StartFillIndex = 0;
            }
            // the total x points(settings.XTotalPoints), x label interval(m_XInterval: "2, 5,..."), and
            // the number of x label(m_NumOfXInterval) are independent
            this.m_XInterval = (int)GetAxisInterval(settings.XTotalPoints);
            // the number of x label grids
            this.m_NumOfXInterval = (int)Math.Ceiling(settings.XTotalPoints / m_XInterval); // round the decimal place to the upper bound

            // With an interval of 1 the last label sits on the right edge, so one grid line is
            // removed to avoid a duplicate there.
            if (m_XInterval == 1 && m_NumOfXInterval > 1)
                m_NumOfXInterval--;

            // YMaximum minus YMinimum
            float yDiff = (float.IsInfinity(settings.YMaxCurrent) ? 0 : settings.YMaxCurrent) - (float.IsInfinity(settings.YMinCurrent) ? 0 : settings.YMinCurrent);

            // the Y label interval: make the y point interval at 1, 2, 5...
            m_YInterval = (int)GetAxisInterval(yDiff);
            // extend the Y max and min by half an interval
            settings.YMaxCurrent = (float.IsInfinity(settings.YMaxCurrent) ? 0 : settings.YMaxCurrent) + m_YInterval / 2;
            // Integer division: an interval of 1 adds nothing, so the padding only appears when
            // the interval is 2 or more.
            settings.YMinCurrent = (float.IsInfinity(settings.YMinCurrent) ? 0 : settings.YMinCurrent) - m_YInterval / 2;
            // Equal limits would give zero span and an infinite pixel gap. A value of zero stays
            // zero after scaling, so a range at zero is widened by one.
            if (settings.YMaxCurrent == settings.YMinCurrent)
            {
                // this handles the situation when YMax and YMin are equal
                settings.YMaxCurrent = settings.YMaxCurrent * (1 + (float)0.1);
                settings.YMinCurrent = settings.YMinCurrent * (1 - (float)0.1);
                if (settings.YMaxCurrent == settings.YMinCurrent)
                    settings.YMaxCurrent = settings.YMinCurrent + 1;
            }

            // Y point interval, i.e. how many points each grid on y axis represents
            yDiff = settings.YMaxCurrent - settings.YMinCurrent;
            // The interval is computed again because the padding may have changed the span.
            m_YInterval = (int)GetAxisInterval(yDiff);

            // number of y to be plot
            m_NumOfYInterval = (int)Math.Ceiling(yDiff / m_YInterval);

            // the distance between two consecutive points on the x axis in the pixel resolution
            m_XPointGap = settings.XTotalPoints == 1 ? 0 :
                bound.Width / (settings.XTotalPoints - (settings.XStartFromZero ? 0 : 1));

            // the distance between two consecutive points on the y axis in the pixel resolution
            m_YPointGap = bound.Height / (m_NumOfYInterval * m_YInterval);

            // if no data return null drawline method
            if (array == null)
            {
                return null;
            }
            else
            {
                // the starting point, displaced on the Y axis by the Y minimum
                Drawing.Point start = new Drawing.Point((int)bound.Left, (int)(bound.Bottom + m_YPointGap * settings.YMinCurrent));

                // this line array store the old point(baseline) and the new point(line)
                line = new Drawing.Point[m_array.Length];
                baseline = new Drawing.Point[m_array.Length];

                // Different X Points can plot.
                for (int i = 0; i < m_array.Length; i++)
                {
                    baseline[i] = start;
                }

                // return a DrawLine delegate that draws the new line according to the new data
                return new DrawLineDel(this.DrawPoints);
            }
        }

        /// <summary>
        /// Disposes the background copy made during the last paint so each repaint does not keep an
        /// extra bitmap.
        /// </summary>
        public override void Refresh()
        {
            if (this.BackgroundImage != null)
            {
                this.BackgroundImage.Dispose();
                this.BackgroundImage = null;
            }
            base.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            // Calculate the Plotter Boundaries, the 'actual' drwaing region of the plotter
            this.PLOTTER_TOP = PLOTTER_TOP_OFFEST;
            this.PLOTTER_BOTTOM = this.Height - PLOTTER_BOTTOM_OFFSET;
            this.PLOTTER_LEFT = PLOTTER_LEFT_OFFSET;
            this.PLOTTER_RIGHT = this.Width - PLOTTER_RIGHT_OFFSET;

            // Resizing changes the plotter bounds, so the cached image and the scale are rebuilt.
            this.ClearGraph();
        }

        #endregion

        #region Private Method

        private void DrawGrid(UIImage img)
        {
            Drawing.Graphics gDev = img.Graphics;
            Drawing.Pen gainsboroPen = this.gainsboroPen;
            Drawing.Pen blackPen = this.blackPen;

            Drawing.Font tahomaFont = this.tahomaFont;
            Drawing.SolidBrush blackBrush = this.blackBrush;

            Drawing.SizeF stringSize = Drawing.SizeF.Empty;

            float x_str;
            float y_str;

            // Draw Horizontal Line and text along Y-Axis 
            string text;
            int y;
            int x_left = this.PLOTTER_LEFT;
            int x_right = this.PLOTTER_RIGHT;
            // The fraction of an interval by which the minimum is off a whole multiple; grid lines
            // are shifted by it so that labels fall on round values.
            float yMinRemainder = Math.Abs((Settings.YMinCurrent / this.m_YInterval) % 1);
            int j = 0;
            while (this.m_NumOfYInterval > 0 && j <= this.m_NumOfYInterval + 1)
            {
                // first grid, at the bottom of the plotter
                if (j == 0)
                {
                    // With auto scale, the padded edges are not on round values, so no line or
                    // label is drawn at the top or bottom.
                    if (Settings.YAutoScale)
                    {
                        j++;
                        continue;
                    }
                    y = this.PLOTTER_BOTTOM;

                    text = Settings.YMinCurrent.ToString();
                }

                // last grid, at the top of the plotter
                else if (j == m_NumOfYInterval + 1)
                {
                    if (Settings.YAutoScale)
                    {
                        j++;
                        continue;
                    }
                    y = this.PLOTTER_TOP;

                    text = (m_NumOfYInterval * m_YInterval + Settings.YMinCurrent).ToString();
                }
                else
                {
                    // data point/index for each value on the y axis
                    y = (int)(this.PLOTTER_BOTTOM - (j - yMinRemainder) * (this.PLOTTER_BOTTOM - this.PLOTTER_TOP) / m_NumOfYInterval);
                    text = ((j - yMinRemainder) * m_YInterval + Settings.YMinCurrent).ToString();
                }

                stringSize = gDev.MeasureString(text, tahomaFont);
                y_str = y - stringSize.Height / 2;
                x_str = x_left - stringSize.Width - 2;
                gDev.DrawLine(gainsboroPen, x_left, y, x_right, y);
                gDev.DrawString(text, tahomaFont, blackBrush, x_str, y_str);

                j++;
            }

            // Draw Line and text along X-Axis 
            int x;
            int y_top = this.PLOTTER_TOP;
            int y_bottom = this.PLOTTER_BOTTOM;

            j = 0;
            while (this.m_NumOfXInterval > 0 && (j <= this.m_NumOfXInterval))
            {

                if (j == 0)
                {
                    x = this.PLOTTER_LEFT;
                    text = Settings.XAxisAllowFloat ? Math.Round(Settings.XMinValue, 1).ToString() : (Settings.XStartFromZero ? 0 : 1).ToString();
                }
                else if (j * m_XInterval >= Settings.XTotalPoints)
                {
                    x = this.PLOTTER_RIGHT;
                    text = Settings.XAxisAllowFloat ? Math.Round(Settings.XMaxValue, 1).ToString() : (Settings.XTotalPoints - (Settings.XStartFromZero ? 1 : 0)).ToString();
                }
                else
                {
                    if (m_XInterval == 1)
                    {
                        x = PLOTTER_LEFT + (int)((j * m_XInterval) * m_XPointGap);
                    }
                    else
                    {
                        // When counting starts at one, shifting by one gap puts label N on the Nth
                        // point.
                        x = PLOTTER_LEFT + (int)((j * m_XInterval) * m_XPointGap) - (int)(Settings.XStartFromZero ? 0 : m_XPointGap);
                    }

                    gDev.DrawLine(gainsboroPen, x, y_top, x, y_bottom);
                    if (Settings.XAxisAllowFloat)
                    {
                        text = Math.Round(
                            (j * ((Settings.XMaxValue - Settings.XMinValue) / Settings.XTotalPoints) * m_XInterval
                            + Settings.XMinValue), 1).ToString();
                    }
                    else
                    {
                        text = (j * m_XInterval + (Settings.XStartFromZero || m_XInterval != 1 ? 0 : 1)).ToString();
                    }
                }

                stringSize = gDev.MeasureString(text, tahomaFont);
                y_str = y_bottom + 1;
                x_str = x - stringSize.Width / 2;
                gDev.DrawString(text, tahomaFont, blackBrush, x_str, y_str);

                j++;
            }

            // Draw X and Y Axis Line
            gDev.DrawRectangle(blackPen, this.PLOTTER_LEFT, this.PLOTTER_TOP, this.PLOTTER_RIGHT - this.PLOTTER_LEFT, this.PLOTTER_BOTTOM - this.PLOTTER_TOP);
        }

        /// <summary>
        /// Draw the label/axis on the two dimensional graph
        /// </summary>
        /// <param name="img"></param>
        private void DrawLabel(UIImage img)
        {
            Drawing.Graphics gDev = img.Graphics;

            Drawing.SizeF stringSize = Drawing.SizeF.Empty;

            // Draw text showing Y axis label
            stringSize = gDev.MeasureString(Settings.YAxisLabel, rotatedFont);
            gDev.DrawString(Settings.YAxisLabel, rotatedFont, blackBrush,
                new Drawing.RectangleF(2, 30, base.Width - 2, base.Height),
                m_YLabelAlignment);

            // Draw string showing X axis label
            stringSize = gDev.MeasureString(Settings.XAxisLabel, tahomaFont);
            gDev.DrawString(Settings.XAxisLabel, tahomaFont, blackBrush,
                new Drawing.RectangleF(PLOTTER_LEFT, base.Height - (int)stringSize.Height, base.Width - (int)PLOTTER_LEFT, (int)stringSize.Height),
                m_XLabelAlignment);
        }

        private void DrawPoints(UIImage img, int legend, int unit)
        {
            // Each material in a different color
            linePen.Color = m_lineColor[legend];

            // Draw line
            Array.Copy(this.baseline, this.line, this.baseline.Length);

            // * In the case where only have one point, which usually happen at the first data comming in, will have 
            // *	no line is able to draw out, because a line needs to connect at least two points. To make sutiation
            // * getting better, the single point will be displayed by a symbloic square.
            if (m_array.Length == 1 && img.Equals(ImgGridLabel))
            {
                customBrush.Color = m_lineColor[legend];

                // offset the starting point by the value of the single point
                line[0].Offset(0, -(int)(m_array[0][legend][unit] * m_YPointGap));

                // the offset is 2 to display/cover the line point
                img.Graphics.FillRectangle(this.customBrush, line[0].X - 2, line[0].Y - 2, (PLOTTER_TOP_OFFEST - 5), (PLOTTER_TOP_OFFEST - 5));
            }
            else
            {
                // for non-zero data distribution, start from the index.
                for (int pt = 0; pt < m_array.Length; pt++)
                {
                    // Each point is moved right by its X position and up by its value, starting
                    // from the origin at YMinCurrent.
                    line[pt].Offset((int)((pt + m_StartFillIndex) * m_XPointGap), -(int)(m_array[pt][legend][unit] * m_YPointGap));
                }

                img.Graphics.DrawLines(linePen, line);
            }
        }

        private void DrawXEndMarkLine(UIImage img, Drawing.Point[] line)
        {
            //---Draw vertical line at the end of plotter---//
            IntPtr hdc = img.Hdc;
            GDI.SetBkMode(hdc, GDI.BKMODE.TRANSPARENT);
            // With XOR, drawing the same marker twice restores the pixels underneath; UpdatePoint
            // relies on this to move the marker.
            GDI.SetROP2(hdc, GDI.ROP.XOR);
            Int32 nSavedDC = GDI.SaveDC(hdc);
            GDI.SelectObject(hdc, this.hPenXEndMarkLine);
            GDI.Polyline(hdc, line, 2);
            GDI.RestoreDC(hdc, nSavedDC);

            //---Draw inverted triangle at top---//
            this.customBrush.Color = Drawing.Color.FromArgb(
                 Drawing.Color.Red.ToArgb()
                 ^ this.BackColor.ToArgb());
            img.Graphics.FillPolygon(this.customBrush, new Drawing.Point[]{
                                                                 new Drawing.Point(line[0].X - 5, line[0].Y - PLOTTER_TOP_OFFEST),
                                                                 new Drawing.Point(line[0].X + 5, line[0].Y - PLOTTER_TOP_OFFEST),
                                                                 new Drawing.Point(line[0].X, line[0].Y)});

            // Restore GDI to default state of black and white
            GDI.SetROP2(hdc, GDI.ROP.COPY);
        }

        // the interval value between labels on an axis, rounded to 1, 2, 5 or 10 times a power of ten
        private double GetAxisInterval(float totalPoints)
        {
            // Aims for about eight labels across the range. Example: 170 gives 21.25, which has a
            // leading digit of 2.125 and so rounds to 50.
            double div = totalPoints / 8.0;

            // A span of zero or less gives negative infinity or NaN here; the value then falls to
            // 1 through the rounding and zero check below.
            double __log10 = Math.Floor(Math.Log10(div));

            double d = div / (Math.Pow(10.0, __log10));

            if (d > 5)
                d = 10;
            else if (d > 2)
                d = 5;
            else if (d > 1)
                d = 2;
            else
                d = 1;

            div = d * Math.Pow(10.0, __log10);

            // round off decimals
            div = Math.Round(div);

            // ensure result is valid
            if (div == 0) div = 1;

            return div;
        }

        /// <summary>
        /// Calculate the max and min value in the data array
        /// </summary>
        /// <param name="data"></param>
        /// <param name="applyFilter"></param>
        /// <param name="yMax"></param>
        /// <param name="yMin"></param>
        private void CalculateYMinMaxValue(ushort[][][] data, bool applyFilter, out float yMax, out float yMin)
        {
            // With no values read, the maximum stays negative infinity and the minimum positive
            // infinity; callers treat these as no data.
            yMax = float.NegativeInfinity;
            yMin = float.PositiveInfinity;

            // exit if method is called before data is available
            if (data == null)
                return;

            if (applyFilter)
            {
                // Graph all the Legends that are included in the filter m_legendFilter
                foreach (ushort[][] array in data)
                {
                    ushort[] legendData;

                    // Go into each data array of each legend
                    foreach (int legend in m_legendFilter)
                    {
                        legendData = array[legend];

                        // Process the points of interest in each legend
                        // which is specified in the m_unitFilter
                        foreach (int unit in m_unitFilter)
                        {
                            if (legendData[unit] > yMax)
                                yMax = legendData[unit];

                            if (legendData[unit] < yMin)
                                yMin = legendData[unit];
                        }
                    }
                }
            }
            else
            {
                foreach (ushort[][] array in data)
                {
                    foreach (ushort[] unit in array)
                    {
                        foreach (ushort value in unit)
                        {
                            if (value > yMax)
                                yMax = value;

                            if (value < yMin)
                                yMin = value;
                        }
                    }
                }
            }
        }

        private static Drawing.Font CreateRotatedFont(string fontname, int height, int angleInDegrees, Drawing.Graphics g)
        {
            LogFont lf = new LogFont();

            // A negative LOGFONT height asks for the character height, scaled from 96 DPI to the
            // device.
            lf.Height = (int)(-1 * height * g.DpiY / 96);                // height specified in points
            lf.FaceName = fontname;
            lf.Escapement = angleInDegrees * 10;                // rotation in tenths of a degree
            // Escapement and orientation are set equal so the glyphs turn together with the
            // baseline.
            lf.Orientation = lf.Escapement;
            lf.CharSet = LogFontCharSet.Default;
            lf.OutPrecision = LogFontPrecision.Default; // any
            lf.ClipPrecision = LogFontClipPrecision.Default; // any
            lf.Quality = LogFontQuality.Default; // any
            lf.PitchAndFamily = LogFontPitchAndFamily.Default; // dont care
            return lf.ToFont();
        }

        public void RegisterEvent(String cName, String cFormName)
        {
            this.Name = cName;
        }

        // Unregister events
        public void UnRegisterEvents()
        {
        }

        public override void DisposeBackgroundImage()
        {
            this.ImgGridLabel = null;
            base.DisposeBackgroundImage();
        }

        #endregion

        protected override void UIBaseDisposing()
        {
            // A second dispose would delete the GDI pen and dispose the pens, brushes and fonts
            // again.
            this.Dispose();
        }

        public void Dispose()
        {
            //---Destroy the pen - General---//
            GDI.DeleteObject(hPenXEndMarkLine);

            this.blackPen.Dispose();
            this.blackBrush.Dispose();
            this.gainsboroPen.Dispose();
            this.linePen.Dispose();
            this.customBrush.Dispose();
            this.tahomaFont.Dispose();
            this.rotatedFont.Dispose();

            this.m_YLabelAlignment.Dispose();
            this.m_XLabelAlignment.Dispose();
            // Goes through the setter, so the cached image is disposed and its memory is removed
            // from the debug tally.
            this.ImgGridLabel = null;

            this.UnRegisterEvents();
        }
    }
}
