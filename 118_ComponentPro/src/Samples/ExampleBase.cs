/*
 * Base class for the sample examples. Each constructor passes a literal key to
 * LicenseManager.SetLicenseKey, then stores the data and output paths. The three-argument form
 * also reads the title, intro and description from an XML file embedded in the assembly.
 * Subclasses implement Execute, which the main form calls to produce an output file and get its
 * path. The message box helpers let examples report results.
 */
using ComponentPro.Licensing.Word;
using ComponentPro.Word;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace ComponentPro.Samples
{
    internal abstract class ExampleBase
    {
        private string _title;
        private string _intro;
        private string _description;
        private string _commonDataPath;
        private string _outputDir;
        private string _error;

        public abstract string Execute();

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // Runs in both constructors, because the three-argument constructor chains here first.
            LicenseManager.SetLicenseKey("{TrialLicenseKey}");
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            // The resource must hold an example element with title, intro and description
            // children. If any of them is missing, SelectSingleNode returns null and reading
            // InnerText throws, so construction fails.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetResText(xmlFile));
            _title = doc.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = doc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = doc.SelectSingleNode("/example/description").InnerText.Trim();
        }
        public string CommonDataPath
        {
            get { return _commonDataPath; }
        }

        public string OutputDir
        {
            get { return _outputDir; }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Intro
        {
            get { return _intro; }
        }

        public string Descripiton
        {
            get { return _description; }
        }

        public virtual string ActionTitle
        {
            get
            {
                return null;
            }
        }

        internal static string GetResText(string path)
        {
            // The path must be the full manifest resource name, such as the namespace-qualified
            // XML name built by MainFormBase. An unknown name gives a null stream, which is turned
            // into a FileNotFoundException below.
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            if (s == null)
            {
                throw new FileNotFoundException(
                    string.Format("File '{0}' not found in resources.", path));
            }
            // Disposing the reader also closes the resource stream.
            using (StreamReader reader = new StreamReader(s))
            {
                return reader.ReadToEnd();
            }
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
}
