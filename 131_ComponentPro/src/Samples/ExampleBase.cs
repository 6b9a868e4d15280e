namespace ComponentPro.Samples
{
    using System;
    using System.Windows.Forms;
    using ComponentPro.Licensing.Excel;
    using System.Reflection;
    using System.IO;
    using System.Xml;
    using ComponentPro.Excel;

    /// <summary>
    /// Example base for Microsoft Excel samples
    /// </summary>
    abstract class ExampleBase
    {
        // data
        private string _title;
        private string _intro;
        private string _description;
        private string _commonDataPath;
        private string _outputDir;
        private string _error;

        /// <summary>
        /// Runs the example
        /// </summary>
        /// <returns>The path of the generated file</returns>
        public abstract string Execute();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commonDataPath"></param>
        /// <param name="outputDir"></param>
        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // The license key is registered before any field is set, so every example instance has
            // it in place before Execute can create a workbook.
            LicenseManager.SetLicenseKey(LicenseKey.Key);

            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commonDataPath"></param>
        /// <param name="outputDir"></param>
        /// <param name="xmlFile"></param>
        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            var xDoc = new XmlDocument();
            // GetResText throws FileNotFoundException when the resource name is not embedded, so a
            // wrong xmlFile fails construction rather than leaving the texts empty.
            xDoc.LoadXml(GetResText(xmlFile));

            // Each of title, intro and description must exist under the example root; a missing
            // node makes SelectSingleNode return null and this line throw.
            _title = xDoc.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = xDoc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = xDoc.SelectSingleNode("/example/description").InnerText.Trim();
        }

        /// <summary>
        /// The path to the common data location
        /// </summary>
        public string CommonDataPath
        {
            get
            {
                return _commonDataPath;
            }
        }

        public string OutputDir
        {
            get
            {
                return _outputDir;
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
        }

        /// <summary>
        /// Intro
        /// </summary>
        public string Intro
        {
            get
            {
                return _intro;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Descripiton
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Action title
        /// </summary>
        public virtual string ActionTitle
        {
            get
            {
                // Null means the example supplies no action title of its own.
                return null;
            }
        }

        /// <summary>
        /// Gets the text of an embedded resource
        /// </summary>
        /// <param name="path">Resource name</param>
        /// <returns>The resource text</returns>
        internal static string GetResText(string path)
        {
            // The path is a manifest resource name, namespace plus file name, not a file system
            // path.
            var st = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);

            if (st == null)
                throw new FileNotFoundException(String.Format("File '{0}' not found in resources.", path));

            // Disposing the reader also closes the resource stream.
            using (var reader = new StreamReader(st))
                return reader.ReadToEnd();
        }

        public void ShowError(string msg)
        {
            MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        public void ShowWarning(string msg)
        {
            MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowInfo(string msg)
        {
            MessageBox.Show(msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Example for spreadsheets
    /// </summary>
    abstract class ExcelExampleBase : ExampleBase
    {
        /// <summary>
        /// Excel2007 matches the combo box default index 1, so the two agree before the user picks
        /// a version.
        /// </summary>
        private ExcelVersion _saveAsFormat = ExcelVersion.Excel2007;

        /// <summary>
        /// Create instance of sample instance
        /// </summary>
        /// <param name="commonDataPath">Common data path</param>
        /// <param name="outputDir">Output directory</param>
        protected ExcelExampleBase(string commonDataPath, string outputDir) : base(commonDataPath, outputDir)
        {
        }

        /// <summary>
        /// Create instance of example
        /// </summary>
        /// <param name="commonDataPath">Common data path</param>
        /// <param name="outputDir">Output directory</param>
        /// <param name="xmlFile">xmlFile</param>
        protected ExcelExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        /// <summary>
        /// Selected format
        /// </summary>
        public ExcelVersion SaveAsFormat
        {
            get { return _saveAsFormat; }
            set { _saveAsFormat = value; }
        }

        /// <summary>
        /// Get the extension for the supplied format
        /// </summary>
        /// <param name="format">Excel format</param>
        /// <returns>Extension</returns>
        public virtual string GetExtension(ExcelVersion format)
        {
            // Only the 97-2003 format gets the binary .xls extension; Excel 2007, 2010, 2013 and
            // 2016 all share .xlsx.
            switch (format)
            {
                case ExcelVersion.Excel97To2003:
                    return ".xls";
                default:
                    return ".xlsx";
            }
        }
    }
}
