using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class MainFormBase : Form
	{
		private string _commonDataPath;
		private bool _commonDataPathSet;
		internal ExampleBase _example;

		// Main entry point.
		[STAThread]
		static void Main()
		{
			Application.Run(new MyMainForm());
		}

		private void Initialize()
		{
			// Insert here code to run before main form is created
		}

		/// <exclude />
		protected MainFormBase()
		{
			Initialize();
			if (IsValid)
			{
				// The type is looked up by name in this namespace, so the example class name must
				// equal ComponentPro.Samples plus ExampleName; a mismatch yields null and the next
				// line throws.
				var t = Type.GetType("ComponentPro.Samples." + ExampleName);
				// Arguments match the three-string constructor: data path, the application folder
				// as output directory, and the embedded XML resource name.
				_example = (ExampleBase)Activator.CreateInstance(t, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, t.Namespace + "." + ExampleName + ".xml");
			}
		}

		/// <summary>
		/// Gets the name of the example without "Sample" suffix.
		/// </summary>
		/// <value>The name of the example.</value>
		protected virtual string ExampleName
		{
			get { return null; }
		}

		/// <exclude/>
		internal bool IsValid
		{
			// When no WordCommonData folder is found, no example is created and _example stays
			// null.
			get { return CommonDataPath != null; }
		}

		/// <summary>
		/// Find the root directory for any COMMONDATA directories.
		/// </summary>
		public string CommonDataPath
		{
			get
			{
				// The search runs once; _commonDataPathSet also caches a null result so a failed
				// search is not repeated.
				if (!_commonDataPathSet)
				{
					string path = AppDomain.CurrentDomain.BaseDirectory;
					while (!Directory.Exists(Path.Combine(path, "WordCommonData")))
					{
						// Walks up one level per pass; at the drive root GetDirectoryName returns
						// null and the loop stops.
						path = Path.GetDirectoryName(path);
						if (string.IsNullOrEmpty(path))
						{
							path = null;
							break;
						}
					}
					if (path != null)
						path = Path.Combine(path, "WordCommonData");
					_commonDataPathSet = true;
					_commonDataPath = path;
				}
				return _commonDataPath;
			}
		}

		internal static void AskAndOpen(string outputPath, string message = null)
		{
			if (outputPath == null)
				return;
			// The message parameter is not used; a null path means Execute failed and already
			// reported, so nothing opens.
			Process.Start(outputPath);
		}
	}
}
