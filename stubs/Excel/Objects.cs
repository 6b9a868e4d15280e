// Stand-in for the objects a sheet of the ComponentPro.Excel library holds (in no part): hyperlinks, pictures, OLE
// objects, text boxes and form controls, the autofilter and page breaks, as the samples call them. They are written
// with NPOI when the workbook is saved (form controls and a .xlsx's OLE objects by the stand-in itself, see
// FormControlShape and OleObject.Write).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace ComponentPro.Excel.Drawing
{
    /// <summary>Places a shape on the sheet: cells from (row, column), the size in pixels (64 a column, 20 a row).</summary>
    internal static class Anchors
    {
        internal static IClientAnchor At(ISheet sheet, int row, int column, int height, int width)
        {
            IClientAnchor anchor = sheet.Workbook.GetCreationHelper().CreateClientAnchor();
            anchor.Row1 = row - 1;
            anchor.Col1 = column - 1;
            anchor.Row2 = row - 1 + Math.Max(1, (height + 19) / 20);
            anchor.Col2 = column - 1 + Math.Max(1, (width + 63) / 64);
            return anchor;
        }

        internal static IDrawing Drawing(ISheet sheet)
        {
            return sheet.DrawingPatriarch ?? sheet.CreateDrawingPatriarch();
        }

        /// <summary>The image as PNG bytes (the format both file kinds take).</summary>
        internal static byte[] Png(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

}

namespace ComponentPro.Excel
{
    using ComponentPro.Excel.Drawing;

    public class HyperLink
    {
        internal HyperLink(IRange range)
        {
            Range = range;
        }

        internal IRange Range { get; private set; }
        public HyperLinkType Type { get; set; }
        public string Address { get; set; }
        public string ScreenTip { get; set; }
        public string TextToDisplay { get; set; }

        internal void Write(ISheet sheet)
        {
            var range = (Range)Range;
            ICell cell = Worksheet.Cell(sheet, range.FirstRow, range.FirstColumn);
            HyperlinkType type = Type == HyperLinkType.Document ? HyperlinkType.Document
                : Type == HyperLinkType.File || Type == HyperLinkType.Unc ? HyperlinkType.File
                : Address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? HyperlinkType.Email : HyperlinkType.Url;
            IHyperlink link = sheet.Workbook.GetCreationHelper().CreateHyperlink(type);
            link.Address = Address;
            if (link is XSSFHyperlink && ScreenTip != null) ((XSSFHyperlink)link).Tooltip = ScreenTip;
            if (TextToDisplay != null) cell.SetCellValue(TextToDisplay);
            else if (cell.CellType == CellType.Blank) cell.SetCellValue(Address);
            cell.Hyperlink = link;
        }
    }

    public class HyperLinkCollection
    {
        private readonly Worksheet _sheet;

        internal HyperLinkCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public HyperLink Add(IRange range)
        {
            var link = new HyperLink(range);
            _sheet.AtSave(link.Write);
            return link;
        }
    }

    /// <summary>A picture on the sheet; Left and Top are in pixels from the sheet's corner.</summary>
    public class BitmapShape
    {
        private readonly byte[] _png;
        private readonly int _width, _height;

        internal BitmapShape(Image image)
        {
            _png = Anchors.Png(image);
            _width = image.Width;
            _height = image.Height;
        }

        public int Left { get; set; }
        public int Top { get; set; }

        internal void Write(ISheet sheet)
        {
            int index = sheet.Workbook.AddPicture(_png, PictureType.PNG);
            IClientAnchor anchor = Anchors.At(sheet, Top / 20 + 1, Left / 64 + 1, _height, _width);
            Anchors.Drawing(sheet).CreatePicture(anchor, index);
        }
    }

    public class PictureCollection
    {
        private readonly Worksheet _sheet;

        internal PictureCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public BitmapShape AddPicture(string fileName)
        {
            using (Image image = Image.FromFile(Workbook.LocalPath(fileName)))
            {
                return AddPicture(image, Path.GetFileNameWithoutExtension(fileName), ExcelImageFormat.Png);
            }
        }

        /// <summary>A picture whose top left corner is at the cell (row, column).</summary>
        public BitmapShape AddPicture(int row, int column, string fileName)
        {
            BitmapShape shape = AddPicture(fileName);
            shape.Top = (row - 1) * 20;
            shape.Left = (column - 1) * 64;
            return shape;
        }

        /// <summary>The picture is stored as PNG whatever the format asked.</summary>
        public BitmapShape AddPicture(Image image, string name, ExcelImageFormat format)
        {
            var shape = new BitmapShape(image);
            _sheet.AtSave(shape.Write);
            return shape;
        }
    }

    /// <summary>An embedded file shown by its icon.</summary>
    public class OleObject
    {
        private readonly string _fileName;
        private readonly byte[] _data, _icon;

        internal OleObject(string fileName, byte[] data, byte[] icon)
        {
            _fileName = fileName;
            _data = data;
            _icon = icon;
        }

        public IRange Location { get; set; }

        /// <summary>The file as an OLE package shown by its icon: NPOI embeds it in a .xls; a .xlsx, where NPOI embeds
        /// none, gets it from the stand-in as the format keeps it (the package as an embedded part the sheet's
        /// oleObjects name, its icon a shape of the sheet's VML drawing). A .xlsx sheet that already has a VML
        /// drawing gets the icon alone.</summary>
        internal void Write(ISheet sheet)
        {
            var range = (Range)Location;
            IClientAnchor anchor = sheet.Workbook.GetCreationHelper().CreateClientAnchor();
            anchor.Row1 = range.FirstRow - 1;
            anchor.Col1 = range.FirstColumn - 1;
            anchor.Row2 = range.LastRow;
            anchor.Col2 = range.LastColumn;
            string name = Path.GetFileName(_fileName);
            var binary = sheet.Workbook as HSSFWorkbook;
            if (binary != null)
            {
                int storage = binary.AddOlePackage(_data, name, name, name);
                int icon = binary.AddPicture(_icon, PictureType.PNG);
                ((HSSFPatriarch)Anchors.Drawing(sheet)).CreateObjectData((HSSFClientAnchor)anchor, storage, icon);
                return;
            }
            var xssf = (XSSFSheet)sheet;
            if (xssf.GetCTWorksheet().legacyDrawing != null)
            {
                Anchors.Drawing(sheet).CreatePicture(anchor, sheet.Workbook.AddPicture(_icon, PictureType.PNG));
                return;
            }
            const string relations = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
            NPOI.OpenXml4Net.OPC.PackagePart sheetPart = xssf.GetPackagePart();
            NPOI.OpenXml4Net.OPC.OPCPackage package = sheetPart.Package;
            int number = 1;
            while (package.ContainPart(NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/embeddings/oleObject" + number + ".bin"))) number++;
            var embedded = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/embeddings/oleObject" + number + ".bin");
            Write(package.CreatePart(embedded, "application/vnd.openxmlformats-officedocument.oleObject"), Package(name));
            string objectId = sheetPart.AddRelationship(embedded, NPOI.OpenXml4Net.OPC.TargetMode.Internal, relations + "oleObject").Id;
            var iconName = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/media/oleIcon" + number + ".png");
            Write(package.CreatePart(iconName, "image/png"), _icon);
            var vmlName = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/drawings/vmlDrawingOle" + number + ".vml");
            var vml = package.CreatePart(vmlName, "application/vnd.openxmlformats-officedocument.vmlDrawing");
            string iconId = vml.AddRelationship(iconName, NPOI.OpenXml4Net.OPC.TargetMode.Internal, relations + "image").Id;
            uint shapeId = (uint)(1024 * (number + 1) + 1);
            Write(vml, System.Text.Encoding.UTF8.GetBytes(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">" +
                "<o:shapelayout v:ext=\"edit\"><o:idmap v:ext=\"edit\" data=\"{0}\"/></o:shapelayout>" +
                "<v:shapetype id=\"_x0000_t75\" coordsize=\"21600,21600\" o:spt=\"75\" o:preferrelative=\"t\" path=\"m@4@5l@4@11@9@11@9@5xe\" filled=\"f\" stroked=\"f\">" +
                "<v:stroke joinstyle=\"miter\"/><v:path o:extrusionok=\"f\" gradientshapeok=\"t\" o:connecttype=\"rect\"/><o:lock v:ext=\"edit\" aspectratio=\"t\"/></v:shapetype>" +
                "<v:shape id=\"_x0000_s{1}\" type=\"#_x0000_t75\" style=\"position:absolute;margin-left:{2}pt;margin-top:{3}pt;width:{4}pt;height:{5}pt;z-index:1\">" +
                "<v:imagedata o:relid=\"{6}\" o:title=\"\"/><x:ClientData ObjectType=\"Pict\"><x:SizeWithCells/><x:Anchor>{7}, 0, {8}, 0, {9}, 0, {10}, 0</x:Anchor><x:CF>Pict</x:CF></x:ClientData></v:shape></xml>",
                number + 1, shapeId, anchor.Col1 * 48, anchor.Row1 * 15, (anchor.Col2 - anchor.Col1) * 48, (anchor.Row2 - anchor.Row1) * 15, iconId,
                anchor.Col1, anchor.Row1, anchor.Col2, anchor.Row2)));
            string drawingId = sheetPart.AddRelationship(vmlName, NPOI.OpenXml4Net.OPC.TargetMode.Internal, relations + "vmlDrawing").Id;
            var worksheet = xssf.GetCTWorksheet();
            worksheet.legacyDrawing = new NPOI.OpenXmlFormats.Spreadsheet.CT_LegacyDrawing { id = drawingId };
            if (worksheet.oleObjects == null) worksheet.oleObjects = new NPOI.OpenXmlFormats.Spreadsheet.CT_OleObjects { oleObject = new List<NPOI.OpenXmlFormats.Spreadsheet.CT_OleObject>() };
            worksheet.oleObjects.oleObject.Add(new NPOI.OpenXmlFormats.Spreadsheet.CT_OleObject
            {
                progId = "Package",
                dvAspect = NPOI.OpenXmlFormats.Spreadsheet.ST_DvAspect.DVASPECT_ICON,
                shapeId = shapeId,
                id = objectId
            });
        }

        /// <summary>The file as an OLE package: a compound file holding its Ole10Native stream.</summary>
        private byte[] Package(string name)
        {
            var system = new NPOI.POIFS.FileSystem.POIFSFileSystem();
            using (var native = new MemoryStream())
            {
                new NPOI.POIFS.FileSystem.Ole10Native(name, name, name, _data).WriteOut(native);
                native.Position = 0;
                system.Root.CreateDocument("\u0001Ole10Native", native);
            }
            system.Root.StorageClsid = new NPOI.Util.ClassID("{0003000C-0000-0000-C000-000000000046}");
            using (var stream = new MemoryStream())
            {
                system.WriteFileSystem(stream);
                return stream.ToArray();
            }
        }

        private static void Write(NPOI.OpenXml4Net.OPC.PackagePart part, byte[] data)
        {
            using (var stream = part.GetOutputStream()) stream.Write(data, 0, data.Length);
        }
    }

    public class OleObjectCollection : IEnumerable<OleObject>
    {
        private readonly Worksheet _sheet;
        private readonly List<OleObject> _added = new List<OleObject>();

        internal OleObjectCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public OleObject Add(string fileName, Image icon, OleLinkType linkType)
        {
            string path = Workbook.LocalPath(fileName);
            var item = new OleObject(path, File.ReadAllBytes(path), Anchors.Png(icon));
            item.Location = _sheet["A1"];
            _added.Add(item);
            _sheet.AtSave(item.Write);
            return item;
        }

        /// <summary>The objects of the opened file, then those added.</summary>
        public IEnumerator<OleObject> GetEnumerator()
        {
            var xssf = _sheet.Sheet as XSSFSheet;
            if (xssf != null)
            {
                // A .xlsx keeps each embedded object as a part the sheet relates to.
                foreach (var relation in xssf.GetPackagePart().GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject"))
                {
                    var part = xssf.GetPackagePart().GetRelatedPart(relation);
                    using (var stream = part.GetInputStream())
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        yield return new OleObject(part.PartName.Name, copy.ToArray(), null);
                    }
                }
            }
            var patriarch = _sheet.Sheet.DrawingPatriarch as HSSFPatriarch;
            if (patriarch != null)
            {
                foreach (var shape in patriarch.Children)
                {
                    var data = shape as HSSFObjectData;
                    if (data != null) yield return new OleObject(data.OLE2ClassName, data.GetObjectData(), null);
                }
            }
            foreach (var item in _added) yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TextBoxShape
    {
        private readonly int _row, _column, _height, _width;

        internal TextBoxShape(int row, int column, int height, int width)
        {
            _row = row;
            _column = column;
            _height = height;
            _width = width;
        }

        public string Text { get; set; }

        internal void Write(ISheet sheet)
        {
            IClientAnchor anchor = Anchors.At(sheet, _row, _column, _height, _width);
            IDrawing drawing = Anchors.Drawing(sheet);
            IRichTextString text = sheet.Workbook.GetCreationHelper().CreateRichTextString(Text ?? string.Empty);
            if (drawing is XSSFDrawing) ((XSSFDrawing)drawing).CreateTextbox(anchor).SetText((XSSFRichTextString)text);
            else ((HSSFPatriarch)drawing).CreateTextbox((HSSFClientAnchor)anchor).String = text;
        }
    }

    public class TextBoxCollection
    {
        private readonly Worksheet _sheet;

        internal TextBoxCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>A text box at (row, column), its height and width in pixels.</summary>
        public TextBoxShape AddTextBox(int row, int column, int height, int width)
        {
            var shape = new TextBoxShape(row, column, height, width);
            _sheet.AtSave(shape.Write);
            return shape;
        }
    }

    /// <summary>
    /// A form control (check box, combo box, radio button) at (row, column), its size in pixels. A .xlsx gets the
    /// controls as the format keeps them: shapes of the sheet's VML drawing (legacyDrawing) with their client data
    /// (linked cell, list range, state), written by <see cref="FormControls"/>, as NPOI writes none. A .xls, and a
    /// .xlsx sheet that already has a VML drawing (its comments'), get the plainest part: a check box's state in its
    /// linked cell, a combo box as a drop-down list (data validation) over its fill range on its linked cell.
    /// </summary>
    public abstract class FormControlShape
    {
        internal int Row, Column, Height, Width;

        public IRange LinkedCell { get; set; }
        public bool Display3DShading { get; set; }

        internal abstract string ObjectType { get; }
        internal abstract string Caption { get; }

        /// <summary>The control's own client data, after its anchor.</summary>
        internal abstract string ClientData(bool first);

        internal virtual void WritePlain(ISheet sheet)
        {
        }

        internal static string Absolute(IRange range)
        {
            var r = (Range)range;
            string first = new CellReference(r.FirstRow - 1, r.FirstColumn - 1, true, true).FormatAsString();
            return r.LastRow == r.FirstRow && r.LastColumn == r.FirstColumn ? first
                : first + ":" + new CellReference(r.LastRow - 1, r.LastColumn - 1, true, true).FormatAsString();
        }

        internal string Link { get { return LinkedCell == null ? string.Empty : "<x:FmlaLink>" + Absolute(LinkedCell) + "</x:FmlaLink>"; } }
        internal string Shading { get { return Display3DShading ? string.Empty : "<x:NoThreeD/>"; } }
    }

    public class CheckBoxShape : FormControlShape
    {
        public string Text { get; set; }
        public CheckBoxState CheckState { get; set; }

        internal override string ObjectType { get { return "Checkbox"; } }
        internal override string Caption { get { return Text; } }

        internal override string ClientData(bool first)
        {
            return Link + (CheckState == CheckBoxState.Unchecked ? string.Empty : "<x:Checked>" + (int)CheckState + "</x:Checked>") + Shading;
        }

        internal override void WritePlain(ISheet sheet)
        {
            if (LinkedCell == null || CheckState == CheckBoxState.Mixed) return;
            var cell = (Range)LinkedCell;
            Worksheet.Cell(sheet, cell.FirstRow, cell.FirstColumn).SetCellValue(CheckState == CheckBoxState.Checked);
        }
    }

    public class ComboBoxShape : FormControlShape
    {
        public IRange ListFillRange { get; set; }
        public int DropDownLines { get; set; }

        internal override string ObjectType { get { return "Drop"; } }
        internal override string Caption { get { return null; } }

        internal override string ClientData(bool first)
        {
            return Link + (ListFillRange == null ? string.Empty : "<x:FmlaRange>" + Absolute(ListFillRange) + "</x:FmlaRange>")
                + "<x:DropStyle>Combo</x:DropStyle>" + (DropDownLines > 0 ? "<x:DropLines>" + DropDownLines + "</x:DropLines>" : string.Empty) + Shading;
        }

        internal override void WritePlain(ISheet sheet)
        {
            if (LinkedCell == null || ListFillRange == null) return;
            var cell = (Range)LinkedCell;
            var list = (Range)ListFillRange;
            IDataValidationHelper helper = sheet.GetDataValidationHelper();
            IDataValidationConstraint constraint = helper.CreateFormulaListConstraint(list.Address.FormatAsString());
            IDataValidation validation = helper.CreateValidation(constraint, new CellRangeAddressList(cell.FirstRow - 1, cell.FirstRow - 1, cell.FirstColumn - 1, cell.FirstColumn - 1));
            sheet.AddValidationData(validation);
        }
    }

    public class RadioButtonShape : FormControlShape
    {
        public string Text { get; set; }

        internal override string ObjectType { get { return "Radio"; } }
        internal override string Caption { get { return Text; } }

        /// <summary>The first radio button of a sheet starts the group the others join.</summary>
        internal override string ClientData(bool first)
        {
            return Link + (first ? "<x:FirstButton/>" : string.Empty) + Shading;
        }
    }

    /// <summary>The form controls of a sheet, written when the workbook is saved.</summary>
    internal class FormControls
    {
        private readonly Worksheet _sheet;
        private readonly List<FormControlShape> _shapes = new List<FormControlShape>();

        internal FormControls(Worksheet sheet)
        {
            _sheet = sheet;
        }

        internal T Add<T>(T shape, int row, int column, int height, int width) where T : FormControlShape
        {
            shape.Row = row;
            shape.Column = column;
            shape.Height = height;
            shape.Width = width;
            if (_shapes.Count == 0) _sheet.AtSave(Write);
            _shapes.Add(shape);
            return shape;
        }

        private void Write(ISheet sheet)
        {
            var xssf = sheet as XSSFSheet;
            if (xssf == null || xssf.GetCTWorksheet().legacyDrawing != null)
            {
                foreach (FormControlShape shape in _shapes) shape.WritePlain(sheet);
                return;
            }
            var text = new System.Text.StringBuilder();
            text.Append("<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
            text.Append("<o:shapelayout v:ext=\"edit\"><o:idmap v:ext=\"edit\" data=\"1\"/></o:shapelayout>");
            text.Append("<v:shapetype id=\"_x0000_t201\" coordsize=\"21600,21600\" o:spt=\"201\" path=\"m,l,21600r21600,l21600,xe\">");
            text.Append("<v:stroke joinstyle=\"miter\"/><v:path shadowok=\"f\" o:extrusionok=\"f\" strokeok=\"f\" fillok=\"f\" o:connecttype=\"rect\"/><o:lock v:ext=\"edit\" shapetype=\"t\"/></v:shapetype>");
            bool firstRadio = true;
            for (int i = 0; i < _shapes.Count; i++)
            {
                FormControlShape shape = _shapes[i];
                IClientAnchor anchor = Anchors.At(sheet, shape.Row, shape.Column, shape.Height, shape.Width);
                text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                    "<v:shape id=\"_x0000_s{0}\" type=\"#_x0000_t201\" style=\"position:absolute;margin-left:{1}pt;margin-top:{2}pt;width:{3}pt;height:{4}pt;z-index:{5}\" filled=\"f\" stroked=\"f\" o:insetmode=\"auto\">",
                    1025 + i, anchor.Col1 * 48, anchor.Row1 * 15, shape.Width * 0.75, shape.Height * 0.75, i + 1);
                if (shape.Caption != null)
                {
                    text.Append("<v:textbox style=\"mso-direction-alt:auto\" o:singleclick=\"f\"><div style=\"text-align:left\"><font face=\"Tahoma\" size=\"160\" color=\"auto\">")
                        .Append(System.Security.SecurityElement.Escape(shape.Caption)).Append("</font></div></v:textbox>");
                }
                text.AppendFormat("<x:ClientData ObjectType=\"{0}\"><x:MoveWithCells/><x:SizeWithCells/><x:Anchor>{1}, 0, {2}, 0, {3}, 0, {4}, 0</x:Anchor><x:AutoFill>False</x:AutoFill>",
                    shape.ObjectType, anchor.Col1, anchor.Row1, anchor.Col2, anchor.Row2);
                text.Append(shape.ClientData(shape is RadioButtonShape && firstRadio)).Append("</x:ClientData></v:shape>");
                if (shape is RadioButtonShape) firstRadio = false;
            }
            text.Append("</xml>");
            NPOI.OpenXml4Net.OPC.PackagePart sheetPart = xssf.GetPackagePart();
            int number = 1;
            while (sheetPart.Package.ContainPart(NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/drawings/vmlDrawingControls" + number + ".vml"))) number++;
            var name = NPOI.OpenXml4Net.OPC.PackagingUriHelper.CreatePartName("/xl/drawings/vmlDrawingControls" + number + ".vml");
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text.ToString());
            using (var stream = sheetPart.Package.CreatePart(name, "application/vnd.openxmlformats-officedocument.vmlDrawing").GetOutputStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            string id = sheetPart.AddRelationship(name, NPOI.OpenXml4Net.OPC.TargetMode.Internal,
                "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing").Id;
            xssf.GetCTWorksheet().legacyDrawing = new NPOI.OpenXmlFormats.Spreadsheet.CT_LegacyDrawing { id = id };
            foreach (FormControlShape shape in _shapes)
            {
                // The linked cell shows the check box's state, as the control would set it.
                if (shape is CheckBoxShape) shape.WritePlain(sheet);
            }
        }
    }

    public class CheckBoxCollection
    {
        private readonly FormControls _controls;

        internal CheckBoxCollection(FormControls controls)
        {
            _controls = controls;
        }

        public CheckBoxShape AddCheckBox(int row, int column, int height, int width)
        {
            return _controls.Add(new CheckBoxShape(), row, column, height, width);
        }
    }

    public class ComboBoxCollection
    {
        private readonly FormControls _controls;

        internal ComboBoxCollection(FormControls controls)
        {
            _controls = controls;
        }

        public ComboBoxShape AddComboBox(int row, int column, int height, int width)
        {
            return _controls.Add(new ComboBoxShape(), row, column, height, width);
        }
    }

    public class RadioButtonCollection
    {
        private readonly FormControls _controls;

        internal RadioButtonCollection(FormControls controls)
        {
            _controls = controls;
        }

        public RadioButtonShape AddRadioButton(int row, int column, int height, int width)
        {
            return _controls.Add(new RadioButtonShape(), row, column, height, width);
        }
    }

    public class AutoFilter
    {
        private readonly Worksheet _sheet;
        private IRange _range;

        internal AutoFilter(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>The range whose first row gets the filter drop-downs.</summary>
        public IRange FilterRange
        {
            get { return _range; }
            set
            {
                _range = value;
                CellRangeAddress address = ((Range)value).Address;
                _sheet.Do(s => s.SetAutoFilter(address));
            }
        }
    }

    public class PageBreakCollection
    {
        private readonly Worksheet _sheet;
        private readonly bool _horizontal;

        internal PageBreakCollection(Worksheet sheet, bool horizontal)
        {
            _sheet = sheet;
            _horizontal = horizontal;
        }

        /// <summary>A break above (horizontal) or left of (vertical) the range's first cell.</summary>
        public void Add(IRange range)
        {
            var cell = (Range)range;
            if (_horizontal)
            {
                int row = cell.FirstRow;
                _sheet.Do(s => s.SetRowBreak(row - 2));
            }
            else
            {
                int column = cell.FirstColumn;
                _sheet.Do(s => s.SetColumnBreak(column - 2));
            }
        }
    }
}
