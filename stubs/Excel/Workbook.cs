// Stand-in for the workbook classes of the ComponentPro.Excel library (in no part): WorkbookManager, its workbook
// collection, Workbook, WorksheetCollection, named styles and custom document properties, as the samples call them.
// The cells live in an NPOI workbook (the "live" one, read by the callers); each change is also kept as a step, and
// SaveAs plays the steps again on a fresh NPOI workbook of the format asked (.xls: HSSF, .xlsx: XSSF), then writes
// the objects placed on the sheets (pivot tables, charts, pictures, links, controls, properties).
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Excel.Util;
using ComponentPro.Licensing.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ComponentPro.Excel
{
    public class WorkbookManager
    {
        private readonly WorkbookCollection _workbooks = new WorkbookCollection();

        public WorkbookManager()
        {
            LicenseManager.CheckLicense("Excel");
        }

        public WorkbookCollection Workbooks { get { return _workbooks; } }
    }

    public class WorkbookCollection
    {
        /// <summary>A new workbook with three empty sheets, Sheet1 to Sheet3.</summary>
        public Workbook Add()
        {
            var workbook = new Workbook(null);
            for (int i = 1; i <= 3; i++)
            {
                string name = "Sheet" + i;
                workbook.Do(wb => wb.CreateSheet(name));
            }
            return workbook;
        }

        /// <summary>Opens a .xls or .xlsx file; the format is read from the file's content.</summary>
        public Workbook Open(string fileName)
        {
            return new Workbook(File.ReadAllBytes(Workbook.LocalPath(fileName)));
        }

        /// <summary>As <see cref="Open(string)"/>: the file's content, not the format named, decides how it is read.</summary>
        public Workbook Open(string fileName, LoadFormat format)
        {
            return Open(fileName);
        }
    }

    public class Workbook
    {
        private readonly byte[] _source;
        private readonly List<Action<IWorkbook>> _steps = new List<Action<IWorkbook>>();
        private readonly Dictionary<ISheet, Worksheet> _sheets = new Dictionary<ISheet, Worksheet>();
        internal readonly List<Action<IWorkbook>> Finishers = new List<Action<IWorkbook>>();
        private readonly WorksheetCollection _worksheets;
        private readonly PivotCacheCollection _pivotCaches;
        private readonly ChartCollection _charts;
        private readonly StyleCollection _styles = new StyleCollection();
        private readonly CustomDocumentPropertyCollection _properties = new CustomDocumentPropertyCollection();

        internal Workbook(byte[] source)
        {
            _source = source;
            Live = source == null ? new XSSFWorkbook() : WorkbookFactory.Create(new MemoryStream(source));
            Version = Live is HSSFWorkbook ? ExcelVersion.Excel97To2003 : ExcelVersion.Excel2007;
            _worksheets = new WorksheetCollection(this);
            _pivotCaches = new PivotCacheCollection();
            _charts = new ChartCollection(this);
        }

        internal IWorkbook Live { get; private set; }

        /// <summary>The name of the file being written (charts name their pivot table's file).</summary>
        internal string SavingAs { get; private set; }

        /// <summary>Applies a change to the live workbook and keeps it for the workbooks SaveAs writes.</summary>
        internal void Do(Action<IWorkbook> step)
        {
            step(Live);
            _steps.Add(step);
        }

        internal Worksheet Wrap(ISheet sheet)
        {
            Worksheet worksheet;
            if (!_sheets.TryGetValue(sheet, out worksheet))
            {
                worksheet = new Worksheet(this, sheet);
                _sheets[sheet] = worksheet;
            }
            return worksheet;
        }

        /// <summary>A Windows path of the samples (backslashes) as this system reads it.</summary>
        internal static string LocalPath(string path)
        {
            if (path != null && Path.DirectorySeparatorChar == '/')
            {
                return path.Replace('\\', '/');
            }
            return path;
        }

        public WorksheetCollection Worksheets { get { return _worksheets; } }
        public PivotCacheCollection PivotCaches { get { return _pivotCaches; } }
        public ChartCollection Charts { get { return _charts; } }
        public StyleCollection Styles { get { return _styles; } }
        public CustomDocumentPropertyCollection CustomDocumentProperties { get { return _properties; } }

        /// <summary>The format the workbook is meant for; SaveAs with no version uses the file's extension.</summary>
        public ExcelVersion Version { get; set; }

        private bool _displayWorkbookTabs = true;

        public bool DisplayWorkbookTabs
        {
            get { return _displayWorkbookTabs; }
            set
            {
                _displayWorkbookTabs = value;
                Do(wb => SetTabsShown(wb, value));
            }
        }

        private static void SetTabsShown(IWorkbook wb, bool shown)
        {
            var xssf = wb as XSSFWorkbook;
            if (xssf != null)
            {
                var views = xssf.GetCTWorkbook().bookViews;
                if (views != null && views.workbookView.Count > 0) views.workbookView[0].showSheetTabs = shown;
            }
            else
            {
                ((HSSFWorkbook)wb).InternalWorkbook.WindowOne.DisplayTabs = shown;
            }
        }

        public IFont CreateFont()
        {
            return new Font(null);
        }

        public void SaveAs(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            SaveAs(fileName, extension == ".xls" ? ExcelVersion.Excel97To2003 : extension == ".xlsx" ? (Version == ExcelVersion.Excel97To2003 ? ExcelVersion.Excel2007 : Version) : Version);
        }

        public void SaveAs(string fileName, ExcelVersion version)
        {
            SavingAs = Path.GetFileName(LocalPath(fileName));
            IWorkbook target = Replay(version == ExcelVersion.Excel97To2003);
            foreach (var finish in Finishers)
            {
                finish(target);
            }
            _properties.Write(target);
            using (var stream = File.Create(LocalPath(fileName)))
            {
                target.Write(stream, false);
            }
            if (target is XSSFWorkbook)
            {
                PackageFixes.Apply(LocalPath(fileName));
            }
        }

        /// <summary>A fresh workbook of the format asked, with every change made so far.</summary>
        private IWorkbook Replay(bool binary)
        {
            IWorkbook target;
            if (_source == null)
            {
                target = binary ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            }
            else
            {
                target = WorkbookFactory.Create(new MemoryStream(_source));
                if ((target is HSSFWorkbook) != binary)
                {
                    target = CellCopier.Convert(target, binary);
                }
            }
            foreach (var step in _steps)
            {
                step(target);
            }
            return target;
        }

        public void Close()
        {
        }
    }

    public class WorksheetCollection
    {
        private readonly Workbook _book;

        internal WorksheetCollection(Workbook book)
        {
            _book = book;
        }

        public Worksheet this[int index] { get { return _book.Wrap(_book.Live.GetSheetAt(index)); } }

        public int Count { get { return _book.Live.NumberOfSheets; } }

        public void Remove(int index)
        {
            _book.Do(wb => wb.RemoveSheetAt(index));
        }

        /// <summary>Adds a copy of the sheet at <paramref name="index"/> after the last sheet.</summary>
        public Worksheet AddCopy(int index)
        {
            _book.Do(wb => wb.CloneSheet(index));
            return this[Count - 1];
        }
    }

    public class StyleCollection
    {
        private readonly Dictionary<string, CellStyle> _styles = new Dictionary<string, CellStyle>();

        /// <summary>A named style; a range takes its settings when its CellStyleName is set to the name.</summary>
        public IStyle Add(string name)
        {
            var style = new CellStyle(null);
            _styles[name] = style;
            return style;
        }

        internal IStyle this[string name] { get { return _styles[name]; } }
    }

    public class DocumentProperty
    {
        public DocumentProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        internal string Name { get; private set; }
        internal object Value { get; set; }
    }

    public class CustomDocumentPropertyCollection
    {
        private readonly List<DocumentProperty> _items = new List<DocumentProperty>();

        public void Add(DocumentProperty property)
        {
            _items.Add(property);
        }

        internal void Write(IWorkbook wb)
        {
            if (_items.Count == 0) return;
            var xssf = wb as XSSFWorkbook;
            if (xssf != null)
            {
                foreach (var p in _items) xssf.GetProperties().CustomProperties.AddProperty(p.Name, Convert.ToString(p.Value));
                return;
            }
            var hssf = (HSSFWorkbook)wb;
            if (hssf.DocumentSummaryInformation == null) hssf.CreateInformationProperties();
            var custom = hssf.DocumentSummaryInformation.CustomProperties ?? new NPOI.HPSF.CustomProperties();
            foreach (var p in _items) custom.Put(p.Name, Convert.ToString(p.Value));
            hssf.DocumentSummaryInformation.CustomProperties = custom;
        }
    }
}

