using System;
using System.Drawing;

namespace ComponentPro.Pdf.Annotations
{
    /// <summary>
    /// Represents the base class for the file-based PDF annotations.
    /// </summary>
    public abstract class PdfFileAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Stays null until Appearance is read or assigned; Save writes "AP" only when it is
        /// non-null.
        /// </summary>
        private PdfAppearance m_appearance = null;

        /// <summary>
        /// Gets or sets the full path to the associated file.
        /// </summary>
        /// <value>A <see cref="string"/>value representing a file name.</value>
        /// <remarks>The <see cref="FileName"/> property must contain
        /// a valid file name. Otherwise, an exception will be thrown.</remarks>
        /// <exception cref="ArgumentNullException">The FileName property value is null reference
        /// (Nothing in Visual Basic).</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file does not exist. No 
        /// exception is thrown until the annotation is rendered or accessed.</exception>
        /// <exception cref="ArgumentException">The FileName property is a zero length string, 
        /// contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="System.IO.PathTooLongException">The FileName parameter is longer than 
        /// the system-defined maximum length. For example, on Windows-based platforms, 
        /// paths must be less than 248 characters, and file names must be less than 260 characters.</exception>
        /// <exception cref="System.NotSupportedException">The FileName property refers to 
        /// a non-file device, such as "con:", "com1:", "lpt1:", etc.</exception>
        /// <exception cref="System.UnauthorizedAccessException">The file specified by the property cannot be
        /// opened (for example, it is a directory or the caller does not have the required permissions).</exception>
        /// <exception cref="System.IO.IOException">An I/O error, such as specifying FileMode.CreateNew when the file
        /// specified by path already exists, occurred. Or the stream has been closed.</exception>
        public abstract string FileName { get; set; }
        /// <summary>
        /// Gets or sets the annotation appearance
        /// </summary>
        public PdfAppearance Appearance {
            get {
                if (m_appearance == null) {
                    // Constructing PdfAppearance also creates its normal template, sized from this
                    // annotation's current Size.
                    m_appearance = new PdfAppearance(this);
                }
                return m_appearance;
            }
            set {
                // Assigning null is accepted and makes Save leave out the "AP" entry.
                if (m_appearance != value) {
                    m_appearance = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFileAnnotation"/> class.
        /// </summary>
        protected PdfFileAnnotation() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFileAnnotation"/> class with the specified 
        /// <see cref="System.Drawing.RectangleF"/> structure.
        /// </summary>
        /// <param name="rectangle">The structure that defines the position and size of the annotation.</param>
        protected PdfFileAnnotation(RectangleF rectangle)
            : base(rectangle) {
        }

        /// <summary>
        /// Saves the annotation object.
        /// </summary>
        protected override void Save() {
            // Base entries are written first, then "AP" is added to the same dictionary.
            base.Save();
            // Reading Normal goes through the lazy getter, which creates a normal template if none
            // exists, so in practice the outcome turns on whether an appearance was ever requested
            // or assigned.
            if (m_appearance != null && m_appearance.Normal != null) {
                m_dictionary.SetProperty("AP", m_appearance);
            }
        }
    }
}
