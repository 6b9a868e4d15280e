/*
 * Draws a grid of cells with row and column headers in a Windows Forms control, and lets the user
 * select single cells, blocks, whole rows, whole columns or everything by clicking and dragging.
 * UIFinalizePaint must run first. It builds three bitmaps of control size: a background with
 * headers and cell borders, a mask that marks selected cells when combined into a cell, and an
 * off-screen copy that painting shows. Selection state lives in the item collection. Its
 * SelectedChanged event updates the off-screen pixels and the selected index list, while mouse-up
 * turns the pressed and released cells into one selection change. UpdateRegion and ClearRegion
 * draw or erase per-item region content in the off-screen image, and RegisterEvent publishes four
 * events through the event broker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.ErrorCatagories;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Agilent.Instrumentation.Framework.UI.UIGridView
{
    /// <summary>
    /// Cell (x, y) means column x and row y. A coordinate of -1 stands for the header strip on that
    /// axis. A linear index is x + y * NumberOfColumns, so with 24 columns cell (3, 1) is index 27.
    /// </summary>
    public class UIGridView : UIBase
    {
        #region Fields

        /// <summary>
        /// Native dashed GDI pen used only by DrawDragRectangle in XOR mode. Its colour is blue
        /// XORed with BackColor, so XOR-drawing it over the back colour yields blue. Drawing the
        /// same rectangle twice restores the pixels. It is deleted in Dispose.
        /// </summary>
        private nint hPenSelect = IntPtr.Zero;

        /// <summary>
        /// Raised directly by this control without a null check. RegisterEvent passes these fields
        /// by ref to the event broker, which fills them.
        /// </summary>
        public EventHandler OnCellChanged;
        public EventHandler OnSelected;
        public EventHandler OnCellRightClicked;
        public EventHandler OnDragSelection;

        /// <summary>
        /// Broker topic names built in RegisterEvent as form.control.event. They are kept so
        /// UnRegisterEvent removes exactly the same publications.
        /// </summary>
        private string m_OnCellChanged = String.Empty;
        private string m_OnSelected = String.Empty;
        private string m_OnCellRightClicked = String.Empty;
        private string m_OnDragSelection = String.Empty;

        /// <summary>
        /// Inset of the grid from the control edge. The hit-testing and position methods use these
        /// constants, while the drawing code and the selection handler write the same offset as a
        /// literal 2. Changing one side alone would misalign clicks and pixels.
        /// </summary>
        private const int MARGIN_X = 2;
        private const int MARGIN_Y = 2;

        private int m_columnWidth = 100;
        private int m_rowHeight = 100;
        private int m_columnHeaderHeight = 30;
        private int m_rowHeaderWidth = 30;
        private int m_numOfRows = 16;
        private int m_numOfColumns = 24;
        /// <summary>
        /// Number of columns and rows that fit, counting a partly visible last one. Computed in
        /// OnResize and used only to decide how many headers and borders UIFinalizePaint draws.
        /// They stay zero until the first resize.
        /// </summary>
        private int m_numOfViewableRows = 0;
        private int m_numOfViewableColumns = 0;
        private int m_cellGap = 1;
        private int m_cellBorderWidth = 1;

        /// <summary>
        /// The item collection owns each item's Selected flag and raises SelectedChanged. m_regions
        /// maps region names to bounds relative to a cell's top-left pixel.
        /// </summary>
        private UIGridViewItemCollection m_itemCollection = null;
        private Dictionary<string, UIGridViewItemRegion> m_regions = null;

        /// <summary>
        /// Scratch rectangle sized to one full column width by one row height in the constructor.
        /// Only its Location is moved afterwards.
        /// </summary>
        private Rectangle m_cellRect = Rectangle.Empty;

        /// <summary>
        /// When set, the next mouse-down only clears this flag and keeps the previous press point
        /// and cell.
        /// </summary>
        private bool m_disableSelect = false;
        /// <summary>
        /// When true, mouse-up inverts the state of the targeted cells. When false, mouse-up always
        /// selects them.
        /// </summary>
        private bool m_toggleSelection = true;
        /// <summary>
        /// Set by a right-click on a selected cell so the mouse-up that follows leaves the
        /// selection alone. Mouse-down and mouse-move reset it.
        /// </summary>
        private bool m_disableMouseUp = false;
        /// <summary>
        /// One-shot flag. The next row, column or cell selection first clears everything if
        /// anything is selected, then resets the flag.
        /// </summary>
        private bool m_clearAllOnNextSelect = false;
        /// <summary>
        /// When true, a click on the header corner clears the whole grid if any cell is selected,
        /// instead of toggling on whether all are selected.
        /// </summary>
        private bool m_clearAllOnAllSelect = true;
        private bool m_enableMultiSelect = true;
        private bool m_enableActiveCell = true;

        private LabelType m_rowLabelType = LabelType.NUMBER;
        private LabelType m_columnLabelType = LabelType.NUMBER;

        /// <summary>
        /// Pixel positions of the current gesture, clamped inside the control. Mouse-up resets all
        /// five fields to null.
        /// </summary>
        private Point? m_mouseDownPoint = null;
        private Point? m_mouseUpPoint = null;
        private Point? m_mouseMovePoint = null;
        /// <summary>
        /// Pressed and released cell coordinates, where -1 marks a header. A null m_cellDown makes
        /// mouse-up do nothing.
        /// </summary>
        private Point? m_cellDown = null;
        private Point? m_cellUp = null;

        /// <summary>
        /// Linear index of the active cell, with -1 meaning none. It is only outlined in blue on
        /// screen; the ActiveIndex getter falls back to the lowest selected index.
        /// </summary>
        private int m_activeIndex = -1;
        /// <summary>
        /// Linear indices of selected cells in the order they became selected. Only
        /// UIGridViewItemCollection_SelectedChanged adds or removes entries.
        /// </summary>
        private List<int> m_selectedIndices = null;

        /// <summary>
        /// The three control-sized bitmaps built in UIFinalizePaint. Always assign through the
        /// private properties below so the graphic-memory tally stays in step and old images are
        /// disposed.
        /// </summary>
        private UIImage m_imgOffScreen = null;
        private UIImage m_imgBackground = null;
        private UIImage m_imgXorMask = null;

        private Pen borderPen = null;
        private Pen thickBorderPen = null;
        private Pen blackPen = new Pen(Color.Black);
        private SolidBrush blackBrush = new SolidBrush(Color.Black);
        private SolidBrush whiteBrush = new SolidBrush(Color.White);
        private SolidBrush headerBrush = new SolidBrush(Color.Gainsboro);
        private SolidBrush customBrush = new SolidBrush(Color.Empty);
        private Pen linePen = new Pen(Color.Empty);
        private SolidBrush dotBrush = new SolidBrush(Color.Empty);
        /// <summary>
        /// The header font size is fixed at construction from the primary screen width: 14 pt bold
        /// when it is 1280 pixels wide, 8 pt bold otherwise.
        /// </summary>
        private Font headerLabelFont = Screen.PrimaryScreen.Bounds.Width == 1280 ? new Font("Tahoma", 14, FontStyle.Bold) : new Font("Tahoma", 8, FontStyle.Bold);
        private StringFormat strAlignCenter = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        private string m_path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        #endregion

        #region Enums

        /// <summary>
        /// NUMBER labels headers 1, 2, 3 and so on. ALPHABET labels them A to Z, then AA, AB and so
        /// on, through NumberToAlphabet.
        /// </summary>
        public enum LabelType { ALPHABET, NUMBER };

        /// <summary>
        /// Classifies a cell coordinate by which parts are negative. Both negative is the corner, a
        /// negative row is the column header strip, a negative column is the row header strip.
        /// </summary>
        private enum Section { AllHeader, ColumnHeader, RowHeader, Cells };

        #endregion

        #region Propertie

        public int ColumnWidth
        {
            get { return m_columnWidth; }
        }

        public int RowHeight
        {
            get { return m_rowHeight; }
        }

        public int NumberOfColumns
        {
            get { return m_numOfColumns; }
        }

        public int NumberOfRows
        {
            get { return m_numOfRows; }
        }

        public int Count
        {
            get { return m_itemCollection.Count; }
        }

        /// <summary>
        /// Keeps the framework flag and the Windows Forms Enabled property in step, so a disabled
        /// grid also stops receiving mouse input from the form.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                base.UIEnabled = value;
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Keeps the framework flag and the Windows Forms Visible property in step.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                base.UIVisible = value;
                base.Visible = value;
            }
        }

        public Dictionary<string, UIGridViewItemRegion> Regions
        {
            get { return m_regions; }
        }

        /// <summary>
        /// One-shot flag read and reset by UIBaseMouseUp. Setting it makes the next row, column or
        /// cell gesture start from an empty selection.
        /// </summary>
        public bool ClearAllOnNextSelect
        {
            get { return m_clearAllOnNextSelect; }
            set { m_clearAllOnNextSelect = value; }
        }

        public bool ClearAllOnAllSelect
        {
            get { return m_clearAllOnAllSelect; }
            set { m_clearAllOnAllSelect = value; }
        }

        public bool EnableMultipleSelect
        {
            get { return m_enableMultiSelect; }
            set { m_enableMultiSelect = value; }
        }

        public bool EnableActiveCell
        {
            get { return m_enableActiveCell; }
            set { m_enableActiveCell = value; }
        }

        /// <summary>
        /// Lowest selected linear index, or -1 when nothing is selected. The list is sorted on
        /// every read.
        /// </summary>
        public int FirstIndex
        {
            get { return m_selectedIndices.Count == 0 ? -1 : m_selectedIndices.OrderBy(i => i).First(); }
        }

        /// <summary>
        /// The getter writes its fallback back into the field, so the first read after a reset
        /// fixes the active cell at the lowest selected index. The setter maps any negative value
        /// to FirstIndex. Example: selected {40, 5} and ActiveIndex = -1 stores 5; with nothing
        /// selected it stores -1.
        /// </summary>
        public int ActiveIndex
        {
            get { return m_activeIndex = m_activeIndex < 0 ? FirstIndex : m_activeIndex; }
            private set { m_activeIndex = value < 0 ? FirstIndex : value; }
        }

        public List<int> SelectedIndices
        {
            get { return m_selectedIndices; }
        }

        public UIGridViewItemToStringDelegate ItemToString { get; set; }

        /// <summary>
        /// Read-once value: it returns the base string, then clears it, so a second read without a
        /// new assignment gets null.
        /// </summary>
        public override string GetInfoString
        {
            get
            {
                string str = base.GetInfoString;
                base.GetInfoString = null;
                return str;
            }
        }

        /// <summary>
        /// Disposes the previous image and reports memory to DebugMode: the old size is subtracted
        /// and the new size added, at width * height * 3. Example: a 400 x 300 image counts 360000.
        /// Assigning null only releases and subtracts, which Dispose relies on.
        /// </summary>
        private UIImage ImgOffScreen
        {
            get { return m_imgOffScreen; }
            set
            {
                long imageSize = 0;

                if (m_imgOffScreen != null)
                {
                    imageSize = m_imgOffScreen.Bitmap.Height * m_imgOffScreen.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, false);

                    m_imgOffScreen.Dispose();
                }

                m_imgOffScreen = value;

                if (m_imgOffScreen != null)
                {
                    imageSize = m_imgOffScreen.Bitmap.Height * m_imgOffScreen.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, true);
                }
            }
        }

        /// <summary>
        /// Same dispose-and-account pattern as ImgOffScreen, for the background image.
        /// </summary>
        private UIImage ImgBackground
        {
            get { return m_imgBackground; }
            set
            {
                long imageSize = 0;

                if (m_imgBackground != null)
                {
                    imageSize = m_imgBackground.Bitmap.Height * m_imgBackground.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, false);
                    m_imgBackground.Dispose();
                }

                m_imgBackground = value;

                if (m_imgBackground != null)
                {
                    imageSize = m_imgBackground.Bitmap.Height * m_imgBackground.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, true);
                }
            }
        }

        /// <summary>
        /// Same dispose-and-account pattern as ImgOffScreen, for the selection mask image.
        /// </summary>
        private UIImage ImgXorMask
        {
            get { return m_imgXorMask; }
            set
            {
                long imageSize = 0;
                if (m_imgXorMask != null)
                {
                    imageSize = m_imgXorMask.Bitmap.Height * m_imgXorMask.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, false);
                    m_imgXorMask.Dispose();
                }

                m_imgXorMask = value;

                if (m_imgXorMask != null)
                {
                    imageSize = m_imgXorMask.Bitmap.Height * m_imgXorMask.Bitmap.Width * 3;
                    Agilent.Instrumentation.Framework.Core.DebugMode.Instance.SetGraphicMemory(imageSize, true);
                }
            }
        }

        /// <summary>
        /// Looks up an item by linear index, x + y * NumberOfColumns.
        /// </summary>
        public UIGridViewItem this[int index]
        {
            get { return m_itemCollection[index]; }
        }

        #endregion

        #region Constructors/destructor

        /// <summary>
        /// Copies layout and behaviour settings, then builds the item collection from the same
        /// properties and subscribes to its selection changes. BackColor is assigned before the
        /// native pen is created because the pen colour is derived from it.
        /// </summary>
        public UIGridView(UIGridViewProperties p)
            : base(p)
        {
            m_columnWidth = p.ColumnWidth;
            m_rowHeight = p.RowHeight;
            m_columnHeaderHeight = p.ColumnHeaderHeight;
            m_rowHeaderWidth = p.RowHeaderWidth;
            m_numOfColumns = p.NumOfColumns;
            m_numOfRows = p.NumOfRows;
            m_cellGap = p.CellGap;
            m_cellBorderWidth = p.CellBorderWidth;
            m_clearAllOnNextSelect = p.ClearAllOnNextSelect;
            m_clearAllOnAllSelect = p.ClearAllOnAllSelect;
            m_enableMultiSelect = p.EnableMultipleSelect;
            m_enableActiveCell = p.EnableActiveCell;
            m_columnLabelType = p.ColumnLabelType;
            m_rowLabelType = p.RowLabelType;

            UIVisible = p.Visible;
            UIEnabled = p.Enabled;
            this.BackColor = p.BackColor;
            m_regions = p.Regions;

            // One cell including the gap. The selection handler and ClearRegion copy blocks of
            // this size.
            m_cellRect = new Rectangle(0, 0, m_columnWidth, m_rowHeight);
            m_itemCollection = new UIGridViewItemCollection(p);
            m_itemCollection.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(UIGridViewItemCollection_SelectedChanged);
            
            // Starts empty, with capacity for every item.
            m_selectedIndices = new List<int>(m_itemCollection.Count);

            hPenSelect = GDI.CreatePen(GDI.PS.DASH, 1, GDI.ToWin32Color(Color.Blue) ^ GDI.ToWin32Color(BackColor));
            borderPen = new Pen(Color.Gainsboro, m_cellBorderWidth);
            // Thick pen is one pixel wider than the cell border. It draws mask borders and,
            // recoloured, the active-cell outline.
            thickBorderPen = new Pen(Color.Black, m_cellBorderWidth + 1);
        }

        public override void RaiseRemoteAccessAction()
        {
        }

        #endregion

        #region Painting/Refresh

        /// <summary>
        /// Ceiling division of the space left after the header and both margins. Example: width
        /// 500, header 30, margins 2 + 2 leave 466; 466 / 100 = 4 remainder 66, so 5 columns. A
        /// zero cell size throws and goes to HandleException. The bitmaps keep the size from the
        /// last UIFinalizePaint.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                m_numOfViewableColumns = (Width - m_rowHeaderWidth - 2 * MARGIN_X) / m_columnWidth + ((Width - m_rowHeaderWidth - 2 * MARGIN_X) % m_columnWidth == 0 ? 0 : 1);
                m_numOfViewableRows = (Height - m_columnHeaderHeight - 2 * MARGIN_Y) / m_rowHeight + ((Height - m_columnHeaderHeight - 2 * MARGIN_Y) % m_rowHeight == 0 ? 0 : 1);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - OnResize() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the off-screen bitmap itself rather than a copy. It requires UIFinalizePaint to
        /// have run.
        /// </summary>
        public Bitmap BackgroundPaint()
        {
            return ImgOffScreen.Bitmap;
        }

        /// <summary>
        /// Copies the off-screen image into a new BackgroundImage and disposes the previous one.
        /// The active-cell outline is drawn on that copy only, so the off-screen image never holds
        /// it. The result is then drawn to the target graphics.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // Nothing to paint until UIFinalizePaint has built the images.
                if (ImgOffScreen == null) return;

                Image oldBackground = BackgroundImage;
                BackgroundImage = new Bitmap(ImgOffScreen.Bitmap);
                if (oldBackground != null) oldBackground.Dispose();
                if (m_enableActiveCell && ActiveIndex >= 0)
                {
                    // Column is index % columns and row is index / columns. Example: index 27 with
                    // 24 columns, width 100 and header 30 gives x = 2 + 30 + 300 = 332. The
                    // ActiveIndex read just above has already refreshed m_activeIndex.
                    Rectangle rc = new Rectangle(2 + m_rowHeaderWidth + m_activeIndex % m_numOfColumns * m_columnWidth,
                        2 + m_columnHeaderHeight + m_activeIndex / m_numOfColumns * m_rowHeight,
                        m_columnWidth - m_cellGap - 1, m_rowHeight - m_cellGap - 1);
                    rc.Inflate(-1, -1);

                    // The shared thick pen is recoloured blue only for this outline and then
                    // restored, because UIFinalizePaint draws mask borders with it in black.
                    Color col = thickBorderPen.Color;
                    thickBorderPen.Color = Color.Blue;
                    using (Graphics g = Graphics.FromImage(BackgroundImage))
                    {
                        g.DrawRectangle(thickBorderPen, rc);
                    }
                    thickBorderPen.Color = col;
                }
                DrawImage(BackgroundImage, e.Graphics);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - UIBeginPaint() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds all three images at the current size. The background gets the back colour and
        /// outer border, and the mask starts as a copy of it. Headers and cell borders are then
        /// drawn into both, with different styling. The mask is combined with the background and
        /// its cell interiors filled. Finally the off-screen image starts as a copy of the
        /// background.
        /// </summary>
        public override void UIFinalizePaint()
        {
            ImgOffScreen = new UIImage(Width, Height);
            ImgBackground = new UIImage(Width, Height);
            ImgXorMask = new UIImage(Width, Height);

            Graphics g = ImgBackground.Graphics;

            Graphics gXor = ImgXorMask.Graphics;

            nint hdcMem = ImgBackground.Hdc;

            nint hdcXorMask = ImgXorMask.Hdc;

            // Fill background color.
            g.Clear(BackColor);

            // Draw drag-rectangle border.
            g.DrawRectangle(blackPen, 0, 0, Width - 1, Height - 1);

            // Create Xor mask image.
            GDI.BitBlt(hdcXorMask, 0, 0, Width, Height, hdcMem, 0, 0, (uint)0xCC0020);

            #region Draw headers

            // Corner cell above the row headers, inset once more by the margins. It is gold on the
            // background and navy on the mask.
            Rectangle rect = new Rectangle(MARGIN_X, MARGIN_Y, m_rowHeaderWidth - m_cellGap, m_columnHeaderHeight - m_cellGap);
            rect.Inflate(-MARGIN_X, -MARGIN_Y);
            customBrush.Color = Color.Gold;
            g.FillRectangle(customBrush, rect);
            customBrush.Color = Color.Navy;
            gXor.FillRectangle(customBrush, rect);

            string str;
            // Only the viewable columns get headers, labelled from 1, or from A when alphabetic.
            // The mask version of each header also gets a grey fill.
            for (int i = 0; i < m_numOfViewableColumns; i++)
            {
                rect = new Rectangle(2 + m_rowHeaderWidth + i * m_columnWidth, MARGIN_Y, m_columnWidth - m_cellGap, m_columnHeaderHeight - m_cellGap);
                str = m_columnLabelType == LabelType.NUMBER ? (i + 1).ToString() : NumberToAlphabet(i + 1);
                g.DrawString(str, headerLabelFont, blackBrush, rect, strAlignCenter);
                gXor.FillRectangle(headerBrush, rect);
                gXor.DrawString(str, headerLabelFont, blackBrush, rect, strAlignCenter);
            }
            // Row headers use the same scheme as column headers, stacked below the column header
            // strip.
            for (int i = 0; i < m_numOfViewableRows; i++)
            {
                rect = new Rectangle(MARGIN_X, 2 + m_columnHeaderHeight + i * m_rowHeight, m_rowHeaderWidth - m_cellGap, m_rowHeight - m_cellGap);
                str = m_rowLabelType == LabelType.NUMBER ? (i + 1).ToString() : NumberToAlphabet(i + 1);
                g.DrawString(str, headerLabelFont, blackBrush, rect, strAlignCenter);
                gXor.FillRectangle(headerBrush, rect);
                gXor.DrawString(str, headerLabelFont, blackBrush, rect, strAlignCenter);
            }

            #endregion

            #region Draw boundaries

            // Each viewable cell gets a thick black border one pixel inside its slot on the mask.
            // On the background it gets a thin border inset by a further half border width.
            // Integer division means a width of 1 adds no extra inset.
            for (int j = 0; j < m_numOfViewableColumns; j++)
            {
                for (int i = 0; i < m_numOfViewableRows; i++)
                {
                    rect = new Rectangle(2 + m_rowHeaderWidth + j * m_columnWidth, 2 + m_columnHeaderHeight + i * m_rowHeight, m_columnWidth - m_cellGap - 1, m_rowHeight - m_cellGap - 1);
                    rect.Inflate(-1, -1);
                    gXor.DrawRectangle(thickBorderPen, rect);
                    rect.Inflate(-m_cellBorderWidth / 2, -m_cellBorderWidth / 2);
                    g.DrawRectangle(borderPen, rect);
                }
            }

            // Draw dash-region on every cell.
            GDI.BitBlt(hdcXorMask, 0, 0, Width, Height, hdcMem, 0, 0, (uint)0x660046);
            // Blackens each cell interior on the mask, inset by half the border width plus 2
            // pixels, after the background has been combined in.
            for (int j = 0; j < m_numOfViewableColumns; j++)
            {
                for (int i = 0; i < m_numOfViewableRows; i++)
                {
                    rect = new Rectangle(2 + m_rowHeaderWidth + j * m_columnWidth,
                        2 + m_columnHeaderHeight + i * m_rowHeight,
                        m_columnWidth - m_cellGap - 1, m_rowHeight - m_cellGap - 1);
                    rect.Inflate(-m_cellBorderWidth / 2 - 2, -m_cellBorderWidth / 2 - 2);
                    gXor.FillRectangle(blackBrush, rect);
                }
            }

            #endregion

            // Draw background to offscreen image.
            GDI.BitBlt(ImgOffScreen.Hdc, 0, 0, Width, Height, hdcMem, 0, 0, (uint)0xCC0020);

            // Base finalisation runs only after all three images exist.
            base.UIFinalizePaint();
        }

        #endregion

        #region UIBase virtual function

        protected override void UIBaseClicked()
        {

        }

        /// <summary>
        /// Header clicks (negative coordinates) are ignored. Otherwise the cell coordinates are
        /// published through OnCellRightClicked. Right-clicking an already selected cell suppresses
        /// the following mouse-up so the selection survives. This uses the cell recorded by the
        /// preceding mouse-down.
        /// </summary>
        protected override void UIBaseRightClicked(object sender)
        {
            try
            {
                if (m_cellDown.Value.X < 0 || m_cellDown.Value.Y < 0)
                    return;

                OnCellRightClicked(this, new CellEventArgs(m_cellDown.Value));

                if (m_itemCollection[m_cellDown.Value].Selected)
                {
                    m_disableMouseUp = true;
                }
                base.UIBaseRightClicked(sender);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - UIBaseRightClicked() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Each press re-enables mouse-up processing that a right-click may have turned
                // off.
                m_disableMouseUp = false;
                if (m_disableSelect)
                {
                    m_disableSelect = false;
                }
                else
                {
                    // Clamped to [2, size - 2] on both axes. Example: with width 400, x = -5
                    // becomes 2 and x = 450 becomes 398. Positions at or left of the header edge
                    // map to cell -1.
                    m_mouseDownPoint = new Point(Math.Max(Math.Min(e.X, Width - 2), 2), Math.Max(Math.Min(e.Y, Height - 2), 2));
                    m_cellDown = PointToCellPosition(m_mouseDownPoint.Value);
                }

                base.UIBaseMouseDown(sender, e);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - UIBaseMouseDown() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Without multi-select, any move cancels the gesture: m_cellDown becomes null, so mouse-up
        /// returns early. With multi-select, the previous XOR rectangle is drawn again to erase it,
        /// then the new one is drawn. OnDragSelection is raised on every move with null event data.
        /// </summary>
        protected override void UIBaseMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_enableMultiSelect)
            {
                m_cellDown = null;
            }
            else
            {
                // If no press point was recorded, the first move point becomes the drag anchor.
                if (m_mouseDownPoint == null)
                    m_mouseDownPoint = new Point(e.X, e.Y);
                if (m_mouseMovePoint != null)
                    DrawDragRectangle(m_mouseDownPoint.Value, m_mouseMovePoint.Value);

                m_mouseMovePoint = new Point(Math.Max(Math.Min(e.X, Width - 2), 2), Math.Max(Math.Min(e.Y, Height - 2), 2));
                DrawDragRectangle(m_mouseDownPoint.Value, m_mouseMovePoint.Value);

                m_disableMouseUp = false;
                OnDragSelection(this, null);
            }
            base.UIBaseMouseMove(sender, e);
        }

        /// <summary>
        /// Turns the pressed and released cells into one selection change, refreshes the screen,
        /// raises OnSelected and clears the gesture state. Returns early when a right-click
        /// suppressed it or a move cancelled it.
        /// </summary>
        protected override void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (m_disableMouseUp)
                {
                    return;
                }

                if (m_cellDown == null)
                    return;

                // Only the upper bound is clamped. A release left of or above the grid still maps
                // to -1 through PointToCellPosition.
                m_mouseUpPoint = new Point(Math.Min(e.X, Width - 2), Math.Min(e.Y, Height - 2));
                m_cellUp = PointToCellPosition(m_mouseUpPoint.Value);

                // When press and release fall in different sections, header coordinates are
                // replaced by 0 so the range starts at the first row or column. Example: press on
                // column header 3, giving (3, -1), and release on cell (5, 4). The press becomes
                // (3, 0), giving the block columns 3 to 5, rows 0 to 4.
                Section sectionDown = CellPositionToSection(m_cellDown.Value);
                Section sectionUp = CellPositionToSection(m_cellUp.Value);
                switch (sectionDown)
                {
                    case Section.AllHeader:
                        switch (sectionUp)
                        {
                            case Section.AllHeader:
                                break;

                            case Section.ColumnHeader:
                                m_cellDown = new Point(0, -1);
                                break;

                            case Section.RowHeader:
                                m_cellDown = new Point(-1, 0);
                                break;

                            case Section.Cells:
                                m_cellDown = new Point(0, 0);
                                break;
                        }
                        break;

                    case Section.ColumnHeader:
                        switch (sectionUp)
                        {
                            case Section.AllHeader:
                                m_cellUp = new Point(0, -1);
                                break;

                            case Section.ColumnHeader:
                                break;

                            case Section.RowHeader:
                                m_cellDown = new Point(m_cellDown.Value.X, 0);
                                m_cellUp = new Point(0, m_cellUp.Value.Y);
                                break;

                            case Section.Cells:
                                m_cellDown = new Point(m_cellDown.Value.X, 0);
                                break;
                        }
                        break;

                    case Section.RowHeader:
                        switch (sectionUp)
                        {
                            case Section.AllHeader:
                                m_cellUp = new Point(-1, 0);
                                break;

                            case Section.ColumnHeader:
                                m_cellDown = new Point(0, m_cellDown.Value.Y);
                                m_cellUp = new Point(m_cellUp.Value.X, 0);
                                break;

                            case Section.RowHeader:
                                break;

                            case Section.Cells:
                                m_cellDown = new Point(0, m_cellDown.Value.Y);
                                break;
                        }
                        break;

                    case Section.Cells:
                        switch (sectionUp)
                        {
                            case Section.AllHeader:
                                m_cellUp = new Point(0, 0);
                                break;

                            case Section.ColumnHeader:
                                m_cellUp = new Point(m_cellUp.Value.X, 0);
                                break;

                            case Section.RowHeader:
                                m_cellUp = new Point(0, m_cellUp.Value.Y);
                                break;

                            case Section.Cells:
                                break;
                        }
                        break;
                }

                // xEnd and yEnd hold the smaller coordinates and xStart and yStart the larger, so
                // dragging in either direction gives the same range.
                int xEnd = Math.Min(m_cellDown.Value.X, m_cellUp.Value.X);
                int yEnd = Math.Min(m_cellDown.Value.Y, m_cellUp.Value.Y);
                int xStart = Math.Max(m_cellDown.Value.X, m_cellUp.Value.X);
                int yStart = Math.Max(m_cellDown.Value.Y, m_cellUp.Value.Y);

                bool b;
                // Only a corner-to-corner click leaves both minimums negative.
                if (xEnd < 0 && yEnd < 0)
                {
                    //Select all or clear all
                    b = m_itemCollection.AllSelected;
                    // With ClearAllOnAllSelect, any existing selection forces b to true, and the
                    // inversion then clears everything. Without it, the grid toggles on whether
                    // every cell is selected. Choosing to select also cancels the one-shot clear.
                    if (m_toggleSelection)
                    {
                        if (m_clearAllOnAllSelect)
                        {
                            if (m_itemCollection.AnySelected)
                            {
                                b = true;
                            }
                        }
                        b = !b;
                    }
                    else
                    {
                        b = true;
                    }

                    if (b)
                    {
                        ClearAllOnNextSelect = false;
                    }
                    m_itemCollection.AllSelected = b;
                }
                else if (yEnd < 0)
                {
                    //Select column or clear column.
                    b = true;
                    // b ends true only if every column in the range is fully selected; the loop
                    // stops at the first one that is not.
                    for (int xPos = xEnd; xPos <= xStart && b; xPos++)
                    {
                        b = b && m_itemCollection.Column[xPos].AllSelected;
                    }

                    if (m_toggleSelection)
                    {
                        // Pending one-shot clear: existing selections are cleared first and b is
                        // forced false, so the inversion selects the new columns.
                        if (m_clearAllOnNextSelect)
                        {
                            if (m_itemCollection.AnySelected)
                            {
                                m_itemCollection.AllSelected = false;
                                b = false;
                            }
                            m_clearAllOnNextSelect = false;
                        }
                        b = !b;
                    }
                    else
                    {
                        b = true;
                    }

                    for (int xPos = xEnd; xPos <= xStart; xPos++)
                    {
                        m_itemCollection.Column[xPos].AllSelected = b;
                    }
                }
                else if (m_cellDown.Value.X < 0)
                {
                    //Select row or clear row.
                    b = true;
                    // Same as the column case, per row, for presses that started in the row header
                    // strip.
                    for (int yPos = yEnd; yPos <= yStart && b; yPos++)
                    {
                        b = b && m_itemCollection.Row[yPos].AllSelected;
                    }

                    if (m_toggleSelection)
                    {
                        if (m_clearAllOnNextSelect)
                        {
                            if (m_itemCollection.AnySelected)
                            {
                                m_itemCollection.AllSelected = false;
                                b = false;
                            }
                            m_clearAllOnNextSelect = false;
                        }
                        b = !b;
                    }
                    else
                    {
                        b = true;
                    }

                    for (int yPos = yEnd; yPos <= yStart; yPos++)
                    {
                        m_itemCollection.Row[yPos].AllSelected = b;
                    }
                }
                else
                {
                    //Select cells or clear cells.
                    UIGridViewItem[] items = m_itemCollection[new Point(xEnd, yEnd), new Point(xStart, yStart)];
                    // b ends true only if every item in the block is already selected.
                    b = true;
                    foreach (var item in items)
                    {
                        if (!item.Selected)
                        {
                            b = false;
                            break;
                        }
                    }
                    if (m_toggleSelection)
                    {
                        if (m_clearAllOnNextSelect)
                        {
                            if (m_itemCollection.AnySelected)
                            {
                                m_itemCollection.AllSelected = false;
                                b = false;
                            }
                            m_clearAllOnNextSelect = false;
                        }
                        if (m_enableActiveCell)
                        {
                            // Single-cell rule with active cells. Clicking a selected cell that is
                            // not the active one keeps it selected, since b becomes false and is
                            // inverted to true, and it becomes active. Clicking the active
                            // selected cell deselects it.
                            if (items.Length == 1 && (xEnd != ActiveIndex % m_numOfColumns || yEnd != ActiveIndex / m_numOfColumns))
                            {
                                b = false;
                            }
                        }
                        b = !b;
                    }
                    else
                    {
                        b = true;
                    }
                    foreach (var item in items)
                    {
                        item.Selected = b;
                    }
                }

                // The active cell becomes the press cell, with header coordinates read as 0; a
                // column header press on column 3 gives index 3. Deselecting assigns -1, which the
                // setter turns into the lowest remaining selected index.
                if (m_enableActiveCell)
                {
                    // Set last selected index cell as active cell.
                    if (b)
                        ActiveIndex = (m_cellDown.Value.X < 0 ? 0 : m_cellDown.Value.X) + (m_cellDown.Value.Y < 0 ? 0 : m_cellDown.Value.Y) * m_numOfColumns;
                    else
                        ActiveIndex = -1;
                }
                // The selection handler has already updated the off-screen image. Refresh copies
                // it to the screen before listeners hear OnSelected.
                Refresh();

                OnSelected(this, null);

                // Clearing the gesture state makes the next press start fresh, and makes a stray
                // move anchor at its own position.
                m_cellDown = null;
                m_cellUp = null;
                m_mouseDownPoint = null;
                m_mouseUpPoint = null;
                m_mouseMovePoint = null;

                // Passes mouse-up to the base mouse-up handler.
                base.UIBaseMouseUp(sender, e);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - UIBaseMouseUp() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        #endregion

        #region UIGridView methods

        /// <summary>
        /// Integer division relative to the header edge; strictly inside is required, so the edge
        /// itself maps to -1. Example: header 30, width 100, x = 150 gives (150 - 32) / 100 = 1. No
        /// upper bound is applied, so points past the last column give larger indices.
        /// </summary>
        public Point PointToCellPosition(Point point)
        {
            Point position = new Point(-1, -1);
            if (point.X > MARGIN_X + m_rowHeaderWidth)
                position.X = (point.X - MARGIN_X - m_rowHeaderWidth) / m_columnWidth;
            if (point.Y > MARGIN_Y + m_columnHeaderHeight)
                position.Y = (point.Y - MARGIN_Y - m_columnHeaderHeight) / m_rowHeight;
            return position;
        }

        /// <summary>
        /// Inverse of PointToCellPosition, returning a cell's top-left pixel; a negative coordinate
        /// maps to the margin. Example: (1, 0) with header 30 and cell 100 gives (132, 32).
        /// </summary>
        public Point CellPositionToPoint(Point position)
        {
            Point item = new Point(MARGIN_X, MARGIN_Y);
            item.X += position.X < 0 ? 0 : m_rowHeaderWidth + position.X * m_columnWidth;
            item.Y += position.Y < 0 ? 0 : m_columnHeaderHeight + position.Y * m_rowHeight;
            return item;
        }

        private Section CellPositionToSection(Point position)
        {
            if (position.X < 0 && position.Y < 0)
                return Section.AllHeader;
            else if (position.Y < 0)
                return Section.ColumnHeader;
            else if (position.X < 0)
                return Section.RowHeader;
            else
                return Section.Cells;
        }

        public void SelectAll()
        {
            m_itemCollection.AllSelected = true;
        }

        /// <summary>
        /// Clears every item's content, deselects all, resets the active cell, and restores the
        /// whole off-screen image from the background. This erases all region drawing and selection
        /// marks at once. It does not repaint the screen.
        /// </summary>
        public void ClearGrid()
        {
            foreach (UIGridViewItem item in m_itemCollection.All)
            {
                item.Clear();
            }
            m_itemCollection.AllSelected = false;

            if (m_enableActiveCell)
                ActiveIndex = -1;

            GDI.BitBlt(ImgOffScreen.Hdc, 0, 0, Width, Height, ImgBackground.Hdc, 0, 0, (uint)0xCC0020);
        }

        public void ClearAllSelection()
        {
            m_itemCollection.AllSelected = false;

            if (m_enableActiveCell)
                ActiveIndex = -1;
        }

        /// <summary>
        /// Assigning -1 makes the setter pick the lowest selected index, or -1 when nothing is
        /// selected.
        /// </summary>
        public void NewActiveIndex()
        {
            if (m_enableActiveCell)
                ActiveIndex = -1;
        }

        /// <summary>
        /// A null region list means every region of each cell.
        /// </summary>
        public void ClearRegion(bool selectedOnly)
        {
            ClearRegion(selectedOnly, null);
        }

        /// <summary>
        /// With no region names, each whole cell is restored from the background and the mask is
        /// combined back in with the raster operation the selection handler uses. With names, only
        /// each named region's rectangle is restored and the mask is not reapplied. Item data is
        /// cleared after its pixels. An unknown name throws KeyNotFoundException from the
        /// dictionary.
        /// </summary>
        public void ClearRegion(bool selectedOnly, params string[] regions)
        {
            if (selectedOnly)
            {
                foreach (int index in SelectedIndices)
                {
                    UIGridViewItem item = m_itemCollection[index];

                    if (regions == null)
                    {
                        // Clear all region.
                        m_cellRect.Location = CellPositionToPoint(item.Position);
                        GDI.BitBlt(ImgOffScreen.Hdc, m_cellRect.X, m_cellRect.Y, m_cellRect.Width, m_cellRect.Height, ImgBackground.Hdc, m_cellRect.X, m_cellRect.Y, (uint)0xCC0020);
                        GDI.BitBlt(ImgOffScreen.Hdc, m_cellRect.X, m_cellRect.Y, m_cellRect.Width, m_cellRect.Height, ImgXorMask.Hdc, m_cellRect.X, m_cellRect.Y, (uint)0x660046);
                    }
                    else
                    {
                        // Clear region(s) that user appoint.
                        foreach (string regionName in regions)
                        {
                            string key = regionName;
                            UIGridViewItemRegion region = m_regions[key];

                            Rectangle textRect = new Rectangle();
                            textRect.Size = region.Bound.Size;
                            // Region bounds are relative to the cell, so the location is reset to
                            // the cell origin before offsetting.
                            textRect.Location = CellPositionToPoint(item.Position);
                            textRect.Offset(region.Bound.X, region.Bound.Y);

                            GDI.BitBlt(ImgOffScreen.Hdc, textRect.X, textRect.Y, textRect.Width, textRect.Height, ImgBackground.Hdc, textRect.X, textRect.Y, (uint)0xCC0020);
                        }
                    }

                    // Clear item infomation(s)
                    item.Clear(regions);
                }
            }
            else
            {
                foreach (UIGridViewItem item in m_itemCollection.All)
                {

                    if (regions == null)
                    {
                        // Clear all region.
                        m_cellRect.Location = CellPositionToPoint(item.Position);
                        GDI.BitBlt(ImgOffScreen.Hdc, m_cellRect.X, m_cellRect.Y, m_cellRect.Width, m_cellRect.Height, ImgBackground.Hdc, m_cellRect.X, m_cellRect.Y, (uint)0xCC0020);
                        GDI.BitBlt(ImgOffScreen.Hdc, m_cellRect.X, m_cellRect.Y, m_cellRect.Width, m_cellRect.Height, ImgXorMask.Hdc, m_cellRect.X, m_cellRect.Y, (uint)0x660046);
                    }
                    else
                    {
                        // Clear region(s) that user appoint.
                        foreach (string regionName in regions)
                        {
                            string key = regionName;
                            UIGridViewItemRegion region = m_regions[key];

                            Rectangle textRect = new Rectangle();
                            textRect.Size = region.Bound.Size;
                            textRect.Location = CellPositionToPoint(item.Position);
                            textRect.Offset(region.Bound.X, region.Bound.Y);

                            GDI.BitBlt(ImgOffScreen.Hdc, textRect.X, textRect.Y, textRect.Width, textRect.Height, ImgBackground.Hdc, textRect.X, textRect.Y, (uint)0xCC0020);
                        }
                    }

                    // Clear item infomation(s)
                    item.Clear(regions);
                }

            }
        }

        /// <summary>
        /// Passing null redraws every defined region.
        /// </summary>
        public void UpdateRegion(bool selectedOnly)
        {
            UpdateRegion(selectedOnly, null);
        }

        /// <summary>
        /// Draws region content into the off-screen image only; Refresh is needed to show it. For
        /// each region and each item that has an image for it, content goes into the region's
        /// rectangle. Hidden content is filled with the item back colour. Mask-based regions fill
        /// and then transparent-copy the region buffer, with white as the key. Otherwise the image
        /// bitmap is drawn, or failing that a solid colour.
        /// </summary>
        public void UpdateRegion(bool selectedOnly, params string[] regions)
        {
            Graphics g = ImgOffScreen.Graphics;
            nint hdcMem = ImgOffScreen.Hdc;

            if (regions == null)
            {
                //If regions is null, we will update all regions.
                regions = m_regions.Keys.ToArray();
            }

            foreach (string regionName in regions)
            {
                //Update region contents for each item on indices.
                string key = regionName;
                UIGridViewItemRegion region = m_regions[key];
                // Size is set once per region. Location is reset for every item before Offset
                // because Offset accumulates.
                Rectangle textRect = new Rectangle();
                textRect.Size = region.Bound.Size;

                if (selectedOnly)
                {
                    foreach (int index in SelectedIndices)
                    {
                        UIGridViewItem item = m_itemCollection[index];
                        UIGridViewItemImage image = item.ItemImage[regionName];

                        if (image != null)
                        {
                            //get text position for each cell.
                            textRect.Location = CellPositionToPoint(item.Position);
                            textRect.Offset(region.Bound.X, region.Bound.Y);

                            if (image.Show)
                            {
                                if (region.ImgMask != null)
                                {
                                    customBrush.Color = item.BackColor;
                                    g.FillRectangle(customBrush, textRect);

                                    // The shared region object is recoloured with this item's
                                    // colour just before its buffer is copied, so each item's own
                                    // colour is in place at copy time.
                                    region.Color = image.Color;
                                    GDI.TransparentImage(hdcMem, textRect.X, textRect.Y, textRect.Width, textRect.Height, region.ImgBuffer.Hdc, 0, 0, textRect.Width, textRect.Height, (uint)GDI.ToWin32Color(Color.White));
                                }
                                else
                                {
                                    if (image.Image != null)
                                    {
                                        g.DrawImage(image.Image.Bitmap, textRect.X, textRect.Y);
                                    }
                                    else
                                    {
                                        customBrush.Color = image.Color;
                                        g.FillRectangle(customBrush, textRect);
                                    }
                                }
                            }
                            else
                            {
                                customBrush.Color = item.BackColor;
                                g.FillRectangle(customBrush, textRect);
                            }
                        }
                    }
                }
                else
                {
                    foreach (UIGridViewItem item in m_itemCollection.All)
                    {
                        UIGridViewItemImage image = item.ItemImage[regionName];

                        if (image != null)
                        {
                            textRect.Location = CellPositionToPoint(item.Position);
                            textRect.Offset(region.Bound.X, region.Bound.Y);

                            if (image.Show)
                            {
                                if (region.ImgMask != null)
                                {
                                    customBrush.Color = item.BackColor;
                                    g.FillRectangle(customBrush, textRect);

                                    region.Color = image.Color;
                                    GDI.TransparentImage(hdcMem, textRect.X, textRect.Y, textRect.Width, textRect.Height, region.ImgBuffer.Hdc, 0, 0, textRect.Width, textRect.Height, (uint)GDI.ToWin32Color(Color.White));
                                }
                                else
                                {
                                    if (image.Image != null)
                                    {
                                        g.DrawImage(image.Image.Bitmap, textRect.X, textRect.Y);
                                    }
                                    else
                                    {
                                        customBrush.Color = image.Color;
                                        g.FillRectangle(customBrush, textRect);
                                    }
                                }
                            }
                            else
                            {
                                customBrush.Color = item.BackColor;
                                g.FillRectangle(customBrush, textRect);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints synchronously through a new Graphics instead of invalidating, so the screen
        /// matches the off-screen image before this returns.
        /// </summary>
        public override void Refresh()
        {
            using (Graphics g = CreateGraphics())
            {
                UIBeginPaint(new PaintEventArgs(g, Bounds));
            }
        }

        #endregion

        #region Private methods

        private void DrawDragRectangle(Rectangle rect)
        {
            DrawDragRectangle(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        private void DrawDragRectangle(Point point1, Point point2)
        {
            DrawDragRectangle(point1.X, point1.Y, point2.X, point2.Y);
        }

        /// <summary>
        /// Draws an outline with the XOR pen and a null brush, so drawing the same rectangle twice
        /// erases it. This is why mouse-move redraws the previous rectangle first. The device
        /// context is saved after the mix modes are set, so restoring it only undoes the pen and
        /// brush selection.
        /// </summary>
        private void DrawDragRectangle(int left, int top, int right, int bottom)
        {
            using (Graphics g = CreateGraphics())
            {
                nint hdc = g.GetHdc();

                GDI.SetBkMode(hdc, GDI.BKMODE.TRANSPARENT);
                GDI.SetROP2(hdc, GDI.ROP.XOR_PEN);
                int hSavedDC = GDI.SaveDC(hdc);
                GDI.SelectObject(hdc, hPenSelect);
                GDI.SelectObject(hdc, GDI.GetStockObject(GDI.STOCKOBJECT.NULL_BRUSH));
                GDI.Rectangle(hdc, left, top, right, bottom);
                GDI.RestoreDC(hdc, hSavedDC);
                g.ReleaseHdc(hdc);
            }
        }

        /// <summary>
        /// Bijective base-26 labels. Example: 28 gives n = 1, so 'B', then i = 1, so 'A', giving
        /// "AB"; 26 gives "Z". Zero or negative input returns an empty string.
        /// </summary>
        private string NumberToAlphabet(int number)
        {
            int i = number;
            string str = string.Empty;
            while (i > 0)
            {
                int n = (i - 1) % 26;
                str = Convert.ToChar(n + 65).ToString() + str;
                i = (i - n) / 26;
            }
            return str;
        }

        /// <summary>
        /// Combines the mask into the changed cell of the off-screen image, which marks or unmarks
        /// it. Only cells with non-negative coordinates update the index list and raise
        /// OnCellChanged. Example: (3, 1) with 24 columns adds or removes 27.
        /// </summary>
        private void UIGridViewItemCollection_SelectedChanged(object sender, SelectedChangedEventArgs e)
        {
            m_cellRect.Location = new Point(2 + m_rowHeaderWidth + e.Position.X * m_columnWidth, 2 + m_columnHeaderHeight + e.Position.Y * m_rowHeight);
            GDI.BitBlt(ImgOffScreen.Hdc, m_cellRect.X, m_cellRect.Y, m_cellRect.Width, m_cellRect.Height, ImgXorMask.Hdc, m_cellRect.X, m_cellRect.Y, (uint)0x660046);

            if (e.Position.X >= 0 && e.Position.Y >= 0)
            {
                if (e.Selected)
                    m_selectedIndices.Add(e.Position.X + e.Position.Y * m_numOfColumns);
                else
                    m_selectedIndices.Remove(e.Position.X + e.Position.Y * m_numOfColumns);
                OnCellChanged(this, new CellEventArgs(e.Selected, e.Position));
            }
        }

        #endregion

        #region Events publication

        /// <summary>
        /// Sets the control names, builds topics such as "Main.Grid.Selected", and publishes the
        /// four delegate fields by ref so the broker can attach subscribers. Call it before
        /// UnRegisterEvent, which reuses the stored topics.
        /// </summary>
        public void RegisterEvent(string cName, string cFormName)
        {
            FormName = cFormName;
            Name = cName;
            ComponentName = cName;

            m_OnCellChanged = cFormName + "." + cName + ".CellChanged";
            m_OnSelected = cFormName + "." + cName + ".Selected";
            m_OnCellRightClicked = cFormName + "." + cName + ".CellRightClicked";
            m_OnDragSelection = cFormName + "." + cName + ".DragSelection";

            CEventBroker.getInstance().AddPublication(m_OnCellChanged, this, ref OnCellChanged);
            CEventBroker.getInstance().AddPublication(m_OnSelected, this, ref OnSelected);
            CEventBroker.getInstance().AddPublication(m_OnCellRightClicked, this, ref OnCellRightClicked);
            CEventBroker.getInstance().AddPublication(m_OnDragSelection, this, ref OnDragSelection);
        }

        public void UnRegisterEvent()
        {
            CEventBroker.getInstance().RemovePublication(m_OnCellChanged, this, ref OnCellChanged);
            CEventBroker.getInstance().RemovePublication(m_OnSelected, this, ref OnSelected);
            CEventBroker.getInstance().RemovePublication(m_OnCellRightClicked, this, ref OnCellRightClicked);
            CEventBroker.getInstance().RemovePublication(m_OnDragSelection, this, ref OnDragSelection);
        }

        #endregion

        /// <summary>
        /// Framework disposal hook; it routes to Dispose.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            Dispose();
            
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the native pen, managed pens, brushes, font and format. The images are assigned
        /// null through their properties so the memory tally is decremented. It then detaches from
        /// the collection and removes the broker publications. An exception is logged and skips the
        /// remaining steps.
        /// </summary>
        public void Dispose()
        {
            try
            {
                GDI.DeleteObject(hPenSelect);
                borderPen.Dispose();
                thickBorderPen.Dispose();
                blackPen.Dispose();
                blackBrush.Dispose();
                whiteBrush.Dispose();
                headerBrush.Dispose();
                customBrush.Dispose();
                linePen.Dispose();
                dotBrush.Dispose();
                ImgOffScreen = null;
                ImgXorMask = null;
                ImgBackground = null;
                headerLabelFont.Dispose();
                strAlignCenter.Dispose();

                m_itemCollection.SelectedChanged -= UIGridViewItemCollection_SelectedChanged;                
                UnRegisterEvent();
            }
            catch (Exception ex)
            {
                HandleException.Process("UIGridView.cs - Dispose() - (" + Name + "): " + ex.Message +
                    ", StackTrace: " + ex.StackTrace);
            }
        }

        #endregion

        #region CellEventArgs

        /// <summary>
        /// Carries cell coordinates, column then row. Selected stays false when only the position
        /// constructor is used, as in right-click events.
        /// </summary>
        public class CellEventArgs : EventArgs
        {
            private bool m_selected;
            private Point m_position;

            public bool Selected
            {
                get { return m_selected; }
                set { m_selected = value; }
            }

            public Point Position
            {
                get { return m_position; }
                set { m_position = value; }
            }

            public CellEventArgs(Point position)
            {
                Position = position;
            }

            public CellEventArgs(bool selected, Point position)
            {
                Selected = selected;
                Position = position;
            }
        }
        #endregion CellEventArgs
    }
}
