// Written from their callers (the text finder and replacer, RegexFinder, WordDocument, the .doc and DOCX writers, NamedPositionTable, c_V9A): the text selections a search finds, the text boxes a writer collects and a picture's floating layout (the annotation record AnnotationRecord is in AnnotationRecord.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.Word;

/// <summary>The selections a search found, in document order.</summary>
internal class c_GDB : List<TextSelection>
{
}

/// <summary>The text boxes of a document part, in the order a writer meets them.</summary>
internal class TextBoxList : List<TextBox>
{
    private readonly WordDocument document;

    internal TextBoxList(WordDocument document)
    {
        this.document = document;
    }

    internal WordDocument Document { get { return document; } }

    internal void c_JEC(TextBox textBox)
    {
        Add(textBox);
    }
}

/// <summary>A floating picture's layout as the .doc shape anchor holds it, with its alternative text.</summary>
internal class PictureAnchorLayout : c_U7A
{
    internal string c_UZW;
}
