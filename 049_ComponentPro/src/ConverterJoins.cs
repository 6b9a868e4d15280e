// Written from its callers (DocWriter, DocContentWriter, RtfDocumentReader, RowFormat, TableRow, CompositeNode, TablePositioning,
// WordChunkWriter): the .doc converters of sections, table rows and text boxes under the names the .doc reader and
// writer call, joined with 049's readable SectionPropertyConverter, DocTableRowConverter and TextBoxFormatConverter,
// which do the work (as c_ZZA joins ParagraphFormatMapper).
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;

/// <summary>A section's properties (SEP) and the model's section.</summary>
internal static class c_A0A
{
    internal static void c_TFX(c_T5A source, Section section, bool keepRawProperties)
    {
        SectionPropertyConverter.ImportSection(source, section, keepRawProperties);
    }

    internal static void c_QTW(c_T5A target, Section section)
    {
        SectionPropertyConverter.ExportSection(target, section);
    }
}

/// <summary>A table row's properties (the table definition TableRowProperties, the row's BorderSet, the paragraph run's ParagraphFormatCache) and
/// the model's row, row format and positioning. c_TFX reads into the model, c_QTW writes out of it.</summary>
internal static class c_B0A
{
    internal static void c_TFX(ParagraphFormatCache source, RowFormat format)
    {
        DocTableRowConverter.Export(source, format);
    }

    internal static void c_TFX(TableRowProperties source, TableRow row, bool option)
    {
        DocTableRowConverter.Export(source, row, option);
    }

    internal static void c_JP2(TableRowProperties source, TableRow row)
    {
        DocTableRowConverter.ExportCellWidths(source, row);
    }

    internal static void c_QTW(ParagraphFormatCache target, RowFormat format)
    {
        DocTableRowConverter.Import(target, format);
    }

    internal static void c_QTW(TableRowProperties target, TableRow row)
    {
        DocTableRowConverter.Import(target, row);
    }

    internal static void c_QTW(BorderSet target, RowFormat format)
    {
        DocTableRowConverter.Import(target, format);
    }

    internal static void c_H3W(TableRowProperties target, TableRow row, Section section)
    {
        DocTableRowConverter.ImportCellWidths(target, row, section);
    }

    internal static void c_JS2(int key, RowFormat format, TableRowProperties target)
    {
        DocTableRowConverter.ImportProperty(key, format, target);
    }

    internal static void c_SC3(TableRowProperties target, TablePositioning positioning)
    {
        DocTableRowConverter.ImportPositioning(target, positioning);
    }

    internal static void c_OC3(TableRowProperties source, TablePositioning positioning)
    {
        DocTableRowConverter.ExportPositioning(source, positioning);
    }

    internal static void c_KC3(BorderSet source, BorderCollection borders)
    {
        DocTableRowConverter.CopyBorders(source, borders);
    }

    internal static void c_BT2(CellPaddings source, Paddings paddings)
    {
        DocTableRowConverter.ExportPaddings(source, paddings);
    }
}

/// <summary>A text box's shape records and the model's text box format.</summary>
internal static class c_C0A
{
    internal static void c_TFX(ShapeContainerRecord shape, FileShapeAddress anchor, TextBoxFormat format)
    {
        TextBoxFormatConverter.ToTextBoxFormat(shape, anchor, format);
    }

    internal static void c_QTW(FileShapeAddress anchor, TextBoxFormat format)
    {
        TextBoxFormatConverter.FromTextBoxFormat(anchor, format);
    }
}
