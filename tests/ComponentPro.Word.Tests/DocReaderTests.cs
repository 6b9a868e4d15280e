using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The .doc reader's structures: the compound file a .doc lives in (OleCompoundFile, its root storage CompoundFileStorage and streams) and
    // the file information block (Fib) at the start of its WordDocument stream. Data/hello.doc was written by
    // LibreOffice from the text "Hello Word unit." and "Second paragraph.".
    public class DocReaderTests
    {
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private const string Text = "Hello Word unit.\rSecond paragraph.\r";

        private static byte[] ReadStream(IPartStorage storage, string name)
        {
            // A storage hands out one stream object per name, which keeps its position between openings.
            using (Stream s = storage.c_ZUV(name))
            {
                s.Position = 0;
                byte[] bytes = new byte[s.Length];
                int read = 0, n;
                while (read < bytes.Length && (n = s.Read(bytes, read, bytes.Length - read)) > 0)
                    read += n;
                Assert.Equal(bytes.Length, read);
                return bytes;
            }
        }

        // The document's text, piece by piece (bit 30 of a piece's offset: 8-bit text at half the offset).
        internal static string PieceText(PieceTable pieces, byte[] wordDocument)
        {
            var text = new StringBuilder();
            for (int i = 0; i < pieces.c_EQ5; i++)
            {
                uint fc = pieces.c_O7V[i].c_QR6;
                int length = (int)(pieces.c_DQ5[i + 1] - pieces.c_DQ5[i]);
                if ((fc & 0x40000000) != 0)
                    text.Append(Encoding.GetEncoding(1252).GetString(wordDocument, (int)((fc & ~0x40000000u) / 2), length));
                else
                    text.Append(Encoding.Unicode.GetString(wordDocument, (int)fc, length * 2));
            }
            return text.ToString();
        }

        internal static PieceTable ReadPieces(Fib fib, byte[] table)
        {
            Assert.Equal(2, table[fib.c_LB6]);
            byte[] plc = new byte[BitConverter.ToInt32(table, fib.c_LB6 + 1)];
            Array.Copy(table, fib.c_LB6 + 5, plc, 0, plc.Length);
            return new PieceTable(plc);
        }

        // Data/header.doc (LibreOffice, from RTF): body "Body text", header "Head text", footer "Foot text". The header
        // table gives where each story starts in the header text, which follows the main and footnote text.
        [Fact]
        public void HeaderTablePlacesTheHeaderAndFooterStories()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "header.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream tableStream = new MemoryStream(table);
                tableStream.Position = fib.c_Y95;
                HeaderStoryTable headers = new HeaderStoryTable(tableStream, fib.c_Z95);
                string text = PieceText(ReadPieces(fib, table), wordDocument);
                int headerText = fib.c_E85 + fib.c_F85;
                Func<int, string> story = i => text.Substring(headerText + headers.c_EZ5[i], headers.c_EZ5[i + 1] - headers.c_EZ5[i]);
                // Six separator stories, then the section's even header, odd header, even footer, odd footer, ...
                Assert.Equal("", story(6));
                Assert.StartsWith("Head text\r", story(7));
                Assert.StartsWith("Foot text\r", story(9));
                Assert.StartsWith("Body text\r", text);

                MemoryStream written = new MemoryStream();
                Assert.Equal(fib.c_Z95, headers.c_CBC(written));
                Assert.Equal(table.Skip(fib.c_Y95).Take(fib.c_Z95).ToArray(), written.ToArray());
            }
        }

        [Fact]
        public void ReadsTheFibOfADocFromItsCompoundFile()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                IPartStorage root = compound.c_YUV;
                Assert.Contains("WordDocument", root.c_MVV);
                Fib fib = new Fib();
                using (Stream s = root.c_ZUV("WordDocument"))
                    fib.c_TYB(s);
                Assert.Equal(0xA5EC, fib.c_D65);
                Assert.False(fib.c_T57);
                Assert.Contains(fib.c_TE8, root.c_MVV);
                Assert.Equal(Text.Length, fib.c_E85);
                // The streams under 4096 bytes lie in the mini stream: each reads whole, the FIB at its start.
                byte[] wordDocument = ReadStream(root, "WordDocument");
                Assert.Equal(0xA5EC, BitConverter.ToUInt16(wordDocument, 0));
                Assert.Equal(0xFFFE, BitConverter.ToUInt16(ReadStream(root, "\u0005SummaryInformation"), 0));
            }
        }

        // Data/bookmarks.doc (LibreOffice, from HTML anchors): "Start " + bookmark First + "one", then a paragraph that
        // begins with bookmark Second. The FIB gives where the names and the start and end tables lie in the table
        // stream.
        [Fact]
        public void ReadsTheBookmarkTablesThroughTheFib()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "bookmarks.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                using (Stream s = compound.c_YUV.c_ZUV("WordDocument"))
                    fib.c_TYB(s);
                Stream table = compound.c_YUV.c_ZUV(fib.c_TE8);
                table.Position = fib.c_RS5;
                c_B4A names = new c_B4A(table, fib.c_SS5);
                ComponentPro.IO.Word.BookmarkPositionTable positions = new ComponentPro.IO.Word.BookmarkPositionTable(table, names.c_ZQ5, fib.c_YR5, fib.c_BS5, fib.c_CS5, fib.c_DS5);
                Assert.Equal(2, names.c_PS5);
                Assert.Equal("First", names[0]);
                Assert.Equal("Second", names[1]);
                Assert.Equal("Start ".Length, positions.GetStart(0));
                Assert.Equal("Start one\r".Length, positions.GetStart(1));
                Assert.Equal(positions.GetStart(1), positions.GetEnd(1));
                // A names table shorter than its count needs is refused.
                table.Position = fib.c_RS5;
                Assert.Throws<InvalidTableException>(() => new c_B4A(table, 8));
            }
        }

        // The piece table: the Clx at the FIB's fcClx holds one Pcdt block (type 2, size, PlcPcd). Its pieces map the
        // character positions of the text to offsets in the WordDocument stream (bit 30: 8-bit text at half the offset).
        [Fact]
        public void PieceTableMapsTheTextAndIsWrittenBackAsTheSameClx()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                byte[] clx = new byte[fib.c_NB6];
                Array.Copy(table, fib.c_LB6, clx, 0, clx.Length);
                Assert.Equal(2, clx[0]);
                byte[] plc = new byte[BitConverter.ToInt32(clx, 1)];
                Array.Copy(clx, 5, plc, 0, plc.Length);

                PieceTable pieces = new PieceTable(plc);
                Assert.StartsWith(Text, PieceText(pieces, wordDocument));
                Assert.Equal(0u, pieces.c_DQ5[0]);

                MemoryStream written = new MemoryStream();
                pieces.c_CBC(written);
                Assert.Equal(clx, written.ToArray());
                Assert.Equal(clx.Length, pieces.c_QYB);
                Assert.Throws<InvalidTableException>(() => new PieceTable(new byte[10]));
            }
        }

        // The bin tables of character and paragraph formatting: each entry names the 512-byte page (FKP) of the
        // WordDocument stream whose runs start at the entry's file offset; the page's last byte counts its runs.
        [Fact]
        public void BinTablesPointAtTheFormattingPagesOfTheirRuns()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                foreach (int[] place in new[] { new[] { fib.c_AA6, fib.c_BA6 }, new[] { fib.c_CA6, fib.c_DA6 } })
                {
                    MemoryStream tableStream = new MemoryStream(table);
                    tableStream.Position = place[0];
                    BinTable bins = new BinTable(tableStream, place[1]);
                    Assert.True(bins.c_EQ5 > 0);
                    for (int i = 0; i < bins.c_EQ5; i++)
                    {
                        MemoryStream pageStream = new MemoryStream(wordDocument);
                        pageStream.Position = bins.c_O7V[i].c_GBC * 512;
                        ComponentPro.Win32.c_P6A page = new ComponentPro.Win32.c_P6A(pageStream);
                        Assert.InRange(page.c_WLC, 1, 101);
                        Assert.Equal(bins.c_DQ5[i], BitConverter.ToUInt32(page.c_VW5, 0));
                    }
                    MemoryStream written = new MemoryStream();
                    bins.c_CBC(written);
                    Assert.Equal(table.Skip(place[0]).Take(place[1]).ToArray(), written.ToArray());
                }
                Assert.Throws<InvalidTableException>(() => new BinTable(new MemoryStream(new byte[10]), 10));
            }
        }

        // The style sheet: its information record gives the number of styles, each of which follows with its own
        // length; together they fill the style sheet exactly as long as the FIB says.
        [Fact]
        public void StyleSheetInformationCountsTheStylesThatFillTheStyleSheet()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(ReadStream(compound.c_YUV, "WordDocument")));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream stream = new MemoryStream(table);
                stream.Position = fib.c_D95;
                ushort length = BinaryRecord.ReadUInt16(stream);
                StyleSheetInformation info = new StyleSheetInformation(stream, length);
                Assert.True(info.c_D4W > 0);
                for (int i = 0; i < info.c_D4W; i++)
                {
                    int styleLength = BinaryRecord.ReadUInt16(stream);
                    stream.Position += styleLength;
                }
                Assert.Equal(fib.c_D95 + fib.c_E95, stream.Position);

                MemoryStream written = new MemoryStream();
                info.c_CBC(written);
                Assert.Equal(length, info.c_QYB);
                Assert.Equal(table.Skip(fib.c_D95 + 2).Take(length).ToArray(), written.ToArray());
            }
        }

        // The font table: each font's name and alternative name, and the style sheet's default font as an index into
        // it; written back byte for byte.
        [Fact]
        public void FontTableNamesTheFontsTheStyleSheetRefersTo()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(ReadStream(compound.c_YUV, "WordDocument")));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream stream = new MemoryStream(table);
                stream.Position = fib.c_GA6;
                SttbfFfn fonts = new SttbfFfn();
                fonts.c_ZCC(stream, fib.c_HA6);
                Ffn serif = fonts.Fonts.Single(f => f.c_VUN == "Liberation Serif");
                Assert.Equal("Times New Roman", serif.c_KJ6);
                Assert.True(serif.c_XOO);
                Assert.Equal(400, serif.c_NCE);

                stream.Position = fib.c_D95;
                ushort length = BinaryRecord.ReadUInt16(stream);
                StyleSheetInformation info = new StyleSheetInformation(stream, length);
                Assert.Equal("Times New Roman", fonts.Fonts[info.DefaultFonts[0]].c_VUN);

                MemoryStream written = new MemoryStream();
                fonts.c_CBC(written);
                Assert.Equal(table.Skip(fib.c_GA6).Take(fib.c_HA6).ToArray(), written.ToArray());
                stream.Position = fib.c_GA6;
                Assert.Throws<InvalidTableException>(() => new SttbfFfn().c_ZCC(stream, 40));
            }
        }

        // Data/fields.doc (LibreOffice, from RTF): "Dear " MERGEFIELD Name ", page " PAGE ".". The main story's field
        // table marks each field's begin (with its type), separator and end (with its has-separator flag); the code
        // lies between begin and separator, the result between separator and end.
        [Fact]
        public void FieldTableMarksBeginSeparatorAndEndOfEachField()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "fields.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                FieldTables fields = new FieldTables(fib, new BinaryReader(new MemoryStream(table)));
                string text = PieceText(ReadPieces(fib, table), wordDocument);

                var main = fields.GetFieldCharacters(StoryType.A).ToList();
                Assert.Null(fields.GetFieldCharacters(StoryType.C));
                Assert.Equal(new byte[] { 19, 20, 21, 19, 20, 21 }, main.Select(f => f.Value.c_MG6).ToArray());
                Assert.Equal(FieldType.FieldMergeField, main[0].Value.c_RJA);
                Assert.Equal(FieldType.FieldPage, main[3].Value.c_RJA);
                Assert.Equal("Dear ".Length, main[0].Key);
                Assert.Equal(" MERGEFIELD Name ", text.Substring(main[0].Key + 1, main[1].Key - main[0].Key - 1));
                Assert.Equal("Name", text.Substring(main[1].Key + 1, main[2].Key - main[1].Key - 1));
                Assert.True(main[2].Value.c_GG6);
                Assert.False(main[2].Value.c_KG6);
                Assert.Same(main[3].Value, fields.GetFieldCharacter(StoryType.A, main[3].Key));
                Assert.Null(fields.GetFieldCharacter(StoryType.A, main[3].Key + 1));

                // Written back with the table's own closing position, the main story's table is the same bytes.
                int end = BitConverter.ToInt32(table, fib.c_QG6 + main.Count * 4);
                byte[] original = table.Skip(fib.c_QG6).Take(fib.c_RG6).ToArray();
                MemoryStream written = new MemoryStream();
                fields.c_FOB(written, fib, end);
                Assert.Equal(0, fib.c_QG6);
                Assert.Equal(original, written.ToArray().Take(fib.c_RG6).ToArray());
                Assert.Equal(original.Length, fib.c_RG6);
            }
        }

        // The section table: one section over the whole main text, its properties (a SEPX: length, then sprms) at a
        // 512-byte page of the WordDocument stream, no printer data; written back unchanged.
        [Fact]
        public void SectionTableCoversTheTextAndPointsAtTheSectionProperties()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream stream = new MemoryStream(table);
                stream.Position = fib.c_O95;
                SectionTable sections = new SectionTable(stream, fib.c_P95);
                Assert.Equal(1, sections.c_EQ5);
                Assert.Equal(new[] { 0, fib.c_E85 }, sections.c_EZ5);
                SectionDescriptor section = sections.c_KZ3[0];
                Assert.Equal(0u, section.c_AS6 % 512);
                short sepxLength = BitConverter.ToInt16(wordDocument, (int)section.c_AS6);
                Assert.InRange(sepxLength, 1, wordDocument.Length - (int)section.c_AS6 - 2);
                Assert.Equal(-1, section.c_BS6);

                MemoryStream written = new MemoryStream();
                Assert.Equal(fib.c_P95, sections.c_CBC(written));
                Assert.Equal(table.Skip(fib.c_O95).Take(fib.c_P95).ToArray(), written.ToArray());
            }
        }

        [Fact]
        public void FibWrittenAndReadBackKeepsItsFields()
        {
            Fib fib = new Fib();
            fib.c_E85 = 1234;
            fib.c_T57 = true;
            MemoryStream ms = new MemoryStream();
            fib.c_FOB(ms);
            ms.Position = 0;
            Fib read = new Fib();
            read.c_TYB(ms);
            Assert.Equal(0xA5EC, read.c_D65);
            Assert.Equal(1234, read.c_E85);
            Assert.True(read.c_T57);
            Assert.Equal("1Table", read.c_TE8);
        }

        [Fact]
        public void RewrittenCompoundFileKeepsEveryStreamAndANewOne()
        {
            string source = Path.Combine(DataDir, "hello.doc");
            string dir = Path.Combine(Path.GetTempPath(), "word-cfb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, "rewritten.doc");
            byte[] extra = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            using (FileStream file = File.OpenRead(source))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                using (Stream s = compound.c_YUV.c_NZQ("Extra"))
                    s.Write(extra, 0, extra.Length);
                using (FileStream output = File.Create(target))
                    compound.c_CBC(output);
            }

            using (FileStream original = File.OpenRead(source))
            using (OleCompoundFile before = new OleCompoundFile(original))
            using (FileStream rewritten = File.OpenRead(target))
            using (OleCompoundFile after = new OleCompoundFile(rewritten))
            {
                foreach (string name in before.c_YUV.c_MVV)
                    Assert.Equal(ReadStream(before.c_YUV, name), ReadStream(after.c_YUV, name));
                Assert.Equal(extra, ReadStream(after.c_YUV, "Extra"));
            }

            // LibreOffice still reads the rewritten file as the same document.
            using (Process p = Process.Start(new ProcessStartInfo("soffice",
                "-env:UserInstallation=file://" + dir + "/profile --headless --convert-to txt:Text --outdir \"" + dir + "\" \"" + target + "\"")
                { UseShellExecute = false }))
                p.WaitForExit(120000);
            Assert.Equal("Hello Word unit.\nSecond paragraph.", File.ReadAllText(Path.Combine(dir, "rewritten.txt")).Trim('\uFEFF', '\n', '\r').Replace("\r\n", "\n"));
        }

        // A paragraph formatting page (PAPX FKP) read and written again keeps each paragraph's height record (PHE:
        // the 12 bytes after the PAPX's word offset in its BX entry).
        [Fact]
        public void ParagraphPageKeepsItsHeightRecords()
        {
            byte[] data = new byte[512];
            BitConverter.GetBytes(0x400u).CopyTo(data, 0);
            BitConverter.GetBytes(0x420u).CopyTo(data, 4);
            data[8] = 0xFC;
            for (int i = 0; i < 12; i++)
                data[9 + i] = (byte)(i + 1);
            // At byte 0x1F8: a count of 3 words less one byte, style 0, sprmPJc (0x2403) with operand 1.
            new byte[] { 3, 0, 0, 0x03, 0x24, 1 }.CopyTo(data, 0x1F8);
            data[511] = 1;
            ComponentPro.Win32.c_P6A page = new ComponentPro.Win32.c_P6A();
            page.c_ZCC(data, 0);

            byte[] written = new ComponentPro.DF.DocumentModel.Word.Main.ParagraphFkp(page).c_CBC().c_VW5;
            Assert.Equal(0xFC, written[8]);
            Assert.Equal(data.Skip(9).Take(12).ToArray(), written.Skip(9).Take(12).ToArray());
        }

        // A paragraph formatting page whose first paragraph has no properties of its own keeps the second paragraph's
        // BX entry in the second slot, written as a page or to a stream: the second paragraph reads its own style back.
        [Fact]
        public void ParagraphPageKeepsEachBxEntryInItsParagraphsSlot()
        {
            var fkp = new ComponentPro.DF.DocumentModel.Word.Main.ParagraphFkp();
            fkp.c_UW5 = 2;
            fkp.c_TW5[0] = 0x400;
            fkp.c_TW5[1] = 0x410;
            fkp.c_TW5[2] = 0x420;
            fkp.c_H5A[1] = new FkpParagraphProperties { Header = 5 };

            var read = new ComponentPro.DF.DocumentModel.Word.Main.ParagraphFkp(fkp.c_CBC());
            Assert.Equal(5, read.c_H5A[1].Header);

            MemoryStream stream = new MemoryStream();
            fkp.c_BX5(new BinaryWriter(stream), stream);
            stream.Position = 0;
            read = new ComponentPro.DF.DocumentModel.Word.Main.ParagraphFkp(new ComponentPro.Win32.c_P6A(stream));
            Assert.Equal(5, read.c_H5A[1].Header);
        }

        // A property set's statistics as the native property storage hands them (STATPROPSETSTG: format id, class id,
        // flags, modification, creation and access times, OS version), marshalled into both copies of the record.
        [Fact]
        public void PropertySetStatisticsReadInTheNativeOrder()
        {
            Guid formatId = new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9");
            Guid classId = new Guid("00020906-0000-0000-C000-000000000046");
            byte[] record = new byte[64];
            formatId.ToByteArray().CopyTo(record, 0);
            classId.ToByteArray().CopyTo(record, 16);
            BitConverter.GetBytes(1u).CopyTo(record, 32);
            for (int i = 0; i < 3; i++)
                BitConverter.GetBytes(0x01D5000000000001L + i).CopyTo(record, 36 + 8 * i);
            BitConverter.GetBytes(0x00020006u).CopyTo(record, 60);
            IntPtr native = System.Runtime.InteropServices.Marshal.AllocHGlobal(record.Length);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(record, 0, native, record.Length);
                var stat = (ComStatPropSetStg)System.Runtime.InteropServices.Marshal.PtrToStructure(native, typeof(ComStatPropSetStg));
                Assert.Equal(formatId, stat.FormatId);
                Assert.Equal(classId, stat.ClassId);
                Assert.Equal(1u, stat.Flags);
                Assert.Equal(new[] { 1, 2, 3 }, new[] { stat.ModificationTime.dwLowDateTime, stat.CreationTime.dwLowDateTime, stat.AccessTime.dwLowDateTime });
                Assert.Equal(0x00020006u, stat.OSVersion);

                var twin = (c_KUA)System.Runtime.InteropServices.Marshal.PtrToStructure(native, typeof(c_KUA));
                Assert.Equal(formatId, twin.c_C0V);
                Assert.Equal(classId, twin.c_VYV);
                Assert.Equal(1u, twin.c_KYV);
                Assert.Equal(new[] { 1, 2, 3 }, new[] { twin.c_TCU.dwLowDateTime, twin.c_TZV.dwLowDateTime, twin.c_UCU.dwLowDateTime });
                Assert.Equal(0x00020006u, twin.c_B0V);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(native);
            }
        }
    }
}
