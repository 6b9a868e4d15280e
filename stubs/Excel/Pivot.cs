// Stand-in for the pivot table and chart classes of the ComponentPro.Excel library (in no part): PivotCache,
// PivotTable with its fields and data fields, IChart/Chart, as the samples call them. On save the table's report is
// computed from the source cells (row fields grouped in the order they were put on the row axis, the data field
// summed) and written into the cells at its place, as the format keeps a pivot table's shown values; a .xlsx also
// gets NPOI's pivot table definition over the source. A chart is a sheet of its own holding a column chart of the
// table's report (NPOI's charts; a .xlsx only): categories are the outer row field's items, one series for each
// item of the inner one, stacked for PivotColumnStacked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ComponentPro.Excel.PivotTables;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace ComponentPro.Excel
{
    public class PivotCache
    {
        internal PivotCache(Range source)
        {
            Source = source;
        }

        internal Range Source { get; set; }
    }

    public class PivotCacheCollection
    {
        public PivotCache Add(IRange source)
        {
            return new PivotCache((Range)source);
        }
    }

    public class PivotField
    {
        private readonly PivotTable _table;
        private PivotAxisTypes _axis;

        internal PivotField(PivotTable table, int index, string name)
        {
            _table = table;
            Index = index;
            Name = name;
        }

        /// <summary>The field's column in the source, from 0.</summary>
        internal int Index { get; private set; }
        internal string Name { get; private set; }

        /// <summary>A field put on the row axis groups inside the row fields put there before it.</summary>
        public PivotAxisTypes Axis
        {
            get { return _axis; }
            set
            {
                _axis = value;
                _table.RowFields.Remove(this);
                if (value == PivotAxisTypes.Row) _table.RowFields.Add(this);
            }
        }
    }

    public class PivotDataField
    {
        internal PivotDataField(PivotField field, string name, PivotSubtotalTypes subtotal)
        {
            Field = field;
            Name = name;
            Subtotal = subtotal;
        }

        internal PivotField Field { get; private set; }
        internal string Name { get; private set; }
        internal PivotSubtotalTypes Subtotal { get; private set; }
    }

    public class PivotDataFieldCollection
    {
        private readonly List<PivotDataField> _items = new List<PivotDataField>();

        public PivotDataField Add(PivotField field, string name, PivotSubtotalTypes subtotal)
        {
            var dataField = new PivotDataField(field, name, subtotal);
            _items.Add(dataField);
            return dataField;
        }

        internal int Count { get { return _items.Count; } }
        internal PivotDataField this[int index] { get { return _items[index]; } }
    }

    public class PivotTable
    {
        private readonly Worksheet _sheet;
        private readonly List<PivotField> _fields = new List<PivotField>();
        internal readonly List<PivotField> RowFields = new List<PivotField>();

        internal PivotTable(Worksheet sheet, string name, Range location, PivotCache cache)
        {
            _sheet = sheet;
            Name = name;
            Location = location;
            Cache = cache;
            Range source = cache.Source;
            for (int c = source.FirstColumn; c <= source.LastColumn; c++)
            {
                _fields.Add(new PivotField(this, c - source.FirstColumn, source.Worksheet[source.FirstRow, c].Value));
            }
            DataFields = new PivotDataFieldCollection();
        }

        internal string Name { get; private set; }
        internal Range Location { get; set; }
        internal PivotCache Cache { get; private set; }
        internal Worksheet Worksheet { get { return _sheet; } }

        public IList<PivotField> Fields { get { return _fields; } }
        public PivotDataFieldCollection DataFields { get; private set; }

        /// <summary>The report of the table over the cells of <paramref name="wb"/> (the workbook being written).</summary>
        internal PivotReport Report(IWorkbook wb)
        {
            Range source = Cache.Source;
            ISheet sheet = wb.GetSheetAt(source.Worksheet.Index);
            return PivotReport.Build(sheet, source, RowFields.Select(f => f.Index).ToList(),
                DataFields.Count > 0 ? DataFields[0] : null);
        }

        internal void Write(IWorkbook wb)
        {
            ISheet sheet = wb.GetSheetAt(_sheet.Index);
            PivotReport report = Report(wb);
            report.WriteCells(sheet, Location.FirstRow, Location.FirstColumn);
            var xssf = sheet as XSSFSheet;
            if (xssf == null) return;
            Range source = Cache.Source;
            var area = new AreaReference(new CellReference(source.FirstRow - 1, source.FirstColumn - 1),
                new CellReference(source.LastRow - 1, source.LastColumn - 1), NPOI.SS.SpreadsheetVersion.EXCEL2007);
            XSSFPivotTable table = xssf.CreatePivotTable(area, new CellReference(Location.FirstRow - 1, Location.FirstColumn - 1),
                wb.GetSheetAt(source.Worksheet.Index));
            table.GetCTPivotTableDefinition().name = Name;
            foreach (PivotField field in RowFields) table.AddRowLabel(field.Index);
            for (int i = 0; i < DataFields.Count; i++)
            {
                table.AddColumnLabel(PivotReport.Function(DataFields[i].Subtotal), DataFields[i].Field.Index, DataFields[i].Name);
            }
        }
    }

    public class PivotTableCollection
    {
        private readonly Worksheet _sheet;
        private readonly List<PivotTable> _items = new List<PivotTable>();

        internal PivotTableCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>A pivot table named <paramref name="name"/> whose report starts at <paramref name="location"/>.</summary>
        public PivotTable Add(string name, IRange location, PivotCache cache)
        {
            var table = new PivotTable(_sheet, name, (Range)location, cache);
            _items.Add(table);
            _sheet.Book.Finishers.Add(table.Write);
            return table;
        }

        /// <summary>Rows or columns inserted before <paramref name="at"/> move the tables and their sources.</summary>
        internal void Shift(int at, int count, bool rows)
        {
            foreach (PivotTable table in _items)
            {
                table.Location = Moved(table.Location, at, count, rows);
                if (table.Cache.Source.Worksheet == _sheet) table.Cache.Source = Moved(table.Cache.Source, at, count, rows);
            }
        }

        private static Range Moved(Range range, int at, int count, bool rows)
        {
            if (rows)
            {
                return range.FirstRow >= at
                    ? new Range(range.Worksheet, range.FirstRow + count, range.FirstColumn, range.LastRow + count, range.LastColumn)
                    : range;
            }
            return range.FirstColumn >= at
                ? new Range(range.Worksheet, range.FirstRow, range.FirstColumn + count, range.LastRow, range.LastColumn + count)
                : range;
        }
    }

    public interface IChart
    {
        string Name { get; set; }
        PivotTable PivotSource { get; set; }
        ChartType PivotChartType { get; set; }
        void Activate();
    }

    public class ChartCollection
    {
        private readonly Workbook _book;
        private readonly List<Charts.Chart> _items = new List<Charts.Chart>();

        internal ChartCollection(Workbook book)
        {
            _book = book;
        }

        /// <summary>A chart on a sheet of its own, added after the last sheet when the workbook is saved.</summary>
        public Charts.Chart Add()
        {
            var chart = new Charts.Chart(_book, "Chart" + (_items.Count + 1));
            _items.Add(chart);
            _book.Finishers.Add(chart.Write);
            return chart;
        }
    }
}

