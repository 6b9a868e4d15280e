/*
 * Draws a scrolling list whose items each carry an optional image and several text areas, painting
 * every visible row into an off-screen bitmap and copying it to the screen. The properties object
 * given to the constructor supplies the colours, fonts, item height, flags and starting items,
 * while the item list, selection and scroll offsets are inherited. Editing methods change Items,
 * re-measure the scrollable width when long text is shown, and repaint unless layout is suspended.
 * During a drag, one timer turns the mouse position into an insert-cursor index, and another
 * scrolls a row at a time while that cursor sits at a visible edge.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.DragDropController;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.UI.UIScrollListBase;
using System.Reflection;
using System.Drawing.Drawing2D;
using Agilent.Instrumentation.Framework.Core.Settings;
using System.IO;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBox
{
    /// <summary>
    /// Specialises the generic scroll-list base for UIScrollListBoxItem, so Items, SelectedIndex,
    /// topOffset, leftOffset and the scroll-bar helpers used below all come from the base class.
    /// </summary>
    public class UIScrollListBox : UIScrollListBoxBase<UIScrollListBoxItem>
    {
        #region data members

        /// <summary>
        /// Horizontal inset used in the text-box widths for TOP and BOTTOM image alignment and for
        /// SUB1 text when an item has no image. The subtraction is doubled so that both sides are
        /// covered.
        /// </summary>
        protected const int X_PADDING = 5;
        /// <summary>
        /// Vertical gap between an image and the text below it when the image is aligned TOP, and
        /// the bottom margin for BOTTOM alignment.
        /// </summary>
        protected const int Y_PADDING = 1;

        /// <summary>
        /// Kept so that DrawString and SetDragItem read fonts, colours and string formats from this
        /// object at paint time. Values set through MainTextFont, SubText1Color and the other
        /// properties of this class do not reach the drawing calls.
        /// </summary>
        private UIScrollListBoxProperties thisProperties = null;
        private bool m_drawBorder = true;
        /// <summary>
        /// When true, text is drawn in full and DisplayWidth grows to fit the widest item, which
        /// enables horizontal scrolling. When false, each text is cut to its box and ends in "...".
        /// </summary>
        private bool m_showLongText = false;
        private bool m_longPressed = false;
        /// <summary>
        /// Turns on red and purple error highlighting in UIBeginPaint. No code here assigns it
        /// after initialisation.
        /// </summary>
        private bool m_EnableHighlightError = true;
        /// <summary>
        /// When set, a light-gray line is drawn along the bottom edge of every painted row.
        /// </summary>
        private bool m_drawDivider = false;
        /// <summary>
        /// When set, each item is shifted right by 40 pixels per ItemIndent level, both in painting
        /// and in width measurement.
        /// </summary>
        private bool m_enableIndent = false;
        /// <summary>
        /// Fill colour for even-indexed rows (0, 2, 4 and so on) that are neither selected nor in
        /// error. UIBeginPaint compares a row's colour against this value to decide whether to
        /// compute a contrasting text colour.
        /// </summary>
        private Color m_AltColor = Color.WhiteSmoke;


        /// <summary>
        /// Polls the mouse every 100 ms while a drag is being tracked. It runs from
        /// StartTrackingCursor until StopTrackingCursor.
        /// </summary>
        private Timer trackCursorTimer;
        /// <summary>
        /// Fires every 250 ms, but only while the InsertCursorIndex setter or a tick leaves it
        /// enabled. Each tick scrolls the list by about one row toward the insert cursor.
        /// </summary>
        private Timer autoScrollTimer;                

        /// <summary>
        /// A value of -1 means no insert cursor. A value of i draws a line above item i, and a
        /// value equal to the item count draws it below the last item.
        /// </summary>
        private int insertCursorIndex = -1;
        /// <summary>
        /// Indentation in pixels for the row currently being painted. UIBeginPaint writes it, but
        /// only when indenting is on, and DrawString and DrawImage read it. MeasureDisplayWidth
        /// uses its own local variable of the same name instead.
        /// </summary>
        private int indent = 0;
        /// <summary>
        /// Back buffer the size of the control. Every paint draws into it, and OnResize replaces it
        /// with a bitmap of the new size.
        /// </summary>
        private Bitmap m_offScreen;

        /// <summary>
        /// Of these colour, font and format fields, only m_mainTextFont is read by the code here,
        /// as the measuring font in MeasureDisplayWidth.
        /// </summary>
        private Color m_mainTextColor = Color.Black;
        private Color m_subText1Color = Color.Black;
        private Color m_subText2Color = Color.Black;
        private Color m_subText3Color = Color.Black;
        private Font m_mainTextFont;
        private Font m_subText1Font;
        private Font m_subText2Font;
        private Font m_subText3Font;

        private StringFormat m_mainTextFormat;
        private StringFormat m_subText1Format;
        private StringFormat m_subText2Format;
        private StringFormat m_subText3Format;

        /// <summary>
        /// Measuring font used when MainTextFont has not been set. It is disposed in Dispose.
        /// </summary>
        private Font m_defaultFont = new Font("Tahoma", 12);
        /// <summary>
        /// These three names are filled in by RegisterEvent as
        /// "&lt;form&gt;.&lt;control&gt;.&lt;event&gt;" and are reused by UnRegisterEvents to
        /// remove the same publications.
        /// </summary>
        private string m_mouseEnterEventString = string.Empty;
        private string m_mouseLeaveEventString = string.Empty;
        private string m_onDropEventString = string.Empty;
    private string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + Agilent.Instrumentation.Framework.Core.Settings.AppSetting.AppFolder;

        #endregion

        #region Event

        // Add Event for Mouse Enter and leave
        public event EventHandler MouseEnter;
        /// <summary>
        /// MouseEnter and MouseLeave are raised from the DropEnabled setter with null event args,
        /// not by pointer movement. They are also published through the event broker in
        /// RegisterEvent.
        /// </summary>
        public event EventHandler MouseLeave;
        /// <summary>
        /// Raised by OnItemDropped with the drop sender and null args, before the base drop
        /// handling runs.
        /// </summary>
        public event EventHandler OnDrop;

        #endregion

        #region constructor

        /// <summary>
        /// Copies the configuration into fields and inherited properties before anything else runs,
        /// because AddItem repaints and needs ItemHeight, colours and flags already in place.
        /// </summary>
        public UIScrollListBox(UIScrollListBoxProperties p)
            : base(p)
        {
            thisProperties = p;
            ItemHeight = p.ItemHeight;
            ItemFillOffset = p.ItemFillOffset;
            m_drawDivider = p.DrawDivider;
            m_drawBorder = p.DrawBorder;
            m_AltColor = p.AltColor;
            m_showLongText = p.ShowLongText;
            m_longPressed = p.LongPressed;
            BackColor = p.BackColor;

            UIDroppable = p.Droppable;
            UIDraggable = p.Draggable;
            ScrollBarColor = p.ScrollBarColor;
            ItemHighlightColor = p.ItemHighlightColor;
                        
            // off-screen image
            m_offScreen = new Bitmap(Width, Height);

            // Starting items go through AddItem one at a time, so each is placed by its
            // selection-based insertion rules and triggers its own measure and refresh.
            if (p.ListBoxItems != null && p.ListBoxItems.Count > 0)
            {
                foreach (UIScrollListBoxItem lbItem in p.ListBoxItems)
                {
                    AddItem(lbItem);
                }
            }

            // The timers are only created and wired here. Neither is started until
            // StartTrackingCursor or the InsertCursorIndex setter enables it.
            trackCursorTimer = new Timer();
            trackCursorTimer.Tick += new EventHandler(trackCursorTimer_Tick);
            trackCursorTimer.Interval = 100;

            autoScrollTimer = new Timer();
            autoScrollTimer.Tick += new EventHandler(autoScrollTimer_Tick);
            autoScrollTimer.Interval = 250;
        }

        /// <summary>
        /// Marks the list as a child component, so that pressing Enter in OnKeyDown hands focus
        /// back to the parent control.
        /// </summary>
        internal UIScrollListBox(UIScrollListBoxProperties p, bool isChildComponent)
            : this(p)
        {
            this.isChildComponent = isChildComponent;
        }
        #endregion

        #region properties

        /// <summary>
        /// Total content height in pixels. For example, 12 items at an ItemHeight of 30 give 360.
        /// It is the limit that autoScrollTimer_Tick checks when scrolling down.
        /// </summary>
        public override int DisplayHeight
        {
            get
            {
                int count = ItemCount;
                if (count == 0)
                    return 0;

                return ItemCount * ItemHeight;
            }
        }
        
        /// <summary>
        /// Only an actual change of value has an effect. Switching to true raises MouseEnter, and
        /// switching to false raises MouseLeave. Setting the value it already has raises nothing.
        /// </summary>
        public override bool DropEnabled
        {
            get
            {
                return base.DropEnabled;
            }
            set
            {
                if (base.DropEnabled != value)
                {
                    base.DropEnabled = value;

                    if (base.DropEnabled)// add
                    {
                        if (MouseEnter != null)
                            MouseEnter(this, null);
                    }
                    else//remove
                    {
                        if (MouseLeave != null)
                            MouseLeave(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// The three event-string properties are overwritten whenever RegisterEvent runs.
        /// </summary>
        public string MouseEnterEventString
        {
            get { return m_mouseEnterEventString; }
            set { m_mouseEnterEventString = value; }
        }

        public string MouseLeaveEventString
        {
            get { return m_mouseLeaveEventString; }
            set { m_mouseLeaveEventString = value; }
        }

        public string OnDropEventString
        {
            get { return m_onDropEventString; }
            set { m_onDropEventString = value; }
        }

        /// <summary>
        /// Changing the value repaints at once and then decides whether auto-scroll should run.
        /// Setting the same value does neither.
        /// </summary>
        public int InsertCursorIndex
        {
            get { return insertCursorIndex; }
            private set
            {
                if (insertCursorIndex != value)
                {
                    insertCursorIndex = value;
                    Refresh();

                    // Scrolling starts when the cursor is at or above the first fully visible row,
                    // or at or below the last row. The position is taken on the scroll axis, with
                    // ItemHeight as the row size along it. For example, with ItemHeight 30 and
                    // topOffset 45, the upper limit is 45/30 + 1 = 2. With a BottomOffset of 195,
                    // the lower limit is 195/30 = 6. So index 2 or 7 enables the timer and index 4
                    // disables it, as does -1. ItemHeight must be non-zero.
                    if (insertCursorIndex != -1 &&
                        (insertCursorIndex <= ((m_orientation == ListOrientation.VERTICAL ? topOffset : leftOffset) / ItemHeight + (((m_orientation == ListOrientation.VERTICAL ? topOffset : leftOffset) % ItemHeight) > 0 ? 1 : 0)) ||
                        insertCursorIndex >= (m_orientation == ListOrientation.VERTICAL ? BottomOffset : RightOffset) / ItemHeight))
                    // if the mouse is closed to top or bottom boundary, start the timer to scroll automatically
                    {
                        autoScrollTimer.Enabled = true;
                    }
                    else
                    {                        
                        autoScrollTimer.Enabled = false;
                    }
                }
            }
        }                  

        /// <summary>
        /// While this is true, Refresh and UIBeginPaint do nothing, so many edits can be batched.
        /// Setting it back to false re-measures the width (in long-text mode) and repaints once.
        /// </summary>
        public bool UISuspendLayout
        {
            get { return m_suspendLayout; }
            set
            {
                m_suspendLayout = value;

                if (!value)
                {
                    if (m_showLongText)
                        MeasureDisplayWidth();

                    Refresh();
                }
            }
        }

        public Color MainTextColor
        {
            get { return m_mainTextColor; }
            set { m_mainTextColor = value; }
        }
        public Font MainTextFont
        {
            get { return m_mainTextFont; }
            set { m_mainTextFont = value; }
        }
        public StringFormat MainTextFormat
        {
            get { return m_mainTextFormat; }
            set { m_mainTextFormat = value; }
        }
        public Color SubText1Color
        {
            get { return m_subText1Color; }
            set { m_subText1Color = value; }
        }
        public Font SubText1Font
        {
            get { return m_subText1Font; }
            set { m_subText1Font = value; }
        }
        public StringFormat SubText1Format
        {
            get { return m_subText1Format; }
            set { m_subText1Format = value; }
        }
        public Color SubText2Color
        {
            get { return m_subText2Color; }
            set { m_subText2Color = value; }
        }
        public Font SubText2Font
        {
            get { return m_subText2Font; }
            set { m_subText2Font = value; }
        }
        public StringFormat SubText2Format
        {
            get { return m_subText2Format; }
            set { m_subText2Format = value; }
        }

        /// <summary>
        /// Getter returns null when there is no selection. The setter ignores values that are not
        /// list items. It selects an item that is already present, or appends a new one with
        /// Items.Add and selects it. That path skips AddItem, so there is no width measurement and
        /// no explicit refresh here.
        /// </summary>
        public object SelectedItem
        {
            get 
            {
                // With no selection the getter returns null.
                if (SelectedIndex < 0)
                    return null;
                return Items[SelectedIndex];
            }
            set
            {
                if (value is UIScrollListBoxItem)
                {
                    UIScrollListBoxItem lbItem = value as UIScrollListBoxItem;

                    // disable event
                    m_disableSelectedIndexChangedEvent = true;

                    if (Items.Contains(lbItem))
                    {
                        // select it without raising the event..
                        SelectedIndex = Items.IndexOf(lbItem);
                    }
                    else
                    {
                        Items.Add(lbItem);
                        SelectedIndex = Items.Count - 1;
                    }

                    // disable event
                    m_disableSelectedIndexChangedEvent = false;
                }
            }
        }

        /// <summary>
        /// Describes the selection as text. In multi-select mode each selected item adds
        /// "Main;Index:n;", so items A at 0 and C at 2 give "A;Index:0;C;Index:2;". In
        /// single-select mode index 2 gives "C;Index:2", with no trailing semicolon. The result is
        /// empty when nothing is selected or Items is null.
        /// </summary>
        public override string getCbMainText
        {
            get
            {
                if (Items != null)
                {
                    if (EnableMultiSelection)
                    {
                        if (SelectedIndexList != null && SelectedIndexList.Count > 0)
                        {
                            string items = string.Empty;
                            foreach (int item in SelectedIndexList)
                            {
                                items += Items[item].MainText + ";Index:" + item.ToString() +";";
                            }
                            return items;
                        }
                        else
                            return "";
                    }
                    else
                    {
                        if (SelectedIndex == -1)
                            return "";
                        else
                            return Items[SelectedIndex].MainText + ";Index:" + SelectedIndex.ToString();
                    }
                }
                else
                    return "";
            }
                
        }

        public override int getFileCount
        {
            get 
            {
                return ItemCount;
            }
        }

        /// <summary>
        /// Joins every item, not just the selection, as "Main;Sub1|", or as "Main|" when SubText1
        /// is empty. For example, "x;y|z|" describes two items, one with a subtext and one without.
        /// </summary>
        public override string getStrFileItems
        {
            get 
            {
                string items = "";
                foreach (UIScrollListBoxItem fileItem in Items)
                {
                    if (!string.IsNullOrEmpty(fileItem.SubText1))
                        items = items + fileItem.MainText + ";" + fileItem.SubText1 + "|";
                    else
                        items = items + fileItem.MainText + "|";
                }
                return items;
            }
        }

        public bool EnableIndent
        {
            get { return m_enableIndent; }
            set { m_enableIndent = value; }
        }

        public bool DrawBorder
        {
            get { return m_drawBorder; }
            set { m_drawBorder = value; }
        }
        #endregion



        #region override methods

        /// <summary>
        /// Drops the cached background snapshot before the base repaint, so the old frame is not
        /// shown under the new one. When layout is suspended, both steps are skipped.
        /// </summary>
        public override void Refresh()
        {
            if (!this.UISuspendLayout)
            {
                if (BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }

                base.Refresh();
            }
        }

        public void RefreshList()
        {
            if (!this.UISuspendLayout)
                this.Refresh();
        }

        /// <summary>
        /// Clears the error flag on every item, which removes the red and purple row colours on the
        /// next paint.
        /// </summary>
        public void ClearListProgramError()
        {
            foreach (UIScrollListBoxItem item in Items)
            {
                item.IsError = false;
            }
            if (!this.UISuspendLayout)
                this.Refresh();
        }

        /// <summary>
        /// Removes the value index from the multi-selection list if it is present. Nothing is
        /// repainted, so the change shows at the next refresh.
        /// </summary>
        public void RemoveSelectedIndexFromList(int index)
        {
            if (SelectedIndexList != null && SelectedIndexList.Contains(index))
            {
                SelectedIndexList.Remove(index);
            }
        }
        /// <summary>
        /// Only items that have an image are disposed before Reset empties the list and clears the
        /// insert cursor. Items without an image are dropped without a Dispose call.
        /// </summary>
        public void ClearList()
        {           
            foreach (UIScrollListBoxItem item in Items)
            {
                if (item.ItemImage != null)                
                    item.Dispose();                
            }
            Reset();
            if (!this.UISuspendLayout)
                this.Refresh();
        }

        public void SetItemError(int itemIndex)
        {
            SetItemError(itemIndex, true);
        }

        /// <summary>
        /// Indices at or beyond the item count are ignored, with no repaint.
        /// </summary>
        public void SetItemError(int itemIndex, bool error)
        {
            if (itemIndex < Items.Count)
            {
                Items[itemIndex].IsError = error;

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// Add the item to the list.
        /// </summary>
        public void AddItem(UIScrollListBoxItem item)
        {
            // When the first item is selected, the new item is appended and the selection stays at
            // 0. This branch does not re-measure or refresh.
            if (SelectedIndex == 0)
            {
                Items.Add(item);
                SelectedIndex = 0;
            }
            else
            {
                // select the last index or last-but-one item
                if (SelectedIndex < 0 || SelectedIndex == Items.Count - 1)
                {
                    Items.Add(item);
                }
                else
                {
                    // The assignment runs first, so the Insert call receives the
                    // already-incremented index as its position.
                    Items.Insert(SelectedIndex=SelectedIndex+1, item);
                }

                if (m_showLongText)
                    MeasureDisplayWidth();

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }
        /// <summary>
        /// Appends without touching the selection, whatever is currently selected.
        /// </summary>
        public void AddItemLast(UIScrollListBoxItem item)
        {
            if (Items != null)
            {
                Items.Add(item);

                if (m_showLongText)
                    MeasureDisplayWidth();

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// After removal the selection keeps its index, which now points at the following item. It
        /// moves back one only when it has run past the end. For example, removing index 2 of 3
        /// leaves 2 items and selects 1, and removing the only item gives -1.
        /// </summary>
        public void RemoveSelectedItem()
        {
            if (SelectedIndex > -1)
            {
                Items.RemoveAt(SelectedIndex);

                if (Items.Count < 1)
                {
                    SelectedIndex = -1;
                }
                else if (SelectedIndex > Items.Count - 1)
                {
                    SelectedIndex -= 1;
                }

                if (m_showLongText)
                    MeasureDisplayWidth();

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// Replaces the selected entry in place. The selection index and the other items are
        /// unchanged.
        /// </summary>
        public void UpdateSelectedItem(UIScrollListBoxItem item)
        {
            if (SelectedIndex > -1)
            {
                Items[SelectedIndex] = item;

                if (m_showLongText)
                    MeasureDisplayWidth();

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// Builds the copy with the UIScrollListBoxItem copy constructor and then places it through
        /// AddItem. The copy therefore follows AddItem's position rules: it goes after the
        /// original, or at the end when the first or last item is selected.
        /// </summary>
        public void CopySelectedItem()
        {
            if (SelectedIndex > -1)
            {
                UIScrollListBoxItem item = new UIScrollListBoxItem(Items[SelectedIndex]);

                AddItem(item);

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// Swaps the selected item with the one above it, and the selection follows. For example,
        /// selected 3 becomes selected 2. Nothing happens when the first item or nothing is
        /// selected.
        /// </summary>
        public void MoveUpSelectedItem()
        {
            if (SelectedIndex > 0)
            {
                UIScrollListBoxItem item = Items[SelectedIndex];

                Items.RemoveAt(SelectedIndex);
                Items.Insert(SelectedIndex = SelectedIndex - 1, item);

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        public void MoveDownSelectedItem()
        {
            if (SelectedIndex > -1 && SelectedIndex < Items.Count - 1)
            {
                UIScrollListBoxItem item = Items[SelectedIndex];

                // Post-increment: RemoveAt uses the old index, and the selection then moves one
                // down, where the item is re-inserted. For example, with index 1 of 4 selected,
                // the item is removed at 1 and inserted at 2, and 2 is selected.
                Items.RemoveAt(SelectedIndex++);
                Items.Insert(SelectedIndex, item);

                if (!this.UISuspendLayout)
                    this.Refresh();
            }
        }

        /// <summary>
        /// Restores with no selection.
        /// </summary>
        public void RestoreItems(List<UIScrollListBoxItem> items)
        {
            RestoreItems(items, -1);
        }

        /// <summary>
        /// Replaces the whole list with the given items and sets the selection directly. Old items
        /// are not disposed here, unlike in ClearList.
        /// </summary>
        public void RestoreItems(List<UIScrollListBoxItem> items, int selectedIndex)
        {
            Items.Clear();
            Items.AddRange(items);
            SelectedIndex = selectedIndex;

            if (m_showLongText)
                MeasureDisplayWidth();

            if (!this.UISuspendLayout)
                this.Refresh();
        }

        #endregion

        #region ( move !! to derived class )virutal method implementation

        /// <summary>
        /// Subscribers to OnDrop are notified before the base class handles the drop.
        /// </summary>
        public override void OnItemDropped(object sender)
        {
            if (OnDrop != null)
                OnDrop(sender, null);
            
            base.OnItemDropped(sender);
        }

        #endregion

        #region item insert cursor & auto scroll operation related ( move !! to derived class)

        /// <summary>
        /// Captures the mouse so the control keeps receiving mouse input during the drag, shows the
        /// scroll bar, and starts polling the mouse position.
        /// </summary>
        public void StartTrackingCursor()
        {
            Capture = true;

            ShowScrollBar();

            trackCursorTimer.Enabled = true;
        }

        /// <summary>
        /// Both timers are disabled before the cursor is cleared. Clearing it through
        /// InsertCursorIndex repaints without the insert line and keeps auto-scroll off.
        /// </summary>
        public void StopTrackingCursor()
        {
            Capture = false;

            // fade out the scroll bars ( create fade-out effect )
            FadeOutScrollBar();

            trackCursorTimer.Enabled = false;
            autoScrollTimer.Enabled = false;

            InsertCursorIndex = -1;
        }

        public void SetDragItem(Control form, PopupItemStyle style)
        {
            SetDragItem(form, style, PopupItemAlignment.MOUSECENTER_TO_POPUPCENTER);
        }

        /// <summary>
        /// Needs a valid selection whose item has an image, because the item's ItemImage.Path is
        /// read in both branches. Picture-only style shows the 48x48 image centred in an 80x80
        /// layer. The full style adds the three texts, styled from the properties object, in a
        /// layer 20 pixels larger than one row each way.
        /// </summary>
        public void SetDragItem(Control form, PopupItemStyle style, PopupItemAlignment alignment)
        {
            if (UIDraggable)
            {
                UILayer.UILayer uiLayer = null;
                // display only picture
                if (style == PopupItemStyle.SHOW_PICONLY)
                {
                    uiLayer = new UILayer.UILayer( 
                        Items[SelectedIndex].ItemImage.Path,
                        new Size(48,48), LAlignment.CENTER, null, null, null);
                    uiLayer.Size = new Size(80, 80);
                }
                else
                {
                    uiLayer = new UILayer.UILayer( 
                        Items[SelectedIndex].ItemImage.Path,
                        new Size(48, 48), LAlignment.LEFT, 
                        Items[SelectedIndex].MainText, Items[SelectedIndex].SubText1, Items[SelectedIndex].SubText2);
                    uiLayer.MainTextFont = thisProperties.MainTextFont;
                    uiLayer.MainTextColor = thisProperties.MainTextColor;
                    uiLayer.SubText1Font = thisProperties.SubText1Font;
                    uiLayer.SubText1Color = thisProperties.SubText1Color;
                    uiLayer.SubText2Font = thisProperties.SubText2Font;
                    uiLayer.SubText2Color = thisProperties.SubText2Color;
                    uiLayer.Size = new Size(Width + 20, thisProperties.ItemHeight + 20);
                }
                uiLayer.BackColor = this.BackColor;

                // Hands the list as the drag source, together with the floating layer, to the
                // drag-drop controller.
                DragDropController.Instance.ActivateDrag(this, uiLayer, alignment);
            }   
        }

        #endregion

        #region other method ( clean-up reset )

        /// <summary>
        /// Clearing the insert cursor after the base reset also stops auto-scroll and repaints,
        /// through the InsertCursorIndex setter.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            InsertCursorIndex = -1;
        }

        public void ControlHorizontalScroll(bool canScroll)
        {
            CanScrollHorizontal = canScroll;            
        }
        public void ControlVerticalScroll(bool canScroll)
        {
            CanScrollVertical = canScroll;            
        }
        #endregion

        #region private methods

        #region Area Measurement - for horizontal scrolling ( move !! to derived class)

        /// <summary>
        /// Sets DisplayWidth to the widest item, or to the control width if that is larger. Only
        /// MAIN texts with no fixed box size are measured, using MainTextFont or the Tahoma
        /// fallback. For a LEFT or RIGHT image the width is indent + 15 + image width + text width
        /// + SUB3 box width. For example, 40 + 15 + 32 + 200 + 60 = 347, which on a 300-pixel
        /// control gives a DisplayWidth of 347. Without an image, or with other alignments, it is
        /// indent + 10 + text width.
        /// </summary>
        private void MeasureDisplayWidth()
        {
            int maxWidth = 0;

            using (Graphics gxBuffer = CreateGraphics())
            {
                Font font = m_mainTextFont == null ? m_defaultFont : m_mainTextFont;

                // measure each item
                foreach (UIScrollListBoxItem item in Items)
                {
                    int indent = 0;
                    if (m_enableIndent)
                    {
                        if (item.ItemIndent > 0)
                            indent = 40 * item.ItemIndent;
                        else
                            indent = 0;
                    }

                    if (item.Texts != null && item.Texts.Count > 0)
                    {
                        int msize = 0;                      
                        foreach (LBText text in item.Texts)
                        {
                            // initialize display text
                            text.DisplayText = string.Empty;

                            if (text.TextType == LTextType.MAIN && text.ActualText != null)
                            {
                                int measureWidth = (int)gxBuffer.MeasureString(text.ActualText, font).Width;
                                if (!string.IsNullOrEmpty(item.SubText3))
                                {
                                    // Space for the SUB3 text is reserved using the width of that
                                    // text's configured box.
                                    msize = item.Texts.Find(delegate(LBText p) { return (p.TextType == LTextType.SUB3); }).TextBoxSize.Width;
                                    
                                }

                                // if text box is not specified
                                if (text.TextBoxSize.IsEmpty)
                                {
                                    if (item.ItemImage != null)
                                    {
                                        LBImage theImage = item.ItemImage;
                                        switch (theImage.Alignment)
                                        {
                                            case LAlignment.LEFT:
                                            case LAlignment.RIGHT:
                                                if ((indent + 15 + theImage.Size.Width + measureWidth + msize) > maxWidth)
                                                    maxWidth = (indent + 15 + theImage.Size.Width + measureWidth + msize);
                                                break;
                                            case LAlignment.TOP:
                                            case LAlignment.BOTTOM:
                                            default:
                                                if ((indent + 10 + (measureWidth)) > maxWidth)
                                                    maxWidth = (indent + 10 + (measureWidth));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        if ((indent + 10 + measureWidth) > maxWidth)
                                            maxWidth = (indent + 10 + measureWidth);
                                    }
                                }
                            }
                        }
                    }
                }

                // DisplayWidth never drops below the control width. A widest item of 250 on a
                // 300-pixel control gives 300.
                if (DisplayWidth != maxWidth && maxWidth > Width)
                    DisplayWidth = maxWidth;
                else if (DisplayWidth != maxWidth && maxWidth <= Width)
                    DisplayWidth = Width;
            }
        }

        /// <summary>
        /// Draw text on the off-screen memory image
        /// </summary>
        private void DrawString(Graphics gxBuffer, UIScrollListBoxItem item, int itemTop, Color fontColor)
        {
            // Works out a box for each text inside the row, cuts the text to fit when long text is
            // off, and draws it. Any exception is passed to HandleException and stops the drawing
            // of this item's remaining texts.
            try
            {
                if (item.Texts != null && item.Texts.Count > 0)
                {
                    Rectangle textBox = new Rectangle();

                    // msize holds the width of the item's SUB3 box. It is taken away from the
                    // widths of the other text areas so they do not run under SUB3.
                    int msize = 0;
                    Font mFont=null;
                    if (!string.IsNullOrEmpty(item.SubText3))
                    {
                        msize = item.Texts.Find(delegate(LBText p) { return (p.TextType == LTextType.SUB3); }).TextBoxSize.Width;                
                    }

                    // drawing text on each area
                    foreach (LBText text in item.Texts)
                    {
                        if (text.ActualText != null)
                        {
                            // if text box is not specified
                            if (text.TextBoxSize.IsEmpty)
                            {
                                // check the image existance and set drawing area
                                // if text box positions are not be defined
                                if (item.ItemImage != null)
                                {
                                    LBImage theImage = item.ItemImage;
                                    if (text.TextType == LTextType.MAIN)
                                    {
                                        switch (theImage.Alignment)
                                        {
                                            // For a left image, MAIN starts 10 pixels right of the
                                            // image and fills the row, or only its top half when
                                            // SUB1 or SUB2 exist. For example, with DisplayWidth
                                            // 300, a 32-pixel image, ItemHeight 40 and no indent
                                            // or SUB3, the box is (42, 1, 253, 19) when subtexts
                                            // exist.
                                            case LAlignment.LEFT:  // image - main & subtext1, subtext 2
                                                {
                                                    if (!item.Texts.Exists(delegate(LBText p) { return (p.TextType == LTextType.SUB1 || p.TextType == LTextType.SUB2); }))
                                                        textBox = new Rectangle(theImage.Size.Width + 10, 1, DisplayWidth - theImage.Size.Width - msize - indent - 15, ItemHeight - 2);
                                                    else
                                                        textBox = new Rectangle(theImage.Size.Width + 10, 1, DisplayWidth - theImage.Size.Width - msize - indent - 15, (ItemHeight - 2) / 2);
                                                    break;
                                                }
                                            case LAlignment.RIGHT:
                                                {
                                                    if (!item.Texts.Exists(delegate(LBText p) { return (p.TextType == LTextType.SUB1 || p.TextType == LTextType.SUB2); }))
                                                        textBox = new Rectangle(5, 5, DisplayWidth - theImage.Size.Width - indent - 15, ItemHeight - 2);
                                                    else
                                                        textBox = new Rectangle(5, 1, DisplayWidth - theImage.Size.Width - indent - 15, (ItemHeight - 2) / 2);

                                                    break;
                                                }
                                            case LAlignment.TOP:
                                                {
                                                    textBox = new Rectangle(5, theImage.Size.Height + Y_PADDING + 1,
                                                        DisplayWidth - X_PADDING * 2, ItemHeight - theImage.Size.Height - (Y_PADDING + 2));
                                                    break;
                                                }
                                            case LAlignment.BOTTOM:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - X_PADDING * 2,
                                                        ItemHeight - theImage.Size.Height - (Y_PADDING + 1));
                                                    break;
                                                }
                                            default:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - 5, ItemHeight - 1);
                                                    break;
                                                }
                                        }
                                    }
                                    else if (text.TextType == LTextType.SUB1)
                                    {
                                        bool subtext2Exists = item.Texts.Exists(delegate(LBText p) { return p.TextType == LTextType.SUB2; });
                                        switch (theImage.Alignment)
                                        {
                                            // SUB1 takes the lower half of the row, starting at
                                            // ItemHeight/2, and only half the width when SUB2
                                            // shares that row. With the same numbers as above,
                                            // that gives (42, 20, 126, 19).
                                            case LAlignment.LEFT:  // image - main & subtext1, subtext 2
                                                {
                                                    if (!subtext2Exists)
                                                        textBox = new Rectangle(theImage.Size.Width + 10, ItemHeight / 2, DisplayWidth - theImage.Size.Width - msize - indent - 15, (ItemHeight - 2) / 2);
                                                    else
                                                        textBox = new Rectangle(theImage.Size.Width + 10, ItemHeight / 2, (DisplayWidth - theImage.Size.Width - msize - indent - 15) / 2, (ItemHeight - 2) / 2);
                                                    break;
                                                }
                                            case LAlignment.RIGHT:
                                                {
                                                    if (!subtext2Exists)
                                                        textBox = new Rectangle(5, ItemHeight / 2, DisplayWidth - theImage.Size.Width - indent - 15, (ItemHeight - 2) / 2);
                                                    else
                                                        textBox = new Rectangle(5, ItemHeight / 2, (DisplayWidth - theImage.Size.Width - indent - 15) / 2, (ItemHeight - 2) / 2);
                                                    
                                                    break;
                                                }
                                            case LAlignment.TOP:
                                                {
                                                    textBox = new Rectangle(5, theImage.Size.Height + Y_PADDING + 1,
                                                        DisplayWidth - X_PADDING * 2, ItemHeight - theImage.Size.Height - (Y_PADDING + 2));
                                                    break;
                                                }
                                            case LAlignment.BOTTOM:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - X_PADDING * 2,
                                                        ItemHeight - theImage.Size.Height - (Y_PADDING + 1));
                                                    break;
                                                }
                                            default:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - 5, ItemHeight - 1);
                                                    break;
                                                }
                                        }
                                    }
                                    else if (text.TextType == LTextType.SUB2)
                                    {
                                        switch (theImage.Alignment)
                                        {
                                            case LAlignment.LEFT:  // image - main & subtext1, subtext 2
                                                {                                                    
                                                    // SUB2 fills the right half of the lower row. Its x
                                                    // position is (300 + 32 + 5) / 2 = 168 for the
                                                    // example above.
                                                    textBox = new Rectangle((DisplayWidth + theImage.Size.Width + 5) / 2, ItemHeight / 2, (DisplayWidth - theImage.Size.Width - msize - indent - 15) / 2, (ItemHeight - 2) / 2);
                                                    break;
                                                }
                                            case LAlignment.RIGHT:
                                                {                                                    
                                                    textBox = new Rectangle((DisplayWidth - theImage.Size.Width - 5) / 2, ItemHeight / 2, (DisplayWidth - theImage.Size.Width - msize - indent - 15) / 2, (ItemHeight - 2) / 2);
                                                    break;
                                                }
                                            case LAlignment.TOP:
                                                {
                                                    textBox = new Rectangle(5, theImage.Size.Height + Y_PADDING + 1,
                                                        DisplayWidth - X_PADDING * 2, ItemHeight - theImage.Size.Height - (Y_PADDING + 1));
                                                    break;
                                                }
                                            case LAlignment.BOTTOM:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - X_PADDING * 2,
                                                        ItemHeight - theImage.Size.Height - (Y_PADDING + 1));
                                                    break;
                                                }
                                            default:
                                                {
                                                    textBox = new Rectangle(5, 1, DisplayWidth - 5, ItemHeight - 1);
                                                    break;
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    // if images are not be used but alignment also has to be considered
                                    if (text.TextType == LTextType.MAIN)
                                    {
                                        if (!item.Texts.Exists(delegate(LBText p) { return (p.TextType == LTextType.SUB1 || p.TextType == LTextType.SUB2); }))
                                            textBox = new Rectangle(5, 1, DisplayWidth - msize - indent - 10, ItemHeight - 2);
                                        else
                                            textBox = new Rectangle(5, 1, DisplayWidth - msize - indent - 10, (ItemHeight - 2) / 2);
                                    }
                                    else if (text.TextType == LTextType.SUB1)
                                    {
                                        bool subtext2Exists = item.Texts.Exists(delegate(LBText p) { return (p.TextType == LTextType.SUB2); });
                                        if (!subtext2Exists)
                                            textBox = new Rectangle(5, ItemHeight / 2, DisplayWidth - X_PADDING * 2 - msize - indent - 10, (ItemHeight - 2) / 2);
                                        else
                                            textBox = new Rectangle(5, ItemHeight / 2, (DisplayWidth - X_PADDING * 2 - msize - indent - 10) / 2, (ItemHeight - 2) / 2);
                                    }
                                    else if (text.TextType == LTextType.SUB2)
                                    {
                                        textBox = new Rectangle(DisplayWidth / 2, ItemHeight / 2, (DisplayWidth - 10 - msize - indent) / 2, (ItemHeight - 2) / 2);
                                    }
                                }
                            }
                            else
                            {
                                // A text with a configured box size keeps its own location and
                                // size, relative to the row.
                                textBox = new Rectangle(text.Location.X, text.Location.Y, text.TextBoxSize.Width, text.TextBoxSize.Height);
                                if (text.TextType == LTextType.SUB3)
                                {
                                    textBox = new Rectangle(textBox.X, textBox.Y, textBox.Width, textBox.Height);
                                }
                            }
                            // Moves the box into place: it adds the indent (except for SUB3, which
                            // keeps its fixed x), subtracts leftOffset for horizontal scrolling,
                            // and adds itemTop to reach the row's y position.
                            textBox = new Rectangle((text.TextType == LTextType.SUB3 ? textBox.X : textBox.X + indent) - leftOffset, textBox.Y + itemTop, textBox.Width, textBox.Height);


                            string drawString = text.ActualText;

                            // if long text is not allowed, we need to compose the display text (it depends on the area width)
                            if (!m_showLongText)
                            {
                                // The display text is reset first, so text that fits is drawn from
                                // ActualText.
                                text.DisplayText = string.Empty;

                                mFont = m_defaultFont;
                                // SUB3 and any other type fall through to the main font here. A
                                // text whose chosen font is null is skipped without being drawn.
                                switch (text.TextType)
                                {
                                    default:
                                    case LTextType.MAIN: mFont = thisProperties.MainTextFont; break;
                                    case LTextType.SUB1: mFont = thisProperties.SubText1Font; break;
                                    case LTextType.SUB2: mFont = thisProperties.SubText2Font; break;
                                }

                                if (mFont != null)
                                {
                                    if (gxBuffer.MeasureString(drawString, mFont).Width > textBox.Width)
                                    {
	                                     // Characters are removed from the front until the
	                                     // remaining tail fits. That many characters minus two are
	                                     // then taken from the start of the original text, and
	                                     // "..." is added. For example, if the 7-character tail
	                                     // "DEFGHIJ" of "ABCDEFGHIJ" fits, the result is
	                                     // "ABCDE...".
	                                     while (gxBuffer.MeasureString(drawString, mFont).Width > textBox.Width)
                                         {
                                           drawString = drawString.Remove(0, 1);
                                         }
                                        int size = drawString.Length;
                                        drawString = text.ActualText.Substring(0, drawString.Length - 2);
                                        drawString += "...";
                                        // set display string
                                        text.DisplayText = drawString;
                                    }
                                }
                                else
                                    continue;
                            }

                            switch (text.TextType)
                            {
                                default:
                                case LTextType.MAIN:
                                    // A disabled control draws all text dark gray. Otherwise the
                                    // contrast colour passed in wins, and the per-type property
                                    // colour is used only when that colour is empty. SUB3 is drawn
                                    // with the main font, colour and format through the default
                                    // case.
                                    using (SolidBrush tempBrush = new SolidBrush(Enabled ? (fontColor.IsEmpty ? thisProperties.MainTextColor : fontColor) : Color.DarkGray))
                                    {
                                        gxBuffer.DrawString(
                                            string.IsNullOrEmpty(text.DisplayText) ? text.ActualText : text.DisplayText,
                                            thisProperties.MainTextFont, tempBrush, textBox, thisProperties.MainTextFormat);
                                    }
                                    break;

                                case LTextType.SUB1:
                                    using (SolidBrush tempBrush = new SolidBrush(Enabled ? (fontColor.IsEmpty ? thisProperties.SubText1Color : fontColor) : Color.DarkGray))
                                    {
                                        gxBuffer.DrawString(
                                            string.IsNullOrEmpty(text.DisplayText) ? text.ActualText : text.DisplayText,
                                            thisProperties.SubText1Font, tempBrush, textBox, thisProperties.SubText1Format);
                                    }
                                    break;

                                case LTextType.SUB2:
                                    using (SolidBrush tempBrush = new SolidBrush(Enabled ? (fontColor.IsEmpty ? thisProperties.SubText2Color : fontColor) : Color.DarkGray))
                                    {
                                        gxBuffer.DrawString(string.IsNullOrEmpty(text.DisplayText) ? text.ActualText : text.DisplayText,
                                            thisProperties.SubText2Font, tempBrush, textBox, thisProperties.SubText2Format);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIScrollListBox.cs - DrawString() : " + ex.Message);
            }
        }

        /// <summary>
        /// draw image on the off memory screen
        /// </summary>
        private void DrawImage(Graphics gxBuffer, UIScrollListBoxItem item, int itemTop, Color backColor)
        {
            // Failures are passed to HandleException, so one bad image does not stop the rest of
            // the paint.
            try
            {
                // resize the image according to the list item height
                Size tempSize = item.ItemImage.Size;
                bool sizedChanged = false;
                // check image size and resize it.
                if (item.ItemImage.Size.Width > ClientSize.Width ||
                    item.ItemImage.Size.Height > ItemHeight)
                {
                    if (item.ItemImage.Size.Width > ClientSize.Width &&
                        item.ItemImage.Size.Height > ItemHeight)
                        item.ItemImage.Size = new Size(ClientSize.Width, ItemHeight);
                    else if (item.ItemImage.Size.Width > ClientSize.Width)
                        item.ItemImage.Size = new Size(ClientSize.Width, item.ItemImage.Size.Height);
                    else if (item.ItemImage.Size.Height > ItemHeight)
                        item.ItemImage.Size = new Size(item.ItemImage.Size.Width, ItemHeight);
                }

                // if image position is not set, set the location automatically
                if (item.ItemImage.Location.IsEmpty)
                {
                    switch (item.ItemImage.Alignment)
                    {
                        case LAlignment.LEFT:
                            item.ItemImage.Location = new Point(5, ((ItemHeight - item.ItemImage.Size.Height) / 2));
                            break;
                        case LAlignment.RIGHT:
                            item.ItemImage.Location = new Point(ClientSize.Width - item.ItemImage.Size.Width - 5, ((ItemHeight - item.ItemImage.Size.Height) / 2));
                            break;
                        case LAlignment.TOP:
                            item.ItemImage.Location = new Point((ClientSize.Width - item.ItemImage.Size.Width) / 2, 1);
                            break;
                        case LAlignment.BOTTOM:
                            item.ItemImage.Location = new Point((ClientSize.Width - item.ItemImage.Size.Width) / 2, ItemHeight - item.ItemImage.Size.Height - 1);
                            break;
                        case LAlignment.CENTER:
                            item.ItemImage.Location = new Point((ClientSize.Width - item.ItemImage.Size.Width) / 2, (ItemHeight - item.ItemImage.Size.Height) / 2);
                            break;
                    }
                }

                // The image's BackColor is set to the row colour before the image is drawn.
                item.ItemImage.BackColor = backColor;
                // draw image
                gxBuffer.DrawImage(item.ItemImage.Image.Bitmap, item.ItemImage.Location.X + indent - leftOffset, item.ItemImage.Location.Y + itemTop);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIScrollListBox.cs - DrawImage() : " + ex.Message);
            }
        }

        /// <summary>
        /// Picks white or black text for a row colour. The alpha byte is masked off and the packed
        /// 0xRRGGBB value is compared with 0x800000, so only the red channel decides: red below 128
        /// gives white. Navy (0x000080) and green (0x008000) get white text, while red (0xFF0000)
        /// and purple (0x800080) get black.
        /// </summary>
        private Color CalcTextColor(Color backgroundColor)
        {
            int backgroundValue = backgroundColor.ToArgb() & 0x00FFFFFF;

            if (backgroundValue < 0x00800000)
            {
                return Color.White;
            }
            else
            {
                // default text color is Black - so return
                return Color.Black;
            }
        }
        #endregion

        #region Timer Tick Events

        /// <summary>
        /// Scrolls so that a row edge lines up with the view. Scrolling down advances by ItemHeight
        /// minus the overhang, so a BottomOffset of 195 with ItemHeight 30 advances by 15.
        /// Scrolling up moves back by a full row plus the overhang, so a topOffset of 45 becomes 45
        /// - 30 - 15 = 0. After a tick turns the timer off, only a change of InsertCursorIndex can
        /// turn it on again.
        /// </summary>
        private void autoScrollTimer_Tick(object sender, EventArgs e)
        {
            if (insertCursorIndex != -1)
            {
                int remains;

                if (m_orientation == ListOrientation.VERTICAL)
                {
                    if (insertCursorIndex >= BottomOffset / ItemHeight)
                    {
                        remains = BottomOffset % ItemHeight;

                        // scroll down
                        TopOffset = topOffset + (ItemHeight - remains);

                        // reach to the End
                        if (BottomOffset >= DisplayHeight)
                        {
                            autoScrollTimer.Enabled = false;
                        }
                    }
                    else if (insertCursorIndex <= ((topOffset / ItemHeight) + ((topOffset % ItemHeight > 0) ? 1 : 0)))
                    {
                        remains = topOffset % ItemHeight;

                        // scroll up
                        TopOffset = topOffset - ItemHeight - remains;

                        // reach to the top
                        if (topOffset <= 0)
                        {
                            autoScrollTimer.Enabled = false;
                        }
                    }
                }
                else
                {
                    if (insertCursorIndex >= RightOffset / ItemHeight)
                    {
                        remains = RightOffset % ItemHeight;

                        // scroll down
                        LeftOffset = LeftOffset + (ItemHeight - remains);

                        // reach to the End
                        if (RightOffset >= DisplayWidth)
                        {
                            autoScrollTimer.Enabled = false;
                        }
                    }
                    else if (insertCursorIndex <= ((leftOffset / ItemHeight) + ((leftOffset % ItemHeight > 0) ? 1 : 0)))
                    {
                        remains = leftOffset % ItemHeight;

                        // scroll up
                        LeftOffset = leftOffset - ItemHeight - remains;

                        // reach to the top
                        if (leftOffset <= 0)
                        {
                            autoScrollTimer.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the mouse position into a row index along the scroll axis. For example, topOffset
        /// 45 with mouse y 100 and ItemHeight 30 gives 145/30 = 4. Integer division truncates
        /// toward zero, so a mouse 20 pixels above an unscrolled list gives 0, while 50 pixels
        /// above gives -1, which clears the cursor.
        /// </summary>
        private void trackCursorTimer_Tick(object sender, EventArgs e)
        {

            int insert = 0;

            Point mousePos = PointToClient(MousePosition);

            if (m_orientation == ListOrientation.VERTICAL)
            {
                insert = (topOffset + mousePos.Y) / ItemHeight;
            }
            else
            {
                insert = (leftOffset + mousePos.X) / ItemHeight;
            }

            InsertCursorIndex = insert;
        }

        #endregion

        #region Form event hanlder

        protected override void OnResize(EventArgs e)
        {
            // The bitmap is only recreated when one exists, so after Dispose has set it to null a
            // resize does not bring it back.
            if (m_offScreen != null)
            {
                m_offScreen.Dispose();
                m_offScreen = new Bitmap(Width, Height);
            }

            // The width falls back to the control width, and is then widened again only in
            // long-text mode.
            DisplayWidth = Width;

            if (m_showLongText)
                MeasureDisplayWidth();

            base.OnResize(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // if keydown = 'enter' key find focus
            base.OnKeyDown(e);
            // Key value 13 is Enter. For a child list, BeginInvoke posts the focus change to the
            // parent, so it runs after the current key handling has finished.
            if (e.KeyValue == 13)  // enter key
            {
                if (isChildComponent)
                {
                    Action action = () => Parent.Focus();
                    BeginInvoke(action);
                }
            }
        }

        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            // A null argument returns at once, leaving rets unchanged and skipping the base call.
            if (args == null)
                return;

            // Convert to point.
            int index = 0;
            // The argument must be a string holding a row index. It selects that row and returns
            // the centre point of the row on the screen, 10 pixels in from the left edge.
            index = int.Parse((string)args);
            SelectedIndex = index;
            // For example, with index 3, ItemHeight 30 and the control at screen point (100, 200),
            // the result is (110, 305).
            Point mousePoint = new Point(GetScreenLocation().X + 10, GetScreenLocation().Y + ItemHeight * index + (ItemHeight / 2));

            rets = mousePoint;

            base.RaiseRemoteAccessMethod(args, ref rets);
        }
        #endregion

        #endregion

        #region UI overriden methods

        /// <summary>
        /// Off-screen Paint Event Handler
        /// </summary>
        /// <param name="e"></param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // While layout is suspended, nothing is drawn, not even the background.
                if (m_suspendLayout)
                    return;

                // fill background first
                using (Graphics gxBuffer = Graphics.FromImage(m_offScreen))
                {
                    gxBuffer.Clear(BackColor);

                    // calculate which item should be display first
                    int startIndex = topOffset <= 0 ? 0 : topOffset / ItemHeight;
                    int itemTop = topOffset <= 0 ? -topOffset : -(topOffset % ItemHeight);

                    if (m_items.Count > 0)
                    {
                        // draw each item on this position
                        for (int i = startIndex; i < ItemCount; i++)
                        {
                            // Indent is only written when indenting is on. DrawString and
                            // DrawImage read the field for this row.
                            if (m_enableIndent)
                            {
                                if (m_items[i].ItemIndent > 0)
                                    indent = 40 * m_items[i].ItemIndent;
                                else
                                    indent = 0;
                            }

                            if (m_drawDivider)
                            {
                                using (Pen linePen = new Pen(Color.LightGray))
                                {
                                    gxBuffer.DrawLine(linePen, 0, itemTop + ItemHeight, Width, itemTop + ItemHeight);
                                }
                            }
                            // draw insert cursor
                            using (Pen linePen = new Pen(Color.Black, 2))
                            {
                                if (i == insertCursorIndex)
                                {
                                    gxBuffer.DrawLine(linePen, 0, itemTop, Width, itemTop);
                                }

                                if (i == m_items.Count - 1 && insertCursorIndex == m_items.Count)
                                {
                                    gxBuffer.DrawLine(linePen, 0, itemTop + ItemHeight, Width, itemTop + ItemHeight);
                                }
                            }

                            Color fontColor = Color.Empty;
                            Color backColor = BackColor;
                            // Row colour rules: a selected row uses the highlight colour, or
                            // purple if it is in error. An unselected row in error is red. Other
                            // even-indexed rows use the alternate colour, and the rest keep
                            // BackColor. Multi-select checks SelectedIndexList, and single-select
                            // checks SelectedIndex.
                            if (EnableMultiSelection)
                            {
                                if (SelectedIndexList != null && SelectedIndexList.Contains(i))
                                {
                                    if (m_items[i].IsError && m_EnableHighlightError)
                                        backColor = Color.Purple;
                                    else
                                        backColor = ItemHighlightColor;

                                }
                                else
                                {
                                    if (m_items[i].IsError && m_EnableHighlightError)
                                        backColor = Color.Red;
                                    else if (!m_AltColor.IsEmpty && (i) % 2 == 0)
                                        backColor = m_AltColor;
                                }
                            }
                            else
                            {
                                if (i == SelectedIndex)
                                {
                                    if (m_items[i].IsError && m_EnableHighlightError)
                                        backColor = Color.Purple;
                                    else
                                        backColor = ItemHighlightColor;
                                }
                                else
                                {
                                    if (m_items[i].IsError && m_EnableHighlightError)
                                        backColor = Color.Red;
                                    else if (!m_AltColor.IsEmpty && (i) % 2 == 0)
                                        backColor = m_AltColor;
                                }
                            }
                            using (var backBrush = new SolidBrush(backColor))
                            {
                                // Rows painted in the alternate colour keep an empty text colour,
                                // so DrawString uses the property colours. Every other row,
                                // including plain BackColor rows, gets black or white contrast
                                // text from CalcTextColor.
                                if (backColor != m_AltColor)
                                {
                                    // The fill is inset by ItemFillOffset at the top and bottom.
                                    // For example, an offset of 2 on a 30-pixel row fills 26
                                    // pixels starting 2 pixels down.
                                    gxBuffer.FillRectangle(backBrush, 0, itemTop + ItemFillOffset,
                                        Width, ItemHeight - (ItemFillOffset * 2));
                                    // calculate text color according to the background color
                                    fontColor = CalcTextColor(backBrush.Color);
                                }
                                else
                                {
                                    gxBuffer.FillRectangle(backBrush, 0, itemTop + ItemFillOffset,
                                        ClientSize.Width, ItemHeight - (ItemFillOffset * 2));
                                }
                                // draw image if the image is available
                                // otherwise skip it
                                if (m_items[i].ItemImage != null && !string.IsNullOrEmpty(m_items[i].ItemImage.Path))
                                {
                                    DrawImage(gxBuffer, m_items[i], itemTop, backColor);
                                }

                                // draw text if there is at least one text area
                                if (m_items[i].Texts != null && m_items[i].Texts.Count > 0)
                                {
                                    DrawString(gxBuffer, m_items[i], itemTop, fontColor);
                                }
                                // then increases itemTop by ItemHeight for the next item
                                itemTop += ItemHeight;
                                // Painting stops once the next row would start below the control,
                                // so off-screen items cost nothing.
                                if (itemTop > Height)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // draw scroll bar
                    using (SolidBrush sbrush = new SolidBrush(ScrollBarColor))
                    {
                        // vertical
                        if (CanShowVScrollbar)
                        {
                            // Scroll bars are 5-pixel strips drawn 10 pixels in from the right and
                            // bottom edges, with position and length taken from the base
                            // calculations.
                            gxBuffer.FillRectangle(sbrush,
                                new Rectangle(Width - 10, CalculateVScrollBarYLocation(), 5, CalculateVScrollBarLength()));
                        }

                        // horizontal
                        if (CanShowHScrollbar)
                        {
                            gxBuffer.FillRectangle(sbrush,
                                new Rectangle(CalculateHScrollBarXLocation(), Height - 10, CalculateHScrollBarLength(), 5));
                        }
                    }

                    // draw border
                    // Need to paint a border - seems that some of the listbox items are drawing over the scrollableListbox's border now...
                    if (m_drawBorder)
                    {
                        // The border is drawn last so that row fills cannot cover it.
                        using (Pen linePen = new Pen(Color.Black))
                        {
                            gxBuffer.DrawRectangle(linePen, new Rectangle(
                                0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1));
                        }
                    }

                    // draw off-screen image on front in form
                    DrawImage(m_offScreen, e.Graphics, GetOnContainerPoint(this));

                    // NOTE: TO FIX REFRESH PROBLEM FROM CHANGING TO ANOTHER APP AND COMING BACK...
                    // CREATE A BACKGROUND IMAGE, WHICH IS REFRESHED ANYTIME YOU DRAW AN IMAGE TO THE SCREEN
                    Image oldBackground = BackgroundImage;
                    // The snapshot is kept as BackgroundImage, and the previous one is disposed
                    // only after it has been replaced, so the control never refers to a disposed
                    // image. Refresh clears the snapshot again before the next repaint.
                    BackgroundImage = new Bitmap(m_offScreen);
                    if (oldBackground != null) oldBackground.Dispose();
                }
            }
            catch (System.OutOfMemoryException) 
            {
                // Running out of memory is logged with the control's name, and all other failures
                // with their message. Neither is rethrown from painting.
                HandleException.Process("UIScrollListBox.cs - UIBeginPaint() - (" + 
                    this.Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception ex)
            {
                HandleException.Process("UIScrollListBox.cs - UIBeginPaint() : " + ex.Message);
            }
        }

        #endregion
        #region Register/UnRegister Events
        public override void RegisterEvent(string cName, string cFormName)
        {
            base.RegisterEvent(cName, cFormName);

            // Builds broker names such as "FormA.list1.MouseEnter". The names are stored so that
            // UnRegisterEvents can remove exactly these publications.
            m_mouseEnterEventString = cFormName + "." + cName + ".MouseEnter";
            m_mouseLeaveEventString = cFormName + "." + cName + ".MouseLeave";
            m_onDropEventString = cFormName + "." + cName + ".OnDrop";

            // The events are passed by ref so that the broker works with this list's own event
            // fields.
            CEventBroker.getInstance().AddPublication(m_mouseEnterEventString, this, ref MouseEnter);
            CEventBroker.getInstance().AddPublication(m_mouseLeaveEventString, this, ref MouseLeave);
            CEventBroker.getInstance().AddPublication(m_onDropEventString, this, ref OnDrop);
        }

        public override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
            // Uses the names stored by RegisterEvent. Before RegisterEvent has run, they are still
            // empty strings.
            CEventBroker.getInstance().RemovePublication(m_mouseEnterEventString, this, ref MouseEnter);
            CEventBroker.getInstance().RemovePublication(m_mouseLeaveEventString, this, ref MouseLeave);
            CEventBroker.getInstance().RemovePublication(m_onDropEventString, this, ref OnDrop);
        }
        #endregion

        #region Dispose function
        /// <summary>
        /// Base disposal is routed through the same cleanup as a direct Dispose call.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            Dispose();
        }
        public override void Dispose()
        {
            // Releases the fallback font and the back buffer, setting the buffer to null so that
            // OnResize does not recreate it. Both timers are detached from their handlers and
            // disposed, so no tick can run during teardown. Broker publications are removed before
            // the base class disposes.
            m_defaultFont.Dispose();
            if (m_offScreen != null)
            {
                m_offScreen.Dispose();
                m_offScreen = null;
            }

            trackCursorTimer.Tick -= new EventHandler(trackCursorTimer_Tick);
            trackCursorTimer.Dispose();

            autoScrollTimer.Tick -= new EventHandler(autoScrollTimer_Tick);
            autoScrollTimer.Dispose();

            UnRegisterEvents();
            base.Dispose();
        }
        #endregion


    }
}
