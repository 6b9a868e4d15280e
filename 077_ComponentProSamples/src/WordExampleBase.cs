/*
 * Adds an output format to ExampleBase and maps it to the extension of the saved file. MainForm
 * sets SaveAsFormat before calling Execute.
 */
using System;

using ComponentPro.Word;

namespace ComponentPro.Samples
{
	abstract class WordExampleBase : ExampleBase
	{
		WordDocumentFormat _saveAsFormat;

		protected WordExampleBase(string commonDataPath, string outputDir)
			: base(commonDataPath, outputDir)
		{
		}

		protected WordExampleBase(string commonDataPath, string outputDir, string xmlFile) : base(commonDataPath, outputDir, xmlFile)
		{
		}

		public WordDocumentFormat SaveAsFormat
		{
			get { return _saveAsFormat; }
			set { _saveAsFormat = value; }
		}

		/// <summary>
		/// The template and macro-enabled Docx variants and WordMLTemplate all get .docx. WordML
		/// and Xml both get .xml, so their outputs share an extension.
		/// </summary>
		public virtual string GetExtension(WordDocumentFormat format)
		{
			switch (format)
			{
			case WordDocumentFormat.Doc:
				return ".doc";
			case WordDocumentFormat.Docx:
			case WordDocumentFormat.DocxTemplate:
			case WordDocumentFormat.DocxMacroEnable:
			case WordDocumentFormat.WordMLTemplate:
				return ".docx";
			case WordDocumentFormat.WordML:
				return ".xml";
			case WordDocumentFormat.Rtf:
				return ".rtf";
			case WordDocumentFormat.Txt:
				return ".txt";
			case WordDocumentFormat.Epub:
				return ".epub";
			case WordDocumentFormat.Xml:
				return ".xml";
			case WordDocumentFormat.Html:
				return ".html";
			case WordDocumentFormat.Odt:
				return ".odt";
			default:
				// Unlisted formats throw; AppendDocumentExample calls this before Save, so the
				// error comes before any file is written.
				throw new Exception("Invalid value");
			}
		}
	}
}
