/*
 * Entry point and example host. Main runs MyMainForm. When a WordCommonData folder is found, the
 * base constructor creates the example by reflection from the type name that the subclass's
 * ExampleName supplies. It passes the data folder, the executable directory as the output folder,
 * and the embedded XML resource name. CommonDataPath searches upward from the executable directory
 * once and caches the result, which is null when no folder is found; IsValid reflects that result.
 */
using System;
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
        private static void Main()
        {
            Application.Run(new MyMainForm());
        }

        /// <summary>
        /// Initializes the Form.
        /// </summary>
        private void Initialize()
        {
        }

        protected MainFormBase()
        {
            Initialize();

            if (IsValid)
            {
                // Type.GetType returns null for an unknown name, and CreateInstance then throws.
                // The example type must therefore exist in this namespace and have a constructor
                // that accepts three strings.
                Type c = Type.GetType("ComponentPro.Samples." + ExampleName);
                _example = (ExampleBase)Activator.CreateInstance(c, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, c.Namespace + "." + ExampleName + ".xml");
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
                    var exeDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    // When the base directory ends with a separator, the first GetDirectoryName
                    // call only drops that separator, so the same folder is checked twice. Each
                    // later step moves up one level until the root yields null.
                    while (!Directory.Exists(Path.Combine(exeDirectory, "WordCommonData")))
                    {
                        exeDirectory = Path.GetDirectoryName(exeDirectory);
                        if(string.IsNullOrEmpty(exeDirectory))
                        {
                            exeDirectory = null;
                            break;
                        }
                    }
                    if(exeDirectory != null)
                        exeDirectory = Path.Combine(exeDirectory, "WordCommonData");

                    // The flag is set even when nothing was found, so a failed search is not
                    // repeated and IsValid stays false.
                    _commonDataPathSet = true;
                    _commonDataPath = exeDirectory;
                }

                return _commonDataPath;
            }
        }

        internal static void AskAndOpen(string outputPath, string message = null)
        {
            if (outputPath == null)
                return;

            // Process.Start opens the output file with the application associated with its
            // extension.
            System.Diagnostics.Process.Start(outputPath);
        }
    }
}
