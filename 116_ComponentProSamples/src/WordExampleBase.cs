/*
 * Adds the output format that MainForm picks to the example base. It also maps each
 * WordDocumentFormat to the file extension Execute uses when naming the saved file.
 */
using System;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    internal abstract class WordExampleBase : ExampleBase
    {
        WordDocumentFormat _saveAsFormat;
       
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
        /// The three extra Word 2007 variants share .docx, WordML and Dls both give .xml, and any
        /// format not listed throws.
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format) {
			switch(format) {
                case WordDocumentFormat.WordDoc: return ".doc";
                case WordDocumentFormat.WordDocx:
                case WordDocumentFormat.Word2007Template:
                case WordDocumentFormat.WordML2007:
                case WordDocumentFormat.WordDocxMacroEnabled: return ".docx";
                case WordDocumentFormat.WordML: return ".xml";
                case WordDocumentFormat.Rtf: return ".rtf";
                case WordDocumentFormat.Txt: return ".txt";
                case WordDocumentFormat.Epub: return ".epub";
				case WordDocumentFormat.Dls: return ".xml";
                case WordDocumentFormat.Html: return ".html";
                case WordDocumentFormat.Odt: return ".odt";
                default:
                    throw new Exception("Invalid value");
			}
		}
    }
}
