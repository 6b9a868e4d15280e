/*
 * Base class for the sample examples. Each subclass implements Execute to write its output and
 * return the output's path. This class holds the data and output folders, and its three-argument
 * constructor reads a title, intro and description from an XML resource embedded in the assembly.
 * The hosting form reads these strings and the optional ActionText and ActionTitle overrides, and
 * reports failures through the message-box helpers.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;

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

        /// <summary>
        /// Implementations return the path of the file they wrote, or null; the host form opens the
        /// result only when it is not null.
        /// </summary>
        public abstract string Execute();

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // Both constructors pass through here, so the license key is registered before any
            // example touches the PDF library.
            ComponentPro.Licensing.Pdf.LicenseManager.SetLicenseKey("{TrialLicenseKey}");

            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(GetResText(xmlFile));
            // The XML must contain /example/title, /example/intro and /example/description; if one
            // is missing, SelectSingleNode returns null and reading InnerText throws.
            _title = xmlDoc.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = xmlDoc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = xmlDoc.SelectSingleNode("/example/description").InnerText.Trim();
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

        /// <summary>
        /// Null means the host form keeps its own default; a non-null override replaces it.
        /// </summary>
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
            // The path is a manifest resource name, such as
            // ComponentPro.Samples.PageSettingsExample.xml, not a disk path; an unknown name gives
            // a null stream and the FileNotFoundException below.
            Stream stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(path);
            if (stream == null)
                throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            // Disposing the reader also closes the resource stream.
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
            MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public void ShowInfo(string msg)
        {            
            MessageBox.Show(msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }      
    }
}
