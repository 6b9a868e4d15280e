/*
 * Starts the samples application, and while the form is built it finds the shared data folder and
 * creates the example object by name through reflection. Both the example type and its XML
 * resource come from ExampleName, so a derived form that returns a name needs the matching class
 * and resource. The action button's caption and hint start as defaults and are replaced by any
 * non-null values the example gives.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MainFormBase : Form
    {
        string _commonDataPath;
        bool _commonDataPathSet;

        internal ExampleBase _example;

		/// <summary>
		/// Application Main Entry Point
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MyMainForm());
		}

        private void Initialize()
        {
        }

        protected string ActionText = "Click on the {0} button to see the output.";
        protected string ActionTitle = "&Generate";

		protected MainFormBase()
		{
			Initialize();

            if (this.IsValid)
            {
                // For the name StampAndWatermarkExample this loads
                // ComponentPro.Samples.StampAndWatermarkExample and passes
                // ComponentPro.Samples.StampAndWatermarkExample.xml to its three-string
                // constructor.
                Type exampleType = Type.GetType("ComponentPro.Samples." + this.ExampleName);
                this._example = (ExampleBase)Activator.CreateInstance(exampleType, this.CommonDataPath,
                    AppDomain.CurrentDomain.BaseDirectory, exampleType.Namespace + "." + this.ExampleName + ".xml");

                if (this._example.ActionTitle != null)
                    ActionTitle = this._example.ActionTitle;

                // Formatting comes after the caption is chosen, so with the caption Stamp Document
                // the hint reads "Click on the Stamp Document button to see the output."
                ActionText = string.Format(ActionText, ActionTitle);

                if (this._example.ActionText != null)
                    ActionText = this._example.ActionText;
            }
		}

        protected virtual string ExampleName
        {
            get { return null; }
        }

        internal bool IsValid
        {
            get { return this.CommonDataPath != null; }
        }

        public string CommonDataPath
        {
            get
            {
                if (!this._commonDataPathSet)
                {
                    // Find the binary directory
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    // Go up until finding the PdfCommonData subdir

                    while (!Directory.Exists(Path.Combine(path, "PdfCommonData")))
                    {
                        // The climb ends past the root, where GetDirectoryName gives null. A
                        // failed search is cached as null, which makes IsValid false.
                        path = Path.GetDirectoryName(path);
                        if (string.IsNullOrEmpty(path))
                        {
                            path = null;
                            break;
                        }
                    }

                    if (path != null) path = Path.Combine(path, "PdfCommonData");

                    this._commonDataPathSet = true;
                    this._commonDataPath = path;
                }

                return this._commonDataPath;
            }
        }

		internal static void AskAndOpen(string outputPath, string message = null)
		{
			if (outputPath == null)
			{
				return;
			}

			System.Diagnostics.Process.Start(outputPath);
		}
    }
}
