/*
 * Adds a selectable output format to the base example. MainForm sets SaveAsFormat before calling
 * Execute, and Execute uses GetExtension to name its output file.
 */
using System;
using ComponentPro.Word;
using ComponentPro.Licensing.Word;

namespace ComponentPro.Samples
{
	internal abstract class WordExampleBase : ExampleBase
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
			get { return _saveAsFormat; }
			set { _saveAsFormat = value; }
		}

		/// <summary>
		/// Several formats share an extension: the DOCX, macro and template variants all give
		/// .docx, and WordML and XmlFile both give .xml. Any format not listed throws.
		/// </summary>
		public virtual string GetExtension(WordDocumentFormat format)
		{
			switch (format)
			{
				case WordDocumentFormat.DOC:
					return ".doc";
				case WordDocumentFormat.DOCX:
				case WordDocumentFormat.MacroDocx:
				case WordDocumentFormat.Dotx:
				case WordDocumentFormat.MacroDotx:
					return ".docx";
	            case WordDocumentFormat.WordML:
                    return ".xml";
                case WordDocumentFormat.RTF:
					return ".rtf";
				case WordDocumentFormat.TXT:
					return ".txt";
                case WordDocumentFormat.EPUB:
                    return ".epub";
                case WordDocumentFormat.XmlFile:
                    return ".xml";
                case WordDocumentFormat.HTML:
					return ".html";
                case WordDocumentFormat.ODT:
				    return ".odt";
                default:
					throw new Exception("Invalid value"); 
			}
		}
	}
}
