/*
 * Base class for the samples. Each constructor registers the license key and stores the data and
 * output paths. The three-argument constructor also reads the title, intro and description from an
 * XML resource embedded in the assembly. Subclasses implement Execute and report problems through
 * the modal message-box helpers.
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
		string _title;
		string _intro;
		string _description;
		string _commonDataPath;
		string _outputDir;
		string _error;

		public abstract string Execute();

		protected ExampleBase(string commonDataPath, string outputDir)
		{
			LicenseManager.SetLicenseKey(LicenseKey.Key);
			_commonDataPath = commonDataPath;
			_outputDir = outputDir;
		}

		/// <summary>
		/// The two-argument constructor runs first. The resource must contain /example/title,
		/// /example/intro and /example/description, because for a missing node SelectSingleNode
		/// returns null and reading InnerText throws.
		/// </summary>
		protected ExampleBase(string commonDataPath, string outputDir, string xmlFile) : this(commonDataPath, outputDir)
		{
			var doc = new XmlDocument();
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

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		public virtual string ActionTitle
		{
			get { return null; }
		}

		/// <summary>
		/// Looks the name up among the running assembly's manifest resources and throws
		/// FileNotFoundException when it is absent. Disposing the reader also closes the resource
		/// stream.
		/// </summary>
		internal static string GetResText(string path)
		{
			Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
			if (stream == null)
			{
				throw new FileNotFoundException(String.Format("File '{0}' not found in resources.", path));
			}
			using(StreamReader reader = new StreamReader(stream))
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
