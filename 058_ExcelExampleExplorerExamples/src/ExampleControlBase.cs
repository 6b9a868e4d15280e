using System;
using System.IO;
using System.Windows.Forms;

namespace ExcelExampleExplorer
{
    /// <summary>
    /// The base of the example pages: each shows its own controls, names itself (Title, Description), and writes its
    /// workbook when the explorer's Generate button is pressed, as <see cref="OutputFile"/> plus the extension of the
    /// <see cref="ExcelVersion"/> picked (97, 2007 or 2010).
    /// </summary>
    public class ExampleControlBase : UserControl
    {
        public ExampleControlBase()
        {
            // The licence key is set before any page writes a workbook, as the sample programs do.
            ComponentPro.Licensing.Excel.LicenseManager.SetLicenseKey("{TrialLicenseKey}");
            ExcelVersion = 2007;
        }

        public virtual string Title { get { return GetType().Name; } }

        public virtual string Description { get { return string.Empty; } }

        /// <summary>The text of the explorer's Generate button while this page shows.</summary>
        public virtual string GenerateButtonText { get { return "Generate"; } }

        /// <summary>Whether the explorer offers the list of Excel versions for this page.</summary>
        public virtual bool ShowExcelVersionDropDown { get { return true; } }

        /// <summary>The version picked in the explorer: 97, 2007 or 2010.</summary>
        public int ExcelVersion { get; set; }

        private string _outputFile;

        /// <summary>The output file's path without its extension: the page's name in the samples' folder.</summary>
        public string OutputFile
        {
            get { return _outputFile ?? Path.Combine(Util.SamplesDir, GetType().Name); }
            set { _outputFile = value; }
        }

        /// <summary>The explorer window showing the page.</summary>
        public MainForm MainForm { get; set; }

        public virtual void GenerateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>Offers to open the written file (the explorer asks).</summary>
        protected void AskAndOpen(string fileName)
        {
            if (MainForm != null)
            {
                MainForm.AskAndOpen(fileName);
            }
        }
    }
}
