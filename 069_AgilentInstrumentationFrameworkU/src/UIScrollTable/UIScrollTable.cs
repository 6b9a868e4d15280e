/*
 * A scrolling table control that paints rows of string cells under a column header into an
 * offscreen bitmap, built on a generic scroll-list base. Rows sit in the base's Items list as
 * string arrays, and columns are Column label/width pairs. The paint pass widens columns to fit
 * their text, and a header drag can resize them. A tree of ItemEntry nodes can be flattened into
 * TableItem rows kept in two lists, every row and the rows now visible, so ExpandSelectedItem can
 * insert or remove child rows under the selection. Remote-access calls set the selection by index
 * and can run the same expand step as a double-click.
 */
using System;
using System.Security.Principal;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using Agilent.Instrumentation.Framework.UI.UIScrollListBase;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Events;
using Agilent.Instrumentation.Framework.Core;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.UI.UIFileExplorer;

namespace Agilent.Instrumentation.Framework.UI.UIScrollTable
{
    /// <summary>
    /// Each row is a string array whose cells are matched to columns by position, so cell j is
    /// drawn in column j.
    /// </summary>
    public class UIScrollTable: UIScrollListBoxBase<string[]>
    {
        #region Definition

        // Paddings
        protected const int
            X_PADDING = 10,
            Y_PADDING = 1;
        // Column width
        private const int
            COL_MINWIDTH = 20,
            COL_DEFAULTWIDTH = 140;

        

        /// <summary>
        /// Holds the properties object given to the constructor, which copies most of its settings
        /// into the fields below.
        /// </summary>
        private UIScrollTableProperties thisProperties = null;

        private bool m_EnabledSelectedItem = true;
        private bool m_EnableHighlightError = true;
        /// <summary>
        /// Index of the column whose right edge was grabbed in the header, or -1 when none. It is
        /// set by UIBaseRightClicked and read by the timer tick that ends the drag.
        /// </summary>
        private int m_intChangingColumn = -1;

        // Height of the header
        private int m_headerHeight = 40;

        private int _YMouseUp = 0;
        private bool selectItem = true;

        /// <summary>
        /// Default fonts, each replaced in the constructor only when the properties supply a
        /// non-null font.
        /// </summary>
        private Font m_headerTextFont = new Font("Tahoma", 10, FontStyle.Bold),
                     m_itemTextFont = new Font("Tahoma", 10, FontStyle.Regular);
        /// <summary>
        /// Centred line alignment centres text vertically inside the header band and each row
        /// rectangle.
        /// </summary>
        private StringFormat m_headerTextFormat = new StringFormat() { LineAlignment = StringAlignment.Center },
                             m_itemTextFormat = new StringFormat() { LineAlignment = StringAlignment.Center };
        private SolidBrush m_headerTextColor = new SolidBrush(Color.Black),
                           m_itemTextColor = new SolidBrush(Color.Black);
        private bool m_ColumnDivider = false;
        private bool m_ItemDivider = false;
        private bool m_Expandable = false;
        private Color m_AltColor = Color.Empty;
        private Color m_highlightColor = Color.Empty;
        /// <summary>
        /// Color.Empty has zero alpha, so with no header colour set the header fill in DrawColumns
        /// paints nothing visible.
        /// </summary>
        private Color m_headerBackColor = Color.Empty;
        private bool m_drawBorder = true;
        /// <summary>
        /// Shared pen for the line under the header, the column dividers and the row dividers.
        /// </summary>
        private Pen m_lineColor = new Pen(System.Drawing.Color.DarkGray);

        #endregion



        /// <summary>
        /// Full scrollable height, meaning every row plus the header band, but 0 when there are no
        /// rows. Example: 10 rows of 30 with a 40 header gives 10 * 30 + 40 = 340.
        /// </summary>
        public override int DisplayHeight
        {
            get
            {
                int n = this.ItemCount;
                if (n == 0)
                    return 0;
                return this.ItemCount * this.ItemHeight + m_headerHeight;
            }
        }
        /// <summary>
        /// true if there are enough items on the screen. Override to provide your control's logic
        /// </summary>
        protected override bool CanShowVScrollbar
        {
            // Compares the rows' total height with the space below the header. Example: 10 rows of
            // 30 make 300, which exceeds 300 - 40 = 260, so the bar shows.
            get { return this.ItemCount * this.ItemHeight > (this.Height - m_headerHeight); }

        }

        /// <summary>
        /// Backing value for DisplayWidth. DrawItems raises it to the widest drawn row, the resize
        /// tick sets it to the sum of column widths, and ClearList resets it to 0.
        /// </summary>
        private int _displaywidth = 0;
        /// <summary>
        /// sum of all columnwidth
        /// </summary>
        public override int DisplayWidth
        {
            get { return _displaywidth; }

        }

        /// <summary>
        /// True if there are enough items on the screen. Override to provide your control's logic
        /// </summary>
        protected override bool CanShowHScrollbar
        {
            // The horizontal bar is shown only when the content is wider than the control.
            get { return DisplayWidth > this.Width; }
        }
        
