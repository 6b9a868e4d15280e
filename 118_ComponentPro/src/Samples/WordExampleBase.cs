/*
 * Adds a chosen save format to the example base and maps each supported format to the extension
 * used in output file names. MainForm sets the format before Execute, and examples call
 * GetExtension when naming their files.
 */
using ComponentPro.Word;
using System;

namespace ComponentPro.Samples
{
    internal abstract class WordExampleBase : ExampleBase
    {
        /// <summary>
        /// Keeps its value until changed; MainForm sets it from the format list on each Generate.
        /// </summary>
        private WordDocumentFormat _saveAsFormat;

        protected WordExampleBase(string commonDataPath, string outputDir) :
            base(commonDataPath, outputDir)
        { }

        protected WordExampleBase(string commonDataPath, string outputDir, string xmlFile) :
            base(commonDataPath, outputDir, xmlFile)
        { }

        public WordDocumentFormat SaveAsFormat
        {
            get { return _saveAsFormat; }
            set { _saveAsFormat = value; }
        }

        /// <summary>
        /// Maps a format to the file extension used for output; OpenXml also gets
        /// ".docx".
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format)
        {
            // Xml and Xml2007 both give ".xml", and Pdf and PdfA both give ".pdf". Any other value
            // throws, which ends Execute before the document is saved.
            switch (format)
            {
                case WordDocumentFormat.Doc: return ".doc";
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.OpenXml: return ".docx";
                case WordDocumentFormat.PdfA:
                case WordDocumentFormat.Pdf: return ".pdf";
                case WordDocumentFormat.Xml: return ".xml";
                case WordDocumentFormat.Rtf: return ".rtf";
                case WordDocumentFormat.Text: return ".txt";
                case WordDocumentFormat.EBook: return ".epub";
                case WordDocumentFormat.Xml2007: return ".xml";
                case WordDocumentFormat.Html: return ".html";
                case WordDocumentFormat.Odt: return ".odt";
                default: throw new Exception("Invalid value");
            }
        }
    }
}
