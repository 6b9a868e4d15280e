/*
 * Base form and entry point. Main runs a MyMainForm. If a WordCommonData folder is found, the
 * constructor creates the example by reflection from the type named in ExampleName. It passes the
 * data folder, the application base directory as the output folder, and the matching XML resource
 * name. CommonDataPath searches upward from the application directory and caches the result,
 * including a null result.
 */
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

        [STAThread]
        static void Main()
        {
            Application.Run(new MyMainForm());
        }

        private void Initialize()
        {
        }

        protected MainFormBase()
        {
            Initialize();

            if (IsValid)
            {
                // ExampleName is virtual and is read during base construction, so the derived
                // override runs before the derived constructor bodies. If Type.GetType finds no
                // such type, it returns null and the next line throws.
                Type type = Type.GetType("ComponentPro.Samples." + ExampleName);

                _example = (ExampleBase)Activator.CreateInstance(type, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, 
                    type.Namespace + "." + ExampleName + ".xml");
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
                    var dir = AppDomain.CurrentDomain.BaseDirectory;
                    // This walks up through parent directories. Path.GetDirectoryName returns null
                    // at a root such as C:\, which ends the search with a null result.
                    while (!Directory.Exists(Path.Combine(dir, "WordCommonData")))
                    {
                        dir = Path.GetDirectoryName(dir);
                        if (string.IsNullOrEmpty(dir))
                        {
                            dir = null;
                            break;
                        }

                    }

                    if (dir != null)
                        dir = Path.Combine(dir, "WordCommonData");
                    _commonDataPathSet = true;
                    _commonDataPath = dir;
                }
                return _commonDataPath;
            }
        }

        #region output

        internal static void AskAndOpen(string outputPath, string message = null)
        {
            if (outputPath == null)
                return;
            // The path is opened with its associated program through the shell.
            Process.Start(outputPath);
        }

        #endregion
    }
}
