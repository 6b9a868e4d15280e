using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Forms
{
    #region Child Classes

    /// <summary>
    /// Represents check box field item (widget) in the AcroForm.
    /// </summary>
    public class PdfImportedCheckBoxItem : PdfImportedStateItem
    {
        internal PdfImportedCheckBoxItem(PdfImportedStyledField field, int index, PdfDictionaryObject dictionary) : base(field, index, dictionary) { }

        /// <summary>
        /// Private, so the Checked setter in the base class never calls it; that setter always goes
        /// through PdfImportedStateItem's version.
        /// </summary>
        private void SetChecked(bool value)
        {
            bool isChecked = value;
            string stateName = PdfImportedStateField.c_S0S(c_C6L, c_DVN);
            if (isChecked)
            {
                (c_LAC as PdfImportedCheckBoxField).c_B1S(this, stateName, value);
                // There is no Yes fallback here, so an empty state name is written as it is.
                c_LAC.c_C6L.c_B7L("V", stateName);
                c_C6L.c_W5L("AS", new PdfNameObject(stateName));
            }
            else
            {
                PdfNameObject fieldValue = PdfCrossTable.c_B4O(c_LAC.c_C6L["V"]) as PdfNameObject;
                if (fieldValue != null && stateName == fieldValue.c_OMA) { c_LAC.c_C6L.c_NE("V"); }
                c_C6L.c_W5L("AS", new PdfNameObject("Off"));
            }
            c_LAC.c_CVS = true;
        }
    }//end_class PdfImportedCheckBoxItem
    #endregion
}
