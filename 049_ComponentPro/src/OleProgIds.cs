// Written from its callers (OleObject, c_PAB, DocxPartWriter, c_HXA): an embedded object's type and its program id (the
// ProgID DOCX and the OLE field name), its user type (the CompObj stream's name of the kind of object) and its class id.
using System;
using ComponentPro.Word;

internal static class OleProgIds
{
    private struct Entry
    {
        internal OleObjectType Type;
        internal string ProgId;
        internal string UserType;
        internal Guid ClassId;

        internal Entry(OleObjectType type, string progId, string userType, string classId)
        {
            Type = type;
            ProgId = progId;
            UserType = userType;
            ClassId = classId == null ? Guid.Empty : new Guid(classId);
        }
    }

    // Class ids only where they are the registered ones; the others stay empty.
    private static readonly Entry[] Entries =
    {
        new Entry(OleObjectType.AdobeAcrobatDocument, "AcroExch.Document.7", "Adobe Acrobat Document", "B801CA65-A1FC-11D0-85AD-444553540000"),
        new Entry(OleObjectType.BitmapImage, "Paint.Picture", "Bitmap Image", "D3E34B21-9D75-101A-8C3D-00AA001A1652"),
        new Entry(OleObjectType.Equation, "Equation.3", "Microsoft Equation 3.0", "0002CE02-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.ExcelBinaryWorksheet, "Excel.SheetBinaryMacroEnabled.12", "Microsoft Office Excel Binary Worksheet", "00020833-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.ExcelChart, "Excel.Chart.8", "Microsoft Office Excel Chart", "00020821-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.ExcelMacroWorksheet, "Excel.SheetMacroEnabled.12", "Microsoft Office Excel Macro-Enabled Worksheet", "00020832-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.ExcelWorksheet, "Excel.Sheet.12", "Microsoft Office Excel Worksheet", "00020830-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.Excel_97_2003_Worksheet, "Excel.Sheet.8", "Microsoft Office Excel 97-2003 Worksheet", "00020820-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.GraphChart, "MSGraph.Chart.8", "Microsoft Graph Chart", "00020803-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.MIDISequence, "MIDFile", "MIDI Sequence", null),
        new Entry(OleObjectType.MediaClip, "MPlayer", "Media Clip", null),
        new Entry(OleObjectType.OpenDocumentPresentation, "PowerPoint.OpenDocumentPresentation.12", "OpenDocument Presentation", null),
        new Entry(OleObjectType.OpenDocumentSpreadsheet, "Excel.OpenDocumentSpreadsheet.12", "OpenDocument Spreadsheet", null),
        new Entry(OleObjectType.OpenDocumentText, "Word.OpenDocumentText.12", "OpenDocument Text", null),
        new Entry(OleObjectType.OpenOfficeSpreadsheet, "opendocument.CalcDocument.1", "OpenOffice.org Spreadsheet", null),
        new Entry(OleObjectType.OpenOfficeSpreadsheet1_1, "soffice.StarCalcDocument.6", "OpenOffice.org 1.1 Spreadsheet", null),
        new Entry(OleObjectType.OpenOfficeText, "opendocument.WriterDocument.1", "OpenOffice.org Text", null),
        new Entry(OleObjectType.OpenOfficeText_1_1, "soffice.StarWriterDocument.6", "OpenOffice.org 1.1 Text Document", null),
        new Entry(OleObjectType.Package, "Package", "Package", "0003000C-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.PowerPointMacroPresentation, "PowerPoint.ShowMacroEnabled.12", "Microsoft Office PowerPoint Macro-Enabled Presentation", null),
        new Entry(OleObjectType.PowerPointMacroSlide, "PowerPoint.SlideMacroEnabled.12", "Microsoft Office PowerPoint Macro-Enabled Slide", null),
        new Entry(OleObjectType.PowerPointPresentation, "PowerPoint.Show.12", "Microsoft Office PowerPoint Presentation", "CF4F55F4-8F87-4D47-80BB-5808164BB3F8"),
        new Entry(OleObjectType.PowerPointSlide, "PowerPoint.Slide.12", "Microsoft Office PowerPoint Slide", null),
        new Entry(OleObjectType.PowerPoint_97_2003_Presentation, "PowerPoint.Show.8", "Microsoft Office PowerPoint 97-2003 Presentation", "64818D10-4F9B-11CF-86EA-00AA00B929E8"),
        new Entry(OleObjectType.PowerPoint_97_2003_Slide, "PowerPoint.Slide.8", "Microsoft Office PowerPoint 97-2003 Slide", "64818D11-4F9B-11CF-86EA-00AA00B929E8"),
        new Entry(OleObjectType.VideoClip, "AVIFile", "Video Clip", null),
        new Entry(OleObjectType.VisioDrawing, "Visio.Drawing.11", "Microsoft Visio Drawing", null),
        new Entry(OleObjectType.WaveSound, "SoundRec", "Wave Sound", "00020C01-0000-0000-C000-000000000046"),
        new Entry(OleObjectType.WordDocument, "Word.Document.12", "Microsoft Office Word Document", "F4754C9B-64F5-4B40-8AF4-679732AC0607"),
        new Entry(OleObjectType.WordMacroDocument, "Word.DocumentMacroEnabled.12", "Microsoft Office Word Macro-Enabled Document", null),
        new Entry(OleObjectType.WordPadDocument, "WordPad.Document.1", "WordPad Document", "73FDDC80-AEA9-101A-98A7-00AA00374959"),
        new Entry(OleObjectType.Word_97_2003_Document, "Word.Document.8", "Microsoft Office Word 97-2003 Document", "00020906-0000-0000-C000-000000000046"),
    };

    /// <summary>The program id of a type ("Excel.Sheet.12"), or with userType its user type ("Microsoft Office Excel
    /// Worksheet"); empty for Unknown.</summary>
    internal static string c_EQC(OleObjectType type, bool userType)
    {
        foreach (Entry entry in Entries)
            if (entry.Type == type)
                return userType ? entry.UserType : entry.ProgId;
        return string.Empty;
    }

    /// <summary>The type a program id names (case ignored); Unknown for another.</summary>
    internal static OleObjectType GetTypeByProgId(string progId)
    {
        if (progId != null)
        {
            string id = progId.Trim();
            foreach (Entry entry in Entries)
                if (string.Equals(entry.ProgId, id, StringComparison.OrdinalIgnoreCase))
                    return entry.Type;
        }
        return OleObjectType.Unknown;
    }

    /// <summary>The class id of a type, written into the object's storage; empty where none is known.</summary>
    internal static Guid GetClassId(OleObjectType type)
    {
        foreach (Entry entry in Entries)
            if (entry.Type == type)
                return entry.ClassId;
        return Guid.Empty;
    }
}
