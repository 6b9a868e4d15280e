using System;
using ComponentPro.Pdf.Xfa;
using ComponentPro.Pdf.Objects;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents the check box form field in the document.
    /// </summary>
    public class PdfImportedCheckBoxField : PdfImportedStateField
    {
        /// <summary>
        /// Not used in the code shown.
        /// </summary>
        private const string CheckSymbol = "4";

        /// <summary>
        /// Gets or sets the value indicating whether the check box field is checked or not.
        /// </summary>
        /// <value>
        /// 	A <see cref="System.Boolean"/> value that represents check box value. If it set to <c>true</c>,
        /// check box is shown as checked, if it set to <c>false</c> check box is shown as unchecked.
        /// </value>
        /// <seealso cref="PdfImportedFormField.ReadOnly">PdfImportedFormField.ReadOnly property</seealso>
        public bool Checked
        {
            get
            {
                bool isChecked = false;
                // Reads the item at DefaultWidgetIndex, which is assumed to be in range; with no items, the
                // result is false.
                if (Items.Count > 0) { isChecked = Items[DefaultWidgetIndex].Checked; }
                return isChecked;
            }
            set
            {
                if ((eFieldFlags.ReadOnly & (eFieldFlags)Flags) == 0)
                {
                    // With items present, the item's setter also syncs the siblings; otherwise the
                    // field dictionary is edited directly.
                    if (Items.Count > 0) { Items[DefaultWidgetIndex].Checked = value; }
                    else { SetCheckedStatus(value); }
                }
            }
        }

        /// <summary>
        /// Gets check box items (widget).
        /// </summary>
        /// <value>A collection of <see cref="PdfImportedCheckBoxItem"/> that represent check box items.</value>
        public new PdfImportedCheckBoxItemCollection Items { get { return base.Items as PdfImportedCheckBoxItemCollection; } }

        internal PdfImportedCheckBoxField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
            : base(dictionary, crossTable, new PdfImportedCheckBoxItemCollection())
        { }

        internal override PdfImportedStateItem CreateItem(int index, PdfDictionaryObject widget)
        {
            PdfImportedCheckBoxItem item = new PdfImportedCheckBoxItem(this, index, widget); return item;
        }

        /// <summary>
        /// Draws each widget's current checked state onto its own page, or the field's single state
        /// when there are no kids.
        /// </summary>
        internal override void DrawOnPage()
        {
            base.DrawOnPage();
            PdfArrayObject kids = Kids;
            if (kids != null)
            {
                for (int i = 0; i < kids.Count; i++)
                {
                    PdfImportedCheckBoxItem item = Items[i];
                    CheckBoxState state = (item.Checked ? CheckBoxState.Checked : CheckBoxState.Unchecked);
                    DrawStateAppearance(item.Page.Graphics, state, item);
                }
            }
            else
            {
                CheckBoxState fieldState = (Checked ? CheckBoxState.Checked : CheckBoxState.Unchecked);
                DrawStateAppearance(Page.Graphics, fieldState, null);
            }
        }

        /// <summary>
        /// Fills in any missing N or D appearances for each kid widget, or for the field's widget.
        /// </summary>
        internal override void CompleteAppearances()
        {
            base.CompleteAppearances();
            PdfArrayObject kids = Kids;
            if (kids != null)
            {
                for (int i = 0; i < kids.Count; i++)
                {
                    PdfDictionaryObject kidWidget = CrossTable.GetObject(kids[i]) as PdfDictionaryObject;
                    EnsureAppearanceDictionaries(kidWidget, Items[i]);
                }
            }
            else
            {
                PdfDictionaryObject widget = FirstWidget(DictionaryObject, CrossTable);
                EnsureAppearanceDictionaries(widget, null);
            }
        }
    }//end_class PdfImportedCheckBoxField
}//end_namespace ComponentPro.Pdf.Forms
