/*
 * Serves as the base of each sample. The constructor registers the license key and keeps the data
 * and output folders. The three-argument form also reads an embedded XML resource to fill the
 * title, intro and description. Subclasses supply Execute, which does the sample's work and
 * returns the path of the file it wrote. They may override ActionText and ActionTitle, which
 * return null here so the form keeps its own defaults.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using ComponentPro.Licensing.Pdf;

namespace ComponentPro.Samples
{
    abstract class ExampleBase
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
            // Runs before the fields are set, so every example registers the key first, whichever
            // constructor is used.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(GetResText(xmlFile));
            // Each of the three nodes must exist: SelectSingleNode returns null for a missing one,
            // and the InnerText access then throws.
            _title = document.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = document.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = document.SelectSingleNode("/example/description").InnerText.Trim();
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

        public virtual string ActionText
        {
            get { return null; }
        }

        public virtual string ActionTitle
        {
            get { return null; }
        }

        internal static string GetResText(string path)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            // GetManifestResourceStream gives null rather than throwing for an unknown name, so
            // this check turns that case into an exception that names the resource.
            if (stream == null) throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            using (StreamReader reader = new StreamReader(stream))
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
