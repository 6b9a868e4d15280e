/*
 * Base interface that c_LBB and c_NBB extend. It exposes a style sheet, ints, a string, two
 * ParagraphFormatCache values and a bookmark array. Its methods return c_OBB, c_W9A and c_V4A
 * objects, with the last chosen by a FieldType, and test a WordDocument.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using System;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal interface c_MBB
    {
        bool c_FGX { get; }

        StyleSheet c_MTW { get; }

        int c_DUW { get; }

        ReaderElementType c_EBX { get; }

        string c_KBX { get; set; }

        c_G4A c_G4A { get; }

        ParagraphFormatCache c_H5A { get; }

        ParagraphFormatCache c_B27 { get; }

        int c_BCX { get; set; }

        BookmarkInfo[] c_TKX { get; }

        ReaderElementType c_W9W();

        c_OBB c_HEX();

        c_W9A c_DDX();

        c_V4A c_EEX(FieldType fieldType);

        bool c_YCX(WordDocument document);
    }
}
