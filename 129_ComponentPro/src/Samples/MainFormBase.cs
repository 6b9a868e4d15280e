/*
 * Shared startup for the sample forms: Main runs MainForm, whose base constructor looks for the
 * PdfCommonData folder. If the folder is found, the constructor creates the example class named by
 * ExampleName through reflection. The example receives the data folder, the application directory
 * as its output folder, and the name of its XML resource. Its optional action title and text then
 * override the defaults held here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MainFormBase : Form
    {
        #region Declarations
        private string _commonDataPath;
        private bool _commonDataPathSet;
        internal ExampleBase _example;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // The STAThread attribute keeps the UI thread in a single-threaded apartment, which
            // Windows Forms and its WebBrowser control require.
            Application.Run(new MainForm());
        }

        private void Initialize()
        {
        }

        #endregion
        protected string ActionText = "Click on the {0} button to see the output.";
        protected string ActionTitle = "&Generate";

        protected MainFormBase()
        {
            Initialize();

            if (IsValid)
            {
                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and the core library, so the example class must live in this
                // assembly under ComponentPro.Samples.
                Type exampleType = Type.GetType("ComponentPro.Samples." + ExampleName);

                // These arguments match ExampleBase's three-argument constructor; the resource
                // name takes the form namespace.ExampleName.xml.
                _example = (ExampleBase)Activator.CreateInstance(exampleType, new object[]{
                  CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, exampleType.Namespace + "." + ExampleName + ".xml"});
                if (_example.ActionTitle != null)
                    ActionTitle = _example.ActionTitle;
                // The title is substituted into {0} first, so a custom title also appears in the
                // default sentence; a custom ActionText then replaces the whole sentence.
                ActionText = string.Format(ActionText, ActionTitle);
                if (_example.ActionText != null)
                    ActionText = _example.ActionText;

            }
        }

        protected virtual string ExampleName
        {
            get { return null; }
        }

        internal bool IsValid
        {
            // This is false when no PdfCommonData folder was found, and in that case no example is
            // created.
            get { return CommonDataPath != null; }
        }

        /// <summary>
        /// Returns the folder with Common data.
        /// </summary>
        public string CommonDataPath
        {
            get
            {
                if (!_commonDataPathSet)
                {
                    string parentPath = AppDomain.CurrentDomain.BaseDirectory;
                    // Walks up from the application folder until a folder contains PdfCommonData:
                    // starting from C:\s\bin\Debug with data at C:\s\PdfCommonData, it tries
                    // C:\s\bin, then C:\s, and stops there. At a root, GetDirectoryName returns
                    // null and the search ends with null.
                    while (!Directory.Exists(Path.Combine(parentPath, "PdfCommonData")))
                    {
                        parentPath = Path.GetDirectoryName(parentPath);
                        if (string.IsNullOrEmpty(parentPath))
                        {
                            parentPath = null;
                            break;
                        }
                    }

                    if (parentPath != null)
                        parentPath = Path.Combine(parentPath, "PdfCommonData");

                    // The result is cached even when it is null, so the search runs at most once
                    // per form.
                    _commonDataPathSet = true;
                    _commonDataPath = parentPath;
                }
                return _commonDataPath;
            }
        }

        internal static void AskAndOpen(string outputPath, string message = null)
        {
            // A null path means there is nothing to open; otherwise the shell opens the file with
            // its associated application.
            if (outputPath == null)
                return;
            Process.Start(outputPath);
        }
    }
}
