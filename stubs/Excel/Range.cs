// Stand-in for the cell range and style classes of the ComponentPro.Excel library (in no part): IRange/Range (values,
// text, numbers, formulas, number formats, merging, comments, rich text, freezing, grouping), IStyle/CellStyle,
// IFont, the interior and its gradient. Each change goes to the NPOI cells of the range (see Workbook.cs).
using System;
using System.Drawing;
using System.Globalization;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace ComponentPro.Excel
{
    public interface IRange
    {
        string Value { get; set; }
        string Text { get; set; }
        double Number { get; set; }
        string Formula { get; set; }
        string NumberFormat { get; set; }
        IStyle CellStyle { get; }
        string CellStyleName { get; set; }
        RichText RichText { get; }
        Comment Comment { get; }
        string AddressLocal { get; }
        void Merge();
        void UnMerge();
        Comment AddComment();
        void FreezePanes();
        void Group(ExcelGroupBy groupBy);
        void Ungroup(ExcelGroupBy groupBy);
    }

    public class Range : IRange
    {
        private readonly Worksheet _sheet;

        internal Range(Worksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            _sheet = sheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal Worksheet Worksheet { get { return _sheet; } }
        internal int FirstRow { get; private set; }
        internal int FirstColumn { get; private set; }
        internal int LastRow { get; private set; }
        internal int LastColumn { get; private set; }

        internal CellRangeAddress Address { get { return new CellRangeAddress(FirstRow - 1, LastRow - 1, FirstColumn - 1, LastColumn - 1); } }

        private ICell LiveCell { get { return Worksheet.Cell(_sheet.Sheet, FirstRow, FirstColumn); } }

        private void DoFirst(Action<ICell> step)
        {
            int row = FirstRow, column = FirstColumn;
            _sheet.Do(s => step(Worksheet.Cell(s, row, column)));
        }

        internal void DoEach(Action<ICell> step)
        {
            int r1 = FirstRow, c1 = FirstColumn, r2 = LastRow, c2 = LastColumn;
            _sheet.Do(s =>
            {
                for (int r = r1; r <= r2; r++)
                    for (int c = c1; c <= c2; c++) step(Worksheet.Cell(s, r, c));
            });
        }

        /// <summary>Changes the style of each cell of the range (each gets its own copy of its style).</summary>
        internal void ChangeStyle(Action<IWorkbook, ICellStyle> change)
        {
            DoEach(cell =>
            {
                IWorkbook wb = cell.Sheet.Workbook;
                ICellStyle style = wb.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                change(wb, style);
                cell.CellStyle = style;
            });
        }

        internal void ChangeFont(Action<NPOI.SS.UserModel.IFont> change)
        {
            ChangeStyle((wb, style) =>
            {
                NPOI.SS.UserModel.IFont old = style.GetFont(wb);
                NPOI.SS.UserModel.IFont font = wb.CreateFont();
                font.FontName = old.FontName;
                font.FontHeightInPoints = old.FontHeightInPoints;
                font.IsBold = old.IsBold;
                font.IsItalic = old.IsItalic;
                font.Color = old.Color;
                change(font);
                style.SetFont(font);
            });
        }

        internal object CellObject()
        {
            ICell cell = LiveCell;
            switch (cell.CellType)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Formula: return "=" + cell.CellFormula;
                default: return DBNull.Value;
            }
        }

        /// <summary>The first cell's value as text; set, a text that reads as a number is stored as a number.</summary>
        public string Value
        {
            get
            {
                object value = CellObject();
                return value is double ? ((double)value).ToString(CultureInfo.InvariantCulture) : value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            set
            {
                double number;
                if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) Number = number;
                else Text = value;
            }
        }

        public string Text
        {
            get { return LiveCell.CellType == CellType.String ? LiveCell.StringCellValue : Value; }
            set { DoFirst(c => c.SetCellValue(value)); }
        }

        public double Number
        {
            get { return LiveCell.NumericCellValue; }
            set { DoFirst(c => c.SetCellValue(value)); }
        }

        /// <summary>The formula, with its leading "=".</summary>
        public string Formula
        {
            get { return LiveCell.CellType == CellType.Formula ? "=" + LiveCell.CellFormula : null; }
            set { DoFirst(c => c.SetCellFormula(value.StartsWith("=") ? value.Substring(1) : value)); }
        }

        public string NumberFormat
        {
            get { return LiveCell.CellStyle.GetDataFormatString(); }
            set { ChangeStyle((wb, style) => style.DataFormat = wb.CreateDataFormat().GetFormat(value)); }
        }

        public IStyle CellStyle { get { return new CellStyle(this); } }

        private string _cellStyleName;

        /// <summary>Gives the range the settings of the workbook's named style.</summary>
        public string CellStyleName
        {
            // This property gives only the name set through this same Range object, so a range
            // taken anew from the sheet gives null. The library reports the style the cells
            // actually have.
            get { return _cellStyleName; }
            set
            {
                _cellStyleName = value;
                ((CellStyle)_sheet.Book.Styles[value]).ApplyTo(this);
            }
        }

        public RichText RichText { get { return new RichText(this, null); } }

        private Comment _comment;

        /// <summary>
        /// This property gives only a comment added through this same Range object by AddComment. A
        /// range taken anew from the sheet gives null even when its first cell has a comment,
        /// unlike the library, whose range reads the cell's own comment.
        /// </summary>
        public Comment Comment { get { return _comment; } }

        public string AddressLocal { get { return new CellReference(FirstRow - 1, FirstColumn - 1).FormatAsString(); } }

        public void Merge()
        {
            CellRangeAddress address = Address;
            _sheet.Do(s => s.AddMergedRegion(address));
        }

        public void UnMerge()
        {
            string address = Address.FormatAsString();
            _sheet.Do(s =>
            {
                for (int i = s.NumMergedRegions - 1; i >= 0; i--)
                {
                    if (s.GetMergedRegion(i).FormatAsString() == address) s.RemoveMergedRegion(i);
                }
            });
        }

        /// <summary>Adds an empty comment to the first cell; its Text or RichText fills it.</summary>
        public Comment AddComment()
        {
            _comment = new Comment(this);
            int row = FirstRow, column = FirstColumn;
            _sheet.Do(s =>
            {
                IDrawing drawing = s.DrawingPatriarch ?? s.CreateDrawingPatriarch();
                IClientAnchor anchor = s.Workbook.GetCreationHelper().CreateClientAnchor();
                anchor.Col1 = column;
                anchor.Row1 = row - 1;
                anchor.Col2 = column + 2;
                anchor.Row2 = row + 3;
                Worksheet.Cell(s, row, column).CellComment = drawing.CreateCellComment(anchor);
            });
            return _comment;
        }

        /// <summary>Freezes the rows above and the columns left of the range's first cell.</summary>
        public void FreezePanes()
        {
            int row = FirstRow, column = FirstColumn;
            _sheet.Do(s => s.CreateFreezePane(column - 1, row - 1));
        }

        public void Group(ExcelGroupBy groupBy)
        {
            int r1 = FirstRow, c1 = FirstColumn, r2 = LastRow, c2 = LastColumn;
            if (groupBy == ExcelGroupBy.ByRows) _sheet.Do(s => s.GroupRow(r1 - 1, r2 - 1));
            else _sheet.Do(s => s.GroupColumn(c1 - 1, c2 - 1));
        }

        public void Ungroup(ExcelGroupBy groupBy)
        {
            int r1 = FirstRow, c1 = FirstColumn, r2 = LastRow, c2 = LastColumn;
            if (groupBy == ExcelGroupBy.ByRows) _sheet.Do(s => s.UngroupRow(r1 - 1, r2 - 1));
            else _sheet.Do(s => s.UngroupColumn(c1 - 1, c2 - 1));
        }
    }

    /// <summary>Text with fonts on parts of it: a cell's (comment == null) or a comment's.</summary>
    public class RichText
    {
        private readonly Range _range;
        private readonly Comment _comment;

        internal RichText(Range range, Comment comment)
        {
            _range = range;
            _comment = comment;
        }

        private void Change(Func<ICell, IRichTextString, IRichTextString> change)
        {
            if (_comment == null)
            {
                _range.DoEach(c => c.SetCellValue(change(c, c.RichStringCellValue)));
            }
            else
            {
                _range.DoEach(c => c.CellComment.String = change(c, c.CellComment.String));
            }
        }

        public string Text
        {
            get { return _comment == null ? _range.Text : _comment.Text; }
            set
            {
                if (_comment != null) _comment.Keep(value);
                Change((c, old) => c.Sheet.Workbook.GetCreationHelper().CreateRichTextString(value));
            }
        }

        /// <summary>Sets the font of the characters from <paramref name="start"/> up to, not including, <paramref name="end"/>.</summary>
        public void SetFont(int start, int end, IFont font)
        {
            Change((c, old) =>
            {
                IRichTextString text = c.Sheet.Workbook.GetCreationHelper().CreateRichTextString(old.String);
                text.ApplyFont(start, end, ((Font)font).Create(c.Sheet.Workbook));
                return text;
            });
        }
    }

    public class Comment
    {
        private readonly Range _range;
        private string _text;

        internal Comment(Range range)
        {
            _range = range;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                _range.DoEach(c => c.CellComment.String = c.Sheet.Workbook.GetCreationHelper().CreateRichTextString(value));
            }
        }

        internal void Keep(string text)
        {
            _text = text;
        }

        public RichText RichText { get { return new RichText(_range, this); } }
    }

    public interface IStyle
    {
        IFont Font { get; }
        int Rotation { get; set; }
        bool WrapText { get; set; }
        ExcelStandardColor ColorIndex { get; set; }
        Interior Interior { get; }
    }

    /// <summary>
    /// A range's style (each setting goes to the range's cells) or a named style of the workbook (settings kept
    /// until a range takes them by CellStyleName).
    /// </summary>
    public class CellStyle : IStyle
    {
        private readonly Range _range;
        private readonly Font _font;
        private readonly Interior _interior;
        private int? _rotation;
        private bool? _wrapText;
        private ExcelStandardColor? _color;
        private CellLineStyle? _bottom;

        internal CellStyle(Range range)
        {
            _range = range;
            _font = new Font(range);
            _interior = new Interior(range);
        }

        public IFont Font { get { return _font; } }
        public Interior Interior { get { return _interior; } }

        internal void ApplyTo(Range range)
        {
            _font.ApplyTo(range);
            if (_rotation.HasValue) SetRotation(range, _rotation.Value);
            if (_wrapText.HasValue) SetWrap(range, _wrapText.Value);
            if (_color.HasValue) SetColor(range, _color.Value);
            if (_bottom.HasValue) SetBottom(range, _bottom.Value);
        }

        /// <summary>Text rotation in degrees, 0 to 90 up, -90 to 0 down.</summary>
        public int Rotation
        {
            // Like WrapText, ColorIndex and BottomBorderLineStyle, this getter gives only what was
            // set through this object, or a fixed default (0, false, White, None). It does not
            // read the cell's present style, so a range taken anew shows the defaults for a cell
            // that is already styled, unlike the library.
            get { return _rotation ?? 0; }
            set { _rotation = value; if (_range != null) SetRotation(_range, value); }
        }

        public bool WrapText
        {
            get { return _wrapText ?? false; }
            set { _wrapText = value; if (_range != null) SetWrap(_range, value); }
        }

        /// <summary>The cell's fill colour, from the palette.</summary>
        public ExcelStandardColor ColorIndex
        {
            get { return _color ?? ExcelStandardColor.White; }
            set { _color = value; if (_range != null) SetColor(_range, value); }
        }

        public CellLineStyle BottomBorderLineStyle
        {
            get { return _bottom ?? CellLineStyle.None; }
            set { _bottom = value; if (_range != null) SetBottom(_range, value); }
        }

        private static void SetRotation(Range range, int value) { range.ChangeStyle((wb, s) => s.Rotation = (short)value); }
        private static void SetWrap(Range range, bool value) { range.ChangeStyle((wb, s) => s.WrapText = value); }

        internal static void SetColor(Range range, ExcelStandardColor value)
        {
            range.ChangeStyle((wb, s) => { s.FillForegroundColor = (short)value; s.FillPattern = FillPattern.SolidForeground; });
        }

        private static void SetBottom(Range range, CellLineStyle value)
        {
            BorderStyle border;
            switch (value)
            {
                case CellLineStyle.Thin: border = BorderStyle.Thin; break;
                case CellLineStyle.Medium: border = BorderStyle.Medium; break;
                case CellLineStyle.Dashed: border = BorderStyle.Dashed; break;
                case CellLineStyle.Dotted: border = BorderStyle.Dotted; break;
                case CellLineStyle.Thick: border = BorderStyle.Thick; break;
                case CellLineStyle.Double: border = BorderStyle.Double; break;
                default: border = BorderStyle.None; break;
            }
            range.ChangeStyle((wb, s) => s.BorderBottom = border);
        }
    }

    public interface IFont
    {
        bool Bold { get; set; }
        bool Italic { get; set; }
        double Size { get; set; }
        ExcelStandardColor Color { get; set; }
        Color RGBColor { get; set; }
    }

    /// <summary>A range's font, or a font of its own (Workbook.CreateFont) that rich text takes.</summary>
    public class Font : IFont
    {
        private readonly Range _range;
        private bool? _bold, _italic;
        private double? _size;
        private ExcelStandardColor? _color;
        private Color? _rgb;

        internal Font(Range range)
        {
            _range = range;
        }

        private void Change(Action<NPOI.SS.UserModel.IFont> change)
        {
            if (_range != null) _range.ChangeFont(change);
        }

        /// <summary>
        /// These getters give only what was set through this object, or fixed defaults (not bold,
        /// not italic, size 11, black). They never read the cell's actual font, unlike the library,
        /// where a bold cell's range reports Bold as true.
        /// </summary>
        public bool Bold { get { return _bold ?? false; } set { _bold = value; Change(f => f.IsBold = value); } }
        public bool Italic { get { return _italic ?? false; } set { _italic = value; Change(f => f.IsItalic = value); } }
        public double Size { get { return _size ?? 11; } set { _size = value; Change(f => f.FontHeightInPoints = value); } }
        public ExcelStandardColor Color { get { return _color ?? ExcelStandardColor.Black; } set { _color = value; Change(f => f.Color = (short)value); } }

        public Color RGBColor
        {
            get { return _rgb ?? System.Drawing.Color.Black; }
            set { _rgb = value; Change(f => SetRgb(f, value)); }
        }

        private static void SetRgb(NPOI.SS.UserModel.IFont font, Color color)
        {
            var xssf = font as XSSFFont;
            if (xssf != null)
            {
                // The format's colours are ARGB (NPOI's SetColor keeps RGB only).
                var argb = new NPOI.OpenXmlFormats.Spreadsheet.CT_Color();
                argb.SetRgb(new byte[] { 255, color.R, color.G, color.B });
                xssf.GetCTFont().SetColorArray(new System.Collections.Generic.List<NPOI.OpenXmlFormats.Spreadsheet.CT_Color> { argb });
            }
            else
            {
                // The binary format has a palette: the nearest of its colours.
                short index = 8;
                int best = int.MaxValue;
                foreach (var entry in NPOI.HSSF.Util.HSSFColor.GetIndexHash())
                {
                    byte[] rgb = entry.Value.GetTriplet();
                    int distance = Math.Abs(rgb[0] - color.R) + Math.Abs(rgb[1] - color.G) + Math.Abs(rgb[2] - color.B);
                    if (distance < best) { best = distance; index = (short)entry.Key; }
                }
                font.Color = index;
            }
        }

        internal void ApplyTo(Range range)
        {
            if (_bold.HasValue) { bool v = _bold.Value; range.ChangeFont(f => f.IsBold = v); }
            if (_italic.HasValue) { bool v = _italic.Value; range.ChangeFont(f => f.IsItalic = v); }
            if (_size.HasValue) { double v = _size.Value; range.ChangeFont(f => f.FontHeightInPoints = v); }
            if (_color.HasValue) { short v = (short)_color.Value; range.ChangeFont(f => f.Color = v); }
            if (_rgb.HasValue) { Color v = _rgb.Value; range.ChangeFont(f => SetRgb(f, v)); }
        }

        /// <summary>An NPOI font of the workbook with these settings (for rich text).</summary>
        internal NPOI.SS.UserModel.IFont Create(IWorkbook wb)
        {
            NPOI.SS.UserModel.IFont font = wb.CreateFont();
            font.IsBold = Bold;
            font.IsItalic = Italic;
            font.FontHeightInPoints = Size;
            if (_color.HasValue) font.Color = (short)_color.Value;
            if (_rgb.HasValue) SetRgb(font, _rgb.Value);
            return font;
        }
    }

    public class Interior
    {
        private readonly Range _range;
        private readonly Gradient _gradient;

        internal Interior(Range range)
        {
            _range = range;
            _gradient = new Gradient(range);
        }

        /// <summary>
        /// This value is only stored and never reaches the cells, so setting it changes no fill. In
        /// the library, setting the interior's pattern changes the range's fill.
        /// </summary>
        public ExcelPattern FillPattern { get; set; }

        public Gradient Gradient { get { return _gradient; } }
    }

    /// <summary>
    /// A two-colour gradient fill, from the first colour to the second. A .xlsx gets it as the format keeps it (NPOI
    /// has no member for it: the fill is added to the styles itself); a .xls, whose format has no gradient fills,
    /// gets a solid fill of the first colour.
    /// </summary>
    public class Gradient
    {
        private readonly Range _range;
        private ShapeGradientShadingStyle _style;
        private GradientShadingVariants _variant;
        private ExcelStandardColor? _fore;
        private Color _back = Color.White;

        internal Gradient(Range range)
        {
            _range = range;
        }

        public void TwoColorGradient(ShapeGradientShadingStyle style, GradientShadingVariants variant)
        {
            _style = style;
            _variant = variant;
            Apply();
        }

        public ExcelStandardColor ForeColorIndex
        {
            // Until a colour is set, this gives White and the fill is left untouched. It does not
            // read the cell's actual fill colour as the library does.
            get { return _fore ?? ExcelStandardColor.White; }
            set { _fore = value; Apply(); }
        }

        public Color BackColor
        {
            get { return _back; }
            set { _back = value; Apply(); }
        }

        private void Apply()
        {
            // The fill is written once its first colour is given.
            if (_range == null || !_fore.HasValue) return;
            ShapeGradientShadingStyle style = _style;
            GradientShadingVariants variant = _variant;
            short fore = (short)_fore.Value;
            Color back = _back;
            _range.ChangeStyle((wb, cellStyle) =>
            {
                var xssf = wb as XSSFWorkbook;
                if (xssf == null)
                {
                    cellStyle.FillForegroundColor = fore;
                    cellStyle.FillPattern = FillPattern.SolidForeground;
                    return;
                }
                var fill = new NPOI.OpenXmlFormats.Spreadsheet.CT_Fill();
                var gradient = fill.AddNewGradientFill();
                int v = (int)variant;
                switch (style)
                {
                    case ShapeGradientShadingStyle.Horizontal: gradient.degree = 90; break;
                    case ShapeGradientShadingStyle.DiagonalUp: gradient.degree = 45; break;
                    case ShapeGradientShadingStyle.DiagonalDown: gradient.degree = 135; break;
                    case ShapeGradientShadingStyle.FromCorner:
                        // From the top left (variant 1), top right, bottom left or bottom right corner.
                        gradient.type = NPOI.OpenXmlFormats.Spreadsheet.ST_GradientType.path;
                        gradient.left = gradient.right = v % 2;
                        gradient.top = gradient.bottom = v / 2;
                        break;
                    case ShapeGradientShadingStyle.FromCenter:
                        gradient.type = NPOI.OpenXmlFormats.Spreadsheet.ST_GradientType.path;
                        gradient.left = gradient.right = gradient.top = gradient.bottom = 0.5;
                        break;
                }
                byte[] first = NPOI.HSSF.Util.HSSFColor.GetIndexHash()[fore].GetTriplet();
                var start = gradient.AddNewStop();
                start.position = 0;
                start.AddNewColor().SetRgb(new byte[] { 255, first[0], first[1], first[2] });
                var end = gradient.AddNewStop();
                end.position = 1;
                end.AddNewColor().SetRgb(new byte[] { 255, back.R, back.G, back.B });
                int id = xssf.GetStylesSource().PutFill(new NPOI.XSSF.UserModel.Extensions.XSSFCellFill(fill));
                var xf = ((XSSFCellStyle)cellStyle).GetCoreXf();
                xf.fillId = (uint)id;
                xf.applyFill = true;
            });
        }
    }
}
