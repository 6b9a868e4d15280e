/*
 * Encrypt/decrypt demo window. Two radio buttons switch between an encrypt group and a decrypt
 * group, each with a file box, a browse button and a password box. On Generate, the fields are
 * copied into the EncryptDecryptExample, and MainForm then applies the output format, runs the
 * example and opens the result.
 */
using System;
using System.Windows.Forms;
using System.IO;
using ComponentPro;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Summary description for MyMainForm.
    /// </summary>
    public partial class MyMainForm : MainForm
    {
        public MyMainForm()
        {
            InitializeComponent();
            // Fills in a template from the common data folder and a default password so the demo
            // runs without any typing.
            this.txtEncryptFileName.Text = CommonDataPath + @"\InvoiceTemplate.docx";
            this.txtPasswordToProtect.Text = "test";
			
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The shared controls are created here, after InitializeComponent has set the client
            // size they are placed against. The button text then replaces "&Generate".
            CreateControls();
            this.btnGenerate.Text = "Encrypt";
			
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
			EncryptDecryptExample example = (EncryptDecryptExample)_example; 
			if (example == null)
				return;
		
			// All four fields are copied, including the pair the selected mode ignores, before
			// base.OnGenerate sets the format and calls Execute.
			example.ToEncrypt =rbtEncrypt.Checked;
            example.EncryptFile = txtEncryptFileName.Text;
            example.EncryptPassword = txtPasswordToProtect.Text;
            example.DecryptFile =txtDecryptFileName.Text;
            example.DecryptPassword = txtDecryptPassword.Text;

            base.OnGenerate(sender, e);
        }
        
		private void btnEncryptBrowse_Click(object sender, EventArgs e) 
		{
			OpenFileDialog dlg = new OpenFileDialog();	
			dlg.Filter = FileFilters; 
			dlg.FileName = txtEncryptFileName.Text;
			// When a path is already entered, the dialog opens in that path's folder.
			if (!string.IsNullOrWhiteSpace(dlg.FileName))
				dlg.InitialDirectory = Path.GetDirectoryName(dlg.FileName);
			if (dlg.ShowDialog() == DialogResult.OK) {
				txtEncryptFileName.Text = dlg.FileName;
			}
		}

		private void btnDecryptBrowse_Click(object sender, EventArgs e) 
		{
			OpenFileDialog dlg = new OpenFileDialog();	
			dlg.Filter = FileFilters; 
			dlg.FileName = txtDecryptFileName.Text;
			if (!string.IsNullOrWhiteSpace(dlg.FileName))
				dlg.InitialDirectory = Path.GetDirectoryName(dlg.FileName);
			if (dlg.ShowDialog() == DialogResult.OK) {
				txtDecryptFileName.Text = dlg.FileName;
			}
		}

       /// <summary>
       /// Only rbtEncrypt has this handler. Because both radio buttons share a container, checking
       /// either one changes rbtEncrypt as well, so every switch runs this.
       /// </summary>
       private void rbtEncrypt_CheckedChanged(object sender, EventArgs e)
        {
            
            txtEncryptFileName.Enabled = rbtEncrypt.Checked;
            btnEncryptBrowse.Enabled = rbtEncrypt.Checked;
            txtPasswordToProtect.Enabled = rbtEncrypt.Checked;
            txtDecryptFileName.Enabled = rbtDecrypt.Checked;
            btnDecryptBrowse.Enabled = rbtDecrypt.Checked;
            txtDecryptPassword.Enabled = rbtDecrypt.Checked;
            
            if (rbtEncrypt.Checked)
            {
                btnGenerate.Text = "Encrypt";
            }
            else
            {
                btnGenerate.Text = "Decrypt";
            }
			
        }
		
    }
}
