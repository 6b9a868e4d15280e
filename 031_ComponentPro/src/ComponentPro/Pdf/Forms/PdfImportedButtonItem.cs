using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents button field item (widget) in the AcroForm.
    /// </summary>
    public class PdfImportedButtonItem : PdfImportedFieldItem
    {
        #region .ctor

        /// <summary>
        /// Adds no behaviour; it only gives button widgets their own type for the typed collection.
        /// </summary>
        internal PdfImportedButtonItem(PdfImportedStyledField field, int index, PdfDictionaryObject dictionary) : base(field, index, dictionary) { }//end_ctor
        #endregion
    }//end_class PdfImportedButtonItem
}//end_namespace ComponentPro.Pdf.Forms
