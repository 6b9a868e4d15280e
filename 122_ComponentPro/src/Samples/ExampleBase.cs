/*
 * Abstract base for a sample. It sets the Word component license key and stores the shared data
 * folder and the output folder. When given a resource name, it loads an XML resource from the
 * executing assembly to fill the title, intro and description. Subclasses implement Execute, which
 * returns an output path or null, and can override ActionTitle. The Show helpers report results
 * through modal message boxes.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;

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
            // This runs before any field is set, so every constructor path, including the XML one
            // that chains here, registers the key first.
            ComponentPro.Licensing.Word.LicenseManager.SetLicenseKey ("{TrialLicenseKey}");
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            // title, introduction and description
            var xmlDoc = new XmlDocument();
            // The name must match a manifest resource exactly, or GetResText throws
            // FileNotFoundException. The XML must contain /example/title, /example/intro and
            // /example/description; otherwise SelectSingleNode returns null and the InnerText read
            // throws.
            xmlDoc.LoadXml(GetResText(xmlFile));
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

        public virtual string ActionTitle
        {
            get { return null; }
        }

        internal static string GetResText(string path)
        {
            var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            // GetManifestResourceStream returns null instead of throwing when no resource has this
            // exact name, so the check is explicit here.
            if (stream == null)
                throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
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
