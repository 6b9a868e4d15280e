/*
 * Sample that opens the Word file named by FileName and reads the format the document reports in
 * ActualWordDocumentFormat. It then shows a readable description of that format in an info box. It
 * returns null, so the caller has no output file to open. An empty or whitespace FileName produces
 * an error box instead of an exception.
 */
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    class GetDocumentFormatExample : WordExampleBase
    {
        public string FileName;

        public GetDocumentFormatExample(string commonDataPath, string outputDir) : base(commonDataPath, outputDir)
        {
        }

        public GetDocumentFormatExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public override string Execute()
        {
            if (string.IsNullOrWhiteSpace(FileName))
            {
                ShowError("Please specify the input file name.");
                return null;
            }

            // Exceptions from opening the file are not caught here. They reach the try/catch
            // around Execute in MainForm.OnGenerate and appear as an error box.
            var wd1 = new WordDocument(FileName);

            string s;
            
            switch (wd1.ActualWordDocumentFormat)
            {
                case WordDocumentFormat.Doc:
                    s = "Microsoft Word 97-2003 document.";
                    break;
                case WordDocumentFormat.Docx:
                    s = "Office Open XML WordprocessingML Macro-Free Document.";
                    break;
                case WordDocumentFormat.Dot:
                    s = "Microsoft Word 97-2003 template.";
                    break;
                case WordDocumentFormat.Rtf:
                    s = "Microsoft RTF document.";
                    break;
                case WordDocumentFormat.Word2007:
                    s = "Microsoft Word 2007 document.";
                    break;
                case WordDocumentFormat.Word2010:
                    s = "Microsoft Word 2010 document.";
                    break;
                case WordDocumentFormat.Word2013:
                    s = "Microsoft Word 2013 document.";
                    break;
                default:
                    // Any other format falls back to its enum name; for example, WordML yields
                    // "WordML document".
                    s = wd1.ActualWordDocumentFormat.ToString() + " document";
                    break;
                    
            }
            ShowInfo(s);

            wd1.Close();

            return null;
        }

        public override string ActionTitle
        {
            get { return "Get"; }
        }
    }
}
