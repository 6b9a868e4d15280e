/*
 * Adds an output format to the example base. The main form sets SaveAsFormat before calling
 * Execute, and GetExtension turns that format into the file extension appended to the generated
 * output path.
 */
using System;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    abstract class WordExampleBase : ExampleBase
    {
        /// <summary>
        /// Holds the enum's default value until OnGenerate assigns the picked format.
        /// </summary>
        private WordDocumentFormat _saveAsFormat;

        protected WordExampleBase(string commonDataPath, string outputDir) : base(commonDataPath, outputDir) { }
        protected WordExampleBase(string commonDataPath, string outputDir, string xmlFile) : base(commonDataPath, outputDir, xmlFile) { }

        public WordDocumentFormat SaveAsFormat
        {
            get { return _saveAsFormat; }
            set { _saveAsFormat = value; }
        }

        /// <summary>
        /// All four Word 2007 variants map to .docx, and both Xml and Dls map to .xml. A format
        /// without a case throws, so Execute fails while building its output path. Any format added
        /// to the picker therefore needs an entry here.
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format)
        {
            switch (format)
            {
                case WordDocumentFormat.Word97: return ".doc";
                case WordDocumentFormat.Word2007:
                case WordDocumentFormat.Word2007Macro:
                case WordDocumentFormat.Word2007Template:
                case WordDocumentFormat.Word2007TemplateMacro: return ".docx";
                case WordDocumentFormat.Xml: return ".xml";
                case WordDocumentFormat.Rtf: return ".rtf";
                case WordDocumentFormat.Txt: return ".txt";
                case WordDocumentFormat.Epub: return ".epub";
                case WordDocumentFormat.Dls: return ".xml";
                case WordDocumentFormat.HTML: return ".html";
                case WordDocumentFormat.ODT: return ".odt";
                default: throw new Exception("Invalid value");
            }
        }
    }
}