namespace ComponentPro.Excel.Charts
{
    using NPOI.OpenXmlFormats.Dml.Chart;
    using NPOI.SS.UserModel.Charts;

    public class Chart : IChart
    {
        private readonly Workbook _book;
        private bool _active;

        internal Chart(Workbook book, string name)
        {
            _book = book;
            Name = name;
        }

        public string Name { get; set; }
        public PivotTable PivotSource { get; set; }
        public ChartType PivotChartType { get; set; }

        /// <summary>The chart's sheet is the one shown when the file opens.</summary>
        public void Activate()
        {
            _active = true;
        }

        internal void Write(IWorkbook wb)
        {
            var xssf = wb as XSSFWorkbook;
            if (xssf == null || PivotSource == null) return;
            var sheet = (XSSFSheet)xssf.CreateSheet(Name);
            PivotReport report = PivotSource.Report(wb);
            var drawing = (XSSFDrawing)sheet.CreateDrawingPatriarch();
            var chart = (XSSFChart)drawing.CreateChart(drawing.CreateAnchor(0, 0, 0, 0, 0, 0, 12, 28));
            chart.SetTitle(PivotSource.DataFields.Count > 0 ? PivotSource.DataFields[0].Name : Name);
            chart.GetOrCreateLegend().Position = LegendPosition.Right;
            IChartAxis categories = chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom);
            IValueAxis values = chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left);
            values.Crosses = AxisCrosses.AutoZero;
            IBarChartData<string, double> data = chart.ChartDataFactory.CreateBarChartData<string, double>();
            string[] outer = report.OuterItems();
            IChartDataSource<string> categoryData = DataSources.FromArray(outer);
            foreach (string inner in report.InnerItems())
            {
                double[] sums = outer.Select(o => report.Sum(o, inner) ?? 0).ToArray();
                data.AddSeries(categoryData, DataSources.FromArray(sums)).SetTitle(inner);
            }
            chart.Plot(data, categories, values);
            CT_BarChart bar = chart.GetCTChart().plotArea.barChart[0];
            bar.barDir.val = ST_BarDir.col;
            bool stacked = PivotChartType == ChartType.PivotColumnStacked || PivotChartType == ChartType.ColumnStacked;
            bar.grouping.val = stacked ? ST_BarGrouping.stacked : ST_BarGrouping.clustered;
            if (stacked) bar.overlap = new CT_Overlap { val = 100 };
            // The chart names the pivot table it plots, as "[file]sheet!table".
            chart.GetCTChartSpace().pivotSource = new CT_PivotSource
            {
                name = "[" + _book.SavingAs + "]" + PivotSource.Worksheet.Name + "!" + PivotSource.Name,
                fmtId = new CT_UnsignedInt { val = 0 }
            };
            if (_active)
            {
                int index = wb.GetSheetIndex(sheet);
                wb.SetActiveSheet(index);
                wb.SetSelectedTab(index);
            }
        }
    }
}

