/*
 * Entry point and base form. The constructor finds the ExcelCommonData folder and, if it is
 * present, creates the example class named by ExampleName. It passes that folder, the application
 * directory as the output directory, and the name of the example's embedded XML resource.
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

		internal ExampleBase _example;

		#region UI
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		void Initialize()
		{
		}
		#endregion

		protected MainFormBase()
		{
			Initialize();
			if (IsValid)
			{
				var exampleType = Type.GetType("ComponentPro.Samples." + this.ExampleName);
				_example = (ExampleBase)Activator.CreateInstance(exampleType, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, exampleType.Namespace + "." + ExampleName + ".xml");
			}
		}

		protected virtual string ExampleName { get { return null; } }

		internal bool IsValid { get { return CommonDataPath != null; } }

		public string CommonDataPath
		{
			get
			{
				if (!_commonDataPathSet)
				{
					string p = AppDomain.CurrentDomain.BaseDirectory;
					// Walks up from the application directory. For "C:\a\bin\" the first step only
					// drops the trailing separator, then it reaches "C:\a", then "C:\", whose
					// parent is null, which ends the search with null.
					while (!Directory.Exists(Path.Combine(p, "ExcelCommonData")))
					{
						p = Path.GetDirectoryName(p);
						if (string.IsNullOrEmpty(p))
						{
							p = null;
							break;
						}
					}
					if (p != null) p = Path.Combine(p, "ExcelCommonData");
					_commonDataPathSet = true;
					_commonDataPath = p;
				}
				return _commonDataPath;
			}
		}

		internal static void AskAndOpen(string outputPath, string message = null)
		{
			if (outputPath == null) return;
			Process.Start(outputPath);
		}
	}
}
