namespace ComponentPro.Pdf.Annotations
{
    /// <summary>
    /// Represents the Annotation object Appearance entry.
    /// </summary>
    public class PdfExtendedAppearance : IPdfPrimitive
    {
        #region Fields
        /// <summary>
        /// States are created on first read only, so states never read are never added to the
        /// dictionary.
        /// </summary>
        private PdfAppearanceState m_normal = null;
        private PdfAppearanceState m_pressed = null;
        private PdfAppearanceState m_rollover = null;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the normal appearance state for the annotation.
        /// </summary>
        public PdfAppearanceState Normal {
            get {
                if (m_normal == null) {
                    m_normal = new PdfAppearanceState();
                    // Keys follow the PDF appearance dictionary: "N" normal, "R" rollover, "D"
                    // down; each state is stored as an indirect reference.
                    m_dictionary.SetProperty("N", new PdfReferenceHolder(m_normal));
                }
                return m_normal;
            }
        }

        /// <summary>
        /// Gets the mouse hover appearance state for this annotation.
        /// </summary>
        public PdfAppearanceState MouseHover {
            get {
                if (m_rollover == null) {
                    m_rollover = new PdfAppearanceState();
                    m_dictionary.SetProperty("R", new PdfReferenceHolder(m_rollover));
                }
                return m_rollover;
            }
        }

        /// <summary>
        /// Gets the pressed appearance state for this annotation.
        /// </summary>
        public PdfAppearanceState Pressed {
            get {
                if (m_pressed == null) {
                    m_pressed = new PdfAppearanceState();
                    m_dictionary.SetProperty("D", new PdfReferenceHolder(m_pressed));
                }
                return m_pressed;
            }
        }
        #endregion

        #region IPdfPrimitive Members

        /// <summary>
        /// The dictionary holds only the states read so far.
        /// </summary>
        PdfPrimitive IPdfPrimitive.Element {
            get {
                return m_dictionary;
            }
        }
        #endregion
        private readonly PdfDictionary m_dictionary = new PdfDictionary();
    }
}
