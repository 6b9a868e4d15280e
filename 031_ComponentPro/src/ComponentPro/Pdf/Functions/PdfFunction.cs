/*
 * Wraps a PDF dictionary as the common base for function objects. Domain and Range are read from
 * and written to that dictionary directly, and the same dictionary is exposed as the PDF object
 * through IPdfObjectProvider.
 */
using ComponentPro.Pdf;

namespace ComponentPro.Pdf.Functions
{
    /// <summary>
    /// Represents a base class for all types of PDF functions.
    /// </summary>
    public abstract class PdfFunction : IPdfObjectProvider
    {
        #region Construction functions

        internal PdfFunction(PdfDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        #endregion

        #region Properties

        internal PdfArray Domain
        {
            get
            {
                // Yields null when the entry is missing or is not an array.
                PdfArray c = dictionary["Domain"] as PdfArray;
                return c;
            }
            set
            {
                // Domain cannot be cleared: a null value is rejected before it reaches the
                // dictionary, whereas the Range setter passes null through.
                if (value == null)
                {
                    throw new System.ArgumentNullException("Domain");
                }
                dictionary.SetValue("Domain", value);
            }
        }

        internal PdfArray Range
        {
            get
            {
                PdfArray c = dictionary["Range"] as PdfArray;
                return c;
            }
            set
            {
                dictionary.SetValue("Range", value);
            }
        }

        internal PdfDictionary Dictionary
        {
            get { return dictionary; }
        }

        #endregion

        #region IPdfObjectProvider Members

        PdfObject IPdfObjectProvider.PdfObject
        {
            get { return dictionary; }
        }

        #endregion

        #region Fields

        private readonly PdfDictionary dictionary;
        #endregion
    
    }
}
