/*
 * Base class for each sample. The constructor first registers the license key with the Word
 * licensing manager, then stores the data and output folders. The three-argument form also loads
 * an embedded XML resource to fill in the title, intro and description. Subclasses implement
 * Execute to do the work and return a result path, or null when there is nothing to show. The
 * read-only properties and the message-box helpers are used by the hosting form to label the
 * window and report errors.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ComponentPro.Licensing.Word;

namespace ComponentPro.Samples
{
	abstract class ExampleBase
	{
		private string _title, _intro, _description;
		private string _commonDataPath, _outputDir, _error;

		public abstract string Execute();

		protected ExampleBase(string commonDataPath, string outputDir)
		{
			LicenseManager.SetLicenseKey(LicenseKey.Key);

			_commonDataPath = commonDataPath;
			_outputDir = outputDir;
		}

		/// <summary>
		/// Chains to the two-argument constructor first, so the license key is set before the XML
		/// is parsed. If the title, intro or description element is missing, SelectSingleNode
		/// returns null and reading InnerText throws.
		/// </summary>
		protected ExampleBase(string commonDataPath, string outputDir, string xmlFile) : this(commonDataPath, outputDir)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetResText(xmlFile));

			_title = doc.SelectSingleNode("/example/title").InnerText.Trim();
			_intro = doc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = doc.SelectSingleNode("/example/description").InnerText.Trim();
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
            get { return _description; }
        }

        public virtual string ActionTitle
		{
			get { return null;  }
		}

		/// <summary>
		/// The path is treated as a manifest resource name in the executing assembly, not as a disk
		/// path, so it must be the full resource name, such as the namespace-plus-file name that
		/// MainFormBase builds. A missing resource throws FileNotFoundException instead of
		/// returning null.
		/// </summary>
		internal static string GetResText(string path)
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);

			if (stream == null)
			{
				throw new FileNotFoundException(String.Format("File '{0}' not found in resources.", path));
			}

			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
        #region Output Methodes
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
        #endregion
    }
}
