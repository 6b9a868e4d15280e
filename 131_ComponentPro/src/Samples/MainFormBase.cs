namespace ComponentPro.Samples
{
    using System;
    using System.Windows.Forms;
    using System.IO;
    using System.Diagnostics;


    /// <summary>
    /// Base class for sample form
    /// </summary>
    public class MainFormBase : Form
    {
        private string _commonDataPath;
        private bool _commonDataPathSet;

        internal ExampleBase _example;

        /// <summary>
        /// Main entry to all samples
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void Initialize()
        {

        }

        /// <summary>
        /// Create the sample
        /// </summary>
        protected MainFormBase()
        {
            Initialize();

            // With no ExcelCommonData folder found, no example is created and _example stays null.
            if (IsValid)
            {
                // The example type is found by name in the samples namespace, so its class must be
                // named exactly after ExampleName.
                string className = "ComponentPro.Samples." + ExampleName;
                var type = Type.GetType(className);
                // The three arguments select the (commonDataPath, outputDir, xmlFile) constructor;
                // the description XML resource is expected to share the example's name.
                _example = (ExampleBase)Activator.CreateInstance(type, new object[] { CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, type.Namespace + "." + ExampleName + ".xml" });
            }
        }

        /// <summary>
        /// Example name based on type
        /// </summary>
        protected virtual string ExampleName
        {
            get { return null; }
        }

        /// <summary>
        /// Check if common data path is valid
        /// </summary>
        internal bool IsValid
        {
            get { return CommonDataPath != null; }
        }

        /// <summary>
        /// Gets the common data path.
        /// </summary>
        /// <value>The common data path.</value>
        public string CommonDataPath
        {
            get
            {
                // The search runs only once; a failed search is cached too, so later calls return
                // null without walking the directories again.
                if (!_commonDataPathSet)
                {
                    string dir = AppDomain.CurrentDomain.BaseDirectory;

                    // This walks up from the application folder toward the root looking for
                    // ExcelCommonData.
                    while (!Directory.Exists(Path.Combine(dir, "ExcelCommonData")))
                    {
                        dir = Path.GetDirectoryName(dir);
                        // At the root GetDirectoryName returns null, which ends the search with no
                        // result.
                        if (String.IsNullOrEmpty(dir))
                        {
                            dir = null;
                            break;
                        }
                    }
                    if (dir != null)
                        dir = Path.Combine(dir, "ExcelCommonData");

                    _commonDataPathSet = true;
                    _commonDataPath = dir;
                }
                return _commonDataPath;
            }
        }

        /// <summary>
        /// Opens the generated file.
        /// </summary>
        /// <param name="outputPath"></param>
        /// <param name="message"></param>
        internal static void AskAndOpen(string outputPath, string message = null)
        {
            // A null path means Execute produced no file, for example when it declined the chosen
            // format.
            if (outputPath == null)
                return;

            // The file opens in whatever application the shell has associated with its extension.
            Process.Start(outputPath);
        }
    }
}