namespace ComponentPro.Excel.PivotTables
{
    /// <summary>
    /// A pivot table's report: the source's data rows grouped by the row fields (items in ascending order, empty
    /// items as "(blank)"), the data field's column summed (or counted, averaged ...) for each group.
    /// </summary>
    internal class PivotReport
    {
        private readonly List<string[]> _keys = new List<string[]>();
        private readonly List<double?> _values = new List<double?>();
        private string _dataName;
        private PivotSubtotalTypes _subtotal;
        private int _levels;

        internal static DataConsolidateFunction Function(PivotSubtotalTypes subtotal)
        {
            switch (subtotal)
            {
                case PivotSubtotalTypes.Count: return DataConsolidateFunction.COUNT;
                case PivotSubtotalTypes.Average: return DataConsolidateFunction.AVERAGE;
                case PivotSubtotalTypes.Max: return DataConsolidateFunction.MAX;
                case PivotSubtotalTypes.Min: return DataConsolidateFunction.MIN;
                default: return DataConsolidateFunction.SUM;
            }
        }

        internal static PivotReport Build(ISheet sheet, Range source, List<int> rowFields, PivotDataField dataField)
        {
            var report = new PivotReport { _levels = rowFields.Count, _dataName = dataField == null ? null : dataField.Name };
            report._subtotal = dataField == null ? PivotSubtotalTypes.Sum : dataField.Subtotal;
            for (int r = source.FirstRow + 1; r <= source.LastRow; r++)
            {
                IRow row = sheet.GetRow(r - 1);
                report._keys.Add(rowFields.Select(f => Text(row == null ? null : row.GetCell(source.FirstColumn - 1 + f))).ToArray());
                ICell cell = row == null || dataField == null ? null : row.GetCell(source.FirstColumn - 1 + dataField.Field.Index);
                report._values.Add(cell != null && cell.CellType == CellType.Numeric ? cell.NumericCellValue : (double?)null);
            }
            return report;
        }

