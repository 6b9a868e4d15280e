/*
 * Holds the application entry point and the logic shared by sample forms. The constructor finds
 * the WordCommonData folder. If it exists, it creates the example by reflection from the derived
 * form's ExampleName, passing the data folder, the application folder and the embedded XML
 * resource name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ComponentPro.Word;
using System.Diagnostics;

namespace ComponentPro.Samples
{
	public class MainFormBase : Form
	{
		private string _commonDataPath;
		private bool _commonDataPathSet;
		internal ExampleBase _example;

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
			
		private void Initialize()
		{
		}

		protected MainFormBase()
		{
			Initialize();

			if (IsValid)
			{
				// The same name gives both the class and the resource: for example, FooExample
				// loads ComponentPro.Samples.FooExample.xml.
				Type type = Type.GetType("ComponentPro.Samples." + ExampleName);
				_example = (ExampleBase)Activator.CreateInstance(type, CommonDataPath,
					AppDomain.CurrentDomain.BaseDirectory, type.Namespace + "." + ExampleName + ".xml");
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
				if (!_commonDataPathSet)
				{
					string directory = AppDomain.CurrentDomain.BaseDirectory;
					// Walks up from the application folder until a WordCommonData subfolder
					// exists. For example, C:\app\bin\ is checked first, then C:\app, then C:\. At
					// that point GetDirectoryName returns null and the search stops with a null
					// result, which is also cached.
					while (!Directory.Exists(Path.Combine(directory, "WordCommonData")))
					{
						directory = Path.GetDirectoryName(directory);
						if (string.IsNullOrEmpty(directory))
						{
							directory = null;
							break;
						}
					}

					if (directory != null)
						directory = Path.Combine(directory, "WordCommonData");

					_commonDataPathSet = true;
					_commonDataPath = directory;
				}

				return _commonDataPath;
			}
		}

        /// <summary>
        /// A null path does nothing. Otherwise the file is started through Process.Start.
        /// </summary>
        internal static void AskAndOpen(string outputPath, string message=null)
        {
            if (outputPath == null)
                return;

            Process.Start(outputPath);
        }
	}
}
