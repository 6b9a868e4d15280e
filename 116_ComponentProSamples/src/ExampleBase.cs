/*
 * Base for the sample examples: each one exposes an Execute method that returns an output path, or
 * null. Every constructor registers the Word license key first. The XML-taking constructor then
 * fills the title, intro and description from an embedded resource. It also gives message-box
 * helpers that derived examples use to report problems.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using ComponentPro;
using ComponentPro.Licensing.Word;

namespace ComponentPro.Samples
{
    internal abstract class ExampleBase
    {
        public abstract string Execute();

        private string _title;
        private string _intro;
        private string _description;

        private string _commonDataPath;
        private string _outputDir;

        private string _error;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // Every constructor path runs this one, so the key is set before a derived example
            // touches the Word API.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            XmlDocument doc = new XmlDocument();
            // xmlFile is a manifest resource name, not a disk path. The XML must contain
            // /example/title, /example/intro and /example/description, because SelectSingleNode
            // returns null for a missing node and reading InnerText on it then throws.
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
            get
            {
                return _title;
            }
        }

        public string Intro
        {
            get
            {
                return _intro;
            }
        }

        public string Descripiton
        {
            get
            {
                return _description;
            }
        }

        public virtual string ActionTitle
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// Throws FileNotFoundException when no embedded resource has that name. Disposing the
        /// reader also disposes the stream.
        /// </summary>
        internal static string GetResText(string path)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            if (stream == null)
                throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            using (StreamReader streamReader = new StreamReader(stream))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Modal box: it blocks the caller until the user closes it.
        /// </summary>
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
