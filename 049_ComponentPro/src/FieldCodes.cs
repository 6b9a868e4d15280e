// Written from its callers (DocxDocumentReader, WordField, WordChunkWriter, DocContentWriter, DocxDocumentWriter, DocWriter): a field's type
// from its code's first word (GetFieldType), the code word of a type (GetCodeWord), and whether a .doc field is a form field.
using System;
using System.Collections.Generic;
using ComponentPro.Word;

internal static class FieldCodes
{
    // The field codes Word writes, by the type they name (FieldType's values are Word's field type numbers).
    private static readonly KeyValuePair<string, FieldType>[] Codes =
    {
        P("REF", FieldType.FieldRef), P("XE", FieldType.FieldIndexEntry), P("SET", FieldType.FieldSet),
        P("IF", FieldType.FieldIf), P("INDEX", FieldType.FieldIndex), P("TC", FieldType.FieldTOCEntry),
        P("STYLEREF", FieldType.FieldStyleRef), P("SEQ", FieldType.FieldSequence), P("TOC", FieldType.FieldTOC),
        P("INFO", FieldType.FieldInfo), P("TITLE", FieldType.FieldTitle), P("SUBJECT", FieldType.FieldSubject),
        P("AUTHOR", FieldType.FieldAuthor), P("KEYWORDS", FieldType.FieldKeyWord),
        P("COMMENTS", FieldType.FieldComments), P("LASTSAVEDBY", FieldType.FieldLastSavedBy),
        P("CREATEDATE", FieldType.FieldCreateDate), P("SAVEDATE", FieldType.FieldSaveDate),
        P("PRINTDATE", FieldType.FieldPrintDate), P("REVNUM", FieldType.FieldRevisionNum),
        P("EDITTIME", FieldType.FieldEditTime), P("NUMPAGES", FieldType.FieldNumPages),
        P("NUMWORDS", FieldType.FieldNumWords), P("NUMCHARS", FieldType.FieldNumChars),
        P("FILENAME", FieldType.FieldFileName), P("TEMPLATE", FieldType.FieldTemplate),
        P("DATE", FieldType.FieldDate), P("TIME", FieldType.FieldTime), P("PAGE", FieldType.FieldPage),
        P("=", FieldType.FieldExpression), P("QUOTE", FieldType.FieldQuote), P("PAGEREF", FieldType.FieldPageRef),
        P("ASK", FieldType.FieldAsk), P("FILLIN", FieldType.FieldFillIn), P("DATA", FieldType.FieldData),
        P("NEXT", FieldType.FieldNext), P("NEXTIF", FieldType.FieldNextIf), P("SKIPIF", FieldType.FieldSkipIf),
        P("MERGEREC", FieldType.FieldMergeRec), P("PRINT", FieldType.FieldPrint), P("EQ", FieldType.FieldEquation),
        P("GOTOBUTTON", FieldType.FieldGoToButton), P("MACROBUTTON", FieldType.FieldMacroButton),
        P("AUTONUMOUT", FieldType.FieldAutoNumOutline), P("AUTONUMLGL", FieldType.FieldAutoNumLegal),
        P("AUTONUM", FieldType.FieldAutoNum), P("LINK", FieldType.FieldLink), P("SYMBOL", FieldType.FieldSymbol),
        P("EMBED", FieldType.FieldEmbed), P("MERGEFIELD", FieldType.FieldMergeField),
        P("USERNAME", FieldType.FieldUserName), P("USERINITIALS", FieldType.FieldUserInitials),
        P("USERADDRESS", FieldType.FieldUserAddress), P("BARCODE", FieldType.FieldBarCode),
        P("DOCVARIABLE", FieldType.FieldDocVariable), P("SECTION", FieldType.FieldSection),
        P("SECTIONPAGES", FieldType.FieldSectionPages), P("INCLUDEPICTURE", FieldType.FieldIncludePicture),
        P("INCLUDETEXT", FieldType.FieldIncludeText), P("FILESIZE", FieldType.FieldFileSize),
        P("FORMTEXT", FieldType.FieldFormTextInput), P("FORMCHECKBOX", FieldType.FieldFormCheckBox),
        P("NOTEREF", FieldType.FieldNoteRef), P("TOA", FieldType.FieldTOA), P("MERGESEQ", FieldType.FieldMergeSeq),
        P("PRIVATE", FieldType.FieldPrivate), P("DATABASE", FieldType.FieldDatabase),
        P("AUTOTEXT", FieldType.FieldAutoText), P("COMPARE", FieldType.FieldCompare), P("ADDIN", FieldType.FieldAddin),
        P("FORMDROPDOWN", FieldType.FieldFormDropDown), P("ADVANCE", FieldType.FieldAdvance),
        P("DOCPROPERTY", FieldType.FieldDocProperty), P("CONTROL", FieldType.FieldOCX),
        P("HYPERLINK", FieldType.FieldHyperlink), P("AUTOTEXTLIST", FieldType.FieldAutoTextList),
        P("LISTNUM", FieldType.FieldListNum), P("BIDIOUTLINE", FieldType.FieldBidiOutline),
        P("ADDRESSBLOCK", FieldType.FieldAddressBlock), P("SHAPE", FieldType.FieldShape),
    };

    private static KeyValuePair<string, FieldType> P(string code, FieldType type)
    {
        return new KeyValuePair<string, FieldType>(code, type);
    }

    /// <summary>The type a field code names by its first word ("PAGE \* MERGEFORMAT" is FieldPage, "=2+3" an
    /// expression); an empty code is FieldFieldEmpty and an unknown word FieldUnknown.</summary>
    internal static FieldType GetFieldType(string fieldCode)
    {
        string code = fieldCode == null ? string.Empty : fieldCode.Trim();
        if (code.Length == 0)
            return FieldType.FieldFieldEmpty;
        if (code[0] == '=')
            return FieldType.FieldExpression;
        int end = 0;
        while (end < code.Length && !char.IsWhiteSpace(code[end]) && code[end] != '\\' && code[end] != '"')
            end++;
        string word = code.Substring(0, end).ToUpperInvariant();
        foreach (KeyValuePair<string, FieldType> pair in Codes)
            if (pair.Key == word)
                return pair.Value;
        return FieldType.FieldUnknown;
    }

    /// <summary>The code word of a field type (FieldFormula, which shares FieldEquation's value, gives "EQ");
    /// none for a type without one.</summary>
    internal static string GetCodeWord(FieldType type)
    {
        foreach (KeyValuePair<string, FieldType> pair in Codes)
            if (pair.Value == type)
                return pair.Key;
        return string.Empty;
    }

    /// <summary>Whether a .doc field's begin character marks a form field (text input, check box, drop-down).</summary>
    internal static bool c_HFX(FieldCharacter field)
    {
        if (field == null)
            return false;
        return field.c_RJA == FieldType.FieldFormTextInput || field.c_RJA == FieldType.FieldFormCheckBox
            || field.c_RJA == FieldType.FieldFormDropDown;
    }
}
