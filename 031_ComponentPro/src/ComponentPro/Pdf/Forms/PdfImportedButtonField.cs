/*
 * Wraps an imported push-button field whose caption is kept in the widget's MK dictionary under
 * CA, with the field value V as a read-side fallback. The constructor builds one item per Kids
 * entry. DrawOnPage paints onto page graphics, and CompleteAppearances repaints the normal and
 * down streams into new templates. Both routes end in DrawButton, which reads Text on every call,
 * so a caption set earlier is drawn by whichever runs afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ComponentPro.Pdf.Xfa;
using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.OpenType;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents button field form field in the document.
    /// </summary>
    public class PdfImportedButtonField : PdfImportedStyledField
    {
        #region Fields
        /// <summary>
        /// Filled only in the constructor, one item per Kids entry in the same order, so Items[i]
        /// matches Kids[i]; it stays empty when the field has no Kids array.
        /// </summary>
        private PdfImportedButtonItemCollection buttonItems;
        #endregion

        #region Methods
        /// <summary>
        /// Reads from the first widget, or from the field dictionary when FirstWidget finds none.
        /// MK/CA wins; only when no caption was found is V consulted, and an empty string rather
        /// than null comes back when V holds no string either.
        /// </summary>
        private string GetText()
        {
            PdfDictionaryObject widget = FirstWidget(DictionaryObject, CrossTable);
            if (widget == null) { widget = DictionaryObject; }
            string text = null;
            if (widget.ContainsKey("MK"))
            {
                PdfDictionaryObject characteristics = CrossTable.GetObject(widget["MK"]) as PdfDictionaryObject;
                if (characteristics.ContainsKey("CA"))
                {
                    PdfStringObject caption = CrossTable.GetObject(characteristics["CA"]) as PdfStringObject;
                    text = caption.Value;
                }
            }
            if (text == null)
            {
                PdfStringObject fieldValue = CrossTable.GetObject(DictionaryObject["V"]) as PdfStringObject;
                // A V that is absent or not a string directly on this dictionary is retried
                // through GetFieldEntry with its flag set to true.
                if (fieldValue == null) { fieldValue = PdfImportedField.GetFieldEntry(DictionaryObject, CrossTable, "V", true) as PdfStringObject; }
                if (fieldValue != null) { text = fieldValue.Value; }
                else { text = ""; }
            }
            return text;
        }
        /// <summary>
        /// Writes into the same dictionary GetText reads first, so a later GetText returns this
        /// caption without looking at V, which stays unchanged. An existing MK is updated and
        /// re-stored; otherwise a new MK holding only CA is attached.
        /// </summary>
        private void SetText(string text)
        {
            string caption = text;
            PdfDictionaryObject widget = FirstWidget(DictionaryObject, CrossTable);
            if (widget == null) { widget = DictionaryObject; }
            if (widget.ContainsKey("MK"))
            {
                PdfDictionaryObject characteristics = CrossTable.GetObject(widget["MK"]) as PdfDictionaryObject;
                characteristics.SetString("CA", caption);
                widget.SetEntry("MK", new PdfReferenceHolderObject(characteristics));
            }
            else
            {
                PdfDictionaryObject newCharacteristics = new PdfDictionaryObject();
                newCharacteristics.SetString("CA", caption);
                widget.SetEntry("MK", new PdfReferenceHolderObject(newCharacteristics));
            }
            Changed = true;
        }

        /// <summary>
        /// With more than one kid, each item is drawn on its own page with its own properties. With
        /// no Kids or a single kid, one drawing goes to the field's Page with a null item, so
        /// field-level properties apply.
        /// </summary>
        internal override void DrawOnPage()
        {
            base.DrawOnPage();
            PdfArrayObject kids = Kids;
            if (kids != null && kids.Count > 1)
            {
                for (int i = 0; i < kids.Count; i++)
                {
                    PdfImportedFieldItem item = Items[i];
                    DrawButton(item.Page.Graphics, item);
                }
            }
            else { DrawButton(Page.Graphics, null); }
        }

        /// <summary>
        /// Kids and Items advance together, so index i selects both the widget dictionary and its
        /// item; without Kids the first widget is used with field-level properties.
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
                    UpdateAppearance(kidWidget, Items[i]);
                }
            }
            else
            {
                PdfDictionaryObject widget = FirstWidget(DictionaryObject, CrossTable);
                UpdateAppearance(widget, null);
            }
        }

        /// <summary>
        /// Only widgets that already have AP with an N entry are touched. N and D are both replaced
        /// by templates sized to the item or field bounds and drawn identically, so the pressed
        /// look equals the normal one.
        /// </summary>
        private void UpdateAppearance(PdfDictionaryObject widget, PdfImportedFieldItem item)
        {
            if (widget != null && widget.ContainsKey("AP"))
            {
                PdfDictionaryObject appearance = CrossTable.GetObject(widget["AP"]) as PdfDictionaryObject;
                if (appearance != null && appearance.ContainsKey("N"))
                {
                    RectangleF bounds = (item == null ? Bounds : item.Bounds);
                    PdfTemplate normal = new PdfTemplate(bounds.Size);
                    PdfTemplate down = new PdfTemplate(bounds.Size);
                    DrawButton(normal.Graphics, item);
                    DrawButton(down.Graphics, item);
                    appearance.SetEntry("N", new PdfReferenceHolderObject(normal));
                    appearance.SetEntry("D", new PdfReferenceHolderObject(down));
                    widget.SetEntry("AP", appearance);
                }
            }
        }

        private void DrawButton(PdfGraphics graphics, PdfImportedFieldItem item)
        {
            PdfImportedStyledField.WidgetGraphicsProperties properties;
            GetGraphicsProperties(out properties, item);
            // A non-flattened drawing goes into a template whose origin is the widget corner, so
            // the location is reset to zero; flattening draws at the real page position.
            if (!Flatten) { properties.Bounds.Location = new PointF(0, 0); }
            FieldPaintParams itemProperties = new FieldPaintParams(properties.Bounds, properties.BackBrush, properties.ForeBrush, properties.BorderPen, properties.BorderStyle, properties.BorderWidth, properties.ShadowBrush, properties.Rotation);
            // Flattened output forces centred text; template output keeps the field's own
            // alignment.
            if (Flatten) { properties.StringFormat.Alignment = PdfTextAlignment.Center; }
            FieldAppearancePainter.DrawButton(graphics, itemProperties, Text, properties.Font, properties.StringFormat);
        }

        /// <summary>
        /// Determines maximum font size fits in button.
        /// </summary>
        /// <param name="fontFamily">Font family.</param>
        /// <returns>Font size.</returns>
        internal override float GetFittingFontSize(PdfFontFamily fontFamily)
        {
            PdfFont font = new PdfStandardFont(fontFamily, 12f);
            float textWidth, fontSize;
            SizeF size = font.MeasureString(Text);
            textWidth = size.Width;
            // Scales the 12-point width to the space left after four border widths, capped at 12.
            // Example: text 60 wide, bounds 100, border 2 gives 12 * 92 / 60 = 18.4, capped to 12;
            // bounds 40 gives 12 * 32 / 60 = 6.4.
            fontSize = 12f * (Bounds.Size.Width - 4 * BorderWidth) / textWidth;
            fontSize = fontSize > 12f ? 12f : fontSize;
            return fontSize;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets form field caption.
        /// </summary>
        /// <value>A <see cref="String"/> that represents form field caption.</value>
        /// <remarks>PdfStringFormat properties are not applied on Text property.</remarks>
        public string Text
        {
            get { return GetText(); }
            set
            {
                // Read-only fields ignore the assignment silently; otherwise the form is marked
                // changed before the caption is written.
                if ((eFieldFlags.ReadOnly & (eFieldFlags)Flags) == 0)
                {
                    Form.Changed = true;
                    SetText(value);
                }
            }
        }

        /// <summary>
        /// Gets control widget items.
        /// </summary>
        /// <value>A collection of <see cref="PdfImportedButtonItem"/> that represent <see cref="PdfImportedButtonField"/>'s items.</value>
        public PdfImportedButtonItemCollection Items { get { return buttonItems; } }
        #endregion

        #region .ctor

        /// <summary>
        /// Each item keeps its kid index, which it later swaps into the field's DefaultIndex to
        /// read its own bounds, page and styling.
        /// </summary>
        internal PdfImportedButtonField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
            : base(dictionary, crossTable)
        {
            PdfArrayObject kids = Kids; buttonItems = new PdfImportedButtonItemCollection();
            if (kids != null)
            {
                for (int i = 0; i < kids.Count; i++)
                {
                    PdfDictionaryObject kidWidget = crossTable.GetObject(kids[i]) as PdfDictionaryObject;
                    PdfImportedButtonItem item = new PdfImportedButtonItem(this, i, kidWidget);
                    buttonItems.Add(item);
                }
            }
        }//end_ctor
        #endregion

        #region Methods

        /// <summary>
        /// Adds document print action to the field.
        /// </summary>
        public void AddPrintAction()
        {
            PdfDictionaryObject action = new PdfDictionaryObject();
            action.SetEntry("N", new PdfNameObject("Print"));
            action.SetEntry("S", new PdfNameObject("Named"));
            // Reads Kids straight from the dictionary; when present, the Named Print action goes
            // only on the first kid, taken as a reference holder, otherwise on the field
            // dictionary.
            PdfArrayObject kids = DictionaryObject["Kids"] as PdfArrayObject;
            if (kids != null)
            {
                PdfReferenceHolderObject firstKid = kids[0] as PdfReferenceHolderObject;
                PdfDictionaryObject kidDictionary = firstKid.Target as PdfDictionaryObject;
                kidDictionary.SetEntry("A", action);
            }
            else { DictionaryObject.SetEntry("A", action); }
        }
        #endregion

    }//end_class PdfImportedButtonField
}//end_namespace ComponentPro.Pdf.Forms