namespace ComponentPro.Excel.Util
{
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    /// <summary>
    /// Copies an opened workbook into the other format: sheet names, cell values and formulas, the cells' styles
    /// (font, fill, borders, alignment, number format), merged cells, column widths and row heights (the plainest part
    /// of a conversion: the objects on the sheets are not carried).
    /// </summary>
    internal static class CellCopier
    {
        internal static IWorkbook Convert(IWorkbook source, bool binary)
        {
            IWorkbook target = binary ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var styles = new Dictionary<short, ICellStyle>();
            for (int s = 0; s < source.NumberOfSheets; s++)
            {
                ISheet from = source.GetSheetAt(s);
                ISheet to = target.CreateSheet(from.SheetName);
                for (int r = from.FirstRowNum; r <= from.LastRowNum; r++)
                {
                    IRow row = from.GetRow(r);
                    if (row == null) continue;
                    IRow newRow = to.CreateRow(r);
                    if (row.IsFormatted || row.Height != from.DefaultRowHeight) newRow.Height = row.Height;
                    foreach (ICell cell in row)
                    {
                        ICell copy = newRow.CreateCell(cell.ColumnIndex);
                        copy.CellStyle = Style(source, target, cell.CellStyle, styles);
                        switch (cell.CellType)
                        {
                            case CellType.Numeric: copy.SetCellValue(cell.NumericCellValue); break;
                            case CellType.Boolean: copy.SetCellValue(cell.BooleanCellValue); break;
                            case CellType.Formula: copy.SetCellFormula(cell.CellFormula); break;
                            case CellType.String: copy.SetCellValue(cell.StringCellValue); break;
                        }
                    }
                }
                for (int m = 0; m < from.NumMergedRegions; m++) to.AddMergedRegion(from.GetMergedRegion(m));
                for (int c = 0; c <= 255; c++)
                {
                    if (from.GetColumnWidth(c) != from.DefaultColumnWidth * 256) to.SetColumnWidth(c, from.GetColumnWidth(c));
                }
            }
            return target;
        }

