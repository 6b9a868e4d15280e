// Written from its callers (WordDocument's EPub save): a document as an EPub book in its plainest form, one chapter
// holding the XHTML page the HTML writer XhtmlDocumentWriter makes.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes the EPub container: the uncompressed mimetype first, the container file, the package document with its
    /// manifest, spine and table of contents, and the chapter.
    /// </summary>
    internal class EpubWriter
    {
        internal void Save(string fileName, WordDocument document)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                Save(stream, document);
            }
        }

        internal void Save(Stream stream, WordDocument document)
        {
            MemoryStream chapter = new MemoryStream();
            new XhtmlDocumentWriter().Write(document, chapter);

            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                AddEntry(archive, "mimetype", "application/epub+zip", CompressionLevel.NoCompression);
                AddEntry(archive, "META-INF/container.xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\">" +
                    "<rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>",
                    CompressionLevel.Optimal);
                AddEntry(archive, "OEBPS/content.opf",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"id\">" +
                    "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>Document</dc:title>" +
                    "<dc:language>en</dc:language><dc:identifier id=\"id\">document</dc:identifier></metadata>" +
                    "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>" +
                    "<item id=\"chapter\" href=\"chapter.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>" +
                    "<spine toc=\"ncx\"><itemref idref=\"chapter\"/></spine></package>",
                    CompressionLevel.Optimal);
                AddEntry(archive, "OEBPS/toc.ncx",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\">" +
                    "<head><meta name=\"dtb:uid\" content=\"document\"/></head><docTitle><text>Document</text></docTitle>" +
                    "<navMap><navPoint id=\"chapter\" playOrder=\"1\"><navLabel><text>Document</text></navLabel>" +
                    "<content src=\"chapter.xhtml\"/></navPoint></navMap></ncx>",
                    CompressionLevel.Optimal);
                ZipArchiveEntry entry = archive.CreateEntry("OEBPS/chapter.xhtml", CompressionLevel.Optimal);
                using (Stream output = entry.Open())
                {
                    chapter.WriteTo(output);
                }
            }
        }

        private static void AddEntry(ZipArchive archive, string name, string text, CompressionLevel level)
        {
            ZipArchiveEntry entry = archive.CreateEntry(name, level);
            using (Stream output = entry.Open())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                output.Write(data, 0, data.Length);
            }
        }
    }
}
