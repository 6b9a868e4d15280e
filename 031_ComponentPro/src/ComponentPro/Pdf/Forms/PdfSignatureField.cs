using System.Drawing;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Security;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF signature field.
    /// </summary>
    public class PdfSignatureField : PdfSignatureAppearanceField
    {
        #region Fields

        /// <summary>
        /// Null means no signature dictionary is written and no default appearance is drawn.
        /// </summary>
        private PdfDigitalSignature _digitalSignature = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page">Page containing this field</param>
        /// <param name="name">Field name</param>
        public PdfSignatureField(PdfPageBase page, string name) 
            : base(page, name) 
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        internal PdfSignatureField()
        {
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Gets the signature appearance
        /// </summary>
        /// <remarks>
        /// Signature field can have one appearance only.
        /// </remarks>
        public new PdfAppearance Appearance
        {
            // Hides the inherited property but returns the same single appearance.
            get { return PdfAppearance.Appearance; }
        }

        /// <summary>
        /// Gets or sets the digital signature associated with the field.
        /// </summary>
        public PdfDigitalSignature Signature
        {
            get { return _digitalSignature; }
            set { _digitalSignature = value; }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Initializes the field.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Set after base initialization so "Sig" replaces any field type the base wrote.
            CreationDictionary.SetProperty("FT", new PdfName("Sig"));
        }

        /// <summary>
        /// This method is called before the page is saved but after the text-filed has been flattened.
        /// </summary>
        internal override void BeforePageSave()
        {
            // The base call may draw the default appearance, which needs the signature assigned
            // before the page is saved.
            base.BeforePageSave();
            if (_digitalSignature != null)
            {
                // Page must be a PdfPage or the cast throws. A new signature dictionary is built
                // on every save and replaces any earlier V.
                PdfSignatureDictionary signatureTemplate = new PdfSignatureDictionary(((PdfPage)Page).OwnerDocument, _digitalSignature, _digitalSignature.Certificate);
                CreationDictionary["V"] = new PdfReferenceHolder(signatureTemplate);
            }
        }
        
        /// <summary>
        /// This method is called after the page has been regerated but befor the signature has been calculated.
        /// </summary>
        internal override void BeforeSignatureCalculate()
        {
            base.BeforeSignatureCalculate();
            // Draws the appearance into the page content at the field location before the
            // signature is calculated. Nothing is drawn when no appearance stream exists.
            if (PdfAppearance.GetAppearanceStream() != null)
            {
                Page.Graphics.DrawPdfTemplate(Appearance.Normal, Location);
            }
        }

        /// <summary>
        /// The method draws an appearance stream that is associated with the signature field.
        /// </summary>
        /// <param name="template">Template to draw the appearance into.</param>
        protected override void DrawAppearance(PdfTemplate template)
        {
            base.DrawAppearance(template);
            if (_digitalSignature != null && _digitalSignature.ShowDefaultTemplate)
            {
                // The rectangle starts at the origin because template coordinates are local to the
                // template. No foreground brush is passed.
                PaintParams style = new PaintParams(new RectangleF(PointF.Empty, Size), 
                    BackBrush, (PdfBrush)null, BorderPen, BorderStyle, BorderWidth, 
                    ShadowBrush, RotationAngle);
                FieldPainter.DrawSignature(template.Graphics, style);
            }
        }
        
        #endregion
    }
}
