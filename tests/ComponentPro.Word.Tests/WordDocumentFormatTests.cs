using System;
using System.Collections.Generic;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // WordDocumentFormat holds the names the nine Word samples give the formats. Each name is a value of its own (the
    // samples switch on several names of one format, one case each), and its low byte is the format it means.
    public class WordDocumentFormatTests
    {
        static WordDocumentFormat Meant(WordDocumentFormat format)
        {
            return format & (WordDocumentFormat)0xFF;
        }

        [Fact]
        public void EveryNameIsAValueOfItsOwn()
        {
            var seen = new Dictionary<int, string>();
            foreach (string name in Enum.GetNames(typeof(WordDocumentFormat)))
            {
                int value = (int)Enum.Parse(typeof(WordDocumentFormat), name);
                Assert.False(seen.ContainsKey(value), name + " shares its value with " + (seen.ContainsKey(value) ? seen[value] : null));
                seen.Add(value, name);
                Assert.Equal(name, ((WordDocumentFormat)value).ToString());
                // The format meant is one the enum declares under its own low value.
                Assert.True(Enum.IsDefined(typeof(WordDocumentFormat), Meant((WordDocumentFormat)value)), name);
                Assert.True((int)Meant((WordDocumentFormat)value) <= (int)WordDocumentFormat.Pdf, name);
            }
        }

        [Fact]
        public void TheFormatsKeepTheirValues()
        {
            // 127 selects its "Word Docx" item as (int)Docx - 1.
            Assert.Equal(0, (int)WordDocumentFormat.Doc);
            Assert.Equal(2, (int)WordDocumentFormat.Docx);
            Assert.Equal(10, (int)WordDocumentFormat.EPub);
        }

        [Theory]
        [InlineData(WordDocumentFormat.WordDoc, WordDocumentFormat.Doc)]
        [InlineData(WordDocumentFormat.Word97, WordDocumentFormat.Doc)]
        [InlineData(WordDocumentFormat.DOC, WordDocumentFormat.Doc)]
        [InlineData(WordDocumentFormat.DocxTemplate, WordDocumentFormat.Docx)]
        [InlineData(WordDocumentFormat.MacroEnabledDotx, WordDocumentFormat.Docx)]
        [InlineData(WordDocumentFormat.Word2007Thumbnail, WordDocumentFormat.Word2007)]
        [InlineData(WordDocumentFormat.Word2013, WordDocumentFormat.Word2010)]
        [InlineData(WordDocumentFormat.MSTxt, WordDocumentFormat.Txt)]
        [InlineData(WordDocumentFormat.Dls, WordDocumentFormat.Xml)]
        [InlineData(WordDocumentFormat.RawDoc, WordDocumentFormat.Xml)]
        [InlineData(WordDocumentFormat.HTML, WordDocumentFormat.Html)]
        [InlineData(WordDocumentFormat.RTF, WordDocumentFormat.Rtf)]
        [InlineData(WordDocumentFormat.EBook, WordDocumentFormat.EPub)]
        [InlineData(WordDocumentFormat.DocML, WordDocumentFormat.WordML)]
        [InlineData(WordDocumentFormat.Xml2007, WordDocumentFormat.WordML)]
        [InlineData(WordDocumentFormat.OpenDocument, WordDocumentFormat.Odt)]
        [InlineData(WordDocumentFormat.PdfA, WordDocumentFormat.Pdf)]
        public void ASampleNameMeansItsFormat(WordDocumentFormat name, WordDocumentFormat format)
        {
            Assert.Equal(format, Meant(name));
        }

        // 077's extension switch, as the sample writes it: it compiles only while its names are distinct values.
        static string Extension077(WordDocumentFormat format)
        {
            switch (format)
            {
                case WordDocumentFormat.Doc: return ".doc";
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.DocxTemplate:
                case WordDocumentFormat.DocxMacroEnable:
                case WordDocumentFormat.WordMLTemplate: return ".docx";
                case WordDocumentFormat.WordML: return ".xml";
                case WordDocumentFormat.Rtf: return ".rtf";
                case WordDocumentFormat.Txt: return ".txt";
                case WordDocumentFormat.Epub: return ".epub";
                case WordDocumentFormat.Xml: return ".xml";
                case WordDocumentFormat.Html: return ".html";
                case WordDocumentFormat.Odt: return ".odt";
                default: throw new Exception("Invalid value");
            }
        }

        [Fact]
        public void A077SwitchTellsItsNamesApart()
        {
            Assert.Equal(".docx", Extension077(WordDocumentFormat.DocxMacroEnable));
            Assert.Equal(".epub", Extension077(WordDocumentFormat.Epub));
            Assert.Throws<Exception>(() => Extension077(WordDocumentFormat.EPub));
        }
    }
}
