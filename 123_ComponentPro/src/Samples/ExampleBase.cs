using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ComponentPro.Licensing.Word;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Base for every sample: holds paths and the texts shown on the main form. Derived classes
    /// supply Execute, which returns the written file path or null.
    /// </summary>
    abstract class ExampleBase
    {
        private string _title;
        private string _intro;
        private string _description;
        private string _commonDataPath;
        private string _outputDir;
        private string _error;

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns>
        /// The result filename on success; otherwise null.
        /// </returns>
        public abstract string Execute();

        protected ExampleBase(string commonDataPath, string outputDir)
        {
            // The license key is set before any document object can be built by a derived class,
            // so every constructor path runs it first.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            _commonDataPath = commonDataPath;
            _outputDir = outputDir;
        }

        protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : this(commonDataPath, outputDir)
        {
            var doc = new XmlDocument();
            // The resource name must be the full manifest name (namespace plus file name);
            // GetResText throws FileNotFoundException if it is not embedded.
            doc.LoadXml(GetResText(xmlFile));
            // Each of title, intro and description must exist in the XML; a missing node makes
            // SelectSingleNode return null and this line throws.
            _title = doc.SelectSingleNode("/example/title").InnerText.Trim();
            _intro = doc.SelectSingleNode("/example/intro").InnerText.Trim();
            _description = doc.SelectSingleNode("/example/description").InnerText.Trim();
        }

        /// <summary>
        /// Gets the common data path.
        /// </summary>
        /// <value>The common data path.</value>
        public string CommonDataPath
        {
            get { return _commonDataPath; }
        }

        /// <summary>
        /// Gets the output dir.
        /// </summary>
        /// <value>The output dir.</value>
        public string OutputDir
        {
            get { return _outputDir; }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Gets the intro.
        /// </summary>
        /// <value>The intro.</value>
        public string Intro
        {
            get { return _intro; }
        }


		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Descripiton
		{
			get { return _description; }
		}


		/// <summary>
		/// Gets the action button title.
		/// </summary>
		/// <value>The action title.</value>
		public virtual string ActionTitle
		{
			// Null means the sample keeps the default button text; HTMLtoDOCExample overrides it.
			get { return null; }
		}

		internal static string GetResText(string path)
		{
			// A null stream means no embedded resource by that name, reported as a missing file
			// rather than returned as null.
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
			if (stream == null)
				throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));

			using (var sr = new StreamReader(stream))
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
