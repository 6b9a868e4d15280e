using System.IO;
using System.IO.Compression;
using System.Text;
using ComponentPro.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The DOCX package under the names the DOCX reader and writer use (MemoryZipArchive the zip, DocxPackage its folders and parts),
    // the zlib inflater ZlibInflater, the OLE object types' program ids (OleProgIds) and a form field's data (c_V4A).
    public class PackageTests
    {
        private static MemoryStream Text(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        // Three parts zipped and read back: a backslash path is the same entry as a slash path, the package gives
        // a folder's parts (by name) and relationships (by path, as DocxDocumentReader asks them), a part's content, and no
        // part for a missing name.
        [Fact]
        public void ZipPackageGivesItsFoldersAndParts()
        {
            MemoryZipArchive zip = new MemoryZipArchive();
            zip.AddEntry("word\\document.xml", Text("<w:document/>"), true, FileAttributes.Archive);
            zip.AddEntry("word/_rels/document.xml.rels", Text("<Relationships/>"), true, FileAttributes.Archive);
            zip.AddEntry("word/theme/theme1.xml", Text("<theme/>"), true, FileAttributes.Archive);
            MemoryStream archive = new MemoryStream();
            zip.c_CBC(archive, false);
            archive.Position = 0;

            MemoryZipArchive read = new MemoryZipArchive();
            read.c_FBG(archive, true);
            Assert.Equal(3, read.Entries.Count);
            Assert.True(read.c_UUD("word\\theme\\theme1.xml") >= 0);

            DocxPackage package = new DocxPackage();
            package.Load(read);
            Assert.Contains("document.xml", package.FindFolder("word/").Files.Keys);
            Assert.Contains("word/_rels/document.xml.rels", package.FindFolder("word/").c_WYA.Keys);
            Assert.Null(package.c_ZUX("word/x.xml"));
            Assert.Equal("<theme/>", new StreamReader(package.c_ZUX("word/theme/theme1.xml").c_ZCG).ReadToEnd());
        }

        // A zlib stream (header 78 9C, then deflate) inflated.
        [Fact]
        public void ZlibStreamIsInflated()
        {
            byte[] raw = Encoding.ASCII.GetBytes(new string('a', 1000) + "hello");
            MemoryStream zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                deflate.Write(raw, 0, raw.Length);
            zlib.Position = 0;

            byte[] buffer = new byte[4096];
            int read = new ZlibInflater(zlib).c_TYB(buffer, 0, buffer.Length);
            Assert.Equal(raw.Length, read);
            Assert.Equal("hello", Encoding.ASCII.GetString(buffer, read - 5, 5));
        }

        // A check box's form field data (FFData, as c_V4A): its protected, exact-size and recalculate bits set
        // through their properties, written and read back with its name, default and help text.
        [Fact]
        public void FormFieldDataKeepsItsFlags()
        {
            c_V4A data = new c_V4A(FieldType.FieldFormCheckBox);
            data.Name = "Check1";
            data.DefaultChecked = true;
            data.HelpText = "help";
            data.IsProtected = true;
            data.ExactSize = true;
            data.CalculateOnExit = true;
            Assert.Equal(0x4601, data.Flags & 0xFF03);   // the bits between hold the result (none: 25)

            MemoryStream stream = new MemoryStream();
            data.c_FOB(stream);
            stream.Position = 0;
            c_V4A read = new c_V4A(FieldType.FieldFormCheckBox, new BinaryReader(stream));
            Assert.Equal("Check1", read.Name);
            Assert.True(read.DefaultChecked);
            Assert.Equal("help", read.HelpText);
            Assert.True(read.IsProtected && read.ExactSize && read.CalculateOnExit);
            data.IsProtected = false;
            Assert.Equal(0x4401, data.Flags & 0xFF03);
        }

        [Fact]
        public void OleObjectTypeAndProgramIdMatch()
        {
            Assert.Equal("Excel.Sheet.12", OleProgIds.c_EQC(OleObjectType.ExcelWorksheet, false));
            Assert.Equal(OleObjectType.Word_97_2003_Document, OleProgIds.GetTypeByProgId("word.document.8"));
            Assert.Equal(OleObjectType.Unknown, OleProgIds.GetTypeByProgId("No.Such.Program"));
            Assert.Equal(new System.Guid("00020906-0000-0000-C000-000000000046"), OleProgIds.GetClassId(OleObjectType.Word_97_2003_Document));
        }

        // An object of a type the object info stream lists no flags for is written into the object pool, and read back.
        [Fact]
        public void OleObjectOfUnlistedTypeIsWrittenIntoThePool()
        {
            MemoryStream pool = new MemoryStream();
            using (CompoundStorageNode document = CompoundStorageNode.CreateNew())
            {
                using (CompoundStorageNode objects = document.CreateStorage("ObjectPool"))
                    objects.CreateStorage("_1").Dispose();
                document.Flush();
                document.WriteTo(pool);
            }
            byte[] written = new OleObjectData().c_CBC(pool.ToArray(), new byte[] { 1, 2, 3 }, "", "_1", OleLinkType.Embed, OleObjectType.Unknown);
            Assert.Equal(new byte[] { 1, 2, 3 }, new OleObjectData(written, "_1").NativeData);
        }
    }
}
