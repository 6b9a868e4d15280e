// Written from its caller (the Word 2010 writer DocxDocumentWriter): Picture's member under the name it calls.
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

    }
}
