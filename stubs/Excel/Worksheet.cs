// Stand-in for the worksheet classes of the ComponentPro.Excel library (in no part): IWorksheet/Worksheet with its
// cell access, rows and columns, import and export of data, find and replace, page setup and the collections of
// objects the samples place on it. Cells, rows and settings are handed to NPOI's sheet (see Workbook.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ComponentPro.Excel
{
    public interface IWorksheet
    {
        string Name { get; set; }
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        void ImportDataTable(DataTable table, bool columnHeaders, int firstRow, int firstColumn);
    }

    public class Worksheet : IWorksheet
    {
        private readonly Workbook _book;
        private readonly ISheet _sheet;
        private readonly PageSetup _pageSetup;

        internal Worksheet(Workbook book, ISheet sheet)
        {
            _book = book;
            _sheet = sheet;
            _pageSetup = new PageSetup(this);
            PivotTables = new PivotTableCollection(this);
            var controls = new FormControls(this);
            CheckBoxes = new CheckBoxCollection(controls);
            ComboBoxes = new ComboBoxCollection(controls);
            RadioButtons = new RadioButtonCollection(controls);
            TextBoxes = new TextBoxCollection(this);
            HyperLinks = new HyperLinkCollection(this);
            Pictures = new PictureCollection(this);
            OleObjects = new OleObjectCollection(this);
            AutoFilters = new AutoFilter(this);
            HorizontalPageBreaks = new PageBreakCollection(this, true);
            VerticalPageBreaks = new PageBreakCollection(this, false);
        }

        internal Workbook Book { get { return _book; } }
        internal ISheet Sheet { get { return _sheet; } }
        internal int Index { get { return _book.Live.GetSheetIndex(_sheet); } }

        /// <summary>Applies a change to this sheet now and in every workbook SaveAs writes.</summary>
        internal void Do(Action<ISheet> step)
        {
            int index = Index;
            _book.Do(wb => step(wb.GetSheetAt(index)));
        }

        /// <summary>Runs when the workbook is saved, on this sheet of the workbook written.</summary>
        internal void AtSave(Action<ISheet> finish)
        {
            _book.Finishers.Add(wb => finish(wb.GetSheetAt(Index)));
        }

        internal static ICell Cell(ISheet sheet, int row, int column)
        {
            IRow r = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            return r.GetCell(column - 1) ?? r.CreateCell(column - 1);
        }

        public string Name
        {
            get { return _sheet.SheetName; }
            set { int index = Index; _book.Do(wb => wb.SetSheetName(index, value)); }
        }

        public IRange this[string address]
        {
            get
            {
                string[] ends = address.Split(':');
                var first = new CellReference(ends[0]);
                var last = ends.Length > 1 ? new CellReference(ends[1]) : first;
                return new Range(this, first.Row + 1, first.Col + 1, last.Row + 1, last.Col + 1);
            }
        }

        public IRange this[int row, int column] { get { return new Range(this, row, column, row, column); } }

        public IRange this[int row, int column, int lastRow, int lastColumn] { get { return new Range(this, row, column, lastRow, lastColumn); } }

        /// <summary>The sheet's cells by address, as <c>sheet.Range["A1"]</c>.</summary>
        public Worksheet Range { get { return this; } }

        public PageSetup PageSetup { get { return _pageSetup; } }
        public PivotTableCollection PivotTables { get; private set; }
        public CheckBoxCollection CheckBoxes { get; private set; }
        public ComboBoxCollection ComboBoxes { get; private set; }
        public RadioButtonCollection RadioButtons { get; private set; }
        public TextBoxCollection TextBoxes { get; private set; }
        public HyperLinkCollection HyperLinks { get; private set; }
        public PictureCollection Pictures { get; private set; }
        public OleObjectCollection OleObjects { get; private set; }
        public AutoFilter AutoFilters { get; private set; }
        public PageBreakCollection HorizontalPageBreaks { get; private set; }
        public PageBreakCollection VerticalPageBreaks { get; private set; }

        public bool IsGridLinesVisible
        {
            get { return _sheet.DisplayGridlines; }
            set { Do(s => s.DisplayGridlines = value); }
        }

        public bool IsRowColumnHeadersVisible
        {
            get { return _sheet.DisplayRowColHeadings; }
            set { Do(s => s.DisplayRowColHeadings = value); }
        }

        public WorksheetVisibility Visibility
        {
            get { return _book.Live.IsSheetVeryHidden(Index) ? WorksheetVisibility.VeryHidden : _book.Live.IsSheetHidden(Index) ? WorksheetVisibility.Hidden : WorksheetVisibility.Visible; }
            set { int index = Index; _book.Do(wb => wb.SetSheetHidden(index, (SheetState)(int)value)); }
        }

        /// <summary>Moves the sheet to <paramref name="index"/>.</summary>
        public void Move(int index)
        {
            int from = Index;
            _book.Do(wb => wb.SetSheetOrder(wb.GetSheetName(from), index));
        }

        /// <summary>The default row height, in points.</summary>
        public double StandardHeight
        {
            get { return _sheet.DefaultRowHeightInPoints; }
            set { Do(s => s.DefaultRowHeightInPoints = (float)value); }
        }

        /// <summary>The default column width, in characters.</summary>
        public double StandardWidth
        {
            get { return _sheet.DefaultColumnWidth; }
            set { Do(s => s.DefaultColumnWidth = value); }
        }

        public void SetColumnWidth(int column, double width)
        {
            Do(s => s.SetColumnWidth(column - 1, (int)(width * 256)));
        }

        public void SetRowHeight(int row, double height)
        {
            Do(s => (s.GetRow(row - 1) ?? s.CreateRow(row - 1)).HeightInPoints = (float)height);
        }

        public void AutoFitColumn(int column)
        {
            Do(s => s.AutoSizeColumn(column - 1));
        }

        /// <summary>The row takes the height its texts need, each measured in its font and turned by its rotation
        /// (NPOI fits columns only); a row with no text gets the default height.</summary>
        public void AutoFitRow(int row)
        {
            Do(s =>
            {
                IRow cells = s.GetRow(row - 1) ?? s.CreateRow(row - 1);
                float height = s.DefaultRowHeightInPoints;
                using (var bitmap = new System.Drawing.Bitmap(1, 1))
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
                    foreach (ICell cell in cells)
                    {
                        if (cell.CellType != CellType.String || cell.StringCellValue.Length == 0) continue;
                        NPOI.SS.UserModel.IFont font = cell.CellStyle.GetFont(s.Workbook);
                        var style = (font.IsBold ? System.Drawing.FontStyle.Bold : 0) | (font.IsItalic ? System.Drawing.FontStyle.Italic : 0);
                        using (var measured = new System.Drawing.Font(font.FontName, (float)font.FontHeightInPoints, style, System.Drawing.GraphicsUnit.Point))
                        {
                            System.Drawing.SizeF size = graphics.MeasureString(cell.StringCellValue, measured);
                            // The format keeps a downward turn as 91-180.
                            int degrees = cell.CellStyle.Rotation > 90 ? 90 - cell.CellStyle.Rotation : cell.CellStyle.Rotation;
                            double angle = Math.Abs(degrees) * Math.PI / 180;
                            height = Math.Max(height, (float)(size.Width * Math.Sin(angle) + size.Height * Math.Cos(angle)));
                        }
                    }
                }
                cells.HeightInPoints = height;
            });
        }

        public void InsertRow(int row)
        {
            InsertRow(row, 1);
        }

        /// <summary>Inserts <paramref name="count"/> empty rows before <paramref name="row"/>.</summary>
        public void InsertRow(int row, int count)
        {
            Do(s => { if (s.LastRowNum >= row - 1) s.ShiftRows(row - 1, s.LastRowNum, count); });
            PivotTables.Shift(row, count, true);
        }

        public void InsertColumn(int column, int count)
        {
            Do(s => ShiftColumns(s, column - 1, LastColumn(s), count));
            PivotTables.Shift(column, count, false);
        }

        public void DeleteRow(int row, int count)
        {
            Do(s =>
            {
                for (int r = row - 1; r < row - 1 + count; r++)
                {
                    IRow old = s.GetRow(r);
                    if (old != null) s.RemoveRow(old);
                }
                if (s.LastRowNum >= row - 1 + count) s.ShiftRows(row - 1 + count, s.LastRowNum, -count);
            });
        }

        public void DeleteColumn(int column, int count)
        {
            Do(s =>
            {
                int last = LastColumn(s);
                for (int r = s.FirstRowNum; r <= s.LastRowNum; r++)
                {
                    IRow cells = s.GetRow(r);
                    if (cells == null) continue;
                    for (int c = column - 1; c < column - 1 + count; c++)
                    {
                        ICell cell = cells.GetCell(c);
                        if (cell != null) cells.RemoveCell(cell);
                    }
                }
                if (last >= column - 1 + count) ShiftColumns(s, column - 1 + count, last, -count);
            });
        }

        /// <summary>Moves the columns first..last by count (NPOI's own shift for .xlsx; for .xls, whose sheet has none,
        /// the cells' values, formulas and styles are moved one by one).</summary>
        private static void ShiftColumns(ISheet s, int first, int last, int count)
        {
            var xssf = s as NPOI.XSSF.UserModel.XSSFSheet;
            if (xssf != null)
            {
                xssf.ShiftColumns(first, last, count);
                return;
            }
            for (int r = s.FirstRowNum; r <= s.LastRowNum; r++)
            {
                IRow row = s.GetRow(r);
                if (row == null) continue;
                for (int i = 0; i <= last - first; i++)
                {
                    int c = count > 0 ? last - i : first + i;
                    ICell from = row.GetCell(c);
                    if (from == null) continue;
                    ICell to = row.GetCell(c + count) ?? row.CreateCell(c + count);
                    to.CellStyle = from.CellStyle;
                    switch (from.CellType)
                    {
                        case CellType.Numeric: to.SetCellValue(from.NumericCellValue); break;
                        case CellType.Boolean: to.SetCellValue(from.BooleanCellValue); break;
                        case CellType.Formula: to.SetCellFormula(from.CellFormula); break;
                        case CellType.String: to.SetCellValue(from.RichStringCellValue); break;
                    }
                    row.RemoveCell(from);
                }
            }
        }

        private static int LastColumn(ISheet s)
        {
            int last = 0;
            for (int r = s.FirstRowNum; r <= s.LastRowNum; r++)
            {
                IRow row = s.GetRow(r);
                if (row != null) last = Math.Max(last, row.LastCellNum - 1);
            }
            return last;
        }

        internal static void SetCellObject(ICell cell, object value)
        {
            if (value == null || value is DBNull) return;
            if (value is string) cell.SetCellValue((string)value);
            else if (value is bool) cell.SetCellValue((bool)value);
            else if (value is DateTime)
            {
                cell.SetCellValue((DateTime)value);
                IWorkbook wb = cell.Sheet.Workbook;
                ICellStyle style = wb.CreateCellStyle();
                style.DataFormat = wb.CreateDataFormat().GetFormat("m/d/yyyy");
                cell.CellStyle = style;
            }
            else if (value is IConvertible && !(value is char)) cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else cell.SetCellValue(value.ToString());
        }

        private void Write(int row, int column, object value)
        {
            Do(s => SetCellObject(Cell(s, row, column), value));
        }

        /// <summary>Writes the table from (<paramref name="firstRow"/>, <paramref name="firstColumn"/>), the column
        /// names first when <paramref name="columnHeaders"/> is set.</summary>
        public void ImportDataTable(DataTable table, bool columnHeaders, int firstRow, int firstColumn)
        {
            ImportDataView(table.DefaultView, columnHeaders, firstRow, firstColumn);
        }

        public void ImportDataView(DataView view, bool columnHeaders, int firstRow, int firstColumn)
        {
            int row = firstRow;
            DataColumnCollection columns = view.Table.Columns;
            if (columnHeaders)
            {
                for (int c = 0; c < columns.Count; c++) Write(row, firstColumn + c, columns[c].ColumnName);
                row++;
            }
            foreach (DataRowView item in view)
            {
                for (int c = 0; c < columns.Count; c++) Write(row, firstColumn + c, item[c]);
                row++;
            }
        }

        public void ImportDataColumn(DataColumn column, bool columnHeader, int firstRow, int firstColumn)
        {
            int row = firstRow;
            if (columnHeader) Write(row++, firstColumn, column.ColumnName);
            foreach (DataRow item in column.Table.Rows) Write(row++, firstColumn, item[column]);
        }

        public void ImportArray(object[] array, int firstRow, int firstColumn, bool isVertical)
        {
            for (int i = 0; i < array.Length; i++)
            {
                Write(isVertical ? firstRow + i : firstRow, isVertical ? firstColumn : firstColumn + i, array[i]);
            }
        }

        public void ImportArray(object[,] array, int firstRow, int firstColumn)
        {
            for (int r = 0; r < array.GetLength(0); r++)
                for (int c = 0; c < array.GetLength(1); c++) Write(firstRow + r, firstColumn + c, array[r, c]);
        }

        /// <summary>The range's cells as a table; with <see cref="ExportDataTableOptions.ColumnNames"/> the first row
        /// names the columns, otherwise they are Column1, Column2 ... and every row is data.</summary>
        public DataTable ExportDataTable(IRange range, ExportDataTableOptions options)
        {
            var r = (Range)range;
            var table = new DataTable(Name);
            int row = r.FirstRow;
            for (int c = r.FirstColumn; c <= r.LastColumn; c++)
            {
                string name = options == ExportDataTableOptions.ColumnNames ? this[row, c].Value : "Column" + (c - r.FirstColumn + 1);
                table.Columns.Add(name, typeof(object));
            }
            if (options == ExportDataTableOptions.ColumnNames) row++;
            for (; row <= r.LastRow; row++)
            {
                var values = new object[table.Columns.Count];
                for (int c = r.FirstColumn; c <= r.LastColumn; c++) values[c - r.FirstColumn] = ((Range)this[row, c]).CellObject();
                table.Rows.Add(values);
            }
            return table;
        }

        private IEnumerable<ICell> Cells()
        {
            for (int r = _sheet.FirstRowNum; r <= _sheet.LastRowNum; r++)
            {
                IRow row = _sheet.GetRow(r);
                if (row == null) continue;
                foreach (ICell cell in row) yield return cell;
            }
        }

        private IRange Find(Func<ICell, bool> match)
        {
            foreach (ICell cell in Cells())
            {
                if (match(cell)) return this[cell.RowIndex + 1, cell.ColumnIndex + 1];
            }
            return null;
        }

        private static bool IsText(ICell cell)
        {
            return cell.CellType == CellType.String;
        }

        /// <summary>The first cell, row by row, whose text, number or formula (with its "=") is the one given.</summary>
        public IRange FindFirst(object value, FindType type)
        {
            switch (type)
            {
                case FindType.Formulas:
                    return Find(c => c.CellType == CellType.Formula && "=" + c.CellFormula == (string)value);
                case FindType.Values:
                    double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    return Find(c => c.CellType == CellType.Numeric && c.NumericCellValue == number);
                default:
                    return Find(c => IsText(c) && c.StringCellValue == Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public IRange FindStringStartsWith(string value, FindType type)
        {
            return Find(c => IsText(c) && c.StringCellValue.StartsWith(value, StringComparison.Ordinal));
        }

        public IRange FindStringEndsWith(string value, FindType type)
        {
            return Find(c => IsText(c) && c.StringCellValue.EndsWith(value, StringComparison.Ordinal));
        }

        /// <summary>Replaces <paramref name="oldValue"/> in the text of every text cell.</summary>
        public void Replace(string oldValue, string newValue)
        {
            foreach (ICell cell in new List<ICell>(Cells()))
            {
                if (IsText(cell) && cell.StringCellValue.Contains(oldValue))
                {
                    this[cell.RowIndex + 1, cell.ColumnIndex + 1].Text = cell.StringCellValue.Replace(oldValue, newValue);
                }
            }
        }
    }

    public class PageSetup
    {
        private readonly Worksheet _sheet;
        /// <summary>
        /// These fields start at fixed values (no header texts, margins of 0, zoom 100, letter
        /// paper, first page 1) and the getters return only these or what was set through this
        /// object. They never read the sheet's own page setup, so a loaded workbook's settings do
        /// not show here, unlike the library.
        /// </summary>
        private string _leftHeader, _centerHeader, _rightHeader, _leftFooter, _centerFooter, _rightFooter;
        private double _left, _right, _top, _bottom;
        private int _zoom = 100, _quality, _firstPageNumber = 1;
        private bool _autoFirstPageNumber = true;
        private ExcelPaperSize _paperSize = ExcelPaperSize.PaperLetter;

        internal PageSetup(Worksheet sheet)
        {
            _sheet = sheet;
        }

        private void Do(Action<ISheet> step)
        {
            _sheet.Do(step);
        }

        /// <summary>Header and footer texts keep the format's codes (&amp;P page, &amp;D date, &amp;F file, &amp;A sheet,
        /// &amp;G picture).</summary>
        public string LeftHeader { get { return _leftHeader; } set { _leftHeader = value; Do(s => s.Header.Left = value); } }
        public string CenterHeader { get { return _centerHeader; } set { _centerHeader = value; Do(s => s.Header.Center = value); } }
        public string RightHeader { get { return _rightHeader; } set { _rightHeader = value; Do(s => s.Header.Right = value); } }
        public string LeftFooter { get { return _leftFooter; } set { _leftFooter = value; Do(s => s.Footer.Left = value); } }
        public string CenterFooter { get { return _centerFooter; } set { _centerFooter = value; Do(s => s.Footer.Center = value); } }
        public string RightFooter { get { return _rightFooter; } set { _rightFooter = value; Do(s => s.Footer.Right = value); } }

        private System.Drawing.Image _rightHeaderImage;

        /// <summary>The picture the right header's &amp;G shows. NPOI writes no header pictures: a .xlsx gets it as
        /// the format keeps it (a VML drawing of the header's pictures, shape "RH", that the sheet names as
        /// legacyDrawingHF); a .xls keeps the code alone.</summary>
        public System.Drawing.Image RightHeaderImage
        {
            // This gives only the picture set through this object, never one already in a loaded
            // workbook's header.
            get { return _rightHeaderImage; }
            set
            {
                if (_rightHeaderImage == null) _sheet.AtSave(WriteHeaderPictures);
                _rightHeaderImage = value;
            }
        }

        private void WriteHeaderPictures(ISheet sheet)
        {
            var xssf = sheet as NPOI.XSSF.UserModel.XSSFSheet;
            if (xssf == null || _rightHeaderImage == null) return;
            const string relations = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
            NPOI.OpenXml4Net.OPC.PackagePart sheetPart = xssf.GetPackagePart();
            NPOI.OpenXml4Net.OPC.OPCPackage package = sheetPart.Package;
            int number = 1;
            while (package.ContainPart(NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/drawings/vmlDrawingHF" + number + ".vml"))) number++;
            var imageName = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/media/headerImage" + number + ".png");
            byte[] png = ComponentPro.Excel.Drawing.Anchors.Png(_rightHeaderImage);
            using (var stream = package.CreatePart(imageName, "image/png").GetOutputStream()) stream.Write(png, 0, png.Length);
            var vmlName = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/drawings/vmlDrawingHF" + number + ".vml");
            var vml = package.CreatePart(vmlName, "application/vnd.openxmlformats-officedocument.vmlDrawing");
            string image = vml.AddRelationship(imageName, NPOI.OpenXml4Net.OPC.TargetMode.Internal, relations + "image").Id;
            string text = string.Format(CultureInfo.InvariantCulture,
                "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">" +
                "<o:shapelayout v:ext=\"edit\"><o:idmap v:ext=\"edit\" data=\"{0}\"/></o:shapelayout>" +
                "<v:shapetype id=\"_x0000_t75\" coordsize=\"21600,21600\" o:spt=\"75\" o:preferrelative=\"t\" path=\"m@4@5l@4@11@9@11@9@5xe\" filled=\"f\" stroked=\"f\">" +
                "<v:stroke joinstyle=\"miter\"/><v:path o:extrusionok=\"f\" gradientshapeok=\"t\" o:connecttype=\"rect\"/><o:lock v:ext=\"edit\" aspectratio=\"t\"/></v:shapetype>" +
                "<v:shape id=\"RH\" o:spid=\"_x0000_s{1}\" type=\"#_x0000_t75\" style=\"position:absolute;margin-left:0;margin-top:0;width:{2}pt;height:{3}pt;z-index:1\">" +
                "<v:imagedata o:relid=\"{4}\" o:title=\"RightHeaderImage\"/><o:lock v:ext=\"edit\" rotation=\"t\"/></v:shape></xml>",
                100 + number, 1024 * (100 + number) + 1, _rightHeaderImage.Width * 0.75, _rightHeaderImage.Height * 0.75, image);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            using (var stream = vml.GetOutputStream()) stream.Write(bytes, 0, bytes.Length);
            string drawing = sheetPart.AddRelationship(vmlName, NPOI.OpenXml4Net.OPC.TargetMode.Internal, relations + "vmlDrawing").Id;
            xssf.GetCTWorksheet().legacyDrawingHF = new NPOI.OpenXmlFormats.Spreadsheet.CT_LegacyDrawing { id = drawing };
        }

        /// <summary>Margins in inches.</summary>
        public double LeftMargin { get { return _left; } set { _left = value; Do(s => s.SetMargin(MarginType.LeftMargin, value)); } }
        public double RightMargin { get { return _right; } set { _right = value; Do(s => s.SetMargin(MarginType.RightMargin, value)); } }
        public double TopMargin { get { return _top; } set { _top = value; Do(s => s.SetMargin(MarginType.TopMargin, value)); } }
        public double BottomMargin { get { return _bottom; } set { _bottom = value; Do(s => s.SetMargin(MarginType.BottomMargin, value)); } }

        public int Zoom { get { return _zoom; } set { _zoom = value; Do(s => s.PrintSetup.Scale = (short)value); } }

        public ExcelPaperSize PaperSize { get { return _paperSize; } set { _paperSize = value; Do(s => s.PrintSetup.PaperSize = (short)value); } }

        /// <summary>Print resolution in dots per inch, both ways.</summary>
        public int PrintQuality
        {
            get { return _quality; }
            set { _quality = value; Do(s => { s.PrintSetup.HResolution = (short)value; s.PrintSetup.VResolution = (short)value; }); }
        }

        public bool AutoFirstPageNumber
        {
            get { return _autoFirstPageNumber; }
            set { _autoFirstPageNumber = value; Do(s => s.PrintSetup.UsePage = !value); }
        }

        public int FirstPageNumber
        {
            get { return _firstPageNumber; }
            set { _firstPageNumber = value; Do(s => s.PrintSetup.PageStart = (short)value); }
        }
    }
}
