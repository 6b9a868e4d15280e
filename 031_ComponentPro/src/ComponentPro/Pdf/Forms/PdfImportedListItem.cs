using System;

// The options of a loaded PDF's choice field (its Opt entries), which 031's choice field reads and no part holds.
namespace ComponentPro.Pdf.Forms
{
    /// <summary>An option of a combo box or list box: the text shown and the value exported.</summary>
    public class PdfImportedListItem
    {
        private readonly string m_text;
        private readonly string m_exportValue;

        internal PdfImportedListItem(string text, string exportValue, PdfImportedChoiceField field, PdfCrossTable crossTable)
        {
            m_text = text;
            m_exportValue = exportValue;
            Field = field;
        }

        public PdfImportedChoiceField Field { get; private set; }

        /// <summary>The text shown.</summary>
        public string Text
        {
            get { return m_text; }
        }

        /// <summary>The value the field takes when the option is chosen: its export value, or its text when it has none.</summary>
        public string Value
        {
            get { return m_exportValue ?? m_text; }
        }
    }

    /// <summary>The options of a choice field, in their order.</summary>
    public class PdfImportedListItemCollection : PdfCollectionBase
    {
        internal PdfImportedListItemCollection(PdfImportedChoiceField field)
        {
            Field = field;
        }

        public PdfImportedChoiceField Field { get; private set; }

        public PdfImportedListItem this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) { throw new IndexOutOfRangeException("index"); }
                return (PdfImportedListItem)List[index];
            }
        }

        internal void Add(PdfImportedListItem item)
        {
            List.Add(item);
        }

        internal void AddItem(PdfImportedListItem item)
        {
            Add(item);
        }
    }
}
