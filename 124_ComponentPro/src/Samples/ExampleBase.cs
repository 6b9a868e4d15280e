using System;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Base of the sample's example, written from what HtmlToImageBasicExample calls: the data and output folders, an
    /// abstract Execute that returns the path of the written file, and ShowError (on the console here, for the form
    /// and its message box are not in the part).
    /// </summary>
    internal abstract class ExampleBase
    {
        private readonly string _commonDataPath;
        private readonly string _outputDir;

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        /// <summary>
        /// The XML file held the title and description that the sample's form showed; the form is not in the part.
        /// </summary>
        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
        }

        public string CommonDataPath
        {
            get { return _commonDataPath; }
        }

        public string OutputDir
        {
            get { return _outputDir; }
        }

        public abstract string Execute();

        public void ShowError(string msg)
        {
            Console.Error.WriteLine("Error: " + msg);
        }
    }
}