        #region UIProperty
public bool EnableHighlightError
{
    get { return m_EnableHighlightError; }
    set { m_EnableHighlightError = value; }
}
public bool EnabledSelectedItem
{
    get { return m_EnabledSelectedItem; }
    set { m_EnabledSelectedItem = value; }
}
        public bool UISuspendLayout
        {
            get { return m_suspendLayout; }
            // Setting false repaints at once. Setting true only makes the methods that check this
            // flag skip their own Refresh calls.
            set { m_suspendLayout = value;if (value == false){this.Refresh(); } }
        }
        public bool ColumnDivider
        {
            set { m_ColumnDivider = value; }
            get { return m_ColumnDivider; }
        }
        public bool ItemDivider
        {
            set { m_ItemDivider = value; }
            get { return m_ItemDivider; }
        }
        public bool Expandable
        {
            set { m_Expandable = value; }
            get { return m_Expandable; }
        }
        public Color AltColor
        {
            set { m_AltColor = value; }
            get { return m_AltColor; }
        }
        public bool DrawBorder
        {
            set { m_drawBorder = value; }
            get { return m_drawBorder; }
        }

       #endregion

        public override int getFileCount
        {
            // Reports the row count, the same value as ItemCount.
            get { return this.ItemCount; }
        }

        /// <summary>
        /// All items as text: cells separated by "," and rows terminated by "|"
        /// </summary>
        public override string getStrFileItems
        {
            get
            {
                // Example: rows {"a", null} and {"b", "c"} yield "a, |b,c|", because a null cell
                // becomes a space before its comma.
                string result = "";
                for (int i = 0; i < this.ItemCount; i++)
                {
                    for (int j = 0; j < this.Items[i].Length; j++)
                    {
                        if (this.Items[i][j] != null)
                            result = result + this.Items[i][j].ToString() + ",";
                        else
                            result += " ,";
                    }
                    // Drops the comma added after the row's last cell before the row terminator is
                    // appended.
                    result = result.Substring(0, result.Length - 1);
                    result += "|";
                }
                return result;
            }
        }

        /// <summary>
        /// Constructor of Scroll table, dependent on UIScrollTableProperties
        /// </summary>
        /// <param name="p"> set of properties as parameter </param>
        public UIScrollTable(UIScrollTableProperties p)
        : base(p)
        {
            

            thisProperties = p;
            // ItemHeight drives every row position, the scrollbar maths and the hit-testing below.
            this.ItemHeight = p.ItemHeight;

            m_headerHeight = p.HeaderHeight;


            m_ColumnDivider = p.ColumnDivider;
            m_ItemDivider = p.ItemDivider;

            m_drawBorder = p.DrawBorder;

            m_Expandable = p.Expandable;
            m_AltColor = p.AltColor;
            this.BackColor = p.BackColor;

            // Widths that ClearList restores, indexed by column position. Columns added later
            // have none and keep their width.
            DefaultHeaderWidth = p.ColumnsDefault;


            // Fill used for the selected row in DrawItems. Text on that row is drawn in white.
            this.ItemHighlightColor = Color.FromArgb(0x00, 0x96, 0xFA);
            m_highlightColor = Color.FromArgb(0xBA, 0xDD, 0xE9);

            m_headerBackColor = p.HeaderBackColor;
            if (p.HeaderTextFont != null) m_headerTextFont = p.HeaderTextFont;
            if (p.HeaderTextFormat != null) m_headerTextFormat = p.HeaderTextFormat;
            // The text brushes are replaced only when a real colour is given, and Color.Empty
            // keeps the black default.
            if (p.HeaderTextColor != Color.Empty) m_headerTextColor = new SolidBrush(p.HeaderTextColor);

            if (p.ItemTextFont != null) m_itemTextFont = p.ItemTextFont;
            if (p.ItemTextFormat != null) m_itemTextFormat = p.ItemTextFormat;
            if (p.ItemTextColor != Color.Empty) m_itemTextColor = new SolidBrush(p.ItemTextColor);



            // timer to update columnwidth sliding
            updateSliderTimer = new Timer();
            // Every 100 ms the tick redraws the drag line at the mouse position while a column
            // edge is being dragged.
            updateSliderTimer.Interval = 100;
            updateSliderTimer.Tick += new EventHandler(updateSliderTimer_Tick);




            // The properties' columns are copied into a new list, so adding or inserting columns
            // here leaves p.Columns unchanged. The Column objects themselves are shared, so width
            // changes made here show in them.
            m_columns = new System.Collections.Generic.List<Column>();
            if (p.Columns != null && p.Columns.Count > 0)
            {
                foreach (Column c in p.Columns)
                {
                    m_columns.Add(c);
                }
            }

            // Starting rows are appended as given, with no splitting, and no tree entries are
            // created for them.
            if (p.ListBoxItems != null && p.ListBoxItems.Count > 0)
            {
                foreach (string[] itm in p.ListBoxItems)
                {
                    m_items.Add(itm);
                }
            }
        }


        /// <summary>
        /// ListBox Refresh Overridable
        /// </summary>

        public void RefreshList()
        {
            // Repaints unless layout is suspended, so callers can batch several changes and
            // refresh once.
            if (!UISuspendLayout) this.Refresh();
        }

