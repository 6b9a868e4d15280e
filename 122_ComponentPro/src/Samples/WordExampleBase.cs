/*
 * Adds a save format to the sample base. MainForm sets SaveAsFormat from its combo box before
 * calling Execute. GetExtension maps a format to its file extension, and the Word 2007, 2010 and
 * 2013 variants all share .docx.
 */
using System;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    abstract class WordExampleBase : ExampleBase
    {
        private WordDocumentFormat _saveAsFormat;

        protected WordExampleBase(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        protected WordExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public WordDocumentFormat SaveAsFormat
        {
            get
            {
                return _saveAsFormat;
            }

            set
            {
                _saveAsFormat = value;
            }
        }

        /// <summary>
        /// This method is virtual so subclasses can change the mappings. WordML and RawDoc both map
        /// to ".xml", so the extension alone does not tell them apart.
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format)
        {
            switch (format)
            {
                case WordDocumentFormat.Doc:
                    return ".doc";
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                case WordDocumentFormat.Word2010:
                case WordDocumentFormat.Word2013:
                    return ".docx";
                case WordDocumentFormat.WordML:
                    return ".xml";
                case WordDocumentFormat.Rtf:
                    return ".rtf";
                case WordDocumentFormat.MSTxt:
                    return ".txt";
                case WordDocumentFormat.EBook:
                    return ".epub";
                case WordDocumentFormat.RawDoc:
                    return ".xml";
                case WordDocumentFormat.HTML:
                    return ".html";
                case WordDocumentFormat.OpenDocument:
                    return ".odt";

                // Any format not listed, such as Dot, throws a plain Exception instead of falling
                // back to a default extension.
                default:
                    throw new Exception("Invalid value");
            }
        }
    }
}
