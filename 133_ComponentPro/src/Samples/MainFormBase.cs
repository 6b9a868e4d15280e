/*
 * Entry point and shared logic of the sample window. Main runs a MainForm. The constructor looks
 * up the ExcelCommonData folder and, if it exists, creates the example class by reflection from
 * the namespace and ExampleName. It passes the data path, the application folder and the embedded
 * XML name. AskAndOpen opens a produced file.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MainFormBase : Form
    {
        string _commonDataPath;
        bool _commonDataPathSet;
        // Example instance
        internal ExampleBase _example;

        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }

        void Initialize()
        {
        }

        protected MainFormBase()
        {
            Initialize();
            // ExampleName must name a class in this namespace with a (string, string, string)
            // constructor.
            if( IsValid )
                _example = (ExampleBase)System.Activator.CreateInstance(
                    Type.GetType(typeof(MainFormBase).Namespace + "." + ExampleName),
                    new object[] { CommonDataPath,
                        System.AppDomain.CurrentDomain.BaseDirectory,
                        typeof(MainFormBase).Namespace + "." + ExampleName + ".xml" }
                    );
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
                    string baseDir = System.AppDomain.CurrentDomain.BaseDirectory;
                    // Walks up one level per pass. For C:\s\bin\ it checks C:\s\bin\ (twice, since
                    // the trailing separator is stripped first), then C:\s, then C:\. Next comes
                    // an empty result, which gives null.
                    while( !System.IO.Directory.Exists(System.IO.Path.Combine(baseDir, "ExcelCommonData") ) )
                    {
                        baseDir = System.IO.Path.GetDirectoryName(baseDir);
                        if (string.IsNullOrEmpty(baseDir))
                        {
                            baseDir = null;
                            break;
                        }
                    }

                    if (baseDir != null)
                        baseDir = System.IO.Path.Combine(baseDir, "ExcelCommonData");

                    // The result is cached even when it is null, so the search runs at most once.
                    _commonDataPathSet = true;
                    _commonDataPath = baseDir;
                }

                return _commonDataPath;
            }
        }

        internal static void AskAndOpen(string outputPath, string message = null)
        {
            if (outputPath == null)
                return;

            // Hands the path to the shell, which opens the file in its associated program.
            System.Diagnostics.Process.Start(outputPath);
        }
    }
}
