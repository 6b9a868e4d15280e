using ComponentPro.Pdf.Objects;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents the collection of PdfImportedCheckBoxItem objects (widgets).
    /// </summary>
    public class PdfImportedCheckBoxItemCollection : PdfImportedStateItemCollection
    {
        /// <summary>
        /// Gets the <see cref="PdfImportedCheckBoxItem"/> at the specified index.
        /// </summary>
        public new PdfImportedCheckBoxItem this[int index]
        {
            // Returns null when the stored item is not a check box item.
            get { return base[index] as PdfImportedCheckBoxItem; }
        }

        internal int IndexOf(PdfImportedCheckBoxItem item) { return base.IndexOf(item); }
        internal void Add(PdfImportedCheckBoxItem item) { base.Add(item); }
    }//end_class PdfImportedCheckBoxItemCollection
}//end_namespace ComponentPro.Pdf.Forms