        /// <summary>
        ///  Erase all items
        /// </summary>
        public void ClearList()
        {
            // Scroll offsets go back to 0, so content added next starts at the top-left instead of
            // keeping an offset past its end.
            this.TopOffset = 0;
            this.LeftOffset = 0;
            this.Items.Clear();

            this.SelectedIndex = -1;

            _displaywidth = 0;
            // Both tree lists are cleared with Items, so ExpandSelectedItem cannot act on rows
            // that are no longer shown.
            tableItems.Clear();
            currentTableItems.Clear();
            // Restores widths only for positions present in both lists, stopping at the shorter
            // one. A null default list skips the loop.
            for (int i = 0; DefaultHeaderWidth != null && i < m_columns.Count && i < DefaultHeaderWidth.Count; i++)
            {
                if (m_columns[i].Width != DefaultHeaderWidth[i])
                    m_columns[i].Width = DefaultHeaderWidth[i];
            }

            if (!UISuspendLayout) this.Refresh();
        }

        // Add method
        // add columns into UIScrollTable
        /// <summary>
        /// Add new column to UIScrollTable with its name : label.
        /// The width is set to default
        /// </summary>
        /// <param name="label">Column's name</param>
        public void AddColumn(string label)
        {
            // Neither AddColumn nor InsertColumn repaints, so a Refresh is needed to show the new
            // header.
            m_columns.Add(new Column() { Label = label, Width = COL_DEFAULTWIDTH });
        }

        /// <summary>
        /// Add new column to UIScrollTable.
        /// </summary>
        /// <param name="label">Column's name</param>
        /// <param name="width">Column's width.
        /// At least, <b>width</b> is assigned to UIScrollTable.COL_MINWIDTH (20)
        /// </param>
        public void AddColumn(string label, int width)
        {
            // Widths below the minimum are raised to it. Example: AddColumn("x", 5) makes a column
            // 20 wide.
            m_columns.Add(new Column() { Label = label, Width = width < COL_MINWIDTH ? COL_MINWIDTH : width });
        }

        /// <summary>
        /// Insert new column at <b>index</b>
        /// The width is default
        /// </summary>
        /// <param name="index">Index of intended column,
        /// at most, <b>index</b> is assigned to the column count</param>
        /// <param name="label">Column's name</param>
        public void InsertColumn(int index, string label)
        {
            // An index past the end becomes an append. A negative index goes on to List.Insert,
            // which throws ArgumentOutOfRangeException.
            if (index > m_columns.Count) index = m_columns.Count;
            m_columns.Insert(index, new Column() { Label = label, Width = COL_DEFAULTWIDTH });
        }

        /// <summary>
        /// Insert new column at <b>index</b>
        /// </summary>
        /// <param name="index">Index of intended column,
        /// at most, <b>index</b> is assigned to the column count</param>
        /// <param name="label">Column's name</param>
        /// <param name="width">Column's width.
        /// At least, <b>width</b> is assigned to UIScrollTable.COL_MINWIDTH (20)
        /// </param>
        public void InsertColumn(int index, string label, int width)
        {
            if (index > m_columns.Count) index = m_columns.Count;
            m_columns.Insert(index, new Column() { Label = label, Width = width < COL_MINWIDTH ? COL_MINWIDTH : width });
        }



        /// <summary>
        /// Replace the item at the specified index
        /// </summary>
        /// <param name="index">index of the item to replace</param>
        /// <param name="entry">text to replace the item with</param>
        public void ReplaceItem(int index, string entry)
        {
            // Out-of-range indexes are ignored. The text is split on commas, so "a,b" becomes two
            // cells. No repaint is done here.
            if (index < this.ItemCount && index > -1)
            {
                this.Items.RemoveAt(index);
                this.Items.Insert(index, entry.Split(','));
            }
        }

        

        /// <summary>
        /// Where the new row goes depends on the selection. With selection 2 of 5 rows it is
        /// inserted at 3, and the selection moves to it. With no selection or the last row
        /// selected, it is appended.
        /// </summary>
        public void AddItem(string entry)
        {
            // With the first row selected, the row is appended at the end and the selection stays
            // on row 0. This branch does not repaint.
            if (this.SelectedIndex == 0)
            {
                this.Items.Add(entry.Split(','));
                this.SelectedIndex = 0;
            }
            else
            {

                //append to the end or only 1 item in the list
                if (this.SelectedIndex < 0 ||
                    this.SelectedIndex == this.Items.Count - 1)
                {
                    this.Items.Add(entry.Split(','));
                }
                else
                {
                    // The pre-increment moves the selection onto the row that was just inserted.
                    this.Items.Insert(++this.SelectedIndex, entry.Split(','));
                }

                if (!UISuspendLayout) this.Refresh();
            }
        }

        /// <summary>
        /// Flattens an ItemEntry tree depth-first into tableItems, recursing with level + 1 for
        /// each child. Only top-level rows become visible at once.
        /// </summary>
        public void AddItem(ItemEntry itemGroup, int level)
        {
            string[] columnItem;
            if (itemGroup.ItemChild == null)
            {
                // Indents by 4 spaces per level. Example: name "abc" at level 2 becomes 8 spaces
                // followed by "abc".
                columnItem = new string[]{ itemGroup.ItemName.PadLeft(itemGroup.ItemName.Length + 4 * level),
                                           itemGroup.ItemData, itemGroup.ItemRunDate };
            }
            else
            {
                // Expandable nodes get a "[+]" prefix that counts toward the padded width.
                // Example: "abc" at level 1 becomes one space and "[+]abc", since PadLeft pads to
                // 3 + 4 = 7 characters.
                columnItem = new string[]{ itemGroup.ItemName.Insert(0,"[+]").PadLeft(itemGroup.ItemName.Length + 4 * level),
                                           itemGroup.ItemData, itemGroup.ItemRunDate };
            }
            bool isExpandable = itemGroup.ItemChild == null ? false : true;

            TableItem tableItem = new TableItem()
            {
                ColumnItems = columnItem,
                level = level,
                isExpandable = isExpandable,
                isExpanded = false
            };

            // Every node enters tableItems in depth-first order, so each node's descendants
            // directly follow it. The child scan in ExpandSelectedItem relies on this.
            tableItems.Add(tableItem);
            if (level == 0)
            {
                this.Items.Add(tableItem.ColumnItems);
                currentTableItems.Add(tableItem);
            }

            if (itemGroup.ItemChild != null)
            {
                foreach (ItemEntry child in itemGroup.ItemChild)
                    AddItem(child, level + 1);
            }
        }

