/*
 * Base class for the runnable samples. Each constructor first registers the license key, then
 * stores the data folder and the output directory. The three-argument form also reads the title,
 * intro and description from an XML resource embedded in the assembly. Subclasses implement
 * Execute to produce an output file and return its path, and the message box helpers let callers
 * report results or errors.
 */
using System; 
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ComponentPro.Excel;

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

		#region Construct
		/// <summary>
		/// Chains to the two-argument constructor, so the license is registered before the resource
		/// is read. A missing resource throws FileNotFoundException, and a missing title, intro or
		/// description node throws NullReferenceException on InnerText.
		/// </summary>
		protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
				: this(commonDataPath, outputDir)
		{
			var doc = new XmlDocument();
			doc.LoadXml(GetResText(xmlFile));
			_title = doc.SelectSingleNode("/example/title").InnerText.Trim();
			_intro = doc.SelectSingleNode("/example/intro").InnerText.Trim();
			_description = doc.SelectSingleNode("/example/description").InnerText.Trim();
		}

		protected ExampleBase(string commonDataPath, string outputDir)
		{
		  ComponentPro.Licensing.Excel.LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);
			_commonDataPath = commonDataPath;
		  _outputDir = outputDir;
		}
		#endregion

		#region Properties
		public string CommonDataPath { get { return _commonDataPath; } }
		public string OutputDir { get { return _outputDir; } }

		public string Title { get { return _title; } }

		public string Intro { get { return _intro; } }

		public string Descripiton { get { return _description; } }

		public virtual string ActionTitle { get { return null; } }
		#endregion

		#region Methods
		/// <summary>
		/// The main form opens the returned path after a run; returning null makes it open nothing.
		/// </summary>
		public abstract string Execute();

		internal static string GetResText(string path)
		{
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
			if (stream == null)
			{
				throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
			}
			using (var reader = new StreamReader(stream))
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
		#endregion
	}
}
