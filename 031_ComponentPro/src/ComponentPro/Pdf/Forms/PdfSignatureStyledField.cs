using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Annotations.Forms;
using ComponentPro.Pdf.Graphics;

// The new form field that 031's signature field derives from (no part holds it), written from its callers: a field
// added to a page with one widget annotation, the field and its widget in one dictionary (the widget's). The field
// is put into the form of the loaded PDF whose page it is on when that document is saved. The digital signature that
// a field may carry (PdfDigitalSignature, PdfSignatureDictionary) is for the pages of new documents, whose forms
// this unit does not write: signing is not built.
namespace ComponentPro.Pdf.Forms
{
    /// <summary>A field of a form, holding its dictionary.</summary>
    public abstract class PdfField : IPdfObjectHolder
    {
        internal abstract PdfAnnotation Widget { get; }

        PdfObject IPdfObjectHolder.HeldObject
        {
            get { return Widget.DictionaryObject; }
        }
    }

    /// <summary>A signature field with its widget: bounds, colours and border.</summary>
    public abstract class PdfSignatureStyledField : PdfField
    {
        private readonly WidgetAnnotation m_widget = new WidgetAnnotation();

        protected PdfSignatureStyledField()
        {
            Initialize();
        }

        protected PdfSignatureStyledField(PdfPageBase page, string name)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A field needs a name.", "name");
            }
            Name = name;
            Page = page;
            page.Annotations.Add(m_widget);
            if (Form != null)
            {
                Form.Add(this);
            }
            Initialize();
        }

        internal override PdfAnnotation Widget
        {
            get { return m_widget; }
        }

        /// <summary>The widget, whose appearance the field draws.</summary>
        internal WidgetAnnotation PdfAppearance
        {
            get { return m_widget; }
        }

        /// <summary>The dictionary the field is written as: its widget's.</summary>
        internal PdfDictionary CreationDictionary
        {
            get { return m_widget.Dictionary; }
        }

        public string Name { get; private set; }

        public PdfPageBase Page { get; private set; }

        /// <summary>The form of the loaded document the page belongs to; null on a new document's page.</summary>
        internal PdfImportedForm Form
        {
            get { return Page is PdfImportedPage ? ((PdfImportedPage)Page).Document.Form : null; }
        }

        /// <summary>The widget's rectangle on the page, from its top left.</summary>
        public RectangleF Bounds
        {
            get { return m_widget.Bounds; }
            set { m_widget.Bounds = value; }
        }

        public PointF Location
        {
            get { return m_widget.Location; }
            set { m_widget.Location = value; }
        }

        public SizeF Size
        {
            get { return m_widget.Size; }
            set { m_widget.Size = value; }
        }

        public PdfBrush BackBrush { get; set; }

        public PdfPen BorderPen { get; set; } = new PdfPen(Color.Black);

        public PdfBorderStyle BorderStyle { get; set; }

        public int BorderWidth { get; set; } = 1;

        public PdfBrush ShadowBrush { get; set; } = new PdfSolidBrush(Color.Gray);

        public int RotationAngle { get; set; }

        /// <summary>Sets the field's entries; a subclass adds its own.</summary>
        protected virtual void Initialize()
        {
            if (Name != null)
            {
                CreationDictionary.SetProperty("T", new PdfStringPrimitive(Name));
            }
        }

        /// <summary>Runs before the page is written.</summary>
        internal virtual void BeforePageSave()
        {
        }

        /// <summary>Runs before a signature is calculated (signing is not built).</summary>
        internal virtual void BeforeSignatureCalculate()
        {
        }
    }

    /// <summary>Draws the default appearance of a signature field: its background and border.</summary>
    internal class FieldPainter : FieldAppearancePainter
    {
        internal static void DrawSignature(PdfGraphics graphics, PaintParams style)
        {
            if (style.BackBrush != null)
            {
                graphics.DrawRectangle(style.BackBrush, style.Bounds);
            }
            if (style.BorderPen != null && style.BorderWidth > 0)
            {
                graphics.DrawRectangle(style.BorderPen, style.Bounds);
            }
        }
    }
}

namespace ComponentPro.Pdf.Security
{
    /// <summary>A digital signature for a signature field: its certificate, and whether the field shows the default
    /// signature appearance.</summary>
    public class PdfDigitalSignature
    {
        public X509Certificate2 Certificate { get; set; }

        public bool ShowDefaultTemplate { get; set; }
    }

    /// <summary>The signature dictionary of a signed field. Signing is not built: writing one fails.</summary>
    internal class PdfSignatureDictionary : IPdfPrimitive
    {
        internal PdfSignatureDictionary(PdfDocument document, PdfDigitalSignature signature, X509Certificate2 certificate)
        {
        }

        PdfPrimitive IPdfPrimitive.Element
        {
            get { throw new NotSupportedException("Signing is not built."); }
        }
    }
}
