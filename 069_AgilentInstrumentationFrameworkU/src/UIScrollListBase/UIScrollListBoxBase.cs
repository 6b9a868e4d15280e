/*
 * Tracks scroll offsets, item selection and drag or flick gestures for a one-axis list of
 * fixed-size items, and leaves the drawing to subclasses, since its UIBeginPaint is empty. A mouse
 * press records the press point and tick count and stops any running scroll animation. Mouse moves
 * drag topOffset or leftOffset and feed RecognizeGesture. On release the offsets are clamped, a
 * recognized flick may start a timed Animation through OnGesture, and a short tap selects the item
 * under the press point. Every offset change passes through SetTopOffset or SetLeftOffset, which
 * set DeltaY or DeltaX only while a Refresh runs. RegisterEvent publishes the three events on
 * CEventBroker, and Dispose removes them.
 */
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.EventBroker.Matchers;
using Agilent.Instrumentation.Framework.UI.UIScrollListBase;
using Agilent.Instrumentation.Framework.UI.UIScrollListBoxBase.Animation;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBase
{
    /// <summary>
    /// Items sit one after another along the scroll axis, each ItemHeight pixels long. In
    /// horizontal orientation ItemHeight is used as each item's width. DisplayHeight and
    /// DisplayWidth give the full content size, which the scroll limits and the scrollbar math
    /// compare against the control's own Height and Width.
    /// </summary>
    public class UIScrollListBoxBase<T> : UIBase
    {
        #region Variables
        /// <summary>
        /// Raised by the SelectedIndex setter with a null EventArgs. In single-selection mode it
        /// fires even when the assigned index equals the current one.
        /// m_disableSelectedIndexChangedEvent suppresses it.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        public event EventHandler DoubleClicked;
        public event EventHandler RightClicked;

        /// <summary>
        /// The setter swaps in the caller's list without copying it. ItemCount treats a null list
        /// as empty.
        /// </summary>
        public List<T> Items
        {
            get { return m_items; }
            set { this.m_items = value; }
        }

        /// <summary>
        /// Enabled is written on every assignment. The base flag, the stopping of both scroll
        /// animations on disable, and the Refresh happen only when the value actually changes.
        /// </summary>
        public override bool UIEnabled
        {
            get { return base.UIEnabled; }
            set
            {
                this.Enabled = value;
                if (base.UIEnabled != value)
                {
                    base.UIEnabled = value;
                    if (!base.UIEnabled)
                    {
                        this.StopAutoScrollVertical();
                        this.StopAutoScrollHorizontal();
                    }
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Mirrors UIEnabled. Hiding the control stops both scroll animations so no animation keeps
        /// changing offsets while it is invisible.
        /// </summary>
        public override bool UIVisible
        {
            get { return base.UIVisible; }
            set
            {
                this.Visible = value;
                if (base.UIVisible != value)
                {
                    base.UIVisible = value;
                    if (!base.UIVisible)
                    {
                        this.StopAutoScrollVertical();
                        this.StopAutoScrollHorizontal();
                    }
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Total content height in pixels. It is not computed here, so it stays 0 until it is set.
        /// At 0, EnsureTopOffset allows no scroll range and CanShowVScrollbar stays false.
        /// </summary>
        public virtual int DisplayHeight { get; set; }

        public virtual int DisplayWidth { get; set; }

        /// <summary>
        /// Read through ItemCount. Dispose sets it to null.
        /// </summary>
        protected List<T> m_items = new List<T>();

        /// <summary>
        /// Used only in multi-selection mode, where each SelectedIndex assignment toggles that
        /// index in or out of this list.
        /// </summary>
        protected List<int> m_selectedIndexList = new List<int>();

        /// <summary>
        /// Length of one item along the scroll axis. It divides every position-to-index conversion
        /// and SetTopOffset's row count, so it must stay above zero.
        /// </summary>
        private int m_itemHeight = 40;

        private int m_itemFillOffset = 0;

        private Color m_scrollBarColor = Color.Black;

        private Color m_itemHighlightColor = SystemColors.Highlight;

        private bool m_enableSelectItem = true;

        private bool m_enableMultiSelection = false;

        /// <summary>
        /// -1 means no previous selection. The SelectedIndex setter explains how it is updated.
        /// </summary>
        protected int m_previousIndex = -1;

        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        protected int m_selectedIndex = -1;

        /// <summary>
        /// Pixel position of the view's leading edge inside the content. A drag can push these past
        /// the valid range by up to 100 pixels; EnsureValidPosition pulls them back on mouse up.
        /// </summary>
        protected int topOffset = 0;
        protected int leftOffset = 0;

        protected ListOrientation m_orientation = ListOrientation.VERTICAL;

        /// <summary>
        /// True from a press until it is ruled out as a tap: moving starts (BeginMoving), the press
        /// stopped an animation, or the release handled it.
        /// </summary>
        private bool isDown = false;

        /// <summary>
        /// Where the current press began. Mouse up uses it for both the 15-pixel tap test and the
        /// item lookup.
        /// </summary>
        private Point touchdPosition = Point.Empty;

        private bool canScrollVertical = true;

        private bool canScrollHorizontal = true;

        /// <summary>
        /// Set during a drag and when a press only stopped an animation, so that such a press does
        /// not also select through a right click.
        /// </summary>
        protected bool m_disableRightClick = false;

        /// <summary>
        /// Set by a right click so later moves of the same press do not scroll. The next mouse down
        /// clears it.
        /// </summary>
        protected bool m_disableScroll = false;
        /// <summary>
        /// When true, mouse up records upPoint and skips every other step, including the clamp and
        /// the tap selection.
        /// </summary>
        protected bool m_disableMouseUp = false;

        protected bool m_disableSelectedIndexChangedEvent = false;

        protected bool m_suspendLayout = false;

        protected bool isChildComponent = false;

        #region Protected Members

        /// <summary>
        /// Environment.TickCount values in milliseconds. startTick marks the gesture start, and
        /// lastTick marks the latest gesture step.
        /// </summary>
        int startTick = 0;
        int lastTick = 0;

        /// <summary>
        /// movePoint is the point the last drag delta was measured from. lastGesturePoint is the
        /// last point RecognizeGesture accepted. downPoint is the press point, or the point where a
        /// gesture was canceled. upPoint is the release point.
        /// </summary>
        protected Point movePoint = new Point();
        protected Point lastGesturePoint = new Point();
        protected Point downPoint = new Point();
        protected Point upPoint = new Point();


        #region Gesture

        /// <summary>
        /// The dominant-axis movement a press needs before dragging starts. Once moving, every
        /// further move scrolls.
        /// </summary>
        protected const int MIN_MOVE_PIXEL_DISTANCE = 5;
        /// <summary>
        /// A release gesture must cover more than this distance from downPoint to start an auto
        /// scroll.
        /// </summary>
        protected const int MIN_AUTO_SCROLL_PIXEL_DISTANCE = 5;
        protected const int GESTURE_TIMEOUT = 180; // ms

        /// <summary>
        /// Gesture steps shorter than this are ignored and do not advance lastGesturePoint.
        /// </summary>
        protected const int GESTURE_RECOGNIZE_MIN_PIXEL = 5;

        protected const int CLICK_THRESHOLD = 1000;

        #endregion

        #endregion

        /// <summary>
        /// Direction recognized so far in the current press. Mouse down resets it to None.
        /// </summary>
        private Gesture lastGesture = Gesture.None;
        /// <summary>
        /// One instance reused for every OnGesture call, so its fields are overwritten on each
        /// call.
        /// </summary>
        private GestureEventArgs gestureEvent = new GestureEventArgs();

        /// <summary>
        /// The VScrollBarVisible and HScrollBarVisible setters raise it to 257.
        /// fadeScrollBarTimerTick then counts it down.
        /// </summary>
        private int scrollbarButtonAlpha = 0;

        protected const int DEFAULT_SB_HEIGHT = 5;
        protected const int DEFAULT_SB_WIDTH = 5;

        /// <summary>
        /// Reached through IsMoving so that its transitions run BeginMoving and EndMoving. Mouse up
        /// writes the field directly to avoid those calls.
        /// </summary>
        private bool isMoving = false;

        private bool m_VScrollBarVisible = false;
        private bool m_HScrollBarVisible = false;
        /// <summary>
        /// Created on first use by AnimateTopOffset and AnimateLeftOffset. A null value means no
        /// scroll has been animated yet.
        /// </summary>
        private Animation scrollVerticalAnimation;
        private Animation scrollHorizontalAnimation;

        /// <summary>
        /// Stopped whenever a press arrives or a drag step runs. Its Tick handler is
        /// fadeScrollBarTimerTick.
        /// </summary>
        private Timer fadeScrollBarTimer;

        /// <summary>
        /// Filled by RegisterEvent. UnRegisterEvents removes the publications under these same
        /// names.
        /// </summary>
        private string m_selectedIndexChangedEventString = string.Empty;
        private string m_doubleClickEventString = string.Empty;
        private string m_rightClickEventString = string.Empty;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Copies the background colour from the properties object and starts with an empty item
        /// list.
        /// </summary>
        public UIScrollListBoxBase(UIPropertiesBase p)
            : base(p)
        {
            this.BackColor = p.BackColor;
            m_items = new List<T>();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Converts a view-relative y into a content y before the lookup. For example, TopOffset
        /// 100, y 30 and ItemHeight 40 give 130 / 40 = 3.
        /// </summary>
        public int GetItemIndexUnderDisplayY(int y)
        {
            y += TopOffset;
            return GetItemIndexUnderAbsY(y);
        }
        /// <summary>
        /// Integer division gives the row, clamped to the item range. Because -39 / 40 truncates to
        /// 0, small negative y also maps to row 0. With no items the second clamp returns -1.
        /// </summary>
        public int GetItemIndexUnderAbsY(int y)
        {
            int index = y / ItemHeight;
            if (index < 0) index = 0;
            if (index >= ItemCount) index = ItemCount - 1;
            return index;
        }
        /// <summary>
        /// Returns 0 after Dispose has set the list to null.
        /// </summary>
        public int ItemCount
        {
            get
            {
                if (m_items != null) return m_items.Count;
                else return 0;
            }
        }

        public int PreviousIndex { get { return m_previousIndex; } }

        public List<int> SelectedIndexList
        {
            get { return m_selectedIndexList; }
            set { this.m_selectedIndexList = value; }
        }

        /// <summary>
        /// value is first clamped: a negative becomes -1, and a value past the end becomes the last
        /// index. PreviousIndex starts equal to the first selection, then holds the old selection,
        /// or -1 when selection is cleared. For example, selecting 2 and then 5 leaves
        /// PreviousIndex 2.
        /// </summary>
        public override int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                value = EnsureIndexBounds(value);
                // Multi-selection toggles list membership on every assignment, so assigning the
                // same index twice selects it and then deselects it again.
                if (EnableMultiSelection)
                {
                    if (m_previousIndex == -1)
                        m_previousIndex = value;
                    else
                        m_previousIndex = value == -1 ? -1 : m_selectedIndex;

                    m_selectedIndex = value;

                    // Scrolling the item into view comes first, and the result is then clamped to
                    // the valid scroll range.
                    EnsureVisible(value);
                    EnsureValidPosition();

                    if (SelectedIndexList != null)
                    {
                        if (!SelectedIndexList.Contains(m_selectedIndex))
                        {
                            SelectedIndexList.Add(m_selectedIndex);
                        }
                        else
                        {
                            SelectedIndexList.Remove(m_selectedIndex);
                        }
                    }
                }
                else
                {
                    // In single-selection mode the state and scroll change only when the index
                    // differs. The event below still fires regardless.
                    if (m_selectedIndex != value)
                    {
                        if (m_previousIndex == -1)
                            m_previousIndex = value;
                        else
                            m_previousIndex = value == -1 ? -1 : m_selectedIndex;

                        m_selectedIndex = value;
                        EnsureVisible(value);
                        EnsureValidPosition();
                    }
                }
                if (SelectedIndexChanged != null && !m_disableSelectedIndexChangedEvent)
                    SelectedIndexChanged(this, null);
            }
        }

        /// <summary>
        /// Changing it repaints but does not recompute DisplayHeight, which is set elsewhere.
        /// </summary>
        public int ItemHeight
        {
            get { return m_itemHeight; }
            set
            {
                if (m_itemHeight != value)
                {
                    m_itemHeight = value;
                    this.Refresh();
                }
            }
        }

        public int ItemFillOffset
        {
            get { return m_itemFillOffset; }
            set
            {
                if (m_itemFillOffset != value)
                {
                    m_itemFillOffset = value;
                    this.Refresh();
                }
            }
        }

        public Color ScrollBarColor
        {
            get { return m_scrollBarColor; }
            set
            {
                if (m_scrollBarColor != value)
                {
                    m_scrollBarColor = value;
                    this.Refresh();
                }
            }
        }

        public Color ItemHighlightColor
        {
            get { return m_itemHighlightColor; }
            set
            {
                if (m_itemHighlightColor != value)
                {
                    m_itemHighlightColor = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// The setter clamps to 0 through max(DisplayHeight - Height, 0) and then moves through
        /// SetTopOffset, so painting gets a delta. The getter can still return overscroll values
        /// written by ScrollVertical.
        /// </summary>
        public virtual int TopOffset
        {
            get { return topOffset; }
            set
            {
                value = EnsureTopOffset(value);
                if (topOffset != value)
                {
                    SetTopOffset(value);
                }
            }
        }

        /// <summary>
        /// Same clamping as TopOffset, using DisplayWidth and Width.
        /// </summary>
        public virtual int LeftOffset
        {
            get { return leftOffset; }
            set
            {
                value = EnsureLeftOffset(value);
                if (leftOffset != value)
                {
                    SetLeftOffset(value);
                }
            }
        }

        /// <summary>
        /// Content y of the view's bottom edge. EnsureVisible and BeginAutoVerticalScroll compare
        /// against it.
        /// </summary>
        public int BottomOffset
        {
            get { return TopOffset + Height; }
        }

        public int RightOffset
        {
            get { return LeftOffset + Width; }
        }

        /// <summary>
        /// Non-zero only during the synchronous Refresh inside MoveUp, MoveDown, MoveLeft and
        /// MoveRight. It holds the on-screen shift of the content; a negative value means the
        /// content moved up or left.
        /// </summary>
        public int DeltaX { get; set; }
        public int DeltaY { get; private set; }

        /// <summary>
        /// True from Start until the animation reports completion. Mouse down checks it to decide
        /// whether a press only stops scrolling.
        /// </summary>
        public bool IsAutoScrollingVertical { get { return scrollVerticalAnimation != null && !scrollVerticalAnimation.IsCompleted; } }

        public bool IsAutoScrollingHorizontal { get { return scrollHorizontalAnimation != null && !scrollHorizontalAnimation.IsCompleted; } }

        public bool IsDown {
            get { return isDown; }
            protected set
            {
                if (isDown != value)
                {
                    isDown = value;
                }
            }
        }

        /// <summary>
        /// Setting true runs BeginMoving, which clears IsDown so the release cannot select. Setting
        /// false runs EndMoving, which hides both scrollbars.
        /// </summary>
        public bool IsMoving {
            get { return isMoving; }
            protected set
            {
                if (isMoving != value)
                {
                    isMoving = value;

                    if (value) BeginMoving();
                    else EndMoving();
                }
            }
        }

        /// <summary>
        /// Gates tap selection on mouse up, right-click selection and the DoubleClicked event.
        /// </summary>
        public bool EnableSelectItem
        {
            get { return m_enableSelectItem; }
            set
            {
                if (m_enableSelectItem != value)
                {
                    m_enableSelectItem = value;
                }
            }
        }

        /// <summary>
        /// Changing this does not clear SelectedIndexList or the current selection.
        /// </summary>
        public bool EnableMultiSelection
        {
            get { return m_enableMultiSelection; }
            set
            {
                if (m_enableMultiSelection != value)
                {
                    m_enableMultiSelection = value;
                }
            }
        }

        public ListOrientation Orientation { get { return m_orientation; } protected set { m_orientation = value; } }

        public string SelectedIndexChangedEventString
        {
            get { return m_selectedIndexChangedEventString; }
            set { m_selectedIndexChangedEventString = value; }
        }

        public string DoubleClickEventString
        {
            get { return m_doubleClickEventString; }
            set { m_doubleClickEventString = value; }
        }

        public string RightClickEventString
        {
            get { return m_rightClickEventString; }
            set { m_rightClickEventString = value; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Forced to false while the content fits in the view. Every true assignment resets
        /// scrollbarButtonAlpha to 257, even when the bar was already visible. Turning it off calls
        /// FadeOutScrollBar.
        /// </summary>
        protected bool VScrollBarVisible
        {
            get { return m_VScrollBarVisible; }
            set
            {
                if (!CanShowVScrollbar) value = false;
                if (m_VScrollBarVisible != value)
                {
                    m_VScrollBarVisible = value;
                    if (!value)
                    {
                        FadeOutScrollBar();
                    }
                }
                if (value)
                {
                    scrollbarButtonAlpha = 255 + 2;
                }
            }
        }

        /// <summary>
        /// Same rules as VScrollBarVisible, applied to the horizontal content width.
        /// </summary>
        protected bool HScrollBarVisible
        {
            get { return m_HScrollBarVisible; }
            set
            {
                if (!CanShowHScrollbar) value = false;
                if (m_HScrollBarVisible != value)
                {
                    m_HScrollBarVisible = value;
                    if (!value)
                    {
                        FadeOutScrollBar();
                    }
                }
                if (value)
                {
                    scrollbarButtonAlpha = 255 + 2;
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can change when a bar may appear. By default a bar appears only
        /// when the content is longer than the view.
        /// </summary>
        protected virtual bool CanShowVScrollbar { get { return DisplayHeight > this.Height; } }

        protected virtual bool CanShowHScrollbar { get { return DisplayWidth > this.Width; } }

        protected bool CanScrollVertical
        {
            get { return canScrollVertical; }
            set
            {
                if (canScrollVertical != value)
                {
                    canScrollVertical = value;
                }
            }
        }

        protected bool CanScrollHorizontal
        {
            get { return canScrollHorizontal; }
            set
            {
                if (canScrollHorizontal != value)
                {
                    canScrollHorizontal = value;
                }
            }
        }

        /// <summary>
        /// Only a real change runs the body. A non-None gesture is sent to OnGesture as released
        /// with Distance 0, and OnGesture requires a distance above MIN_AUTO_SCROLL_PIXEL_DISTANCE,
        /// so mid-drag updates never start an auto scroll. Reading back e.Gesture keeps any rewrite
        /// OnGesture made.
        /// </summary>
        protected Gesture Gesture
        {
            get { return lastGesture; }
            private set
            {
                if (lastGesture != value)
                {
                    lastGesture = value;
                    if (value != Gesture.None)
                    {
                        GestureEventArgs e = gestureEvent;
                        e.Gesture = value;
                        e.IsPressed = false;
                        e.PixelPerMs = ppms;
                        e.Distance = 0;
                        OnGesture(e);

                        lastGesture = e.Gesture;
                    }
                }
            }
        }
        #endregion

        #region Private Procedure

        /// <summary>
        /// Runs on release. If a gesture was recognized and the last step was under GESTURE_TIMEOUT
        /// ago, it measures the straight distance from downPoint and the speed in pixels per
        /// second. For example, 120 pixels in 200 ms gives 1000 * 120 / 200 = 600. Both values then
        /// go to OnGesture.
        /// </summary>
        private bool PerformUpGesture(MouseEventArgs e)
        {
            int tick = Environment.TickCount;
            if (lastGesture != Gesture.None)
            {
                if (tick - lastTick < GESTURE_TIMEOUT)
                {
                    int distance = CalculateDistance(e.X, e.Y, downPoint);
                    int msTime = tick - startTick;
                    int ppms = (int)(1000 * (float)distance / (msTime));

                    GestureEventArgs ge = gestureEvent;
                    ge.Gesture = lastGesture;
                    ge.IsPressed = false;
                    ge.Distance = distance;
                    ge.PixelPerMs = ppms;

                    OnGesture(ge);
                    return ge.Handled;
                }
            }
            return false;
        }

        /// <summary>
        /// Straight-line distance, truncated to whole pixels. For example, offsets of 3 and 4 give
        /// 5.
        /// </summary>
        private int CalculateDistance(int x, int y, Point startPoint)
        {
            int dx = x - startPoint.X;
            int dy = y - startPoint.Y;

            return (int)(Math.Sqrt(dx * dx + dy * dy));
        }

        /// <summary>
        /// Extends the current direction with one movement step. A pause longer than
        /// GESTURE_TIMEOUT cancels an active gesture. Because Canceled skips the whole block, it
        /// stays until the next mouse down resets lastGesture. Early returns for zero or short
        /// steps leave lastTick and lastGesturePoint unchanged.
        /// </summary>
        private Gesture RecognizeGesture(int x, int y, int tick, Gesture lastGesture)
        {
            Gesture ret = lastGesture;

            int dTick = tick - lastTick;

            if (dTick > GESTURE_TIMEOUT && ret != Gesture.None) ret = Gesture.Canceled;

            if (ret != Gesture.Canceled)
            {
                int dx = x - lastGesturePoint.X;
                int dy = y - lastGesturePoint.Y;
                if (dx == 0 && dy == 0) return ret;

                int absX = Math.Abs(dx);
                int absY = Math.Abs(dy);
                // Integer division makes dxdy positive exactly when absX >= absY, so ties count as
                // horizontal. For example, dx 6 and dy 8 give dxdy 0 and dydx 1, so the step is
                // vertical.
                float dxdy = absY != 0 ? absX / absY : 1000;
                float dydx = absX != 0 ? absY / absX : 1000;

                int pixelDist = (int)Math.Sqrt(absX * absX + absY * absY);
                if (pixelDist < GESTURE_RECOGNIZE_MIN_PIXEL) return ret;

                if (dTick == 0) dTick = 1;
                // Stored in the field that the Gesture setter copies into PixelPerMs. A dTick of 0
                // is raised to 1 above so the division stays valid.
                ppms = (int)(1000 * (float)pixelDist / dTick);

                lastGesturePoint = new Point(x, y);
                lastTick = tick;

                // A reversal along the same axis cancels. A horizontal step after any vertical or
                // diagonal gesture also cancels.
                if (dxdy > 0)    // Left or Right
                {
                    switch (ret)
                    {
                        case Gesture.None:
                            {
                                ret = dx > 0 ? Gesture.Right : Gesture.Left;
                            }
                            break;

                        case Gesture.Left:
                            {
                                if (dx > 0) ret = Gesture.Canceled;
                            }
                            break;

                        case Gesture.Right:
                            {
                                if (dx < 0) ret = Gesture.Canceled;
                            }
                            break;

                        default:
                            {
                                ret = Gesture.Canceled;
                            }
                            break;
                    }
                }
                else if (dydx > 0)    // Down or up
                {
                    // A vertical step after Left or Right becomes a diagonal value. A vertical
                    // step after a diagonal cancels.
                    switch (ret)
                    {
                        case Gesture.None:
                            {
                                ret = dy > 0 ? Gesture.Down : Gesture.Up;
                            }
                            break;

                        case Gesture.Up:
                            {
                                if (dy > 0) ret = Gesture.Canceled;
                            }
                            break;

                        case Gesture.Down:
                            {
                                if (dy < 0) ret = Gesture.Canceled;
                            }
                            break;


                        case Gesture.Left:
                            {
                                ret = dy > 0 ? Gesture.DownLeft : Gesture.UpLeft;
                            }
                            break;

                        case Gesture.Right:
                            {
                                ret = dy > 0 ? Gesture.DownRight : Gesture.DownLeft;
                            }
                            break;

                        default:
                            {
                                ret = Gesture.Canceled;
                            }
                            break;
                    }
                }
            }

            // A canceled gesture rebases downPoint and startTick to the cancel point, so any later
            // distance is measured from there.
            if (ret == Gesture.Canceled)
            {
                downPoint = lastGesturePoint;
                startTick = tick;
            }

            lastTick = tick;

            return ret;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets animation state and leaves both scrollbars hidden with zero alpha. The two
        /// visibility setters call FadeOutScrollBar when a bar was showing.
        /// </summary>
        public void StopAnimations()
        {
            StopAutoScrollVertical();
            StopFadeTimer();
            VScrollBarVisible = false;
            HScrollBarVisible = false;
            scrollbarButtonAlpha = 0;
        }

        /// <summary>
        /// Scrolls only as far as needed to show the item. For example, with ItemHeight 40, Height
        /// 200, TopOffset 0 and index 7, y1 is 280 and 280 + 40 &gt; 200, so TopOffset becomes 280
        /// - 160 = 120 and the item's bottom meets the view's bottom. Out-of-range indexes,
        /// including -1, change nothing and do not repaint.
        /// </summary>
        public virtual void EnsureVisible(int value)
        {
            if (value >= 0 && value < m_items.Count)
            {
                if (m_orientation == ListOrientation.VERTICAL)
                {
                    int y1 = value * m_itemHeight;
                    if (y1 < TopOffset)
                    {
                        TopOffset = y1;
                    }
                    else if (y1 + m_itemHeight > BottomOffset)
                    {
                        TopOffset = y1 - (this.Height - m_itemHeight);
                    }
                    else
                    {
                        // Changes only selected index in the viewable area
                        this.Refresh();
                    }
                }
                else
                {
                    int x1 = value * m_itemHeight;
                    if (x1 < LeftOffset)
                    {
                        LeftOffset = x1;
                    }
                    else if (x1 + m_itemHeight > RightOffset)
                    {
                        LeftOffset = x1 - (this.Width - m_itemHeight);
                    }
                    else
                    {
                        // Changes only selected index in the viewable area
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Same two steps the SelectedIndex setter runs, for callers that want to scroll without
        /// changing the selection.
        /// </summary>
        public virtual void EnsureSrollList(int value)
        {
            EnsureVisible(value);
            EnsureValidPosition();
        }
        /// <summary>
        /// Animations stop before the offsets are zeroed so no later Scene callback moves them
        /// again. Clearing the selection raises SelectedIndexChanged, unless it is disabled, while
        /// the items are still present.
        /// </summary>
        public virtual void Reset()
        {
            IsMoving = false;
            if (scrollHorizontalAnimation != null)
                scrollHorizontalAnimation.Stop();
            if (scrollVerticalAnimation != null)
                scrollVerticalAnimation.Stop();
            LeftOffset = 0;
            TopOffset = 0;
            SelectedIndex = -1;
            Items.Clear();
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// With five items, 9 becomes 4 and -3 becomes -1. With no items, every value becomes -1.
        /// </summary>
        protected int EnsureIndexBounds(int value)
        {
            if (value < 0) value = -1;
            if (value >= ItemCount) value = ItemCount - 1;
            return value;
        }

        /// <summary>
        /// Pulls overscrolled offsets back into range and reports whether any offset changed. For
        /// example, with DisplayHeight 600, Height 200 and TopOffset 450, the remaining 150 pixels
        /// is less than 200, so TopOffset becomes 400. When the content is shorter than the view,
        /// the TopOffset setter clamps the negative target to 0.
        /// </summary>
        protected bool EnsureValidPosition()
        {
            bool ret = false;
            if (TopOffset < 0)
            {
                TopOffset = 0;
                ret = true;
            }
            else if (TopOffset > 0)
            {
                int dy = DisplayHeight - TopOffset;
                if (dy < Height)
                {
                    TopOffset = DisplayHeight - this.Height;
                    ret = true;
                }
            }

            if (LeftOffset < 0)
            {
                LeftOffset = 0;
                ret = true;
            }
            else if (LeftOffset > 0)
            {
                int dx = DisplayWidth - LeftOffset;
                if (dx < Width)
                {
                    LeftOffset = DisplayWidth - this.Width;
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Animates back over 250 ms only when the offset lies outside 0 through DisplayHeight -
        /// GetMaxHeight(). Otherwise it does nothing.
        /// </summary>
        protected void AutoScrollToDefault()
        {
            int pos = TopOffset;
            int def = 0;
            if (pos < def) AnimateTopOffset(def, 250);
            else
            {
                int max = DisplayHeight - GetMaxHeight();
                if (pos > max) AnimateTopOffset(max, 250);
            }
        }

        /// <summary>
        /// The view extent that AutoScrollToDefault subtracts from DisplayHeight.
        /// </summary>
        protected int GetMaxHeight()
        {
            return Height;
        }

        /// <summary>
        /// The animation is created once, with its frames wired to SetTopOffset at a 40 ms
        /// interval. Each call stops any run in progress and restarts from the current TopOffset,
        /// so a new flick replaces an old one.
        /// </summary>
        private void AnimateTopOffset(int pos, int duration)
        {
            if (scrollVerticalAnimation == null)
            {
                scrollVerticalAnimation = new Animation(250, TopOffset, 0);
                scrollVerticalAnimation.Scene += new EventHandler<AnimationEventArgs>(scrollVerticalAnimation_Scene);
                scrollVerticalAnimation.Interval = 4 * 10;
                scrollVerticalAnimation.Completed += new EventHandler(scrollVerticalAnimation_Completed);
            }

            StopAutoScrollVertical();

            scrollVerticalAnimation.Acceleration = -5f;
            scrollVerticalAnimation.Duration = duration;
            scrollVerticalAnimation.BeginValue = TopOffset;
            scrollVerticalAnimation.EndValue = pos;

            scrollVerticalAnimation.Start();
        }


        /// <summary>
        /// The end of a vertical animation ends the moving state, which hides the scrollbars
        /// through EndMoving.
        /// </summary>
        private void scrollVerticalAnimation_Completed(object sender, EventArgs e)
        {
            IsMoving = false;
            VScrollBarVisible = false;
        }

        /// <summary>
        /// Reuses one animation like AnimateTopOffset does. The TopOffset passed to the constructor
        /// is replaced by BeginValue = LeftOffset before every Start.
        /// </summary>
        private void AnimateLeftOffset(int pos, int duration)
        {
            if (scrollHorizontalAnimation == null)
            {
                scrollHorizontalAnimation = new Animation(250, TopOffset, 0);
                scrollHorizontalAnimation.Scene += new EventHandler<AnimationEventArgs>(scrollHorizontalAnimation_Scene);
                scrollHorizontalAnimation.Interval = 4 * 10;
                scrollHorizontalAnimation.Completed += new EventHandler(scrollHorizontalAnimation_Completed);
            }

            StopAutoScrollHorizontal();

            scrollHorizontalAnimation.Acceleration = -5f;
            scrollHorizontalAnimation.Duration = duration;
            scrollHorizontalAnimation.BeginValue = LeftOffset;
            scrollHorizontalAnimation.EndValue = pos;

            scrollHorizontalAnimation.Start();
        }


        private void scrollHorizontalAnimation_Completed(object sender, EventArgs e)
        {
            IsMoving = false;
            HScrollBarVisible = false;
        }

        /// <summary>
        /// Frame values go straight to SetTopOffset without clamping. The animation's end value was
        /// already clamped in AutoScrollUpDown.
        /// </summary>
        private void scrollVerticalAnimation_Scene(object sender, AnimationEventArgs e)
        {
            SetTopOffset(e.Value);
        }
        private void scrollHorizontalAnimation_Scene(object sender, AnimationEventArgs e)
        {
            SetLeftOffset(e.Value);
        }

        /// <summary>
        /// Content follows the pointer: moving down by dy lowers the offset by dy. The result may
        /// overshoot either end by up to 100 pixels. For example, DisplayHeight 1000 and Height 200
        /// allow -100 through 900.
        /// </summary>
        protected void ScrollVertical(Point p, Point moving)
        {
            StopFadeTimer();
            int dy = moving.Y - p.Y;
            int top = topOffset - dy;
            if (top < -100) top = -100;
            else if (top > DisplayHeight - this.Height + 100) top = DisplayHeight - this.Height + 100;
            SetTopOffset(top);
        }

        /// <summary>
        /// Horizontal counterpart of ScrollVertical, allowing the same 100-pixel overshoot past
        /// either end of DisplayWidth.
        /// </summary>
        protected void ScrollHorizontal(Point p, Point moving)
        {
            StopFadeTimer();
            int dx = moving.X - p.X;
            int left = leftOffset - dx;
            if (left < -100) left = -100;
            else if (left > DisplayWidth - this.Width + 100) left = DisplayWidth - this.Width + 100;
            SetLeftOffset(left);
        }

        /// <summary>
        /// Both callers in this class pass IsPressed false, so the released branch decides. A Down
        /// gesture, where the pointer moved down, scrolls toward lower offsets with a negative
        /// speed. An Up gesture scrolls toward higher offsets. Left and Right do the same on the
        /// horizontal axis.
        /// </summary>
        private void OnGesture(GestureEventArgs e)
        {
            if (e.IsPressed)
            {
                pressedGesture = e.Gesture;
                switch (e.Gesture)
                {
                    case Gesture.Up:
                    case Gesture.Down:
                        e.Handled = true;
                        break;

                    case Gesture.Canceled:
                        e.Gesture = Gesture.None;
                        e.Handled = true;
                        break;

                    default:
                        IsDown = false;
                        e.Handled = true;
                        break;
                }
            }
            else
            {
                e.Handled = true;
                int pixelPerSecond = e.PixelPerMs;
                switch (e.Gesture)
                {
                    case Gesture.Down:
                        if (e.Distance > MIN_AUTO_SCROLL_PIXEL_DISTANCE && pixelPerSecond > 0)
                        {
                            BeginAutoVerticalScroll(-pixelPerSecond);
                        }
                        break;

                    case Gesture.Up:
                        if (e.Distance > MIN_AUTO_SCROLL_PIXEL_DISTANCE && pixelPerSecond > 0)
                        {
                            BeginAutoVerticalScroll(pixelPerSecond);
                        }
                        break;
                    case Gesture.Left:
                        if (e.Distance > MIN_AUTO_SCROLL_PIXEL_DISTANCE && pixelPerSecond > 0)
                        {
                            BeginAutoHorizontalScroll(pixelPerSecond);
                        }
                        break;

                    case Gesture.Right:
                        if (e.Distance > MIN_AUTO_SCROLL_PIXEL_DISTANCE && pixelPerSecond > 0)
                        {
                            BeginAutoHorizontalScroll(-pixelPerSecond);
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Reached only through the IsMoving setter when moving turns off.
        /// </summary>
        private void EndMoving()
        {
            VScrollBarVisible = false;
            HScrollBarVisible = false;
        }

        /// <summary>
        /// Clearing IsDown here is what keeps a drag from counting as a tap on release.
        /// </summary>
        private void BeginMoving()
        {
            ShowScrollBar();
            IsDown = false;
        }

        /// <summary>
        /// The upper bound never drops below 0. For example, DisplayHeight 150 with Height 200
        /// gives a maximum of 0, so every offset becomes 0.
        /// </summary>
        protected int EnsureTopOffset(int offset)
        {
            int min = 0;
            if (offset < min) offset = min;
            else
            {
                int max = Math.Max(DisplayHeight - this.Height, 0);
                if (offset > max) offset = max;
            }
            return offset;
        }

        protected int EnsureLeftOffset(int offset)
        {
            int min = 0;
            if (offset < min) offset = min;
            else
            {
                int max = Math.Max(DisplayWidth - this.Width, 0);
                if (offset > max) offset = max;
            }
            return offset;
        }

        int ppms = 0;
        Gesture pressedGesture = Gesture.None;

        /// <summary>
        /// Refuses a flick that would push further past an end and returns false. Mouse up clamps
        /// the offsets before the flick arrives, so both checks normally pass.
        /// </summary>
        protected bool BeginAutoVerticalScroll(int dy)
        {
            if (TopOffset < 0 && dy < 0) return false;
            else if (BottomOffset > DisplayHeight && dy > 0) return false;

            AutoScrollUpDown(dy);
            return true;
        }


        protected bool BeginAutoHorizontalScroll(int dx)
        {
            if (LeftOffset < 0 && dx < 0) return false;
            else if (RightOffset > DisplayWidth && dx > 0) return false;

            AutoScrollLeftRight(dx);
            return true;
        }

        /// <summary>
        /// Aims two thirds of the speed ahead, clamped to the range. The animation is shortened by
        /// 1.5 times the clipped amount, so flicks that hit an end finish sooner. For example,
        /// TopOffset 100 and dy 600 target 500; if the maximum is 300, the clip is 200 and the
        /// duration is 2000 - 300 = 1700 ms. With no change of position nothing starts and IsMoving
        /// stays as it is.
        /// </summary>
        protected void AutoScrollUpDown(int dy)
        {
            int topPos = TopOffset + (dy * 2 / 3);
            int finalPos = EnsureTopOffset(topPos);
            int diffPos = Math.Abs(topPos - finalPos);
            diffPos = diffPos * 3 / 2;
            if (diffPos >= 2000) diffPos = 2000 - 1;
            int duration = 2000 - diffPos;

            if (finalPos != TopOffset)
            {
                IsMoving = true;
                AnimateTopOffset(finalPos, duration);
            }
        }

        /// <summary>
        /// Horizontal counterpart of AutoScrollUpDown, using LeftOffset and EnsureLeftOffset.
        /// </summary>
        protected void AutoScrollLeftRight(int dx)
        {
            int leftPos = LeftOffset + (dx * 2 / 3);
            int finalPos = EnsureLeftOffset(leftPos);
            int diffPos = Math.Abs(leftPos - finalPos);
            diffPos = diffPos * 3 / 2;
            if (diffPos >= 2000) diffPos = 2000 - 1;
            int duration = 2000 - diffPos;

            if (finalPos != LeftOffset)
            {
                IsMoving = true;
                AnimateLeftOffset(finalPos, duration);
            }
        }

        protected void StopAutoScrollVertical()
        {
            if (scrollVerticalAnimation != null)
                scrollVerticalAnimation.Stop();
        }

        protected void StopAutoScrollHorizontal()
        {
            if (scrollHorizontalAnimation != null)
                scrollHorizontalAnimation.Stop();
        }

        /// <summary>
        /// Disables the fade timer without disposing it, so it can run again later.
        /// </summary>
        private void StopFadeTimer()
        {
            if (fadeScrollBarTimer != null)
            {
                fadeScrollBarTimer.Enabled = false;
            }
        }

        protected void ShowScrollBar()
        {
        }

        protected void FadeOutScrollBar()
        {
        }

        /// <summary>
        /// Counts the alpha down by one per tick. From the 257 the visibility setters assign, two
        /// ticks reach 255. The flags are then cleared through the fields, bypassing the setters
        /// and so not calling FadeOutScrollBar again, and the control repaints.
        /// </summary>
        private void fadeScrollBarTimerTick(object sender, EventArgs e)
        {
            scrollbarButtonAlpha--;
            if (scrollbarButtonAlpha <= 255)
            {
                StopFadeTimer();

                scrollbarButtonAlpha = 0;
                m_VScrollBarVisible = false;
                m_HScrollBarVisible = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// Positive dy means the view moves further into the content. For example, ItemCount 20,
        /// Height 200 and ItemHeight 40 give a columnCount of 5 and a limit of (4 + 1) * 200 =
        /// 1000, so a 300-pixel jump goes through MoveUp(300).
        /// </summary>
        protected void SetTopOffset(int top)
        {
            if (top != topOffset)
            {
                int dy = top - TopOffset;
                int absDy = Math.Abs(dy);
                int columnCount = Math.Max(Height / ItemHeight, 1);
                // Takes the per-item path only for jumps smaller than about one full content
                // height; larger jumps repaint without a delta. One when Height is less than
                // ItemHeight, so the division here stays valid.
                if (absDy < (ItemCount / columnCount + 1) * Height)
                {
                    if (dy > 0) MoveUp(absDy);
                    if (dy < 0) MoveDown(absDy);
                }
                else
                {
                    this.Refresh();
                    DeltaY = 0;
                }
            }
        }

        /// <summary>
        /// The delta path is limited to jumps under five view widths. For example, Width 300 allows
        /// jumps up to 1499 pixels.
        /// </summary>
        protected void SetLeftOffset(int left)
        {
            if (left != leftOffset)
            {
                int dx = left - LeftOffset;
                int absDx = Math.Abs(dx);
                if (absDx < 5 * Width)
                {
                    if (dx > 0) MoveLeft(absDx);
                    if (dx < 0) MoveRight(absDx);
                }
                else
                {
                    this.Refresh();
                    DeltaX = 0;
                }
            }
        }

        /// <summary>
        /// Control.Refresh paints synchronously, so paint code sees DeltaY = -dy. Resetting it
        /// afterwards keeps later, unrelated paints from shifting.
        /// </summary>
        private void MoveUp(int dy)
        {
            topOffset += dy;
            DeltaY = -dy;
            this.Refresh();
            DeltaY = 0;
        }

        private void MoveDown(int dy)
        {
            topOffset -= dy;
            DeltaY = dy;
            this.Refresh();
            DeltaY = 0;
        }

        private void MoveLeft(int dx)
        {
            leftOffset += dx;
            DeltaX = -dx;
            this.Refresh();
            DeltaX = 0;
        }

        private void MoveRight(int dx)
        {
            leftOffset -= dx;
            DeltaX = dx;
            this.Refresh();
            DeltaX = 0;
        }

        #region Events
        /// <summary>
        /// Scales the 10-pixel-shorter track by the visible fraction. For example, Height 200 and
        /// DisplayHeight 800 give 200 / 800 * 190 = 47. It returns -1 when the content is shorter
        /// than the view.
        /// </summary>
        protected virtual int CalculateVScrollBarLength()
        {
            if (DisplayHeight < this.Height) return -1;
            return (int)((float)Height / DisplayHeight * (this.Height - 10));
        }

        /// <summary>
        /// Places the bar 5 pixels in and moves it in proportion to topOffset. For example, Height
        /// 200, DisplayHeight 800 and topOffset 400 give 5 + 190 * 0.5 = 100.
        /// </summary>
        protected virtual int CalculateVScrollBarYLocation()
        {
            return (int)(5 + (this.Height - 10) * ((float)topOffset / DisplayHeight));
        }
        /// <summary>
        /// Horizontal counterpart of CalculateVScrollBarLength. It returns -1 when the content is
        /// narrower than the view.
        /// </summary>
        protected virtual int CalculateHScrollBarLength()
        {
            if (DisplayWidth < this.Width) return -1;
            return (int)((float)Width / DisplayWidth * (this.Width - 10));
        }

        /// <summary>
        /// Horizontal counterpart of CalculateVScrollBarYLocation, measured from leftOffset.
        /// </summary>
        protected virtual int CalculateHScrollBarXLocation()
        {
            return (int)(5 + (this.Width - 10) * ((float)leftOffset / DisplayWidth));
        }

        protected void OnRightClicked(EventArgs e)
        {
            if (RightClicked != null) RightClicked(this, e);
        }

        #region Mouse Events
        /// <summary>
        /// Resets all gesture and drag points to the press. If an animation was running, this press
        /// only stops it: IsDown ends up false, so the release selects nothing, and right click is
        /// disabled. Setting IsMoving false hides the scrollbars.
        /// </summary>
        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            lastTick = startTick = Environment.TickCount;
            lastGesture = Gesture.None;

            movePoint = lastGesturePoint = downPoint = new Point(e.X, e.Y);
            IsDown = true;

            m_disableRightClick = false;
            m_disableScroll = false;


            StopFadeTimer();


            touchdPosition.X = e.X;
            touchdPosition.Y = e.Y;

            pressedGesture = Gesture.None;

            // Sampled before the stops below, which would otherwise make both checks report no
            // animation.
            bool hasAnimation;
            hasAnimation = IsAutoScrollingVertical || IsAutoScrollingHorizontal;

            StopAutoScrollVertical();
            StopAutoScrollHorizontal();
            IsMoving = false;

            IsDown = !hasAnimation;
            m_disableRightClick = hasAnimation;
        }

        /// <summary>
        /// Scrolling needs the left button held, no earlier right click in this press, and the
        /// current cursor position inside the client area. The larger of dx and dy picks the axis,
        /// and equal values scroll neither way. The first qualifying move rebases movePoint to the
        /// pointer so the 5-pixel threshold does not jump the content.
        /// </summary>
        protected override void UIBaseMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !m_disableScroll && ClientRectangle.Contains(PointToClient(Control.MousePosition)))
            {
                int tick = Environment.TickCount;

                int dy = e.Y - movePoint.Y;
                int dx = e.X - movePoint.X;

                lastTick = Environment.TickCount;
                if (Math.Abs(dy) > Math.Abs(dx))
                {
                    if (Math.Abs(dy) >= MIN_MOVE_PIXEL_DISTANCE || isMoving)
                    {
                        m_disableRightClick = true;
                        if (CanScrollVertical)
                        {
                            if (!isMoving)
                            {
                                movePoint.X = e.X;
                                movePoint.Y = e.Y;
                            }
                            IsMoving = true;
                            ScrollVertical(movePoint, new Point(e.X, e.Y));
                        }
                        // Advances even when the axis cannot scroll, so deltas stay step-sized.
                        movePoint = new Point(e.X, e.Y);
                    }
                }
                else if (Math.Abs(dx) > Math.Abs(dy))
                {
                    if (Math.Abs(dx) >= MIN_MOVE_PIXEL_DISTANCE || IsMoving)
                    {
                        m_disableRightClick = true;
                        if (CanScrollHorizontal)
                        {
                            if (!IsMoving)
                            {
                                movePoint.X = e.X;
                                movePoint.Y = e.Y;
                            }
                            IsMoving = true;
                            ScrollHorizontal(movePoint, new Point(e.X, e.Y));
                        }
                        movePoint = new Point(e.X, e.Y);
                    }
                }

                // Runs for every qualifying move, whichever axis scrolled.
                Gesture = RecognizeGesture(e.X, e.Y, tick, lastGesture);
            }

            base.UIBaseMouseMove(sender, e);
        }



        /// <summary>
        /// Offsets are clamped first, then any flick starts, then a remaining tap selects. isMoving
        /// is cleared through the field, so a flick's IsMoving = true counts as a fresh start and
        /// runs BeginMoving. That also skips the fade below.
        /// </summary>
        protected override void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            upPoint = new Point(e.X, e.Y);
            if (!m_disableMouseUp)
            {
                isMoving = false;
                m_disableRightClick = false;
                m_disableScroll = false;

                EnsureValidPosition();

                PerformUpGesture(e);
                if (IsDown)
                {
                    // Tap distance from the press. For example, a press at (10,10) and a release
                    // at (19,22) give sqrt(81 + 144) = 15, which does not count as a tap.
                    int distance = (int)Math.Sqrt(Math.Pow(e.X - touchdPosition.X, 2) + Math.Pow(e.Y - touchdPosition.Y, 2));
                    if (EnableSelectItem && distance < 15)
                            SelectItem(touchdPosition);

                    IsDown = false;
                }

                if (!IsMoving)
                {
                    FadeOutScrollBar();
                }

                base.UIBaseMouseUp(sender, e);
            }
        }


        /// <summary>
        /// Maps a view point to a content row. For example, topOffset 120, y 50 and ItemHeight 40
        /// give 170 / 40 = 4. The SelectedIndex setter clamps indexes past the end.
        /// </summary>
        protected virtual void SelectItem(Point point)
        {
            if (m_orientation == ListOrientation.VERTICAL)
                SelectedIndex = (topOffset + point.Y) / ItemHeight;
            else
                SelectedIndex = (leftOffset + point.X) / ItemHeight;
        }


        /// <summary>
        /// Selection happens on mouse up through SelectItem, not on click.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// DoubleClicked fires only when the latest press point, converted to content coordinates,
        /// lies inside the selected item. For example, SelectedIndex 3 with ItemHeight 40 covers y
        /// 120 to 160, and a press at y 30 with topOffset 100 hits 130. LockComponent suppresses
        /// the base call too.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (!LockComponent)
            {
                if (m_enableSelectItem)
                {
                    Rectangle selectedItemRect = Rectangle.Empty;
                    Point down = Point.Empty;
                    if (m_orientation == ListOrientation.VERTICAL)
                    {
                        selectedItemRect = new Rectangle(0, SelectedIndex * ItemHeight, Width, ItemHeight);
                        down = new Point(downPoint.X, downPoint.Y + topOffset);
                    }
                    else
                    {
                        selectedItemRect = new Rectangle(SelectedIndex * ItemHeight, 0, ItemHeight, Height);
                        down = new Point(downPoint.X + leftOffset, downPoint.Y);
                    }

                    if (selectedItemRect.Contains(down))
                    {
                        if (DoubleClicked != null) DoubleClicked(this, e);
                    }
                }
                base.OnDoubleClick(e);
            }
        }
        /// <summary>
        /// Mouse right click
        /// </summary>
        protected override void UIBaseRightClicked(object sender)
        {
            // Selects the row under the press point, blocks further scrolling for this press and
            // raises RightClicked with null args. It is skipped after a drag or a press that
            // stopped an animation.
            if (!m_disableRightClick && m_enableSelectItem)
            {
                m_disableScroll = true;
                if (m_orientation == ListOrientation.VERTICAL)
                {
                    SelectedIndex = (topOffset + downPoint.Y) / ItemHeight;
                }
                else
                {
                    SelectedIndex = (leftOffset + downPoint.X) / ItemHeight;
                }


                OnRightClicked(null);
            }
        }
        #endregion

        /// <summary>
        /// With nothing selected (-1), neither arrow moves the selection. On the last item the
        /// increment is clamped back to the last index. In single mode the selection then stays put
        /// but SelectedIndexChanged still fires.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (m_orientation == ListOrientation.VERTICAL)
            {
                switch (e.KeyValue)
                {
                    case 38:    // the up arrow key to move to the previous item
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex -= 1;
                        }
                        break;
                    case 40:    // the down arrow key to move to the next item
                        if (SelectedIndex >= 0 && SelectedIndex < m_items.Count)
                        {
                            SelectedIndex += 1;
                        }
                        break;
                }
            }
            else
            {
                switch (e.KeyValue)
                {
                    case 37:    // the left arrow key to move to the previous item
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex -= 1;
                        }
                        break;
                    case 39:    // the right arrow key to move to the next item
                        if (SelectedIndex >= 0 && SelectedIndex < m_items.Count)
                        {
                            SelectedIndex += 1;
                        }
                        break;
                }
            }
        }

        public override void RaiseRemoteAccessAction()
        {
        }

        #endregion

        #endregion

        #region UIBase-abstract methods implementation
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            // Leave empty on purpose
        }
        #endregion

        #region Public method

        /// <summary>
        /// Builds names as form name, control Name and event name joined by dots. It passes the
        /// events by ref so the broker can work with their delegate fields.
        /// </summary>
        public virtual void RegisterEvent(string cName, string cFormName)
        {
            this.m_selectedIndexChangedEventString = cFormName + "." + this.Name + ".SelectedIndexChanged";
            this.m_doubleClickEventString = cFormName + "." + this.Name + ".DoubleClick";
            this.m_rightClickEventString = cFormName + "." + this.Name + ".RightClick";

            CEventBroker.getInstance().AddPublication(this.m_selectedIndexChangedEventString, this, ref this.SelectedIndexChanged, HandlerRestriction.None, new IPublicationMatcher[] { });
            CEventBroker.getInstance().AddPublication(this.m_doubleClickEventString, this, ref this.DoubleClicked, HandlerRestriction.None, new IPublicationMatcher[] { });
            CEventBroker.getInstance().AddPublication(this.m_rightClickEventString, this, ref this.RightClicked, HandlerRestriction.None, new IPublicationMatcher[] { });
        }

        /// <summary>
        /// Removes the publications by the names stored when RegisterEvent ran, so it depends on
        /// RegisterEvent having run first.
        /// </summary>
        public virtual void UnRegisterEvents()
        {
            CEventBroker.getInstance().RemovePublication(this.m_selectedIndexChangedEventString, this, ref this.SelectedIndexChanged);
            CEventBroker.getInstance().RemovePublication(this.m_doubleClickEventString, this, ref this.DoubleClicked);
            CEventBroker.getInstance().RemovePublication(this.m_rightClickEventString, this, ref this.RightClicked);
        }
        #endregion

        #region Dispose method

        /// <summary>
        /// Routes the base disposing hook into this class's cleanup.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            Dispose();
        }

        /// <summary>
        /// Handlers are unhooked before each animation is disposed. Removal with new delegate
        /// instances works because delegates compare equal by target and method. After the lists
        /// are set to null, ItemCount reports 0.
        /// </summary>
        public virtual void Dispose()
        {
            UnRegisterEvents();

            if (scrollVerticalAnimation != null)
            {
                scrollVerticalAnimation.Scene -= new EventHandler<AnimationEventArgs>(scrollVerticalAnimation_Scene);
                scrollVerticalAnimation.Completed -= new EventHandler(scrollVerticalAnimation_Completed);
                scrollVerticalAnimation.Dispose();
            }

            if (scrollHorizontalAnimation != null)
            {
                scrollHorizontalAnimation.Scene -= new EventHandler<AnimationEventArgs>(scrollHorizontalAnimation_Scene);
                scrollHorizontalAnimation.Completed -= new EventHandler(scrollHorizontalAnimation_Completed);
                scrollHorizontalAnimation.Dispose();
            }
            if (fadeScrollBarTimer != null)
            {
                fadeScrollBarTimer.Enabled = false;
                fadeScrollBarTimer.Tick -= new EventHandler(fadeScrollBarTimerTick);
                fadeScrollBarTimer.Dispose();
                fadeScrollBarTimer = null;
            }

            if (m_items != null)
            {
                m_items.Clear();
                m_items = null;
            }
            if (m_selectedIndexList != null)
            {
                m_selectedIndexList.Clear();
                m_selectedIndexList = null;
            }
        }
        #endregion
    }
}
