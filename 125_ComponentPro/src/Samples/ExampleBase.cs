/*
 * Base for each sample: the constructor registers the license key and stores the data and output
 * folders, and the overload taking an XML file also loads the title, intro and description from an
 * embedded XML resource. Subclasses implement Execute, which the main form calls and whose
 * returned path it opens. ShowError and the other Show methods report results in message boxes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
namespace ComponentPro.Samples
{
    abstract class ExampleBase
    {
        string _title;
        string _intro;
        string _description;
        string _commonDataPath;
        string _outputDir;

        string _error;

        public abstract string Execute();

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // This runs before any field is set, and the XML constructor chains through this one,
            // so the key is registered on both construction paths.
            ComponentPro.Licensing.Word.LicenseManager.SetLicenseKey(LicenseKey.Key);
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            XmlDocument exampleDoc = new XmlDocument();
            // The resource must be XML with an example root element. If the title, intro or
            // description element is missing, SelectSingleNode returns null and the InnerText
            // access throws.
            exampleDoc.LoadXml(GetResText(xmlFile));
            _title = exampleDoc.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = exampleDoc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = exampleDoc.SelectSingleNode("/example/description").InnerText.Trim();
        }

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
        /// Reads a manifest resource of this assembly as text. The path is the full resource name,
        /// for example ComponentPro.Samples.HyperlinkExample.xml as built by MainFormBase. A
        /// missing resource raises FileNotFoundException instead of returning null.
        /// </summary>
        internal static string GetResText(string path)
        {
            System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            if (stream == null) throw new System.IO.FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            // Use standard StreamReader
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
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

}
