/*
 * Adds file selection to the main form. The constructor pre-fills the text box with a test
 * document in the common data folder. OnLoad builds the shared controls once the form is sized.
 * Generate copies the chosen file name into the example before the base class runs it, and Browse
 * replaces the text with a file picked in an open dialog.
 */
using System;
using ComponentPro.Samples;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    using System.Windows.Forms;

    public partial class MyMainForm : MainForm
    {
        public MyMainForm()
        {
            this.InitializeComponent();

            // If no data folder was found, CommonDataPath is null and the text starts with just a
            // backslash and the file name.
            txtFileName.Text = CommonDataPath + "\\Test Document 2.docx";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CreateControls();
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
            // This cast ties the form to FitTabletoPageWidthExample, the only example type that
            // has a FileName field.
            var example = (FitTabletoPageWidthExample)this._example;
            if (example == null)
                return;
            example.FileName = txtFileName.Text;

            base.OnGenerate(sender, e);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = FileFilters;
            dlg.FileName = txtFileName.Text;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtFileName.Text = dlg.FileName;
            }
        }

    }
}
