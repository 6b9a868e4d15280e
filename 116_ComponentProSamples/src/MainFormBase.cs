/*
 * Entry point and base form: it finds the WordCommonData folder and creates the example object by
 * reflection. The class name comes from the overridable ExampleName. When no data folder is found,
 * IsValid is false and _example stays null, which the derived forms check.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using ComponentPro;

namespace ComponentPro.Samples {
	/// <summary>
	/// Summary description for MainFormBase.
	/// </summary>
	public class MainFormBase : Form {
		private string _commonDataPath;
		private bool _commonDataPathSet;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main() { 
			Application.Run(new MyMainForm());
		}

		private void Initialize() {
		}
    
		/// <summary>
		/// Constructor.
		/// </summary>
		protected MainFormBase() {
			Initialize();
            if (IsValid)
            {
                // The class must sit in ComponentPro.Samples and have the three-argument
                // constructor. It gets the data path, the application directory as the output
                // folder and the resource name "<namespace>.<ExampleName>.xml".
                Type type = Type.GetType("ComponentPro.Samples." + ExampleName);
			    _example = (ExampleBase) Activator.CreateInstance(type, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, type.Namespace + '.' + ExampleName + ".xml");
            }
		}

		protected virtual string ExampleName
		{
			get { return null; }
		}

		internal ExampleBase _example;

        internal bool IsValid
        {
            get
            {
                return (this.CommonDataPath != null);
            }
        }

        public string CommonDataPath
		{
			get
			{
                if (!this._commonDataPathSet)
                {
                    string curDir = AppDomain.CurrentDomain.BaseDirectory;
                    // Walks up from the application directory until a parent holds WordCommonData.
                    // Past the root, GetDirectoryName returns null and the search ends with null.
                    // The result, found or not, is cached.
                    while (!Directory.Exists(Path.Combine(curDir, "WordCommonData")))
                    {
                        curDir = Path.GetDirectoryName(curDir);
                        if (string.IsNullOrEmpty(curDir))
                        {
                            curDir = null;
                            break;
                        }
                    }
                    if (curDir != null)
                    {
                        curDir = Path.Combine(curDir, "WordCommonData");
                    }
                    this._commonDataPathSet = true;
                    this._commonDataPath = curDir;
                }
                return this._commonDataPath;
			}
		}

		/// <summary>
		/// A null path, which Execute returns when input is missing, opens nothing.
		/// </summary>
		internal static void AskAndOpen(string outputPath, string message = null) {
			if (outputPath == null)
				return;
			Process.Start(outputPath);
		}
	}
}
