/*
 * Base for the sample examples. Each constructor registers the license key and stores the data and
 * output folders. The three-argument constructor also reads an XML file embedded in the assembly
 * and takes the title, intro and description from its /example nodes, which MainForm shows in its
 * window and description viewer. Subclasses implement Execute; MainForm opens the path it returns.
 * The Show methods put errors and notices in modal message boxes.
 */
using System;
using System.Windows.Forms;
using System.Media;
using ComponentPro.Excel;
using System.IO;

namespace ComponentPro.Samples
{
    abstract class ExampleBase
    {
        private string m_title;
        private string m_intro;
        private string m_description;
        private string m_commonDataPath;
        private string m_outputDir;
        private string m_error;

        /// <summary>
        /// Returns the path of the file the example produced; MainForm passes it to AskAndOpen,
        /// which does nothing when it is null.
        /// </summary>
        public abstract string Execute();

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // Set license
            ComponentPro.Licensing.Excel.LicenseManager.SetLicenseKey(LicenseKey.Key);
            m_commonDataPath = commonDataPath;
            m_outputDir = outputDir;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so the license is set before anything
        /// else. All three nodes must exist in the XML, since InnerText is read from each without a
        /// null check.
        /// </summary>
        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile) : this(commonDataPath, outputDir)
        {
            System.Xml.XmlDocument docxml = new System.Xml.XmlDocument();
            docxml.LoadXml(GetResText(xmlFile));
            m_title = docxml.SelectSingleNode("/example/title").InnerText.Trim();
            m_intro = docxml.SelectSingleNode("/example/intro").InnerText.Trim();
            m_description = docxml.SelectSingleNode("/example/description").InnerText.Trim();
        }

        public string CommonDataPath
        {
            get
            {
                return m_commonDataPath;
            }
        }

        public string OutputDir
        {
            get
            {
                return m_outputDir;
            }
        }

        public string Title
        {
            get
            {
                return m_title;
            }
        }

        public string Intro
        {
            get
            {
                return m_intro;
            }
        }

        public string Descripiton
        {
            get
            {
                return m_description;
            }
        }

        /// <summary>
        /// Null by default; subclasses may override it.
        /// </summary>
        public virtual string ActionTitle
        {
            get
            {
                return null;
            }
        }

        // Reads resource file
        internal static string GetResText(string path)
        {
            // The name must be the full manifest resource name, as MainFormBase builds it:
            // namespace, then example name, then ".xml".
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream stream = asm.GetManifestResourceStream(path);
            if (stream == null)
            {
                // A missing resource is reported by exception instead of returning null, so the
                // XML constructor never parses an empty document.
                throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
            }
            // Disposing the reader also closes the resource stream.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                return sr.ReadToEnd();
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
