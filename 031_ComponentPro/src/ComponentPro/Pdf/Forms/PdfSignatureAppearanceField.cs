using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Security;
using ComponentPro.Pdf.Text;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF signature field that is widely used in PDF electronic forms.
    /// </summary>
    public abstract class PdfSignatureAppearanceField : PdfSignatureStyledField
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        protected PdfSignatureAppearanceField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page">Page containing this field</param>
        /// <param name="name">Field name</param>
        protected PdfSignatureAppearanceField(PdfPageBase page, string name)
            : base(page, name)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the signature appearance
        /// </summary>
        public PdfAppearance Appearance
        {
            // Returns the same appearance object that BeforePageSave checks and draws into, so
            // changes made here before saving are kept.
            get { return PdfAppearance.Appearance; }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// This method is called before the page is saved but after the text-filed has been flattened.
        /// </summary>
        internal override void BeforePageSave()
        {
            // Base work runs first, then the default appearance is drawn.
            base.BeforePageSave();

            // Nothing is drawn when there is no form or NeedAppearances is set, which asks the
            // viewer to build appearances itself. An existing appearance stream is never
            // overwritten.
            if (Form != null && !Form.NeedAppearances)
                if (PdfAppearance.GetAppearanceStream() == null)
                    DrawAppearance(PdfAppearance.Appearance.Normal);
        }

        /// <summary>
        /// The method draws an appearance stream that is associated with the signature field.
        /// </summary>
        /// <param name="template">Template to draw the appearance into.</param>
        protected virtual void DrawAppearance(PdfTemplate template)
        {
        }

        #endregion
    }
}
