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
        /// The image's own size (before scaling).
        /// </summary>
        internal SizeF c_RYL
        {
            get { return ImageSize; }
        }
    }
}
