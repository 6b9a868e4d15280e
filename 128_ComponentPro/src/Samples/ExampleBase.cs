/*
 * Base class for the Word samples. Its constructors register the license key and store the shared
 * data folder and output folder. The three-argument overload also reads an XML description from an
 * embedded resource and fills the title, intro and description that the main form shows.
 * Subclasses implement Execute, which produces a document and returns its path. The message-box
 * helpers let the form report errors through the example.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using ComponentPro;
using ComponentPro.Licensing.Word;
using ComponentPro.Word;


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
			// The XML overload chains to this constructor, so the key is set before any resource
			// is read or any document is built.
			LicenseManager.SetLicenseKey(LicenseKey.Key);

			_commonDataPath = commonDataPath;
			_outputDir = outputDir;
		}

		/// <summary>
		/// xmlFile is a manifest resource name, not a disk path. If an /example/title,
		/// /example/intro or /example/description element is missing, SelectSingleNode returns
		/// null, and reading InnerText then throws a NullReferenceException.
		/// </summary>
		protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
			: this(commonDataPath, outputDir)
		{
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
			get { return null; }
		}

		/// <summary>
		/// Returns the whole embedded resource as text and throws FileNotFoundException when the
		/// name matches no resource. Disposing the reader also closes the stream.
		/// </summary>
		internal static string GetResText(string path)
		{
			Stream strm = Assembly.GetExecutingAssembly()
				.GetManifestResourceStream(path);

			if (strm == null)
				throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));

			using (StreamReader reader = new StreamReader(strm))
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
