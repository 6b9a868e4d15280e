using System.Drawing;
using ComponentPro.Pdf.Graphics;

// The appearance of a changed choice field, which 031's choice field does not draw: as the push button draws its
// caption again, the chosen options' texts are drawn into the widget's normal appearance when the form is saved.
namespace ComponentPro.Pdf.Forms
{
    public partial class PdfImportedChoiceField
    {
        internal override void CompleteAppearances()
        {
            base.CompleteAppearances();
            PdfDictionaryObject widget = FirstWidget(DictionaryObject, CrossTable);
            PdfDictionaryObject appearance = CrossTable.GetObject(widget["AP"]) as PdfDictionaryObject;
            bool created = appearance == null;
            if (created) { appearance = new PdfDictionaryObject(); }
            PdfImportedStyledField.WidgetGraphicsProperties properties;
            GetGraphicsProperties(out properties, null);
            PdfTemplate normal = new PdfTemplate(properties.Bounds.Size);
            RectangleF area = new RectangleF(PointF.Empty, properties.Bounds.Size);
            if (properties.BackBrush != null) { normal.Graphics.DrawRectangle(properties.BackBrush, area); }
            if (properties.BorderPen != null) { normal.Graphics.DrawRectangle(properties.BorderPen, area); }
            // A combo box shows its choice in the middle; a list box its chosen options from the top, a line each.
            PdfFont font = properties.Font;
            float lineHeight = font.Size * 1.2f;
            bool combo = (Flags & (1 << 17)) != 0;
            float y = combo ? (area.Height - lineHeight) / 2 : 2;
            foreach (PdfImportedListItem item in SelectedItem)
            {
                normal.Graphics.DrawString(item.Text, font, properties.ForeBrush, new RectangleF(2, y, area.Width - 4, lineHeight), properties.StringFormat);
                y += lineHeight;
            }
            appearance.SetEntry("N", new PdfReferenceHolderObject(normal));
            // A new appearance dictionary goes into the widget once it holds its /N: stored before, the /N stayed
            // pending in it and was never written.
            if (created) { widget.SetEntry("AP", new PdfReferenceHolderObject(appearance)); }
        }
    }
}