        private static ICellStyle Style(IWorkbook source, IWorkbook target, ICellStyle style, Dictionary<short, ICellStyle> styles)
        {
            ICellStyle copy;
            if (styles.TryGetValue(style.Index, out copy)) return copy;
            copy = target.CreateCellStyle();
            copy.Alignment = style.Alignment;
            copy.VerticalAlignment = style.VerticalAlignment;
            copy.WrapText = style.WrapText;
            copy.Rotation = style.Rotation;
            copy.BorderTop = style.BorderTop;
            copy.BorderBottom = style.BorderBottom;
            copy.BorderLeft = style.BorderLeft;
            copy.BorderRight = style.BorderRight;
            copy.FillPattern = style.FillPattern;
            copy.FillForegroundColor = style.FillForegroundColor;
            copy.DataFormat = target.CreateDataFormat().GetFormat(style.GetDataFormatString());
            IFont font = style.GetFont(source);
            IFont newFont = target.CreateFont();
            newFont.FontName = font.FontName;
            newFont.FontHeightInPoints = font.FontHeightInPoints;
            newFont.IsBold = font.IsBold;
            newFont.IsItalic = font.IsItalic;
            newFont.Color = font.Color;
            copy.SetFont(newFont);
            styles[style.Index] = copy;
            return copy;
        }
    }

    /// <summary>
    /// Mends two slips of NPOI's writer in a written .xlsx: a pivot cache definition gets an attribute the format
    /// has not (tupleCache1), and a bar chart's overlap is written before its series, where the format wants it after.
    /// </summary>
    internal static class PackageFixes
    {
        private static readonly System.Text.RegularExpressions.Regex TupleCache = new System.Text.RegularExpressions.Regex(" tupleCache1=\"[^\"]*\"");
        private static readonly System.Text.RegularExpressions.Regex Overlap = new System.Text.RegularExpressions.Regex("(<c:overlap val=\"-?\\d+\"/>)(.*?)(<c:axId )");

        internal static void Apply(string fileName)
        {
            using (var zip = System.IO.Compression.ZipFile.Open(fileName, System.IO.Compression.ZipArchiveMode.Update))
            {
                foreach (var entry in new List<System.IO.Compression.ZipArchiveEntry>(zip.Entries))
                {
                    bool pivot = entry.FullName.StartsWith("xl/pivotCache/pivotCacheDefinition", StringComparison.Ordinal);
                    bool chart = entry.FullName.StartsWith("xl/charts/chart", StringComparison.Ordinal);
                    if (!pivot && !chart) continue;
                    string text;
                    using (var reader = new StreamReader(entry.Open())) text = reader.ReadToEnd();
                    string mended = pivot ? TupleCache.Replace(text, "") : Overlap.Replace(text, "$2$1$3");
                    if (mended == text) continue;
                    using (var stream = entry.Open())
                    {
                        stream.SetLength(0);
                        byte[] bytes = new System.Text.UTF8Encoding(false).GetBytes(mended);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }
    }
}