        private static string Text(ICell cell)
        {
            if (cell == null || cell.CellType == CellType.Blank) return "(blank)";
            if (cell.CellType == CellType.Numeric) return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
            string text = cell.ToString();
            return text.Length == 0 ? "(blank)" : text;
        }

        private static IEnumerable<string> Ordered(IEnumerable<string> items)
        {
            return items.Distinct().OrderBy(i => i == "(blank)" ? 1 : 0).ThenBy(i => i, StringComparer.OrdinalIgnoreCase);
        }

        private double? Aggregate(Func<string[], bool> match)
        {
            var values = new List<double>();
            int count = 0;
            for (int i = 0; i < _keys.Count; i++)
            {
                if (!match(_keys[i])) continue;
                count++;
                if (_values[i].HasValue) values.Add(_values[i].Value);
            }
            switch (_subtotal)
            {
                case PivotSubtotalTypes.Count: return count;
                case PivotSubtotalTypes.Average: return values.Count == 0 ? (double?)null : values.Average();
                case PivotSubtotalTypes.Max: return values.Count == 0 ? (double?)null : values.Max();
                case PivotSubtotalTypes.Min: return values.Count == 0 ? (double?)null : values.Min();
                default: return values.Count == 0 ? (double?)null : values.Sum();
            }
        }

        internal string[] OuterItems()
        {
            return _levels == 0 ? new[] { "Total" } : Ordered(_keys.Select(k => k[0])).ToArray();
        }

        internal string[] InnerItems()
        {
            return _levels < 2 ? new[] { _dataName ?? "Total" } : Ordered(_keys.Select(k => k[1])).ToArray();
        }

        /// <summary>The value for an outer item and an inner one (the inner is ignored with one row field).</summary>
        internal double? Sum(string outer, string inner)
        {
            return Aggregate(k => (_levels == 0 || k[0] == outer) && (_levels < 2 || k[1] == inner));
        }

        /// <summary>Writes the report in the compact layout: a heading row, each item with its value (inner items
        /// under their outer item), then the grand total.</summary>
        internal void WriteCells(ISheet sheet, int row, int column)
        {
            Worksheet.Cell(sheet, row, column).SetCellValue("Row Labels");
            if (_dataName != null) Worksheet.Cell(sheet, row, column + 1).SetCellValue(_dataName);
            row++;
            row = WriteLevel(sheet, row, column, new string[0]);
            Worksheet.Cell(sheet, row, column).SetCellValue("Grand Total");
            SetValue(Worksheet.Cell(sheet, row, column + 1), Aggregate(k => true));
        }

        private int WriteLevel(ISheet sheet, int row, int column, string[] prefix)
        {
            if (prefix.Length >= _levels) return row;
            var items = Ordered(_keys.Where(k => Starts(k, prefix)).Select(k => k[prefix.Length]));
            foreach (string item in items)
            {
                string[] key = prefix.Concat(new[] { item }).ToArray();
                Worksheet.Cell(sheet, row, column).SetCellValue(item);
                SetValue(Worksheet.Cell(sheet, row, column + 1), Aggregate(k => Starts(k, key)));
                row = WriteLevel(sheet, row + 1, column, key);
            }
            return row;
        }

        private static bool Starts(string[] key, string[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++) if (key[i] != prefix[i]) return false;
            return true;
        }

        private static void SetValue(ICell cell, double? value)
        {
            if (value.HasValue) cell.SetCellValue(value.Value);
        }
    }
}
