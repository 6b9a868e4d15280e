using System;
using System.Collections;
using System.Data;
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
    /// <summary>
    /// Where the header of a table comes from.
    /// </summary>
    public enum PdfHeaderSource
    {
        /// <summary>
        /// One header row of the column names.
        /// </summary>
        ColumnCaptions = 0,
        /// <summary>
        /// The first <see cref="PdfSimpleTableStyle.HeaderRowCount"/> rows of the data.
        /// </summary>
        Rows = 1
    }

    /// <summary>
    /// How the cells of a row are drawn.
    /// </summary>
    public class PdfCellStyle
    {
        public PdfCellStyle()
        {
            Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            TextBrush = PdfBrushes.Black;
            BorderPen = PdfPens.Black;
        }

        public PdfCellStyle(PdfFont font, PdfBrush textBrush, PdfPen borderPen)
        {
            Font = font;
            TextBrush = textBrush;
            BorderPen = borderPen;
        }

        public PdfFont Font { get; set; }

        public PdfBrush TextBrush { get; set; }

        public PdfPen TextPen { get; set; }

        public PdfPen BorderPen { get; set; }

        public PdfBrush BackgroundBrush { get; set; }

        public PdfStringFormat StringFormat { get; set; }
    }

    public class PdfSimpleTableStyle
    {
        public PdfSimpleTableStyle()
        {
            DefaultStyle = new PdfCellStyle();
            BorderOverlapStyle = PdfBorderOverlapStyle.Overlap;
        }

        public PdfCellStyle DefaultStyle { get; set; }

        /// <summary>
        /// The style of the odd rows; without it they take the default style.
        /// </summary>
        public PdfCellStyle AlternateStyle { get; set; }

        public PdfCellStyle HeaderStyle { get; set; }

        public float CellSpacing { get; set; }

        public float CellPadding { get; set; }

        /// <summary>
        /// The pen of the table's outer border; none by default.
        /// </summary>
        public PdfPen BorderPen { get; set; }

        public PdfBorderOverlapStyle BorderOverlapStyle { get; set; }

        public bool ShowHeader { get; set; }

        /// <summary>
        /// Draws the header again at the top of each page.
        /// </summary>
        public bool RepeatHeader { get; set; }

        public PdfHeaderSource HeaderSource { get; set; }

        public int HeaderRowCount { get; set; }
    }

    public class PdfColumn
    {
        public PdfColumn()
        {
            Width = 1;
        }

        public PdfColumn(string columnName)
            : this()
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; set; }

        /// <summary>
        /// The column's share of the table width: the widths are scaled to fill the table.
        /// </summary>
        public float Width { get; set; }

        public PdfStringFormat StringFormat { get; set; }
    }

    /// <summary>
    /// The base of the collections of the PDF objects.
    /// </summary>
    public abstract class PdfCollectionBase : IEnumerable
    {
        private readonly ArrayList m_list = new ArrayList();

        protected IList List
        {
            get { return m_list; }
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public void Clear()
        {
            m_list.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    public class BeforeRowLayoutEventArgs : EventArgs
    {
        private readonly int m_rowIndex;

        internal BeforeRowLayoutEventArgs(int rowIndex, PdfCellStyle cellStyle)
        {
            m_rowIndex = rowIndex;
            CellStyle = cellStyle;
        }

        /// <summary>
        /// The row's index in the data; -1 for the header made of the column names.
        /// </summary>
        public int RowIndex
        {
            get { return m_rowIndex; }
        }

        public PdfCellStyle CellStyle { get; set; }

        /// <summary>
        /// Stops the layout of the table at this row.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Leaves the row's cells empty.
        /// </summary>
        public bool Skip { get; set; }

        /// <summary>
        /// For each column the number of columns its cell spans (0 or 1 for none).
        /// </summary>
        public int[] ColumnSpanMap { get; set; }

        public float MinimalHeight { get; set; }

        /// <summary>
        /// Draws the row's cells with the cell style's string format, not the columns'.
        /// </summary>
        public bool IgnoreColumnFormat { get; set; }
    }

    public delegate void BeforeRowLayoutEventHandler(object sender, BeforeRowLayoutEventArgs args);

    public delegate void AfterRowLayoutEventHandler(object sender, AfterRowLayoutEventArgs args);

    public delegate void BeforeCellLayoutEventHandler(object sender, BeforeCellLayoutEventArgs args);

    public delegate void AfterCellLayoutEventHandler(object sender, AfterCellLayoutEventArgs args);

    /// <summary>
    /// A table of text cells laid out over pages, from a data source (a DataTable, DataView or
    /// DataSet's first table) or from its own rows.
    /// </summary>
    public class PdfSimpleTable : PdfLayoutElement
    {
        private readonly PdfColumnCollection m_columns = new PdfColumnCollection();
        private readonly PdfRowCollection m_rows = new PdfRowCollection();
        private PdfSimpleTableStyle m_style = new PdfSimpleTableStyle();
        private object m_dataSource;

        public event BeforeRowLayoutEventHandler BeforeRowLayout;

        public event AfterRowLayoutEventHandler AfterRowLayout;

        public event BeforeCellLayoutEventHandler BeforeCellLayout;

        public event AfterCellLayoutEventHandler AfterCellLayout;

        public PdfColumnCollection Columns
        {
            get { return m_columns; }
        }

        public PdfRowCollection Rows
        {
            get { return m_rows; }
        }

        public PdfSimpleTableStyle Style
        {
            get { return m_style; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_style = value;
            }
        }

        /// <summary>
        /// The data of the table; setting it makes one column for each of its columns.
        /// </summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                DataTable table = GetTable(value);
                if (value != null && table == null)
                {
                    throw new PdfSimpleTableException("The data source must be a DataTable, DataView or DataSet.");
                }
                m_dataSource = value;
                m_columns.Clear();
                if (table != null)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        m_columns.Add(new PdfColumn(column.ColumnName));
                    }
                }
            }
        }

        private static DataTable GetTable(object source)
        {
            if (source is DataTable)
            {
                return (DataTable)source;
            }
            if (source is DataView)
            {
                return ((DataView)source).ToTable();
            }
            DataSet set = source as DataSet;
            return set != null && set.Tables.Count > 0 ? set.Tables[0] : null;
        }

        internal bool HasBeforeRowLayout
        {
            get { return BeforeRowLayout != null; }
        }

        internal bool HasAfterRowLayout
        {
            get { return AfterRowLayout != null; }
        }

        internal bool HasBeforeCellLayout
        {
            get { return BeforeCellLayout != null; }
        }

        internal bool HasAfterCellLayout
        {
            get { return AfterCellLayout != null; }
        }

        internal void OnBeforeRowLayout(BeforeRowLayoutEventArgs args)
        {
            BeforeRowLayout(this, args);
        }

        internal void OnAfterRowLayout(AfterRowLayoutEventArgs args)
        {
            AfterRowLayout(this, args);
        }

        internal void OnBeforeCellLayout(BeforeCellLayoutEventArgs args)
        {
            BeforeCellLayout(this, args);
        }

        internal void OnAfterCellLayout(AfterCellLayoutEventArgs args)
        {
            AfterCellLayout(this, args);
        }

        /// <summary>
        /// The header row made of the column names; null when the table has no columns.
        /// </summary>
        internal string[] GetHeaderRow()
        {
            if (m_columns.Count == 0)
            {
                return null;
            }
            string[] row = new string[m_columns.Count];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = m_columns[i].ColumnName;
            }
            return row;
        }

        /// <summary>
        /// The texts of the row at the index; null past the last row.
        /// </summary>
        internal string[] GetRow(ref int rowIndex)
        {
            object[] values = null;
            DataTable table = GetTable(m_dataSource);
            if (table != null)
            {
                if (rowIndex < table.Rows.Count)
                {
                    values = table.Rows[rowIndex].ItemArray;
                }
            }
            else if (rowIndex < m_rows.Count)
            {
                values = m_rows[rowIndex].Values;
            }
            if (values == null)
            {
                return null;
            }
            string[] row = new string[m_columns.Count];
            for (int i = 0; i < row.Length && i < values.Length; i++)
            {
                row[i] = values[i] == null || values[i] == DBNull.Value ? null : Convert.ToString(values[i]);
            }
            return row;
        }

        protected override PdfLayoutResult Layout(PdfLayoutInfo info)
        {
            return new PdfSimpleTableLayouter(this).Layout(info);
        }

        protected override void DrawInternal(PdfGraphics graphics)
        {
            new PdfSimpleTableLayouter(this).Layout(graphics, PointF.Empty);
        }
    }
}

namespace ComponentPro.Pdf
{
    /// <summary>The collection base as 031's forms and annotations name it (the tables name it in their namespace).</summary>
    public abstract class PdfCollectionBase : Tables.PdfCollectionBase
    {
    }
}
