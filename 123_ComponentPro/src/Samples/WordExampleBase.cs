using System;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Adds a save format to the example base and maps each supported WordDocumentFormat to a file
    /// extension. The form sets SaveAsFormat before calling Execute, and examples build their
    /// output names from GetExtension of that value.
    /// </summary>
    abstract class WordExampleBase : ExampleBase
    {
        /// <summary>
        /// Holds the enum's default value until the form assigns one.
        /// </summary>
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
        /// WordMl and XmlFileFormat both give .xml, and all four Word 2007 variants give .docx. Any
        /// other format throws, and when this happens during Execute the form shows the message in
        /// an error box.
        /// </summary>
        public virtual string GetExtension(WordDocumentFormat format)
        {
            switch (format)
            {
                case WordDocumentFormat.Word97:
                    return ".doc";

                case WordDocumentFormat.Word2007:
                case WordDocumentFormat.Word2007Template:
                case WordDocumentFormat.Word2007FlatTemplate:
                case WordDocumentFormat.Word2007Thumbnail:
                    return ".docx";

                case WordDocumentFormat.WordMl:
                    return ".xml";

                case WordDocumentFormat.Rtf:
                    return ".rtf";

                case WordDocumentFormat.Text:
                    return ".txt";

                case WordDocumentFormat.Epub:
                    return ".epub";

                case WordDocumentFormat.XmlFileFormat:
                    return ".xml";

                case WordDocumentFormat.Html:
                    return ".html";

                case WordDocumentFormat.OpenDocument:
                    return ".odt";
            }
            throw new Exception("Invalid value");
        }
    }
}
