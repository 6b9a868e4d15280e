/*
 * Holds the data for one image in a PDF export: its bounds rectangle, the image object, its index
 * and, internally, a name and a used flag. Bounds, Image and Index are read-only outside the
 * assembly, while internal setters and the internal Name and IsUsed properties let assembly code
 * fill or change them after construction.
 */
using System.Drawing;

namespace ComponentPro.Pdf.Exporting
{
    /// <summary>
    /// Represents the PDF image information.
    /// </summary>
    public class PdfImageInfo
    {
        #region Fields
        RectangleF bounds;
        Image image;
        int index;
        string name;
        bool isUsed;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Leaves every field at its default: empty bounds, null image, index 0, null name and
        /// IsUsed false.
        /// </summary>
        internal PdfImageInfo()
        {
        }

        /// <summary>
        /// Name stays null with this overload; only the four-argument constructor or the Name
        /// setter assigns it.
        /// </summary>
        internal PdfImageInfo(RectangleF imageBounds, Image imageData, int imageIndex)
        {
            bounds = imageBounds;
            image = imageData;
            index = imageIndex;
        }

        internal PdfImageInfo(RectangleF imageBounds, Image imageData, int imageIndex, string imageName)
        {
            bounds = imageBounds;
            image = imageData;
            index = imageIndex;
            name = imageName;
        }
        #endregion Constructor
        #region Properties
        /// <summary>
        /// Gets the bounds of image.
        /// </summary>
        /// <value>The Image bounds.</value>
        public RectangleF Bounds
        {
            get { return bounds; }
            internal set { bounds = value; }
        }

        /// <summary>
        /// Gets the Image.
        /// </summary>
        /// <value>The Image.</value>
        public Image Image
        {
            get { return image; }
            internal set { image = value; }
        }

        /// <summary>
        /// Gets the index of image.
        /// </summary>
        /// <value>The Image index.</value>
        public int Index
        {
            get { return index; }
            internal set { index = value; }
        }

        internal string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// No constructor sets this flag, so it starts false.
        /// </summary>
        internal bool IsUsed
        {
            get { return isUsed; }
            set { isUsed = value; }
        }
        #endregion Properties
    }
}
