// Written from its callers (OleObject, the DOCX and WordML writers and readers DocxDocumentReader, DocxPartWriter, DocxDocumentWriter): the kind
// of an embedded OLE object, which the writers turn into its ProgID, file name and content type.
namespace ComponentPro.Word
{
    /// <summary>
    /// The application an embedded OLE object belongs to.
    /// </summary>
    public enum OleObjectType
    {
        Unknown,
        AdobeAcrobatDocument,
        BitmapImage,
        Equation,
        ExcelBinaryWorksheet,
        ExcelChart,
        ExcelMacroWorksheet,
        ExcelWorksheet,
        Excel_97_2003_Worksheet,
        GraphChart,
        MIDISequence,
        MediaClip,
        OpenDocumentPresentation,
        OpenDocumentSpreadsheet,
        OpenDocumentText,
        OpenOfficeSpreadsheet,
        OpenOfficeSpreadsheet1_1,
        OpenOfficeText,
        OpenOfficeText_1_1,
        Package,
        PowerPointMacroPresentation,
        PowerPointMacroSlide,
        PowerPointPresentation,
        PowerPointSlide,
        PowerPoint_97_2003_Presentation,
        PowerPoint_97_2003_Slide,
        VideoClip,
        VisioDrawing,
        WaveSound,
        WordDocument,
        WordMacroDocument,
        WordPadDocument,
        Word_97_2003_Document
    }
}
