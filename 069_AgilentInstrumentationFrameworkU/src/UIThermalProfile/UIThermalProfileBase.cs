/*
 * Provides a generic, horizontally scrolling strip of items, plus event arguments that carry a
 * selected segment and sub-segment, the attribute being changed, several click flags and an
 * acquire type. UIThermalProfileBase creates and parents its own vertical and horizontal scroll
 * bars. It also keeps a list of items and an off-screen bitmap sized to the client area. OnResize
 * works out how many items of ItemWidth fit, rebuilds the bitmap and sizes both bars, while the
 * Offset setter shows or hides the horizontal bar and rescales its range. Scrolling either bar, or
 * changing SelectedIndex, triggers Refresh unless mSuspendLayout is set, so callers can batch
 * several changes by setting that flag first. ItemWidth must hold a non-zero value before the
 * first resize, because OnResize divides by it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;

namespace Agilent.Instrumentation.Framework.UI.UIThermalProfile
{
    /// <summary>
    /// Segment and sub-segment indices start at -1 rather than at a valid index 0, and the acquire
    /// type starts at NONE; the three click flags start false.
    /// </summary>
    public class ThermalProfileClickedEventArgs : System.EventArgs
    {
        private AttributeType m_changingAttribute;
        private int m_selectedSegment = -1;
        private int m_selectedSubSegment = -1;
        private bool m_isAquireClicked;
        private bool m_isNewSegmentClicked;
        private bool m_isRemoveClicked;
        private UIThermalProfileSegment.DataAquireType m_aquireType = UIThermalProfileSegment.DataAquireType.NONE;
        /// <summary>
        /// DefaultValue is designer metadata only and does not initialise m_changingAttribute,
        /// which starts at the enum's zero value like any unassigned field.
        /// </summary>
        [System.ComponentModel.DefaultValue(AttributeType.Time)]
        public AttributeType ChangingAttribure { get => m_changingAttribute; set => m_changingAttribute = value; }
        public bool IsAquireClicked { get => m_isAquireClicked; set => m_isAquireClicked = value; }
        public bool IsNewSegmentClicked { get => m_isNewSegmentClicked; set => m_isNewSegmentClicked = value; }
        public bool IsRemoveClicked { get => m_isRemoveClicked; set => m_isRemoveClicked = value; }

        public int SelectedSegment
        {
            get { return m_selectedSegment; }
            set { m_selectedSegment = value; }
        }

        public int SelectedSubSegment
        {
            get { return m_selectedSubSegment; }
            set { m_selectedSubSegment = value; }
        }

        public UIThermalProfileSegment.DataAquireType AquireDataType
        {
            get { return m_aquireType; }
            set { m_aquireType = value; }
        }

    }

    public class UIThermalProfileBase<T> : Core.UIControlBase.UIBase
    {

        /// <summary>
        /// Stays -1 until a caller sets ItemWidth. OnResize divides the client width by it, so zero
        /// throws DivideByZeroException and -1 yields a negative viewable count.
        /// </summary>
        private int m_ItemWidth = -1;

        private int m_SelectedIndex = -1;

        protected int m_LastMouseDownPositionX = 0;

        /// <summary>
        /// ScrollWidth Filed
        /// </summary>
        private int m_ScrollWidth;

        /// <summary>
        /// Subclasses can write offset directly, but only the Offset setter updates the horizontal
        /// bar's range and both bars' bounds.
        /// </summary>
        protected int offset = 0;
        /// <summary>
        /// Written only by OnResize, as ClientSize.Width / ItemWidth.
        /// </summary>
        private int mViewableItemCount = 0;

        /// <summary>
        /// ScrollBar OnChanged Visible Event
        /// </summary>
        private event EventHandler HScrollbar_OnChangedVisible;

        #region Buffer
        /// <summary>
        /// Recreated at the client size on every resize, and the previous bitmap is disposed first.
        /// </summary>
        private Bitmap m_OffScreen;

        protected Bitmap OffScreen
        {
            get { return m_OffScreen; }
        }
        #endregion

        #region Scroll
        private VScrollBar m_VScrollbar;

        protected VScrollBar VScrollBar
        {
            get { return m_VScrollbar; }
        }

        private HScrollBar m_HScrollbar;

        protected HScrollBar HScrollBar
        {
            get { return m_HScrollbar; }
        }
        #endregion

        private List<T> m_Items;

        public List<T> Items
        {
            get { return m_Items; }
        }

        /// <summary>
        /// When true, scroll and selection changes skip Refresh, and OnResize leaves both scroll
        /// bars with their layout suspended.
        /// </summary>
        protected bool mSuspendLayout = false;

        #region Property
        public int ViewableItemCount
        {
            get { return mViewableItemCount; }
        }

        public virtual int SelectedIndex
        {
            get { return m_SelectedIndex; }
            set
            {
                // Refreshes only on a real change, so assigning the current index again does not
                // repaint.
                if (m_SelectedIndex != value)
                {
                    m_SelectedIndex = value;
                    if (!mSuspendLayout) this.Refresh();
                }
            }
        }

        protected int DrawCount
        {
            get
            {
                // Gives the number of items to paint from the current scroll position: a full page
                // of LargeChange, or only what remains up to Maximum. With Maximum 9 and
                // LargeChange 4, Value 2 gives 4, while Value 7 gives 9 - 7 + 1 = 3.
                if ((HScrollBar.Value + HScrollBar.LargeChange) > HScrollBar.Maximum)
                {
                    return (HScrollBar.Maximum - HScrollBar.Value) + 1;
                }
                else
                {
                    return HScrollBar.LargeChange;
                }
            }
        }

        public virtual int ItemWidth
        {
            get { return m_ItemWidth; }
            set { m_ItemWidth = value; }
        }

        public virtual int Offset
        {
            get { return offset; }
            set
            {
                // A positive offset shows the horizontal bar and gives it a range; zero or less
                // hides it. Nothing happens when the value is unchanged.
                if (offset != value)
                {
                    offset = value;
                    if (offset > 0)
                    {
                        if (!HScrollBar.Visible)
                        {
                            HScrollBar.Visible = true;
                            // Listeners receive null event arguments.
                            if (HScrollbar_OnChangedVisible != null) HScrollbar_OnChangedVisible(this, null);
                            // Shrinks the vertical bar so that it stops above the horizontal bar
                            // that has just been shown.
                            VScrollBar.Bounds = new Rectangle(this.Width - m_ScrollWidth - 1, 1, m_ScrollWidth, this.Height - HScrollBar.Height - 1);
                        }

                        // With Width 500 and offset 300, Maximum is 399, LargeChange 100 and
                        // SmallChange 50. The largest Value a user can scroll to is Maximum -
                        // LargeChange + 1 = 300, which matches the offset.
                        HScrollBar.Maximum = offset + (Width / 5) - 1;
                        HScrollBar.LargeChange = (Width / 5);
                        HScrollBar.SmallChange = (Width / 10);
                        HScrollBar.Bounds = new Rectangle(1, this.Height - HScrollBar.Height - 1, Width - (VScrollBar.Visible ? VScrollBar.Width : 0) - 1, HScrollBar.Height);

                        VScrollBar.Maximum = m_Items.Count;
                    }
                    else
                    {
                        if (HScrollBar.Visible)
                        {
                            // Hides the bar and gives the vertical bar the full control height
                            // again.
                            HScrollBar.Visible = false;
                            VScrollBar.Maximum = m_Items.Count - 1;
                            VScrollBar.Bounds = new Rectangle(this.Width - m_ScrollWidth, 0, m_ScrollWidth, Height);
                            if (HScrollbar_OnChangedVisible != null) HScrollbar_OnChangedVisible(this, null);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// UIStrip Construction
        /// </summary>
        public UIThermalProfileBase()
            : base(null)
        {
            // Both bars are created here with a thickness of 34. m_ScrollWidth keeps the vertical
            // bar's width for later bounds calculations.
            this.HasScroll = true;
            m_VScrollbar = new VScrollBar();
            m_VScrollbar.Width = 34;
            m_ScrollWidth = m_VScrollbar.Width;
            m_VScrollbar.Parent = this;
            // The vertical bar starts hidden, so the width calculations below subtract nothing for
            // it until it is shown.
            m_VScrollbar.Visible = false;
            m_VScrollbar.TabIndex = 0;
            m_VScrollbar.SmallChange = 1;
            m_VScrollbar.ValueChanged += new EventHandler(ScrollValueChanged);

            m_HScrollbar = new HScrollBar();
            m_HScrollbar.Height = 34;
            m_HScrollbar.Parent = this;
            m_HScrollbar.Visible = true;
            m_HScrollbar.TabIndex = 0;
            m_HScrollbar.SmallChange = 1;
            // Placed at a negative y, above the client area, until OnResize or the Offset setter
            // moves it to the bottom edge.
            m_HScrollbar.Bounds = new Rectangle(1, -m_HScrollbar.Height, Width - (VScrollBar.Visible ? VScrollBar.Width : 0) - 1, HScrollBar.Height);

            // Both bars share ScrollValueChanged, so scrolling either one repaints the whole
            // control.
            m_HScrollbar.ValueChanged += new EventHandler(ScrollValueChanged);

            m_Items = new List<T>();
        }

        /// <summary>
        /// Refresh the Layout
        /// </summary>
        /// <param name="o">object</param>
        /// <param name="e">EventArgs</param>
        protected void ScrollValueChanged(object o, EventArgs e)
        {
            if (!mSuspendLayout) this.Refresh();
        }

        /// <summary>
        /// Forct the destroy and create an new offscreen
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnResize(EventArgs e)
        {
            // For example, a client width of 700 with ItemWidth 140 gives 5 viewable items.
            int t_index = this.ClientSize.Width / ItemWidth;
            mViewableItemCount = t_index;

            if (m_OffScreen != null) m_OffScreen.Dispose();
            m_OffScreen = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

            m_VScrollbar.SuspendLayout();
            m_HScrollbar.SuspendLayout();

            // The horizontal bar is needed when the items outnumber the viewable slots, counting
            // one slot fewer while the vertical bar is visible. With 5 slots, 6 items show the bar
            // with LargeChange 5, while 4 items hide it and LargeChange becomes 4.
            if (m_Items.Count > t_index - (m_VScrollbar.Visible ? 1 : 0))
            {
                m_HScrollbar.Visible = true;
                m_HScrollbar.LargeChange = t_index;
            }
            else
            {                 
                m_HScrollbar.Visible = false;
                m_HScrollbar.LargeChange = m_Items.Count;
            }

            // The vertical bar runs down the right edge and stops above the horizontal bar when
            // that bar is visible. The horizontal bar runs along the bottom and stops short of the
            // vertical bar.
            m_VScrollbar.Bounds = new Rectangle(this.Width - m_ScrollWidth - 1, 1, m_ScrollWidth, this.Height - (HScrollBar.Visible ? HScrollBar.Height : 0) - 1);
            m_HScrollbar.Bounds = new Rectangle(1, this.Height - m_HScrollbar.Height - 1, Width - (VScrollBar.Visible ? VScrollBar.Width : 0) - 1, HScrollBar.Height);

            // Maximum is the last item index, plus one while the vertical bar is visible, so 6
            // items with no vertical bar give 5.
            m_HScrollbar.Maximum = m_Items.Count - 1 + (m_VScrollbar.Visible ? 1 : 0);

            // Layout resumes only when it is not suspended, so while mSuspendLayout is true both
            // bars stay suspended after this call.
            if (!mSuspendLayout) m_VScrollbar.ResumeLayout();
            if (!mSuspendLayout) m_HScrollbar.ResumeLayout();
        }

        /// <summary>
        /// To compute the text color
        /// </summary>
        /// <param name="backgroundColor">Color</param>
        /// <returns>Color</returns>
        protected Color CalcTextColor(Color backgroundColor)
        {
            // Only Color.Empty itself matches, because Color equality also compares name and
            // state. A fully transparent colour built from ARGB values falls through to the
            // channel sum.
            if (backgroundColor.Equals(Color.Empty))
            {
                return Color.Black;
            }
            else
            {

                // Picks the text colour from the sum of the three channels, which ranges from 0 to
                // 765. Only a sum of 256 or less gives white, so a background of (100,100,100),
                // with a sum of 300, gives black.
                int t_count = (backgroundColor.R + backgroundColor.G + backgroundColor.B);
                if (t_count > 256)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        #region
        /// <summary>
        /// To raise remote access action
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
        }

        /// <summary>
        /// To raise remote access method
        /// </summary>
        /// <param name="args">object</param>
        public override void RaiseRemoteAccessMethod(object args)
        {
            // Adds nothing to the base behaviour.
            base.RaiseRemoteAccessMethod(args);
        }
        #endregion

        #region
        /// <summary>
        /// To do UIBegin Paint
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
        }
        #endregion

        protected override void UIBaseClicked()
        {
        }

        protected override void UIBaseDisposing()
        {
           
        }

    }
}
