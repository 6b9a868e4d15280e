/*
 * Runs one Word encrypt-or-decrypt pass for the demo form: MyMainForm fills the public properties
 * and MainForm.OnGenerate sets SaveAsFormat, then calls Execute. Execute checks the inputs for the
 * chosen mode and opens the document, using the password when decrypting. It appends a paragraph
 * that says what was done, encrypts if asked, and saves a new file in OutputDir. The saved path is
 * returned to the form, which opens it.
 */
using System;
using ComponentPro;
using System.IO;
using System.Windows.Forms;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    internal class EncryptDecryptExample : WordExampleBase
    {
        /// <summary>
        /// Selects the branch in Execute: true uses EncryptFile and EncryptPassword, false uses
        /// DecryptFile and DecryptPassword. The other pair is ignored.
        /// </summary>
        public bool ToEncrypt { get; set; }
        public string EncryptFile { get; set; }
        public string EncryptPassword { get; set; }
        public string DecryptFile { get; set; }
        public string DecryptPassword { get; set; }
       
        public EncryptDecryptExample()
            : base(null, null)
        {
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public EncryptDecryptExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public EncryptDecryptExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

		
        public override string Execute()
        {
            WordDocument document;
            if (ToEncrypt)
            {
                // Each blank input (null, empty or whitespace) shows a message box and returns
                // null, which MainFormBase.AskAndOpen treats as nothing to open.
                if (string.IsNullOrWhiteSpace(EncryptFile))
                {
                    ShowError("Please specify a Word document to encrypt.");
                    return null;
                }
                if (string.IsNullOrWhiteSpace(EncryptPassword))
                {
                    ShowError("Please specify encryption password.");
                    return null;
                }

                //Load the Word document into an instance of WordDocument.
                document = new WordDocument(EncryptFile);

                //Add some contents.
                var sec = document.LastSection;
                var par = sec.AddParagraph();
                var tr = par.AppendText("Ultimate Word - This document is password protected.");
                tr.CharacterFormat.FontSize = 15;
                tr.CharacterFormat.FontName = "Tahoma";

                //Encrypt the WordDocument with the given password.
                document.Encrypt(EncryptPassword);
            }
            else
            {
                //Check the document name and password to decrypt.
                if (string.IsNullOrWhiteSpace(DecryptFile))
                {
                    ShowError("Please specify a Word document to decrypt.");
                    return null;
                }
                if (string.IsNullOrWhiteSpace(DecryptPassword))
                {
                    ShowError("Please specify decryption password.");
                    return null;
                }

                //Load the Word document into an instance of WordDocument.
                document = new WordDocument(DecryptFile, DecryptPassword);

                //Add some contents.
                var sec = document.LastSection;
                var par = sec.AddParagraph();
                var tr = par.AppendText("Ultimate Word - This document has been decrypted.");
                tr.CharacterFormat.FontSize = 15;
                tr.CharacterFormat.FontName = "Arial";
            }

            //Save the WordDocument.
            string outputPath = Path.Combine(OutputDir,
                GetType().Name + "_" + Guid.NewGuid().ToString() + GetExtension(SaveAsFormat));
            // The name is the class name, an underscore, a new GUID and the extension for
            // SaveAsFormat. For Docx this gives EncryptDecryptExample_<guid>.docx, so repeated
            // runs do not overwrite earlier outputs.
            document.Save(outputPath, SaveAsFormat);

            //Close and release the instance resources.
            document.Close();
            // Only a successful save reaches this line, so a non-null result always names a
            // written file.
            return outputPath;
        }

        /// <summary>
        /// Overrides the null default from ExampleBase.
        /// </summary>
        public override string ActionTitle
        {
            get
            {
                return "Process";
            }
        }
    }
}