        private List<TableItem> tableItems = new List<TableItem>();
        private List<TableItem> currentTableItems = new List<TableItem>();

        /// <summary>
        /// Toggles the selected tree row. It assumes currentTableItems lines up index-for-index
        /// with Items, which holds while both are filled only through AddItem(ItemEntry) and this
        /// method.
        /// </summary>
        public void ExpandSelectedItem()
        {
            bool toExit = false;
            // Does nothing when no tree rows exist or nothing is selected.
            if (currentTableItems.Count == 0 || this.SelectedIndex == -1) return;
            int nowLevel = currentTableItems[this.SelectedIndex].level;
            if (currentTableItems[this.SelectedIndex].isExpandable)
            {
                // The row is looked up in the full list as the same item object, so its own
                // children are gathered.
                TableItem selectedItem = tableItems.Find(x => object.ReferenceEquals(x, currentTableItems[this.SelectedIndex]));
                int j = this.SelectedIndex;

                if (currentTableItems[this.SelectedIndex].isExpanded == false)
                {
                    List<TableItem> tmpItems = new List<TableItem>();
                    // Swapping the marker edits the shared ColumnItems array, so the row shown in
                    // Items changes too.
                    currentTableItems[this.SelectedIndex].ColumnItems[0] = currentTableItems[this.SelectedIndex].ColumnItems[0].Replace("[+]", "[-]");

                    if (selectedItem != null)
                    {
                        // Scans the full list from the node just after the selected one.
                        j = tableItems.IndexOf(selectedItem) + 1;

                        while (!toExit && j < tableItems.Count)
                        {
                            // Direct children are collected, deeper descendants are skipped, and
                            // the scan stops at the next node on the selected row's level.
                            // Example: with A0, B1, C2, D1, E0, expanding A collects B and D and
                            // stops at E.
                            if (tableItems[j].level == nowLevel + 1)
                            {
                                tmpItems.Add(tableItems[j]);
                                j++;
                            }
                            else if (tableItems[j].level == nowLevel)
                            {
                                toExit = true;
                            }
                            else
                                j++;
                        }
                        // Children are inserted right after the selected row, in tree order.
                        currentTableItems.InsertRange(this.SelectedIndex + 1, tmpItems);
                    }
                    currentTableItems[this.SelectedIndex].isExpanded = true;
                }
                else
                {
                    // Removes following visible rows that are deeper than the selected one until a
                    // row at the same or a shallower level appears. Expanded grandchildren are
                    // removed along with the children.
                    j = j + 1;
                    while (!toExit)
                    {
                        if ((j) < currentTableItems.Count)
                        {
                            if (currentTableItems[j].level >= nowLevel + 1)
                                currentTableItems.RemoveAt(j);
                            else
                            {
                                toExit = true;
                                break;
                            }
                        }
                        else { toExit = true; break; }
                    }
                    currentTableItems[this.SelectedIndex].ColumnItems[0] = currentTableItems[this.SelectedIndex].ColumnItems[0].Replace("[-]", "[+]");
                    currentTableItems[this.SelectedIndex].isExpanded = false;
                }

                // Items is rebuilt from the visible list so that drawing and selection indexes
                // match the tree state.
                this.Items.Clear();
                foreach (TableItem item in currentTableItems)
                    this.Items.Add(item.ColumnItems);
            }

        }

        /// <summary>
        /// Remove the currently selected item
        /// </summary>
        public void RemoveSelectedItem()
        {
            // Only Items changes here. The tree lists are left as they are.
            if (this.SelectedIndex > -1)
            {
                this.Items.RemoveAt(this.SelectedIndex);

                if (this.Items.Count < 1)
                {
                    // The selection is kept in range. Removing the last of 3 rows at index 2 moves
                    // it to 1, and removing the only row clears it.
                    this.SelectedIndex = -1;
                }
                else if (this.SelectedIndex > this.Items.Count - 1)
                {
                    this.SelectedIndex -= 1;
                }

                if (!UISuspendLayout) this.Refresh();
            }
        }

        public void MoveUpSelectedItem()
        {
            // Example: selection 3 is removed and reinserted at 2, and the selection follows the
            // row.
            if (this.SelectedIndex > 0)
            {
                string[] item = this.Items[this.SelectedIndex];

                this.Items.RemoveAt(this.SelectedIndex);

                this.Items.Insert(--this.SelectedIndex, item);

                if (!UISuspendLayout) this.Refresh();
            }
        }

