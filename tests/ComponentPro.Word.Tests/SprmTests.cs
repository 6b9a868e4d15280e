using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ComponentPro.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The sprms (property modifiers) of the .doc format: c_Y5A/Sprm one opcode and operand, SprmList a run's or
    // paragraph's list of them (grpprl), Chpx a run's character properties (CHPX) read from the formatting pages
    // the character bin table points at.
    public class SprmTests
    {
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static byte[] ReadStream(IPartStorage storage, string name)
        {
            using (Stream s = storage.c_ZUV(name))
            {
                s.Position = 0;
                byte[] bytes = new byte[s.Length];
                int read = 0, n;
                while (read < bytes.Length && (n = s.Read(bytes, read, bytes.Length - read)) > 0)
                    read += n;
                return bytes;
            }
        }

        // Data/runs.doc (LibreOffice, from RTF): "Plain " in 12 pt, "Bold" in bold, "Mono" in Liberation Mono 16 pt. Each
        // run of its character formatting pages (FKP: run offsets, then a word offset per run to its CHPX, the run
        // count in the last byte) is read as a CHPX: its sprms fill the CHPX's length exactly, it is written back as
        // the same bytes; one run is bold, and one names a font of the font table (sprmCRgFtc0) with its size.
        [Fact]
        public void CharacterPropertiesOfEachRunAreReadAsSprmsAndWrittenBack()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "runs.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream tableStream = new MemoryStream(table);
                tableStream.Position = fib.c_GA6;
                SttbfFfn fonts = new SttbfFfn();
                fonts.c_ZCC(tableStream, fib.c_HA6);
                tableStream.Position = fib.c_AA6;
                BinTable bins = new BinTable(tableStream, fib.c_BA6);

                var fontNames = new List<string>();
                int boldRuns = 0;
                for (int b = 0; b < bins.c_EQ5; b++)
                {
                    byte[] page = new byte[512];
                    Array.Copy(wordDocument, bins.c_O7V[b].c_GBC * 512, page, 0, 512);
                    int runs = page[511];
                    for (int r = 0; r < runs; r++)
                    {
                        int offset = page[4 * (runs + 1) + r] * 2;
                        if (offset == 0)
                            continue;
                        int length = page[offset];
                        Chpx chpx = new Chpx(page, offset);
                        Assert.Equal(length + 1, chpx.c_QYB);
                        Assert.Equal(length, chpx.Sprms.Cast<c_Y5A>().Sum(s => s.Length));
                        byte[] written = new byte[chpx.c_QYB];
                        Assert.Equal(length + 1, chpx.c_CBC(written, 0));
                        Assert.Equal(page.Skip(offset).Take(length + 1).ToArray(), written);
                        if (chpx.c_NRH)
                            boldRuns++;
                        if (chpx.Sprms.c_S3W(0x4A4F))
                        {
                            fontNames.Add(fonts.Fonts[chpx.c_QU5].c_VUN);
                            Assert.Equal((ushort)32, chpx.Sprms.GetUInt16(0x4A43, 0));
                        }
                    }
                }
                Assert.Equal(new[] { "Liberation Mono" }, fontNames);
                Assert.Equal(1, boldRuns);
            }
        }

        // The operand's size comes from the opcode's size bits: fixed sizes take no length byte, variable ones one
        // length byte, and 0xD608 (sprmTDefTable) a two-byte length one more than the operand.
        [Fact]
        public void OperandLengthFollowsTheOpcode()
        {
            byte[] grpprl =
            {
                0x35, 0x08, 0x01,                   // sprmCFBold, toggle: 1 byte
                0x43, 0x4A, 0x18, 0x00,             // sprmCHps, 2 bytes: 24 half points
                0x70, 0x68, 0x11, 0x22, 0x33, 0x00, // sprmCCv, 4 bytes
                0x08, 0xD6, 0x03, 0x00, 0xAA, 0xBB, // sprmTDefTable: length 3 = 2 operand bytes
                0x34, 0xC6, 0x02, 0x05, 0x06        // variable: one length byte
            };
            SprmList sprms = new SprmList();
            sprms.c_ZCC(grpprl, 0, grpprl.Length);
            Assert.Equal(5, sprms.Count);
            Assert.True(sprms.GetToggle(0x835, false));
            Assert.Equal((ushort)24, sprms.GetUInt16(0x4A43, 0));
            Assert.Equal(0x332211, sprms[0x6870].IntValue);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, sprms[0xD608].Operand);
            Assert.Equal(new byte[] { 0x05, 0x06 }, sprms[0xC634].Operand);
            Assert.Equal(grpprl.Length, sprms.c_QYB);
            byte[] written = new byte[sprms.c_QYB];
            Assert.Equal(grpprl.Length, sprms.c_CBC(written, 0));
            Assert.Equal(grpprl, written);
        }

        // A value set for an opcode the list lacks appends a sprm of the opcode's size; an absent opcode reads as the
        // default given; a present one is changed in place.
        [Fact]
        public void SettingAnAbsentSprmAppendsItAndAbsentOnesReadAsTheDefault()
        {
            Chpx chpx = new Chpx(new byte[] { 0 }, 0);
            Assert.Equal((ushort)0xFFFF, chpx.c_QU5);
            Assert.False(chpx.c_NRH);
            chpx.c_QU5 = 3;
            chpx.c_NRH = true;
            chpx.c_QU5 = 4;
            Assert.Equal(2, chpx.c_JW5);
            byte[] written = new byte[chpx.c_QYB];
            chpx.c_CBC(written, 0);
            Assert.Equal(new byte[] { 7, 0x4F, 0x4A, 4, 0, 0x35, 0x08, 1 }, written);
        }
    
        // The section's properties (SEPX at the section descriptor's offset: a length, then the sprms) read as a
        // grpprl record: the length is its header, the sprms fill it, the page is A4 or Letter (sprmSXaPage and
        // sprmSYaPage, in twips), and it is written back as read.
        [Fact]
        public void SectionPropertiesAreReadAsAGrpprlRecord()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "runs.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                MemoryStream tableStream = new MemoryStream(ReadStream(compound.c_YUV, fib.c_TE8));
                tableStream.Position = fib.c_O95;
                int offset = (int)new SectionTable(tableStream, fib.c_P95).c_KZ3[0].c_AS6;
                int length = BitConverter.ToUInt16(wordDocument, offset);
                byte[] sepx = wordDocument.Skip(offset).Take(length + 2).ToArray();

                GrpprlRecord record = new GrpprlRecord(sepx);
                Assert.Equal(length, record.Header);
                Assert.Equal(length + 2, record.c_QYB);
                ushort width = record.Grpprl.GetUInt16(0xB01F, 0), height = record.Grpprl.GetUInt16(0xB020, 0);
                Assert.Contains(new[] { (int)width, height }, new[] { new[] { 11906, 16838 }, new[] { 12240, 15840 } });
                MemoryStream written = new MemoryStream();
                Assert.Equal(length + 2, record.c_CBC(written));
                Assert.Equal(sepx, written.ToArray());
            }
        }

        // The font table (SttbfFfn: a count and extra-data size, then each font record behind its length less one)
        // read record by record as FontFamilyName: the names are the font table's, and each record is written back
        // as read.
        [Fact]
        public void FontRecordsAreReadAndWrittenBackOneByOne()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "runs.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(ReadStream(compound.c_YUV, "WordDocument")));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream tableStream = new MemoryStream(table);
                tableStream.Position = fib.c_GA6;
                SttbfFfn fonts = new SttbfFfn();
                fonts.c_ZCC(tableStream, fib.c_HA6);

                int position = fib.c_GA6 + 4;
                var names = new List<string>();
                for (int i = 0; i < BitConverter.ToUInt16(table, fib.c_GA6); i++)
                {
                    int length = table[position] + 1;
                    FontFamilyName font = new FontFamilyName();
                    font.c_ZCC(table, position, length);
                    names.Add(font.FontName);
                    Assert.Equal(fonts.Fonts[i].c_KJ6 ?? "", font.AlternateName ?? "");
                    byte[] written = new byte[length];
                    Assert.Equal(length, font.c_CBC(written, 0));
                    Assert.Equal(table.Skip(position).Take(length).ToArray(), written);
                    position += length;
                }
                Assert.Equal(fonts.Fonts.Select(f => f.c_VUN), names);
                Assert.Contains("Liberation Mono", names);
            }
        }
    
        // The style sheet of Data/runs.doc read style by style (StyleDefinition, each behind its length, after the style sheet
        // information): the Normal style (identifier 0) is a paragraph style based on none whose paragraph properties
        // carry its own index and whose character properties its 12 pt size; the Heading style is based on Normal and
        // followed by Text Body; every style's base is a style of the sheet; each style is written back as read.
        [Fact]
        public void StylesAreReadWithTheirFormattingAndWrittenBack()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "runs.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(ReadStream(compound.c_YUV, "WordDocument")));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                MemoryStream stream = new MemoryStream(table);
                stream.Position = fib.c_D95;
                StyleSheetInformation info = new StyleSheetInformation(stream, BinaryRecord.ReadUInt16(stream));
                var styles = new List<StyleDefinition>();
                for (int i = 0; i < info.c_D4W; i++)
                {
                    ushort length = BinaryRecord.ReadUInt16(stream);
                    long start = stream.Position;
                    StyleDefinition style = new StyleDefinition(stream, length, info);
                    styles.Add(style);
                    if (style.c_TWX == null)
                        continue;
                    Assert.Equal(length, style.c_QYB);
                    MemoryStream written = new MemoryStream();
                    style.c_CBC(written);
                    Assert.Equal(table.Skip((int)start).Take(length).ToArray(), written.ToArray());
                    Assert.True(style.c_P4W == 0xFFF || style.c_P4W < info.c_D4W);
                }
                Assert.Equal(fib.c_D95 + fib.c_E95, stream.Position);
                StyleDefinition normal = styles[0];
                Assert.Equal(0, normal.c_OQW);
                Assert.Equal(StyleKind.A, normal.c_GYE);
                Assert.Equal(0xFFF, normal.c_P4W);
                Assert.Equal(0, normal.c_B16.Header);
                Assert.Equal((ushort)24, normal.c_A16.Sprms.GetUInt16(0x4A43, 0));
                StyleDefinition heading = styles.Single(s => s.c_TWX == "Heading");
                Assert.Equal(0, heading.c_P4W);
                Assert.Equal("Text Body", styles[heading.c_PZ6].c_TWX);
            }
        }
    
        // Data/notes.doc (LibreOffice, from RTF): "Text" and " more" each followed by an auto-numbered footnote. The
        // footnote tables at the FIB's offsets give two references, each at the reference mark (character 2) in the
        // main text and auto-numbered, and the positions of the notes' texts in the footnote story (two notes, the
        // end, and one more), which the story readers ask by position (c_YS7, IsAutoNumbered) and index (c_AT7); both
        // tables are written back as read, at offsets the FIB is given.
        [Fact]
        public void FootnoteTablesPlaceTheReferencesAndTheNotes()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "notes.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                string text = DocReaderTests.PieceText(DocReaderTests.ReadPieces(fib, table), wordDocument);

                c_X9A footnotes = new c_X9A(new MemoryStream(table), fib);
                // The story readers' count: the two notes and the end (c_WLC - 1 notes are read).
                Assert.Equal(3, footnotes.c_WLC);
                byte[] references = table.Skip(fib.c_F95).Take(fib.c_G95).ToArray();
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal('\x02', text[BitConverter.ToInt32(references, i * 4)]);
                    Assert.NotEqual(0, footnotes.c_OA7(i));
                    Assert.True(footnotes.c_YS7(BitConverter.ToInt32(references, i * 4)));
                    Assert.True(footnotes.IsAutoNumbered(BitConverter.ToInt32(references, i * 4)));
                    Assert.Equal(BitConverter.ToInt32(table, fib.c_H95 + i * 4), footnotes.c_AT7(i));
                }
                Assert.False(footnotes.c_YS7(0));
                Assert.Equal(16, fib.c_J95);

                Fib written = new Fib();
                MemoryStream output = new MemoryStream();
                footnotes.c_FOB(output, written);
                byte[] bytes = output.ToArray();
                Assert.Equal(references, bytes.Skip(written.c_F95).Take(written.c_G95).ToArray());
                Assert.Equal(table.Skip(fib.c_H95).Take(fib.c_J95).ToArray(), bytes.Skip(written.c_H95).Take(written.c_J95).ToArray());
            }
        }
    
        // Data/comment.doc (LibreOffice, from RTF): "Text", a comment by Ann Bee (initials AB), " more.". The tables
        // at the FIB's annotation fields give one reference, at the annotation mark (character 5) in the main text,
        // whose entry starts with the initials (a length, then UTF-16); both tables are written back as read.
        [Fact]
        public void AnnotationTablesPlaceTheCommentAndItsAuthor()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "comment.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                string text = DocReaderTests.PieceText(DocReaderTests.ReadPieces(fib, table), wordDocument);

                AnnotationTables comments = new AnnotationTables(new MemoryStream(table), fib);
                // The one comment and the end.
                Assert.Equal(2, comments.c_WLC);
                byte[] references = table.Skip(fib.c_K95).Take(fib.c_M95).ToArray();
                Assert.Equal('\x05', text[BitConverter.ToInt32(references, 0)]);
                Assert.Equal(2, BitConverter.ToUInt16(references, 8));
                Assert.Equal("AB", System.Text.Encoding.Unicode.GetString(references, 10, 4));

                Fib written = new Fib();
                MemoryStream output = new MemoryStream();
                comments.c_FOB(output, written);
                byte[] bytes = output.ToArray();
                Assert.Equal(references, bytes.Skip(written.c_K95).Take(written.c_M95).ToArray());
                Assert.Equal(table.Skip(fib.c_L95).Take(fib.c_N95).ToArray(), bytes.Skip(written.c_L95).Take(written.c_N95).ToArray());
            }
        }
    
        // Data/comment.doc again, through the table the comment story's reader and writer ask (c_FDB.c_PFQ, a
        // NamedPositionTable read entry by entry through PlcReader): the comment's author, initials and reference; a
        // table written out and read again gives the same.
        [Fact]
        public void CommentTableGivesTheAuthorAndInitials()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "comment.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);
                string text = DocReaderTests.PieceText(DocReaderTests.ReadPieces(fib, table), wordDocument);

                NamedPositionTable comments = new NamedPositionTable(new MemoryStream(table), fib);
                Assert.Equal("Ann Bee", comments.GetName(0));
                Assert.Equal("AB", comments.GetEntry(0).c_HMX);
                Assert.Equal('\x05', text[comments.GetStart(0)]);

                Fib written = new Fib();
                written.c_TYB(new MemoryStream(wordDocument));
                MemoryStream output = new MemoryStream();
                comments.Write(output, written);
                NamedPositionTable again = new NamedPositionTable(new MemoryStream(output.ToArray()), written);
                Assert.Equal("Ann Bee", again.GetName(0));
                Assert.Equal("AB", again.GetEntry(0).c_HMX);
                Assert.Equal(comments.GetStart(0), again.GetStart(0));
            }
        }

        // The FIB record c_O6A (base, words, longs, offset/length pairs, each after its count) reads the WordDocument
        // stream's FIB and writes it back byte for byte; its pairs are where Fib finds the comments' tables.
        [Fact]
        public void FibRecordIsWrittenBackAsRead()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "comment.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                byte[] wordDocument = ReadStream(compound.c_YUV, "WordDocument");
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(wordDocument));

                c_O6A record = new c_O6A();
                record.c_ZCC(new MemoryStream(wordDocument), true);
                Assert.Equal(0xA5EC, record.c_UTB.c_D65);
                Assert.Equal(fib.c_K95, record.c_A95.c_B95.c_K95);
                Assert.Equal(fib.c_M95, (int)record.c_A95.c_B95.c_M95);
                byte[] output = new byte[record.c_QYB];
                Assert.Equal(output.Length, record.c_CBC(output, 0));
                Assert.Equal(wordDocument.Take(output.Length).ToArray(), output);
            }
        }

        // A field's type from its code's first word, and the word of a type.
        [Fact]
        public void FieldCodeNamesItsType()
        {
            Assert.Equal(ComponentPro.Word.FieldType.FieldPage, FieldCodes.GetFieldType(" PAGE \\* MERGEFORMAT "));
            Assert.Equal(ComponentPro.Word.FieldType.FieldPageRef, FieldCodes.GetFieldType("PAGEREF _Toc1 \\h"));
            Assert.Equal(ComponentPro.Word.FieldType.FieldExpression, FieldCodes.GetFieldType("=2+3"));
            Assert.Equal(ComponentPro.Word.FieldType.FieldUnknown, FieldCodes.GetFieldType("NOSUCHFIELD"));
            Assert.Equal("MERGEFIELD", FieldCodes.GetCodeWord(ComponentPro.Word.FieldType.FieldMergeField));
        }

        // Data/box.doc (LibreOffice, from RTF): "Before", a text box holding "Box text", " After". The text box tables
        // at the FIB's offsets give the main text one shape anchor and a text box whose shape identifier is the
        // anchor's, at the start of the text box story (followed by the entry that closes the story after "Box
        // text" and its two marks); the text box table is written back as read.
        [Fact]
        public void TextBoxTablesJoinTheTextBoxToItsShape()
        {
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "box.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                Fib fib = new Fib();
                fib.c_TYB(new MemoryStream(ReadStream(compound.c_YUV, "WordDocument")));
                byte[] table = ReadStream(compound.c_YUV, fib.c_TE8);

                c_Z7A boxes = new c_Z7A(fib, new MemoryStream(table));
                Assert.Equal(new[] { 0, 10 }, boxes.MainTextBoxes.Keys);
                Assert.Single(boxes.MainShapeAnchors);
                Assert.Equal(boxes.MainShapeAnchors.Values[0].ShapeId, boxes.c_CLX(StoryType.F, 0));

                byte[] boxTable = table.Skip(fib.c_HD6).Take(fib.c_JD6).ToArray();
                Fib written = new Fib();
                MemoryStream output = new MemoryStream();
                boxes.c_FOB(output, written, BitConverter.ToInt32(boxTable, 4 * boxes.MainTextBoxes.Count), 0);
                Assert.Equal(boxTable, output.ToArray().Skip(written.c_HD6).Take(written.c_JD6).ToArray());
            }
        }

        // A font record given an alternative name after its name and the TrueType flag is written twice alike, and
        // the font table's reader (Ffn) and FontFamilyName read both names and the flag back from it.
        [Fact]
        public void FontRecordWithAnAlternativeNameAndTheTrueTypeFlagIsWrittenAndReadBack()
        {
            FontFamilyName font = new FontFamilyName();
            font.FontName = "Liberation Serif";
            font.AlternateName = "Times New Roman";
            font.IsTrueType = true;
            byte[] first = new byte[font.c_QYB];
            Assert.Equal(first.Length, font.c_CBC(first, 0));
            byte[] second = new byte[font.c_QYB];
            Assert.Equal(second.Length, font.c_CBC(second, 0));
            Assert.Equal(first, second);

            Ffn record = new Ffn();
            record.c_ZCC(first, 0, first.Length);
            Assert.Equal("Liberation Serif", record.c_VUN);
            Assert.Equal("Times New Roman", record.c_KJ6);
            Assert.True(record.c_XOO);
            FontFamilyName read = new FontFamilyName();
            read.c_ZCC(first, 0, first.Length);
            Assert.Equal("Liberation Serif", read.FontName);
            Assert.Equal("Times New Roman", read.AlternateName);
            Assert.True(read.IsTrueType);
        }
    }
}
