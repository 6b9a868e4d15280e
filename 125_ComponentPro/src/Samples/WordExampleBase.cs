/*
 * Adds an output format to the sample base. The main form sets SaveAsFormat before calling
 * Execute, and examples use GetExtension to name the saved file.
 */
using System;
using ComponentPro.Word;
namespace ComponentPro.Samples
{
    abstract class WordExampleBase : ExampleBase
    {
        /// <summary>
        /// Holds the enum's default value until the main form assigns a format.
        /// </summary>
        WordDocumentFormat _saveAsFormat;

        #region Constructors
        protected WordExampleBase(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        protected WordExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }
        #endregion

        #region Properties

        public WordDocumentFormat SaveAsFormat
        {
            get { return _saveAsFormat; }
            set { _saveAsFormat = value; }
        }
        #endregion
        /// <summary>
        /// The template and macro-enabled variants share the .docx extension, and DocML and DML
        /// both map to .xml. Any format not listed throws, so Execute fails before it saves.
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format) {
            switch (format) {
            case WordDocumentFormat.Doc: return ".doc";
            case WordDocumentFormat.Docx:
            case WordDocumentFormat.MacroEnabledDocx:
            case WordDocumentFormat.Dotx:
            case WordDocumentFormat.MacroEnabledDotx:
                return ".docx";
            case WordDocumentFormat.DocML:
                return ".xml";
            case WordDocumentFormat.Rtf:
                return ".rtf";
            case WordDocumentFormat.Text:
                return ".txt";
            case WordDocumentFormat.Epub:
                return ".epub";
            case WordDocumentFormat.DML:
                return ".xml";
			case WordDocumentFormat.Html:
				return ".html";
            case WordDocumentFormat.Odt:
                return ".odt";
            default:
                throw new Exception("Invalid value");
            }
        }
    }
}
