using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace ComponentPro.Samples
{
	/// <summary>
	/// The base form class for all examples
	/// </summary>
	public class MainFormBase : Form
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new MyMainForm());
		}

		String _commonDataPath;

		bool _commonDataPathSet;

		internal ExampleBase _example;

		/// <summary>
		/// Default constructor
		/// </summary>
		protected MainFormBase()
		{
			Initialize();
			if (IsValid)
			{
				// The example type is found by name in the samples namespace, so the class name
				// must equal the assembly name plus "Example".
				Type type = Type.GetType(ExamplesNamespace + "." + ExampleName);
				// Activator picks the three-string constructor, so the example's XML description
				// must be embedded under the namespace-qualified name ending in ".xml".
				_example = (ExampleBase)Activator.CreateInstance(type, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, type.Namespace + "." + ExampleName + ".xml");
				if (_example.ActionTitle != null)
					ActionTitle = _example.ActionTitle;
				// The {0} placeholder is filled with the button title, taking the example's own
				// title if it gives one; an example-supplied ActionText replaces the whole result.
				ActionText = string.Format(ActionText, ActionTitle);
				if (_example.ActionText != null)
					ActionText = _example.ActionText;
			}
		}

		void Initialize()
		{
			
		}

		/// <summary>
		/// Gets the example name
		/// </summary>
		protected virtual string ExampleName { get { return null; } }
		
		/// <summary>
		/// Gets the content of 'Click on ... to see the output.' message.
		/// </summary>
		protected string ActionText = "Click on the {0} button to see the output.";

		/// <summary>
		/// Gets the text on the button that prompt for action.
		/// </summary>
		protected string ActionTitle = "&Generate";

		#region DataFolder
		internal bool IsValid { get { return CommonDataPath != null; } }

		/// <summary>
		/// Gets the common data folder, if it is installed
		/// </summary>
		public string CommonDataPath
		{
			get
			{
				if (!_commonDataPathSet)
				{
					string p = AppDomain.CurrentDomain.BaseDirectory;
					// Walks up from the application folder through each parent until one contains
					// PdfCommonData; reaching the root makes GetDirectoryName return null and ends
					// the search.
					while (!Directory.Exists(Path.Combine(p, "PdfCommonData")))
					{
						p = Path.GetDirectoryName(p);
						if (string.IsNullOrEmpty(p))
						{
							p = null;
							break;
						}
					}

					if (p != null)
						p = Path.Combine(p, "PdfCommonData");

					// Marked as set even when nothing was found, so a failed search is not
					// repeated and the path stays null.
					_commonDataPathSet = true;
					_commonDataPath = p;
				}

				return _commonDataPath;
			}
		}

		const string ExamplesNamespace = "ComponentPro.Samples";
		#endregion

		internal static void AskAndOpen(string outputPath, string message = null)
		{
			if (outputPath == null)
				return;
			// Opens the file with the program the shell associates with its extension.
			Process.Start(outputPath);
		}
	}
}
