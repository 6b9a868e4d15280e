// Written from its callers (the Word 2010 writer c_JXA; the .doc writer c_PWA names c_VYW too): Picture's members
// under the names they call.
namespace ComponentPro.Word
{
    public partial class Picture
    {
        /// <summary>
        /// Whether the picture is a metafile, which the DOCX writer stores as a .wmf image part (and a raster
        /// image as .jpeg).
        /// </summary>
        internal bool isWMF
        {
            get { return isMetafile; }
        }

        /// <summary>
        /// Whether the picture is in a footnote or endnote, whose pictures take the document's pixel-to-EMU
        /// unit even where they are also counted as a header's (as 048's readable picture writer chooses it).
        /// </summary>
        internal bool c_VYW
        {
            get { return IsFootnotePicture; }
        }
    }
}
