// Written from their callers (the .doc writers DocContentWriter/DocWriter, WordDocument, the DOCX readers and writers, c_M6A): the lists a .doc writer adds as paragraphs ask for them, the list overrides of a document, and a paragraph's height record in a formatted disk page.
using System;
using System.Collections.Generic;
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Win32;
using ComponentPro.Word;

/// <summary>
/// Adds the lists a writer meets to the file's list table and points the current paragraph's properties
/// at them (sprmPIlfo, sprmPIlvl); the override index of each list style is kept by name.
/// </summary>
[CLSCompliant(false)]
internal class ListTableBuilder
{
    private readonly c_KNA lists;
    private readonly ParagraphFormatCache paragraph;
    internal readonly Dictionary<string, short> c_M8W = new Dictionary<string, short>();

    internal ListTableBuilder(c_KNA lists, ParagraphFormatCache paragraphProperties)
    {
        this.lists = lists;
        paragraph = paragraphProperties;
    }

    /// <summary>Adds the list and its override; returns the override's index. With apply set, the current paragraph takes the list.</summary>
    internal int c_O8W(ListDefinitionRecord list, ListFormat listFormat, StyleSheet styles, bool apply)
    {
        short index = lists.AddList(list, listFormat, styles);
        string name = listFormat.CustomStyleName;
        if (name != null) c_M8W[name] = index;
        if (apply) Apply(index, listFormat);
        return index;
    }

    /// <summary>The current paragraph continues the list added before under the list format's style name.</summary>
    internal void ContinueList(ListDefinitionRecord list, ListFormat listFormat, StyleSheet styles)
    {
        short index;
        if (listFormat.CustomStyleName == null || !c_M8W.TryGetValue(listFormat.CustomStyleName, out index))
            index = (short)c_O8W(list, listFormat, styles, false);
        Apply(index, listFormat);
    }

    private void Apply(short index, ListFormat listFormat)
    {
        if (paragraph == null) return;
        paragraph.ListOverrideIndex = index;
        paragraph.ListLevel = (byte)listFormat.ListLevelNumber;
    }
}

/// <summary>A paragraph's height in a formatted disk page's entry (PHE, twelve bytes).</summary>
[CLSCompliant(false)]
internal class ParagraphHeight
{
    internal c_Q6A c_MN6 = new c_Q6A();

    internal int c_CBC(byte[] data, int offset)
    {
        return c_MN6.c_CBC(data, offset);
    }
}

namespace ComponentPro.Word
{
    /// <summary>The list override styles of a document.</summary>
    internal class c_CBY : List<c_MZA>
    {
        internal void c_JEC(c_MZA overrides) { Add(overrides); }

        /// <summary>The override style with the name, or null.</summary>
        internal c_MZA FindOverrideStyle(string name)
        {
            foreach (c_MZA item in this)
                if (item.Name == name) return item;
            return null;
        }
    }

    /// <summary>The list override styles of a document, as the document keeps them.</summary>
    internal class c_KWA : c_CBY
    {
        private readonly WordDocument document;

        internal c_KWA(WordDocument document)
        {
            this.document = document;
        }

        internal WordDocument Document { get { return document; } }

        /// <summary>The override styles as a list.</summary>
        internal List<c_MZA> c_ULW { get { return this; } }
    }
}
