namespace ComponentPro.Samples
{
    partial class MyMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RadioButton rbtEncrypt;
        private System.Windows.Forms.Label lblPasstoprotect;
        private System.Windows.Forms.TextBox txtEncryptFileName;
        private System.Windows.Forms.TextBox txtPasswordToProtect;
        private System.Windows.Forms.Button btnEncryptBrowse;

        private System.Windows.Forms.Button btnDecryptBrowse;
        private System.Windows.Forms.TextBox txtDecryptPassword;
        private System.Windows.Forms.TextBox txtDecryptFileName;
        private System.Windows.Forms.Label lblPasstodecrypt;
        private System.Windows.Forms.RadioButton rbtDecrypt;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyMainForm));
            this.rbtEncrypt = new System.Windows.Forms.RadioButton();
            this.lblPasstoprotect = new System.Windows.Forms.Label();
            this.txtEncryptFileName = new System.Windows.Forms.TextBox();
            this.txtPasswordToProtect = new System.Windows.Forms.TextBox();
            this.btnEncryptBrowse = new System.Windows.Forms.Button();

            this.btnDecryptBrowse = new System.Windows.Forms.Button();
            this.txtDecryptPassword = new System.Windows.Forms.TextBox();
            this.txtDecryptFileName = new System.Windows.Forms.TextBox();
            this.lblPasstodecrypt = new System.Windows.Forms.Label();
            this.rbtDecrypt = new System.Windows.Forms.RadioButton();
            
            this.SuspendLayout();
            //
            // rbtEncrypt
            //
            this.rbtEncrypt.AutoSize = true;
            this.rbtEncrypt.Checked = true;
            this.rbtEncrypt.Location = new System.Drawing.Point(23, 93);
            this.rbtEncrypt.Name = "rbtEncrypt";
            this.rbtEncrypt.Size = new System.Drawing.Size(151, 17);
            this.rbtEncrypt.TabIndex = 4;
            this.rbtEncrypt.TabStop = true;
            this.rbtEncrypt.Text = "Encrypt a Word Document";
            this.rbtEncrypt.UseVisualStyleBackColor = true;
            this.rbtEncrypt.CheckedChanged += new System.EventHandler(this.rbtEncrypt_CheckedChanged);
            // 
            // lblPasstoprotect
            // 
            this.lblPasstoprotect.AutoSize = true;
            this.lblPasstoprotect.Location = new System.Drawing.Point(66, 123);
            this.lblPasstoprotect.Name = "lblPasstoprotect";
            this.lblPasstoprotect.Size = new System.Drawing.Size(106, 13);
            this.lblPasstoprotect.TabIndex = 5;
            this.lblPasstoprotect.Text = "Password To Protect";

            //
            // txtEncryptFileName
            //
            this.txtEncryptFileName.Location = new System.Drawing.Point(183, 93);
            this.txtEncryptFileName.Name = "txtEncryptFileName";
            this.txtEncryptFileName.Size = new System.Drawing.Size(203, 20);
            this.txtEncryptFileName.TabIndex = 6;
            //
            // txtPasswordToProtect
            //
            this.txtPasswordToProtect.Location = new System.Drawing.Point(183, 121);
            this.txtPasswordToProtect.Name = "txtPasswordToProtect";
            this.txtPasswordToProtect.Size = new System.Drawing.Size(203, 20);
            this.txtPasswordToProtect.TabIndex = 7;
            //
            // btnEncryptBrowse
            //
            this.btnEncryptBrowse.Location = new System.Drawing.Point(393, 92);
            this.btnEncryptBrowse.Name = "btnEncryptBrowse";
            this.btnEncryptBrowse.Size = new System.Drawing.Size(38, 24);
            this.btnEncryptBrowse.TabIndex = 8;
            this.btnEncryptBrowse.Text = "...";
            this.btnEncryptBrowse.UseVisualStyleBackColor = true;
            this.btnEncryptBrowse.Click += new System.EventHandler(this.btnEncryptBrowse_Click);
            //
            // btnDecryptBrowse
            //
            this.btnDecryptBrowse.Enabled = false;
            this.btnDecryptBrowse.Location = new System.Drawing.Point(394, 158);
            this.btnDecryptBrowse.Name = "btnDecryptBrowse";
            this.btnDecryptBrowse.Size = new System.Drawing.Size(38, 24);
            this.btnDecryptBrowse.TabIndex = 13;
            this.btnDecryptBrowse.Text = "...";
            this.btnDecryptBrowse.UseVisualStyleBackColor = true;
            this.btnDecryptBrowse.Click += new System.EventHandler(this.btnDecryptBrowse_Click);
            //
            // txtDecryptPassword
            //
            this.txtDecryptPassword.Enabled = false;
            this.txtDecryptPassword.Location = new System.Drawing.Point(184, 187);
            this.txtDecryptPassword.Name = "txtDecryptPassword";
            this.txtDecryptPassword.Size = new System.Drawing.Size(203, 20);
            this.txtDecryptPassword.TabIndex = 12;
            //
            // txtDecryptFileName
            //
            this.txtDecryptFileName.Enabled = false;
            this.txtDecryptFileName.Location = new System.Drawing.Point(184, 159);
            this.txtDecryptFileName.Name = "txtDecryptFileName";
            this.txtDecryptFileName.Size = new System.Drawing.Size(203, 20);
            this.txtDecryptFileName.TabIndex = 11;
            //
            // lblPasstodecrypt
            //
            this.lblPasstodecrypt.AutoSize = true;
            this.lblPasstodecrypt.Location = new System.Drawing.Point(65, 189);
            this.lblPasstodecrypt.Name = "lblPasstodecrypt";
            this.lblPasstodecrypt.Size = new System.Drawing.Size(109, 13);
            this.lblPasstodecrypt.TabIndex = 10;
            this.lblPasstodecrypt.Text = "Password To Decrypt";

            //
            // rbtDecrypt
            //
            this.rbtDecrypt.AutoSize = true;
            this.rbtDecrypt.Location = new System.Drawing.Point(24, 159);
            this.rbtDecrypt.Name = "rbtDecrypt";
            this.rbtDecrypt.Size = new System.Drawing.Size(152, 17);
            this.rbtDecrypt.TabIndex = 9;
            this.rbtDecrypt.Text = "Decrypt a Word Document";
            this.rbtDecrypt.UseVisualStyleBackColor = true;
            
            // 
            // MyMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(521, 275);
            this.Controls.Add(this.btnDecryptBrowse);
            this.Controls.Add(this.txtDecryptPassword);
            this.Controls.Add(this.txtDecryptFileName);
            this.Controls.Add(this.lblPasstodecrypt);
            this.Controls.Add(this.rbtDecrypt);

            this.Controls.Add(this.btnEncryptBrowse);
            this.Controls.Add(this.txtPasswordToProtect);
            this.Controls.Add(this.txtEncryptFileName);
            this.Controls.Add(this.lblPasstoprotect);
            this.Controls.Add(this.rbtEncrypt);
			
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MyMainForm";
            this.Text = "Demo";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
