// Written from its callers in 048 and 049: the converters between the .doc records and the model's formats under
// the names the .doc reader and writer call (c_ZZA paragraph formats, c_YZA character formats, c_D0A list
// formats), joined with 049's readable ParagraphFormatMapper, CharacterFormatMapper and ListFormatConverter, which
// do the work.
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;

internal static class c_ZZA
{
    internal static void c_TFX(ParagraphFormatCache source, ParagraphFormat format)
    {
        ParagraphFormatMapper.ReadParagraphFormat(source, format);
    }

    internal static void c_QTW(ParagraphFormatCache target, ParagraphFormat format, Paragraph paragraph)
    {
        ParagraphFormatMapper.WriteFormat(target, format, paragraph);
    }

    internal static void c_QTW(ParagraphFormatCache target, TableRow row)
    {
        ParagraphFormatMapper.WriteFormat(target, row);
    }

    internal static void c_N42(BorderRecord source, Border border)
    {
        ParagraphFormatMapper.ReadBorder(source, border);
    }

    internal static void c_JS2(int key, object value, ParagraphFormatCache target, ParagraphFormat format)
    {
        ParagraphFormatMapper.SetProperty(key, value, target, format);
    }

    internal static void c_T92(TabStopChanges source, TabCollection tabs)
    {
        ParagraphFormatMapper.ReadTabs(source, tabs);
    }
}

internal static class c_YZA
{
    internal static void c_MEX(c_MBB run, CharacterFormat format)
    {
        CharacterFormatMapper.ReadFormat(run, format);
    }

    internal static void c_MEX(c_G4A source, CharacterFormat format)
    {
        CharacterFormatMapper.ReadFormat(source, format);
    }

    internal static void c_TWW(CharacterFormat format, c_G4A target)
    {
        CharacterFormatMapper.WriteFormat(format, target);
    }
}

internal static class c_D0A
{
    internal static void c_TFX(int listIndex, int levelNumber, ListFormat listFormat, Word97ReaderBase source)
    {
        ListFormatConverter.ToListFormat(listIndex, levelNumber, listFormat, source);
    }

    internal static void c_TFX(ListFormat listFormat, Word97ReaderBase source)
    {
        ListFormatConverter.ToListFormat(listFormat, source);
    }

    internal static void c_QTW(ListStyle style, ListDefinitionRecord listData, StyleSheet writer)
    {
        ListFormatConverter.FromListStyle(style, listData, writer);
    }

    internal static void c_H83(c_MZA overrideStyle, ListOverrideRecord overrideData, StyleSheet writer)
    {
        ListFormatConverter.FromOverrideStyle(overrideStyle, overrideData, writer);
    }
}
