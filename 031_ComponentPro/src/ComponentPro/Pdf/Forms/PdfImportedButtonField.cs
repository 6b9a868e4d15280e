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
        /// Holds one item per entry of the field's kid array, in the same order, so Items[i]
        /// matches kids[i].
        /// </summary>
        private PdfImportedButtonItemCollection buttonItems;
        #endregion

        #region Methods
        /// <summary>
        /// Reads the caption from the widget's MK/CA entry, falling back to the field value V (own
        /// or inherited), and finally to an empty string, so it never returns null.
        /// </summary>
        private string GetText()
        {
            PdfDictionaryObject widget = c_FJP(c_C6L, c_DVN);
            // A field with no separate widget is its own widget, so its dictionary is used
            // directly.
            if (widget == null) { widget = c_C6L; }
            string text = null;
            if (widget.c_ZD("MK"))
            {
                PdfDictionaryObject characteristics = c_DVN.c_GSE(widget["MK"]) as PdfDictionaryObject;
                if (characteristics.c_ZD("CA"))
                {
                    PdfStringObject caption = c_DVN.c_GSE(characteristics["CA"]) as PdfStringObject;
                    text = caption.c_OMA;
                }
            }
            // Only a missing caption falls through to V; an empty CA string is returned as it is.
            if (text == null)
            {
                PdfStringObject fieldValue = c_DVN.c_GSE(c_C6L["V"]) as PdfStringObject;
                if (fieldValue == null) { fieldValue = PdfImportedField.c_U8(c_C6L, c_DVN, "V", true) as PdfStringObject; }
                if (fieldValue != null) { text = fieldValue.c_OMA; }
                else { text = ""; }
            }
            return text;
        }
        /// <summary>
        /// Writes the caption into the widget's MK dictionary, creating MK when absent, and marks
        /// the field as changed.
        /// </summary>
        private void SetText(string text)
        {
            string caption = text;
            PdfDictionaryObject widget = c_FJP(c_C6L, c_DVN);
            if (widget == null) { widget = c_C6L; }
            if (widget.c_ZD("MK"))
            {
                PdfDictionaryObject characteristics = c_DVN.c_GSE(widget["MK"]) as PdfDictionaryObject;
                characteristics.c_ZXH("CA", caption);
                // The MK entry is written back even when it already existed.
                widget.c_W5L("MK", new PdfReferenceHolderObject(characteristics));
            }
            else
            {
                PdfDictionaryObject newCharacteristics = new PdfDictionaryObject();
                newCharacteristics.c_ZXH("CA", caption);
                widget.c_W5L("MK", new PdfReferenceHolderObject(newCharacteristics));
            }
            // Flags the field as modified so its appearance is rebuilt.
            c_CVS = true;
        }

        /// <summary>
        /// Draws the button onto page content. Each widget is drawn on its own page only when there
        /// is more than one kid; a single kid is drawn through the field itself.
        /// </summary>
        internal override void c_PYN()
        {
            base.c_PYN();
            PdfArrayObject kids = c_GVN;
            if (kids != null && kids.c_OE > 1)
            {
                for (int i = 0; i < kids.c_OE; i++)
                {
                    // Relies on Items having one entry per kid, in kid order.
                    PdfImportedFieldItem item = Items[i];
                    DrawButton(item.Page.Graphics, item);
                }
            }
            else { DrawButton(Page.Graphics, null); }
        }

        /// <summary>
        /// Regenerates the normal (N) and down (D) appearance streams for every widget.
        /// </summary>
        internal override void c_Q6L()
        {
            base.c_Q6L();
            PdfArrayObject kids = c_GVN;
            if (kids != null)
            {
                for (int i = 0; i < kids.c_OE; i++)
                {
                    PdfDictionaryObject kidWidget = c_DVN.c_GSE(kids[i]) as PdfDictionaryObject;
                    UpdateAppearance(kidWidget, Items[i]);
                }
            }
            else
            {
                PdfDictionaryObject widget = c_FJP(c_C6L, c_DVN);
                UpdateAppearance(widget, null);
            }
        }

        /// <summary>
        /// Does nothing unless the widget already has an AP dictionary with an N entry; appearances
        /// are only replaced, never created here.
        /// </summary>
        private void UpdateAppearance(PdfDictionaryObject widget, PdfImportedFieldItem item)
        {
            if (widget != null && widget.c_ZD("AP"))
            {
                PdfDictionaryObject appearance = c_DVN.c_GSE(widget["AP"]) as PdfDictionaryObject;
                if (appearance != null && appearance.c_ZD("N"))
                {
                    // A null item means the field's own bounds, which is the single-widget case.
                    RectangleF bounds = (item == null ? Bounds : item.Bounds);
                    PdfTemplate normal = new PdfTemplate(bounds.Size);
                    PdfTemplate down = new PdfTemplate(bounds.Size);
                    DrawButton(normal.Graphics, item);
                    // The down appearance is drawn the same as the normal one, so pressing shows
                    // no visual change.
                    DrawButton(down.Graphics, item);
                    appearance.c_W5L("N", new PdfReferenceHolderObject(normal));
                    appearance.c_W5L("D", new PdfReferenceHolderObject(down));
                    widget.c_W5L("AP", appearance);
                }
            }
        }

        /// <summary>
        /// The location is reset to the origin unless flattening, because templates use local
        /// coordinates while flattened output draws at page position.
        /// </summary>
        private void DrawButton(PdfGraphics graphics, PdfImportedFieldItem item)
        {
            PdfImportedStyledField.WidgetGraphicsProperties properties;
            GetGraphicsProperties(out properties, item);
            if (!Flatten) { properties.c_OSS.Location = new PointF(0, 0); }
            FieldPaintParams itemProperties = new FieldPaintParams(properties.c_OSS, properties.c_UEP, properties.c_PEP, properties.c_F2Q, properties.c_TJN, properties.c_WEP, properties.c_TEP, properties.c_GFP);
            // Centered alignment is applied only when flattening and only after the properties are
            // copied, so it affects the string format passed separately.
            if (Flatten) { properties.c_QGP.Alignment = PdfTextAlignment.Center; }
            FieldAppearancePainter.c_NEP(graphics, itemProperties, Text, properties.c_JRG, properties.c_QGP);
        }

        /// <summary>
        /// Determines maximum font size fits in button.
        /// </summary>
        /// <param name="fontFamily">Font family.</param>
        /// <returns>Font size.</returns>
        internal override float c_R0S(PdfFontFamily fontFamily)
        {
            // Scales a 12 pt measurement linearly to the usable width, capped at 12. Example: text
            // 200 wide at 12 pt, box width 104, border 2 gives 12*(104-8)/200 = 5.76.
            PdfFont font = new PdfStandardFont(fontFamily, 12f);
            float textWidth, fontSize;
            SizeF size = font.MeasureString(Text);
            textWidth = size.Width;
            fontSize = 12f * (Bounds.Size.Width - 4 * BorderWidth) / textWidth;
            // Text that already fits is never enlarged above 12 pt.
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
                // Writes are silently ignored when the ReadOnly flag is set.
                if ((eFieldFlags.ReadOnly & (eFieldFlags)c_Z8) == 0)
                {
                    // Marks the whole form as changed before the caption is written.
                    Form.c_V6O = true;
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

        internal PdfImportedButtonField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
            : base(dictionary, crossTable)
        {
            // Builds an item only for kid widgets; a field without kids gets an empty Items
            // collection.
            PdfArrayObject kids = c_GVN; buttonItems = new PdfImportedButtonItemCollection();
            if (kids != null)
            {
                for (int i = 0; i < kids.c_OE; i++)
                {
                    PdfDictionaryObject kidWidget = crossTable.c_GSE(kids[i]) as PdfDictionaryObject;
                    PdfImportedButtonItem item = new PdfImportedButtonItem(this, i, kidWidget);
                    buttonItems.c_WD(item);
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
            // Builds a Named action dictionary whose N entry is Print.
            PdfDictionaryObject action = new PdfDictionaryObject();
            action.c_W5L("N", new PdfNameObject("Print"));
            action.c_W5L("S", new PdfNameObject("Named"));
            PdfArrayObject kids = c_C6L["Kids"] as PdfArrayObject;
            if (kids != null)
            {
                // Only the first kid widget receives the action; the rest are untouched. An empty
                // kid array would fail here.
                PdfReferenceHolderObject firstKid = kids[0] as PdfReferenceHolderObject;
                PdfDictionaryObject kidDictionary = firstKid.c_OSN as PdfDictionaryObject;
                kidDictionary.c_W5L("A", action);
            }
            else { c_C6L.c_W5L("A", action); }
        }
        #endregion

    }//end_class PdfImportedButtonField
}//end_namespace ComponentPro.Pdf.Forms
