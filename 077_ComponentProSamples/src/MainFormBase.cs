/*
 * The entry point and base window. Main runs MyMainForm. The constructor finds the WordCommonData
 * folder, then creates the example named by ExampleName, passing it the data folder, the
 * application directory as output folder and the name of its embedded XML resource. When no such
 * folder exists, IsValid is false and no example is created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class MainFormBase : Form
	{
		string _commonDataPath;
		bool _commonDataPathSet;

		[STAThread]
		static void Main()
		{
			Application.Run(new MyMainForm());
		}

		void Initialize()
		{
		}

		internal ExampleBase _example;

		protected MainFormBase()
		{
			Initialize();
			if (IsValid)
			{
				// ExampleName is virtual and is read here in the base constructor, so the subclass
				// override runs before the subclass constructor body.
				Type exampleType = Type.GetType("ComponentPro.Samples." + ExampleName);
				_example = (ExampleBase)Activator.CreateInstance(exampleType, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, exampleType.Namespace + "." + ExampleName + ".xml");
			}
		}

		protected virtual string ExampleName
		{
			get { return null; }
		}

		internal bool IsValid
		{
			get { return CommonDataPath != null; }
		}

		public string CommonDataPath
		{
			get
			{
				// This helper tries to locate common document folder required by examples.
				if (!_commonDataPathSet)
				{
					string startPath = AppDomain.CurrentDomain.BaseDirectory;
					// Climbs one parent at a time from the application directory; past the root,
					// GetDirectoryName yields null and the result is null.
					while (!Directory.Exists(Path.Combine(startPath, "WordCommonData")))
					{
						startPath = Path.GetDirectoryName(startPath);
						if (String.IsNullOrEmpty(startPath))
						{
							startPath = null;
							break;
						}
					}
					if (startPath != null)
						startPath = Path.Combine(startPath, "WordCommonData");

					_commonDataPathSet = true;
					_commonDataPath = startPath;
				}

				return _commonDataPath;
			}
		}

		internal static void AskAndOpen(string outputPath, string message = null)
		{
			if (outputPath == null)
				return;
			// Opens the output with the program associated with its file type.
			Process.Start(outputPath);
		}
	}
}
