using ComponentPro.Pdf;
using System.Text;
using System.IO;

namespace ComponentPro.Samples
{
	class TextExtractorExample:ExampleBase
	{
		/// <summary>
		/// The path of the original PDF file.
		/// </summary>
		public string SourcePdf { get; set; }

		/// <summary>
		/// Initializes a new example.
		/// </summary>
		/// <param name="commonDataPath">Input folder.</param>
		/// <param name="outputDir">Output folder.</param>
		public TextExtractorExample(string commonDataPath, string outputDir)
			: base(commonDataPath, outputDir)
		{

		}

		/// <summary>
		/// Initializes a new example.
		/// </summary>
		/// <param name="commonDataPath">Input folder.</param>
		/// <param name="outputDir">Output folder.</param>
		/// <param name="xmlFile">The path of the XML description file relative to the assembly</param>
		public TextExtractorExample(string commonDataPath, string outputDir, string xmlFile)
			: base(commonDataPath, outputDir, xmlFile)
		{

		}

		/// <summary>
		/// Gets the title of the example.
		/// </summary>
		public override string ActionTitle
		{
			get
			{
				return "Extract Text";
			}
		}

		/// <summary>
		/// Executes the example.
		/// </summary>
		/// <returns>The output path.</returns>
		public override string Execute()
		{
			// Without a source path the example reports the error itself and returns null so the
			// caller opens nothing.
			if (string.IsNullOrWhiteSpace(SourcePdf))
			{
				ShowError("Please specify a PDF document.");
				return null;
			}
			PdfDocument document = new PdfDocument();

			// The output always goes to sample.txt in the output folder, replacing any earlier
			// run.
			string outputFile = OutputDir + "\\sample.txt";

			using (PdfImportedDocument source = new PdfImportedDocument(SourcePdf))
			{
				PdfImportedPageCollection pages = source.Pages;
				string txt = "";
				foreach (PdfImportedPage page in pages)
				{
					// Page texts are joined in page order with no separator between pages.
					txt += page.ExtractText();
				}
				// UnicodeEncoding writes UTF-16 little-endian; GetBytes adds no byte-order mark.
				byte[] data = new System.Text.UnicodeEncoding().GetBytes(txt);
				FileStream fs = File.Create(outputFile);
				fs.Write(data, 0, data.Length);
				fs.Close();
			}
			
			return outputFile;
		}
	}
}
