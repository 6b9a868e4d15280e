/*
 * Combines two Word files. Execute checks that both paths are set, then loads each into a
 * WordDocument and appends the second onto the first. The merged result is saved under OutputDir
 * in SaveAsFormat, and the saved path is returned; a missing path shows an error and returns null.
 */
using System;

using ComponentPro.Word;

using System.IO;

namespace ComponentPro.Samples
{
    class AppendDocumentExample : WordExampleBase
    {
        public string FirstFileName;
        public string SecondFileName;

        public AppendDocumentExample(string commonDataPath, string outputDir)
			: base(commonDataPath, outputDir)
        {
        }

		public AppendDocumentExample(string commonDataPath, string outputDir, string xmlFile)
			: base(commonDataPath, outputDir, xmlFile)
		{
		}

		public override string Execute()
		{
			// SecondFileName is checked first, so when both are blank only its message appears.
			if(String.IsNullOrWhiteSpace(SecondFileName))
			{
				ShowError("Please specify the source doc file.");
				return null;
			}
			if (String.IsNullOrWhiteSpace(FirstFileName))
			{
				ShowError("Please specify the dest doc file.");
				return null;
			}
			WordDocument firstDoc = new WordDocument(FirstFileName);
			WordDocument secondDoc = new WordDocument(SecondFileName);
			firstDoc.AppendDocument(secondDoc, false);
			
			// The class name plus a fresh GUID keeps each run's file distinct, e.g.
			// AppendDocumentExample_<guid>.docx when SaveAsFormat is Docx.
			var outfile = Path.Combine(OutputDir, GetType().Name + "_" + Guid.NewGuid().ToString() + GetExtension(SaveAsFormat));
			firstDoc.Save(outfile, SaveAsFormat);
			firstDoc.Close();
			return outfile;
		}

		public override string ActionTitle { get { return "Combine Files"; } }
    }
}
