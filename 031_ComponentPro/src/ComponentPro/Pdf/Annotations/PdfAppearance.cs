/*
 * Builds an annotation's appearance dictionary, creating the normal, rollover and pressed
 * templates on first access at the annotation's size and storing each as a reference under the
 * keys N, R and D. The dictionary is handed out through IPdfPrimitive.Element, so it holds
 * whichever templates have been read or assigned so far. The constructor forces the normal
 * template into existence.
 */
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Annotations
{
    /// <summary>
    /// Represents a PDF annotation appearance entry.
    /// </summary>
    public partial class PdfAppearance : IPdfPrimitive
    {
        private PdfTemplate m_normal = null;
        private PdfTemplate m_rollover = null;
        private PdfTemplate m_pressed = null;
        /// <summary>
        /// Read on each lazy creation for the template size, so the annotation passed to the
        /// constructor must not be null.
        /// </summary>
        private readonly PdfAnnotation m_annotation = null;

        /// <summary>
        /// Gets the normal annotation appearance.
        /// </summary>
        public PdfTemplate Normal {
            get {
                if (m_normal == null) {
                    m_normal = new PdfTemplate(m_annotation.Size);
                    m_dictionary.SetProperty("N", new PdfReferenceHolder(m_normal));
                }
                return m_normal;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException("Normal");
                }

                // Rewrites the N entry only when a different template is assigned; reassigning the
                // same instance leaves the dictionary as it is.
                if (m_normal != value) {
                    m_normal = value;
                    m_dictionary.SetProperty("N", new PdfReferenceHolder(m_normal));
                }
            }
        }

        /// <summary>
        /// Gets the mouse hover appearance for the annotation.
        /// </summary>
        public PdfTemplate MouseHover {
            get {
                if (m_rollover == null) {
                    m_rollover = new PdfTemplate(m_annotation.Size);
                    m_dictionary.SetProperty("R", new PdfReferenceHolder(m_rollover));
                }
                return m_rollover;
            }
            set {
                if (m_rollover != value) {
                    m_rollover = value;
                    m_dictionary.SetProperty("R", new PdfReferenceHolder(m_rollover));
                }
            }
        }

        /// <summary>
        /// Gets the pressed appearance for the annotation.
        /// </summary>
        public PdfTemplate Pressed {
            get {
                if (m_pressed == null) {
                    m_pressed = new PdfTemplate(m_annotation.Size);
                    m_dictionary.SetProperty("D", new PdfReferenceHolder(m_pressed));
                }
                return m_pressed;
            }
            set {
                if (value != m_pressed) {
                    m_pressed = value;
                    m_dictionary.SetProperty("D", new PdfReferenceHolder(m_pressed));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfAppearance"/> class.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        public PdfAppearance(PdfAnnotation annotation) {
            m_annotation = annotation;
            // Reading Normal here creates the normal template and its N entry right away, so
            // GetNormal returns a template from construction onward.
            PdfGraphics graphics = Normal.Graphics;
        }

        /// <summary>
        /// Returns the field without lazy creation, so callers can inspect a template without
        /// adding its entry to the dictionary.
        /// </summary>
        internal PdfTemplate GetNormal() {
            return m_normal;
        }

        internal PdfTemplate GetPressed() {
            return m_pressed;
        }

        #region IPdfPrimitive Members

        PdfPrimitive IPdfPrimitive.Element {
            get {
                return m_dictionary;
            }
        }

        #endregion

        /// <summary>
        /// Initialized at declaration, which runs before the constructor body, so the dictionary
        /// exists when the constructor reads Normal.
        /// </summary>
        private readonly PdfDictionary m_dictionary = new PdfDictionary();
    }
}
