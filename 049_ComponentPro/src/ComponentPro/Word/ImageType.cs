// Written from its callers (WordDocument.ConvertToImage and the page renderer DocumentLayouter): the kind of image a page is
// drawn into.
namespace ComponentPro.Word
{
    /// <summary>
    /// The kind of image a document page is rendered to.
    /// </summary>
    public enum ImageType
    {
        Bitmap,
        Metafile
    }
}
