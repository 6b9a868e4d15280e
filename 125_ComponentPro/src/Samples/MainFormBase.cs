/*
 * Entry point and shared base for the sample window. It finds the WordCommonData folder by walking
 * up from the application directory and, only if the folder is found, creates the example class
 * named by ExampleName through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class MainFormBase : Form
	{
		[STAThread]
		static void Main() 
        {
            Application.Run(new MainForm());
		}

		string _commonDataPath;
		bool _commonDataPathSet;

		internal ExampleBase _example;

		void Initialize()
		{
		}

		protected MainFormBase()
		{
			Initialize();
            if (IsValid)
            {
                // Calls the three-argument constructor with the data folder, the application
                // directory as the output folder, and the embedded XML resource name, for example
                // ComponentPro.Samples.HyperlinkExample.xml.
                _example = (ExampleBase)Activator.CreateInstance(Type.GetType("ComponentPro.Samples." + ExampleName),
                    CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, Type.GetType("ComponentPro.Samples." + ExampleName).Namespace + "."
                    + ExampleName + ".xml");
            }
		}

        protected virtual string ExampleName
        {
            get
            {
                return null;
            }
        }

		internal bool IsValid
		{
			get
			{
				return CommonDataPath != null;
			}
		}

		public string CommonDataPath
		{
			get
			{
				if (!_commonDataPathSet)
				{
					string _path = AppDomain.CurrentDomain.BaseDirectory;
					// Path.GetDirectoryName first strips a trailing separator, then climbs one
					// level per pass; it returns null at the root, which ends the search.
					while (!Directory.Exists(Path.Combine(_path, "WordCommonData")))
					{
						_path = Path.GetDirectoryName(_path);
						if (string.IsNullOrEmpty(_path))
						{
							_path = null;
							break;
						}
					}
					
					if (_path != null) _path = Path.Combine(_path, "WordCommonData");

					// The result is cached even when it is null, so a missing folder is not
					// searched for again and IsValid stays false.
					_commonDataPathSet = true;

					_commonDataPath = _path;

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
