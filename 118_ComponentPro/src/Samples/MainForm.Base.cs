/*
 * Holds the entry point and the base form. Main starts MyMainForm, whose construction runs this
 * constructor. The constructor locates the WordCommonData folder and, only if it is found, creates
 * the example named by ExampleName through reflection.
 */
using ComponentPro.Licensing.Word;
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
        private static void Main()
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
                // ExampleName comes from MainForm's override. For example, an assembly named
                // FormFilling gives type ComponentPro.Samples.FormFillingExample and resource
                // ComponentPro.Samples.FormFillingExample.xml, and the application folder is
                // passed as the output directory. An unknown type makes CreateInstance throw.
                Type t = Type.GetType("ComponentPro.Samples." + ExampleName);
                _example = (ExampleBase)Activator.CreateInstance(t, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory, t.Namespace + "." + ExampleName + ".xml");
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
            get { return CommonDataPath != null; }
        }

        public string CommonDataPath
        {
            get
            {
                if (!_commonDataPathSet)
                {
                    // Climbs from the application folder toward the root until a folder holds
                    // WordCommonData. After the root, GetDirectoryName returns null and the search
                    // stops. The result, including null, is cached, so the search runs once.
                    string p = AppDomain.CurrentDomain.BaseDirectory;
                    while (!Directory.Exists(Path.Combine(p, "WordCommonData")))
                    {
                        p = Path.GetDirectoryName(p);
                        if (string.IsNullOrEmpty(p))
                        {
                            p = null;
                            break;
                        }
                    }
                    if (p != null)
                        p = Path.Combine(p, "WordCommonData");

                    _commonDataPathSet = true;
                    _commonDataPath = p;
                }
                return _commonDataPath;
            }
        }

        internal static void AskAndOpen(string outputPath, string message = null)
        {
            if (outputPath == null)
                return;
            Process.Start(outputPath);
        }
    }
}