        public void MoveDownSelectedItem()
        {
            // Moving is allowed only when a row exists below the selection.
            if (this.SelectedIndex > -1 && this.SelectedIndex < this.Items.Count - 1)
            {
                string[] item = this.Items[this.SelectedIndex];

                // The post-increment removes at the old index, then inserts at the index one
                // higher.
                this.Items.RemoveAt(this.SelectedIndex++);

                this.Items.Insert(this.SelectedIndex, item);

                if (!UISuspendLayout) this.Refresh();
            }
        }


        /// <summary>
        /// No range check is made. A bad row or column makes the list or array indexer throw.
        /// </summary>
        public string GetValue(int row, int column)
        {
            string[] itemsSelected = this.Items[row];
            return itemsSelected[column];
        }


        // Drawing for the column headers
        private void DrawColumns(Graphics g)
        {
            // Fills the header band over the rows already drawn, so the header hides any row
            // scrolled under it.
            g.FillRectangle(new SolidBrush(m_headerBackColor), 0, 0, this.Width, m_headerHeight);


            g.DrawLine(m_lineColor,
                       1,
                       m_headerHeight - 1,
                       this.Width - 1,
                       m_headerHeight - 1);

            // Starting at minus the horizontal offset makes the headers scroll together with the
            // cells.
            int x = -this.leftOffset;
            foreach (Column c in m_columns)
            {
                // The label rectangle is the column width less COL_MINWIDTH, so long labels are
                // cut short before the column edge.
                g.DrawString(c.Label, m_headerTextFont, m_headerTextColor, new RectangleF(x + X_PADDING, 0, c.Width - COL_MINWIDTH, m_headerHeight), m_headerTextFormat);
                x += c.Width;

                // A divider is drawn at each column's right edge, except one lying exactly on the
                // control's right edge. It runs the full control height, through the rows.
                if (ColumnDivider && x != this.Width)
                    g.DrawLine(m_lineColor, x - 1, 1, x - 1, this.Height - 1);



            }
        }

        // Drawing for the items
        private void DrawItems(Graphics g)
        {
            // Clips out the header band so rows scrolled upward do not paint into it. The clip is
            // reset at the end.
            g.Clip = new Region(new Rectangle(0, m_headerHeight, m_offScreen.Width, m_offScreen.Height - m_headerHeight));

            if (Items.Count > 0)
            {
                //start from the top item that needs to be drawn
                int index = topOffset <= 0 ? 0 : topOffset / ItemHeight;

                //set the y start position for the 1st item
                int y = topOffset <= 0 ? -topOffset : -(topOffset % ItemHeight);
                y += m_headerHeight;

                for (int i = index; i < ItemCount; i++)
                {
                    // Rows past the end of Items are skipped, in case ItemCount and Items
                    // disagree.
                    if (i < this.Items.Count)
                    {
                        if (ItemDivider)
                        {
                            g.DrawLine(m_lineColor, 0, y + ItemHeight, this.Width, y + ItemHeight); //darkgray line under every row
                        }
                        //drawing item highlight/shading
                        if (i == this.SelectedIndex)
                        {
                            g.FillRectangle(new SolidBrush(ItemHighlightColor), 0, y, this.Width, ItemHeight);
                        }
                        else
                        {
                            if (!m_AltColor.IsEmpty)
                            {
                                // Only even-indexed unselected rows get the alternate colour,
                                // which makes the striping.
                                if (i % 2 == 0)
                                {
                                    g.FillRectangle(new SolidBrush(m_AltColor), 0, y, this.ClientSize.Width, ItemHeight);
                                }
                            }
                        }


                        //draw item text
                        int x = -this.leftOffset;
                        int w = 0;

                        // Cells beyond the column count are not drawn, and a short row leaves its
                        // trailing columns empty.
                        for (int j = 0; j < m_columns.Count && j < m_items[i].Length; j++)
                        {
                            if (i == this.SelectedIndex)
                            {
                                g.DrawString(m_items[i][j], m_itemTextFont, new SolidBrush(Color.White), new RectangleF(x + X_PADDING, y, m_columns[j].Width - X_PADDING, ItemHeight), m_itemTextFormat);
                            }
                            else
                            {
                                g.DrawString(m_items[i][j], m_itemTextFont, m_itemTextColor, new RectangleF(x + X_PADDING, y, m_columns[j].Width - X_PADDING, ItemHeight), m_itemTextFormat);
                            }
                            // Columns grow to fit their text. A cell measuring 150 in a 140 column
                            // makes the column 170, and the new width moves the following columns
                            // in this same pass.
                            w = (int)g.MeasureString(m_items[i][j], m_itemTextFont).Width;
                            if (w > m_columns[j].Width)
                            {
                                m_columns[j].Width = (w + COL_MINWIDTH);
                            }
                            x += m_columns[j].Width;
                        }
                        // The display width only grows here. A row ending at 600 with leftOffset
                        // 50 sets it to 650 when that is larger.
                        if (x + leftOffset > DisplayWidth)
                        {
                            _displaywidth = x + leftOffset;
                        }
                        y += ItemHeight;
                    }
                }

                // With an even row count, the next index would be even too, so the space under the
                // last row is filled in the stripe colour to continue the pattern.
                if (ItemCount % 2 == 0)
                {
                    g.FillRectangle(new SolidBrush(m_AltColor), 0, y, this.ClientSize.Width, this.Height - y);
                }
            }
            
            // The clip is removed so that DrawColumns, called after this method, can paint the
            // header band.
            g.ResetClip();
        }


