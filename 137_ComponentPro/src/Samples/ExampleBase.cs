using System;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ComponentPro.Samples
{
	/// <summary>
	/// The base class for all examples. An object of this class contains all common data of an example.
	/// </summary>
	internal abstract class ExampleBase
	{
		//The title of the example. The default value is taken from 'title' tag of the example XML file.
		private string _title;

		//The introduction message of the example. The default value is taken from 'intro' tag of the example XML file.
		private string _intro;

		//The description of the example. The default value is taken from 'desc' tag of the example XML file.
		private string _description;

		//The "CommonData" folder of SDK, if it exists.
		private string _commonDataPath;

		//The output folder
		private string _outputDir;

		//Error message
		private string _error;

		/// <summary>
		/// When implemented in a derived class, executes the example code.
		/// </summary>
		/// <returns>The output file.</returns>
		public abstract string Execute();

		/// <summary>
		/// Initializes a new example object
		/// </summary>
		/// <param name="commonDataPath">The folder containing data file.</param>
		/// <param name="outputDir">The folder containing the output.</param>
		protected ExampleBase(string commonDataPath, string outputDir)
		{
			// The license key is set before any other field is assigned, so every example object
			// registers it before its Execute can run.
			ComponentPro.Licensing.Pdf.LicenseManager.SetLicenseKey(LicenseKey.Key);
			_commonDataPath = commonDataPath;
			_outputDir = outputDir;
		}

		/// <summary>
		/// Initializes a new example object with title, introductory message, description and example code using the resource XML file.
		/// </summary>
		/// <param name="commonDataPath">The folder containing data file.</param>
		/// <param name="outputDir">The folder containing the output.</param>
		/// <param name="xmlFile">The path of the XML file relative to the assembly.</param>
		protected ExampleBase(string commonDataPath, string outputDir, string xmlFile)
			: this(commonDataPath, outputDir)
		{
			XmlDocument dom = new XmlDocument();
			// Any missing resource throws here, so a wrong resource name fails construction rather
			// than leaving the texts null.
			dom.LoadXml(GetResText(xmlFile));
			// SelectSingleNode returns null when a tag is absent, so each of title, intro and
			// description is required; a missing one throws on InnerText.
			_title = dom.SelectSingleNode("/example/title").InnerText.Trim();
			_intro = dom.SelectSingleNode("/example/intro").InnerText.Trim();
			_description = dom.SelectSingleNode("/example/description").InnerText.Trim();
		}

		/// <summary>
		/// Gets the data folder
		/// </summary>
		public string CommonDataPath { get { return _commonDataPath; } }

		/// <summary>
		/// Gets the output folder
		/// </summary>
		public string OutputDir { get { return _outputDir; } }
		/// <summary>
		/// The title of the example
		/// </summary>
		public string Title { get { return _title; } }
		/// <summary>
		/// The introductory message of the example.
		/// </summary>
		public string Intro { get { return _intro; } }
		/// <summary>
		/// Description of the example
		/// </summary>
		public string Descripiton { get { return _description; } }
		/// <summary>
		/// The text that prompts the user for action. For example, if this read "Click on the ABC button to continue", then 'ABC' is the text of the button.
		/// </summary>
		public virtual string ActionText { get { return null; } }
		/// <summary>
		/// The text on the button that the user clicks to execute the example.
		/// </summary>
		public virtual string ActionTitle { get { return null; } }

		/// <summary>
		/// The path is the full manifest resource name, namespace included, not a file path on
		/// disk.
		/// </summary>
		internal static string GetResText(string path)
		{
			Stream f = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
			// GetManifestResourceStream returns null rather than throwing when the name is
			// unknown, so the null check turns that into a FileNotFoundException naming the
			// resource.
			if (f == null)
				throw new FileNotFoundException(string.Format("File '{0}' not found in resources.", path));
			// Disposing the reader also closes the resource stream.
			using (StreamReader sr = new StreamReader(f))
			{
				return sr.ReadToEnd();

			}
		}

		/// <summary>
		/// Shows an error message
		/// </summary>
		/// <param name="msg"></param>
		public void ShowError(string msg)
		{
			MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Shows a warning message
		/// </summary>
		/// <param name="msg"></param>
		public void ShowWarning(string msg)
		{
			MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Shows an informational message
		/// </summary>
		/// <param name="msg"></param>
		public void ShowInfo(string msg)
		{
			MessageBox.Show(msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
