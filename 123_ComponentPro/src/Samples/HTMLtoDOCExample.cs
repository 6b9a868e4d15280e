/*
 * Converts HTML into a Word document saved in the chosen format. The form sets Type and Value
 * before calling Execute. Execute loads the HTML from a file, a URL or the text itself, checks it
 * as lenient XHTML and inserts it into a new one-section document. It returns the saved path, or
 * null after showing an error.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
	class HTMLtoDOCExample : WordExampleBase
	{
		public HTMLtoDOCExample() : base(null, null)
		{
		}

		public HTMLtoDOCExample(string commonDataPath, string outputDir)
			: base(commonDataPath, outputDir)
		{
		}

		public HTMLtoDOCExample(string commonDataPath, string outputDir, string xmlFile)
			: base(commonDataPath, outputDir, xmlFile)
		{
		}

		/// <summary>
		/// Type selects the source: 0 treats Value as a file path, 1 treats it as a URL, and any
		/// other value uses it as the HTML. A blank Value in any mode shows an error and returns
		/// null.
		/// </summary>
		public override string Execute()
		{
			string msg = null, content;
			if (Type == 0)
			{
				if (string.IsNullOrWhiteSpace(Value))
				{
					ShowError("Please specify the path to an HTML file.");
					return null;
				}
				msg = GetFileContent(Value, out content);
				if (msg != null)
				{
					ShowError("File Read Error. " + msg);
					return null;
				}
			}
			else if (Type == 1)
			{
				if (string.IsNullOrWhiteSpace(Value))
				{
					ShowError("Please specify the URL to the webpage to convert.");
					return null;
				}
				msg = GetWebContent(Value, out content);
				if (msg != null)
				{
					ShowError("Web Page Read Error. " + msg);
					return null;
				}
			}
			else
			{
				if (string.IsNullOrWhiteSpace(Value))
				{
					ShowError("Please specify the HTML text to convert.");
					return null;
				}
				content = Value;
			}

			// Create a new document.
			WordDocument doc = new WordDocument();

			// A section needs to be added in order to add paragraphs.
			Section section = doc.AddSection();

			section.AddParagraph();

			// msg is reused to receive the validation message, which becomes the error text when
			// the check fails.
			if (section.Body.IsValidXHTML(content, XHTMLValidationType.Lenient, out msg))
			{
				// To convert an HTML string containing MHTML component like embedded image we are using XHTML type conversion
				doc.XHTMLValidateOption = XHTMLValidationType.Lenient;
				section.Body.InsertXHTML(content);

				// Save doc.
				string outputfile = Path.Combine(OutputDir, GetType().Name + "_" + Guid.NewGuid() + GetExtension(SaveAsFormat));
				doc.Save(outputfile, SaveAsFormat);

				// Dispose the document.
				doc.Close();
				return outputfile;
			}
			else
			{
				ShowError("XHTML Validation Error. " + msg);
				doc.Close();
				return null;
			}
		}

		/// <summary>
		/// Returns null on success, or the exception message with content set to null, so callers
		/// test the result instead of catching.
		/// </summary>
		private static string GetWebContent(string url, out string content)
		{
			try
			{
				using (var webClient = new System.Net.WebClient())
					content = webClient.DownloadString(url);
				return null;
			}
			catch (Exception e)
			{
				content = null;
				return e.Message;
			}
		}

		private static string GetFileContent(string fileName, out string content)
		{
			try
			{
				using (var sr = new StreamReader(fileName))
					content = sr.ReadToEnd();
				return null;
			}
			catch (Exception e)
			{
				content = null;
				return e.Message;
			}
		}

		public override string ActionTitle
		{
			get { return "Convert"; }
		}

		public string Value { get; set; }
		public int Type { get; set; }
	}
}