        /// <summary>
        /// Drives a column resize drag, using the handles and flags prepared in UIBaseRightClicked.
        /// </summary>
        private void updateSliderTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Point pointMouseCurrent = this.PointToClient(Control.MousePosition);

                if (Control.MouseButtons == MouseButtons.Left)
                {
                    // In XOR mode, drawing the same line twice restores the pixels. The first call
                    // erases the old line, and the second draws it at the new mouse X.
                    DrawLine(m_hDC, m_line);
                    m_line.X1 = pointMouseCurrent.X;
                    m_line.X2 = pointMouseCurrent.X;
                    m_line.Y1 = 5;
                    m_line.Y2 = this.Height - 5;
                    DrawLine(m_hDC, m_line);
                }
                else
                {
                    // Once the left button is up, the drag ends. The timer stops, the scroll and
                    // mouse-up flags are restored, the line is erased, capture is released, the
                    // old pen is put back and the pen that was swapped out is deleted, and the
                    // device context is released.
                    updateSliderTimer.Enabled = false;
                    m_disableScroll = false;
                    m_disableMouseUp = false;
                    DrawLine(m_hDC, m_line);
                    this.Capture = false;

                    // Clean up
                    NativeMethods.DeleteObject(NativeMethods.SelectObject(m_hDC, m_hOldPen));
                    Win32.ReleaseDC(m_hWndCanvas, m_hDC);

                    // Adds the mouse X change since the press to the column. Example: a 140 column
                    // pressed at x 300 and released at 260 becomes 100. Results below 20 are
                    // raised to 20.
                    m_columns[m_intChangingColumn].Width += (pointMouseCurrent.X - ptMouseDown.X);

                    if (m_columns[m_intChangingColumn].Width < COL_MINWIDTH) m_columns[m_intChangingColumn].Width = COL_MINWIDTH;

                    // The display width is recomputed as the sum of all column widths, so the
                    // horizontal bar matches the new layout.
                    int nDisplayWidth = 0;
                    foreach (Column c in m_columns)
                    {
                        nDisplayWidth += c.Width;
                    }
                    _displaywidth = nDisplayWidth;

                    this.Refresh();
                }
            }
            catch (Exception)
            {

            }
        }


        private Point ptCurrent;
        /// <summary>
        /// The press point in client coordinates, used as the origin of the resize drag.
        /// </summary>
        private Point ptMouseDown;

        private Color CalcTextColor(Color backgroundColor)
        {
            // With no background colour, the text defaults to black.
            if (backgroundColor.Equals(Color.Empty))
            {
                return Color.Black;
            }
            else
            {
                // Example: (200, 200, 200) sums to 600 and gets black text, while (0, 0, 128) sums
                // to 128 and gets white.
                int colorGrader = backgroundColor.R + backgroundColor.G + backgroundColor.B;
                // The three channels together range from 0 to 765. A sum above 256 picks black
                // text, otherwise white.
                if (colorGrader > (256 * 1))
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }


        /// <summary>
        /// These GDI handles live from the header right-click that starts a drag until the tick
        /// that ends it, and Dispose releases them as well.
        /// </summary>
        private IntPtr m_hPen;
        private IntPtr m_hOldPen;
        private IntPtr m_hDC;
        private IntPtr m_hWndCanvas;
        private Line m_line;
        private Timer updateSliderTimer;
                
        /// <summary>
        /// Recreate the offscreen bitmap with the new size.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The offscreen bitmap is recreated at the new size, so painting always covers the
            // current client area.
            m_offScreen = new Bitmap(this.Width, this.Height);
            DisplayWidth = this.Width;
            base.OnResize(e);

        }

        private void DrawLine(IntPtr hDC, Line line)
        {
            // Four ints describe two points. Shifting the length right by one gives the point
            // count, 2.
            int[] nArrPoints = new int[] { line.X1, line.Y1, line.X2, line.Y2 };

            NativeMethods.Polyline(hDC, nArrPoints, nArrPoints.Length >> 1);
        }

        protected override int CalculateVScrollBarLength()
        {
            // Returns -1 when everything fits. Example: Height 300, DisplayHeight 600 and a 40
            // header give 0.5 * (300 - 10 - 40) = 125.
            if (DisplayHeight < this.Height)
                return -1;
            return (int)(((float)(this.Height) / (float)(DisplayHeight)) * (this.Height - X_PADDING - this.m_headerHeight));
        }

        protected override int CalculateVScrollBarYLocation()
        {
            // The thumb sits below the header in proportion to the scroll. Example: topOffset 150
            // of 600 with Height 300 gives 5 + 40 + 290 * 0.25 = 117.
            return (int)(5 + m_headerHeight + (((float)(this.Height) - X_PADDING) * ((float)(topOffset) / (float)(DisplayHeight))));
        }

        protected override int CalculateHScrollBarLength()
        {
            if (DisplayWidth < this.Width)
                return -1;
            // Works like the vertical length but without the header. Example: Width 400 and
            // DisplayWidth 800 give 0.5 * 390 = 195.
            return (int)(((float)(this.Width) / (float)(DisplayWidth)) * (this.Width - X_PADDING));
        }

        protected override int CalculateHScrollBarXLocation()
        {
            // Example: leftOffset 200 of 800 with Width 400 gives 5 + 390 * 0.25 = 102.
            return (int)(5 + (((float)(this.Width) - X_PADDING) * ((float)(leftOffset) / (float)(DisplayWidth))));
        }

        // Select the index of the item that the currently pressed mouse button is over
        protected override void SelectItem(Point point)
        {
            // Maps a click to a row by subtracting the header. Example: topOffset 60, Y 100,
            // header 40 and ItemHeight 30 give (60 + 100 - 40) / 30 = 4.
            this.SelectedIndex = (topOffset + point.Y - m_headerHeight) / ItemHeight;
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // Double-clicks during a scroll movement are ignored.
            if (IsMoving) { return; }

            int y = this.PointToClient(Control.MousePosition).Y;
            // The double-click is used only if the mouse Y falls inside the selected row's band.
            // Mouse Y is in client coordinates and is compared with the row position.
            if (y < (this.SelectedIndex * this.ItemHeight - this.topOffset + this.m_headerHeight) ||
                y > (this.SelectedIndex + 1) * this.ItemHeight - this.topOffset + this.m_headerHeight)
            {
                return;
            }

            // ExpandSelectedItem is wrapped so that turning the flag back off repaints exactly
            // once, after Items has been rebuilt.
            this.UISuspendLayout = true;

            this.ExpandSelectedItem();

            this.UISuspendLayout = false;
            
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// A right press within X_PADDING of a column's right edge inside the header band starts a
        /// width drag. Example: with edges at 140 and 280, X 275 picks column 1.
        /// </summary>
        protected override void UIBaseRightClicked(object sender)
        {
            Point p = this.PointToClient(Control.MousePosition);


            // Handling - Move command column width
            // Check if we're hovering over column header ?
            if ((p.Y > 0) && (p.Y < this.m_headerHeight))
            {
                // Only resize for column width
                m_intChangingColumn = -1;
                int x = -1 * this.leftOffset;
                for (int i = 0; i < m_columns.Count; i++)
                {
                    x += m_columns[i].Width;
                    // The distance must be under 10 pixels, and the first matching edge from the
                    // left wins.
                    if (Math.Abs(p.X - x) < X_PADDING)
                    {
                        m_intChangingColumn = i;
                        break;
                    }
                }

                if (m_intChangingColumn >= 0)
                {
                    // Slider - Prepare data
                    this.Capture = true;		// Capture mouse 
                    // Capture was just taken, so this returns this control's window, which the
                    // line is drawn on.
                    m_hWndCanvas = NativeMethods.GetCapture();		// Get window capture
                    // Step1: Create pen
                    m_hPen = NativeMethods.CreatePen((int)PenStyle.PS_DASH, 1, HelperMethods.ColorToWin32(Color.Blue));
                    // Step2: Create device-context for window
                    m_hDC = Win32.GetDC(m_hWndCanvas);
                    // Step3: Select our pen into display context, and save default pen
                    m_hOldPen = NativeMethods.SelectObject(m_hDC, m_hPen);
                    // Step4: Set the XOR drawing mode
                    NativeMethods.SetROP2(m_hDC, NativeMethods.ROP.R2_XORPEN);

                    // Slider - do initialize data
                    ptMouseDown = p;
                    ptCurrent = p;
                    m_line = new Line(p, p);
                    // Scrolling and mouse-up handling stay off until the timer tick sees the
                    // button released and turns them back on.
                    m_disableMouseUp = true;
                    m_disableScroll = true;
                    updateSliderTimer.Enabled = true;
                }
            }


            // Selection handling runs on every right click, including one that has just started a
            // drag.
            HandleUIBaseRightClicked();

        }

        private void HandleUIBaseRightClicked()
        {
            // Runs only when right-click handling is enabled and item selection is allowed.
            if (!m_disableRightClick && this.EnableSelectItem)
            {
                //position holds the index of the highlighted item currently
                this.m_disableScroll = true;
                if (m_orientation == ListOrientation.VERTICAL)
                {
                    // Computes the row under the press point the same way SelectItem does.
                    this.SelectedIndex = (this.topOffset + this.downPoint.Y-this.m_headerHeight) / this.ItemHeight;
                }
                else
                {
                    // In horizontal orientation the press X, less the header height, is divided by
                    // ItemHeight.
                    this.SelectedIndex = (this.leftOffset + this.downPoint.X -this.m_headerHeight)/ this.ItemHeight;
                }
                OnRightClicked(null);
            }
        }

        /// <summary>
        /// Draws in a fixed order: background, rows, header over the rows, scrollbar thumbs,
        /// border, and then copies the bitmap to the screen.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                Color finalColor = this.BackColor;

                // The offscreen bitmap is only as big as the client area. If the list is bigger
                // then we only draw the visible portion.
                if (m_offScreen == null)
                    m_offScreen = new Bitmap(this.Width, this.Height);

                Graphics g = Graphics.FromImage(m_offScreen);

                g.Clear(finalColor);

                // Draw the background.
                g.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);

                // Draw the column headers and items
                DrawItems(g);
                // The header is drawn after the rows so it covers any row scrolled into the header
                // band.
                DrawColumns(g);

                if (this.CanShowVScrollbar)
                {
                    // The vertical thumb is 5 pixels wide and placed X_PADDING in from the right
                    // edge. The horizontal thumb is placed the same distance up from the bottom.
                    g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(this.Width - X_PADDING, CalculateVScrollBarYLocation(), 5, CalculateVScrollBarLength()));
                }
                if (this.CanShowHScrollbar)
                {
                    g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(CalculateHScrollBarXLocation(), this.Height - X_PADDING, CalculateHScrollBarLength(), 5));
                }

                Pen pen = new Pen(Color.Black);


                if (m_drawBorder)
                {
                    g.DrawLine(pen, 0, 0, 0, this.ClientRectangle.Height - 1);
                    g.DrawLine(pen, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1, this.ClientRectangle.Width - 1, 0);
                    g.DrawLine(pen, 0, 0, this.ClientRectangle.Width - 1, 0);

                    // The bottom border line is left out when the parent is exactly the
                    // UIFileExplorer type. Subclasses of it do not match.
                    if (this.Parent.GetType() != typeof(UIFileExplorer.UIFileExplorer))
                        g.DrawLine(pen, 0, this.ClientRectangle.Height - 1, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
                }

                // Copies the finished bitmap onto the control's graphics at its position in the
                // container.
                base.DrawImage(m_offScreen, e.Graphics, this.GetOnContainerPoint(this));

                g.Dispose();
            }
            catch (Exception)
            {

            }
        }


        // remote access method

        public override void RaiseRemoteAccessAction()
        {
        }


        public override void RaiseRemoteAccessMethod(object args)
        {
            if (args != null)
            {
                string input = args.ToString();
                // Spaces are removed before parsing, so " 1 2" selects row 12. Text that is not a
                // number makes int.Parse throw FormatException.
                int selected_index = int.Parse(input.Replace(" ", ""));
                if (selected_index < this.Items.Count)
                {
                    this.SelectedIndex = selected_index;
                }
            }
            base.RaiseRemoteAccessMethod(args);
        }

        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            if (args != null)
            {
                // Input is trimmed and lowercased, then split on commas. Example: "3,doubleclick"
                // selects row 3 and then toggles it.
                string input = ((string)args).Trim().ToLower();
                string[] parameters = input.Split(',');

                string tmpIndex = parameters[0];
                // An empty index part selects row 0.
                int selected_index = String.IsNullOrEmpty(tmpIndex) ? 0 : int.Parse(tmpIndex.Replace(" ", ""));
                
                if (selected_index < this.Items.Count)
                {
                    this.SelectedIndex = selected_index;
                    
                    if (parameters.Length > 1)
                    switch (parameters[1])
                    {
                        case "doubleclick":
                            // Performs the same suspended expand as a real double-click, so the
                            // table repaints once.
                            this.UISuspendLayout = true;
                            this.ExpandSelectedItem();
                            this.UISuspendLayout = false;
                            break;
                    }
                }
            }
            base.RaiseRemoteAccessMethod(args);
        }

        // Implement IDisposable
        public override void Dispose()
        {
            // After the base is disposed, event hooks, brushes, formats, the bitmap, GDI handles
            // and the timer are released in turn.
            base.Dispose();

            // unregister all event hooks
            UnRegisterEvents();

            // dispose drawing resources
            if (m_offScreen != null)
            {
                m_offScreen.Dispose();
                m_offScreen = null;
            }

            if (m_headerTextFormat != null)
            {
                m_headerTextFormat.Dispose();
                m_headerTextFormat = null;
            }
            if (m_itemTextFormat != null)
            {
                m_itemTextFormat.Dispose();
                m_itemTextFormat = null;
            }
            if (m_headerTextColor != null)
            {
                m_headerTextColor.Dispose();
                m_headerTextColor = null;
            }
            if (m_itemTextColor != null)
            {
                m_itemTextColor.Dispose();
                m_itemTextColor = null;
            }

            // Handles are zeroed after release so a later call works on empty handles.
            NativeMethods.DeleteObject(m_hPen);
            m_hPen = IntPtr.Zero;

            NativeMethods.DeleteObject(m_hOldPen);
            m_hOldPen = IntPtr.Zero;

            Win32.ReleaseDC(m_hWndCanvas, m_hDC);
            m_hDC = IntPtr.Zero;
            m_hWndCanvas = IntPtr.Zero;

            if (updateSliderTimer != null)
            {
                // The tick handler is detached before disposal so no further ticks reach this
                // control.
                updateSliderTimer.Tick -= new EventHandler(updateSliderTimer_Tick);
                updateSliderTimer.Dispose();
                updateSliderTimer = null;
            }


        }

        protected override void UIBaseDisposing()
        {
            // Base disposal is routed to this Dispose so every resource above is freed.
            this.Dispose();
        }

        // Column information
        private System.Collections.Generic.List<Column> m_columns;

        // Offscreen bitmap
        private System.Drawing.Bitmap m_offScreen = null;

        #region Column default width
        private List<int> DefaultHeaderWidth;
        #endregion


    }

    /// <summary>
    /// Plain label and width pair. Width is not clamped here, so the table code enforces the
    /// minimum.
    /// </summary>
    public class Column
    {
        private string m_label;
        private int m_width;

        public string Label { get => m_label; set => m_label = value; }
        public int Width { get => m_width; set => m_width = value; }
    }
}
