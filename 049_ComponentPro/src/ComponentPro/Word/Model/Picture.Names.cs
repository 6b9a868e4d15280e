// Written from its callers (048/049's readers, writers and layout): Picture's members under the names they call.
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class Picture
    {
        /// <summary>
        /// Whether the picture is in a header or footer (whose drawing and pixel-to-EMU unit are the header
        /// document's).
        /// </summary>
        internal bool c_AZW
        {
            get { return IsHeader; }
            set { IsHeader = value; }
        }

        internal bool c_XYW
        {
            get { return IsHeader; }
        }

        internal bool IsHeaderFooterPicture
        {
            get { return IsHeader; }
        }

        internal bool IsHeaderFooterOrtfImage
        {
            get { return IsHeader; }
        }

        /// <summary>
        /// The character format of the picture's run.
        /// </summary>
        internal CharacterFormat c_BWW
        {
            get { return CharFormat; }
        }

        internal CharacterFormat CharacterFormat
        {
            get { return CharFormat; }
        }

        /// <summary>
        /// The picture's z-order, kept XML layout, parts, text box body, shape id, image hash and bytes under the
        /// names the readers and writers use.
        /// </summary>
        internal int c_V4X
        {
            get { return ZOrder; }
            set { ZOrder = value; }
        }

        internal System.Collections.Generic.List<System.Xml.XmlNode> c_W5Y
        {
            get { return XmlLayout; }
        }

        internal System.Collections.Generic.List<System.IO.Stream> c_B8X
        {
            get { return Parts; }
        }

        internal int ShapeIndex
        {
            get { return ShapeID; }
            set { ShapeID = value; }
        }

        internal byte[] c_HW3
        {
            get { return ImageHashCode; }
        }

        /// <summary>
        /// The format of the picture's image.
        /// </summary>
        internal System.Drawing.Imaging.ImageFormat RawFormat
        {
            get { return Image != null ? Image.RawFormat : null; }
        }

        /// <summary>
        /// Whether a floating picture in a table cell is laid out in the cell (DrawingML's layoutInCell), under the
        /// names the readers and writers use.
        /// </summary>
        private bool layoutInCell = true;

        internal bool c_SDX
        {
            get { return layoutInCell; }
            set { layoutInCell = value; }
        }

        internal bool AllowInTable
        {
            get { return layoutInCell; }
            set { layoutInCell = value; }
        }

        internal bool LayoutInTableCell
        {
            get { return layoutInCell; }
            set { layoutInCell = value; }
        }

        internal bool CanMoveInTables
        {
            get { return layoutInCell; }
            set { layoutInCell = value; }
        }

        /// <summary>
        /// The id of the picture's image in the package the writers make; pictures of one image share it.
        /// </summary>
        internal int c_SZW { get; set; }

        internal int ImageZipID
        {
            get { return c_SZW; }
            set { c_SZW = value; }
        }

        /// <summary>
        /// Tells whether another picture has the same image (its hash, or its bytes where there is no hash).
        /// </summary>
        internal bool c_YRG(Picture other)
        {
            if (other == null)
            {
                return false;
            }
            byte[] mine = ImageHashCode ?? ImageBytes;
            byte[] theirs = other.ImageHashCode ?? other.ImageBytes;
            if (mine == null || theirs == null || mine.Length != theirs.Length)
            {
                return false;
            }
            for (int i = 0; i < mine.Length; i++)
            {
                if (mine[i] != theirs[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal bool HasSameImage(Picture other)
        {
            return c_YRG(other);
        }

        internal bool IsMatching(Picture other)
        {
            return c_YRG(other);
        }

        /// <summary>
        /// The picture's borders (a VML picture's bordertop ... elements).
        /// </summary>
        internal BorderCollection c_N4X
        {
            get { return Borders; }
        }

        /// <summary>
        /// Set where the picture was read from a VML shape, which the writers write back as one.
        /// </summary>
        internal bool c_YYW { get; set; }

        internal bool IsVMLPicture
        {
            get { return c_YYW; }
        }

        internal bool IsEmu
        {
            get { return IsHeader; }
        }

        /// <summary>
        /// Whether the picture is in a footnote or endnote.
        /// </summary>
        internal bool IsFootnotePicture
        {
            get { return GetAncestor(NodeType.Footnote) != null; }
        }

        /// <summary>
        /// The DrawingML effect extent elements the reader kept, written back as read.
        /// </summary>
        private System.Collections.Generic.List<System.IO.Stream> effectExtent;

        internal System.Collections.Generic.List<System.IO.Stream> EffectExtent
        {
            get { return effectExtent ?? (effectExtent = new System.Collections.Generic.List<System.IO.Stream>()); }
        }

        internal System.Collections.Generic.List<System.IO.Stream> EffectExtentList
        {
            get { return EffectExtent; }
        }

        /// <summary>
        /// The picture's image as the model keeps images (c_XYA), or null where it has none.
        /// </summary>
        internal c_XYA c_XYA
        {
            get
            {
                byte[] bytes = ImageBytes;
                return bytes == null || bytes.Length == 0 ? null : new c_XYA(new System.IO.MemoryStream(bytes));
            }
        }

        /// <summary>
        /// The picture's shape (its inline shape object: descriptor, container).
        /// </summary>
        internal InlineShapeObject c_V9A
        {
            get { return ShapeFormat; }
            set { ShapeFormat = value; }
        }

        /// <summary>
        /// The image's own size (before scaling).
        /// </summary>
        internal SizeF c_RYL
        {
            get { return ImageSize; }
            set { ImageSize = value; }
        }

        /// <summary>
        /// Set where the picture's size is given in points rather than pixels (the writers then convert it at
        /// 12689 EMU and 15 units a point); no reader sets it yet.
        /// </summary>
        internal bool c_VYW { get; set; }
    }
}
