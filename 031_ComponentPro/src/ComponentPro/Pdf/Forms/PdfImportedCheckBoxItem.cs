/*
 * Check-box widget item whose construction passes straight to the state-item base. Its own
 * SetChecked records the widget's on-state name in the owner's V and in AS when checking, after
 * syncing siblings.
 */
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
        /// Siblings are synced only when checking. Unchecking removes the owner's V only if V names
        /// this widget's on-state, then sets AS to Off.
        /// </summary>
        private void SetChecked(bool value)
        {
            bool isChecked = value;
            string stateName = PdfImportedStateField.GetOnStateName(DictionaryObject, CrossTable);
            if (isChecked)
            {
                (OwnerField as PdfImportedCheckBoxField).SyncSiblingItems(this, stateName, value);
                OwnerField.DictionaryObject.SetName("V", stateName);
                DictionaryObject.SetEntry("AS", new PdfNameObject(stateName));
            }
            else
            {
                PdfNameObject fieldValue = PdfCrossTable.Resolve(OwnerField.DictionaryObject["V"]) as PdfNameObject;
                if (fieldValue != null && stateName == fieldValue.Value) { OwnerField.DictionaryObject.RemoveEntry("V"); }
                DictionaryObject.SetEntry("AS", new PdfNameObject("Off"));
            }
            OwnerField.Changed = true;
        }
    }//end_class PdfImportedCheckBoxItem
    #endregion
}
