using System;
using System.Collections.Generic;
using ComponentPro.Pdf.Objects;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents the collection of PdfImportedButtonItem objects (widgets).
    /// </summary>
    public class PdfImportedButtonItemCollection : PdfCollectionBase
    {
        /// <summary>
        /// Gets the <see cref="PdfImportedButtonItem"/> at the specified index.
        /// </summary>
        public PdfImportedButtonItem this[int index]
        {
            get
            {
                // Throws on a bad index instead of returning null.
                if (index < 0 || index >= Count) { throw new IndexOutOfRangeException("index"); }
                return List[index] as PdfImportedButtonItem;
            }
        }

        /// <summary>
        /// Null items are rejected so every entry can be cast and used without null checks.
        /// </summary>
        internal void Add(PdfImportedButtonItem item)
        {
            if (item == null) { throw new NullReferenceException("item"); }
            List.Add(item);
        }//end_c_WD
    }//end_class PdfImportedButtonItemCollection
}//end_namespace ComponentPro.Pdf.Forms
