using ComponentPro.Net.Mail;
namespace ImapDownloader
{
    partial class Imap
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        System.Windows.Forms.Label lblServer;
        System.Windows.Forms.TextBox txtServer;
        System.Windows.Forms.TextBox txtPort;
        System.Windows.Forms.Label lblPort;
        System.Windows.Forms.GroupBox grbServer;
        System.Windows.Forms.ComboBox cbxSecurity;
        System.Windows.Forms.TextBox txtUserName;
        System.Windows.Forms.TextBox txtPassword;
        System.Windows.Forms.Label lblPassword;
        System.Windows.Forms.GroupBox grbAuth;
        System.Windows.Forms.Label lblUserName;
        System.Windows.Forms.GroupBox grbFolder;
        System.Windows.Forms.TextBox txtFolder;
        private System.Windows.Forms.ListBox lsbResult;
        private ComponentPro.Net.Mail.Imap imapClient;
        private System.Windows.Forms.ToolStripButton btnProxy;
        private System.Windows.Forms.ToolStripButton btnDownload;
        private System.Windows.Forms.ToolStrip toolbarMain;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ProgressBar progressBarTotal;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Imap));
            ImapConfig imapConfig1 = new ImapConfig();
            this.progressBarTotal = new System.Windows.Forms.ProgressBar();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lsbResult = new System.Windows.Forms.ListBox();
            this.grbFolder = new System.Windows.Forms.GroupBox();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.grbAuth = new System.Windows.Forms.GroupBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.grbServer = new System.Windows.Forms.GroupBox();
            this.cbxSecurity = new System.Windows.Forms.ComboBox();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblServer = new System.Windows.Forms.Label();
            this.btnDownload = new System.Windows.Forms.ToolStripButton();
            this.btnProxy = new System.Windows.Forms.ToolStripButton();
            this.imapClient = new ComponentPro.Net.Mail.Imap(this.components);
            this.toolbarMain = new System.Windows.Forms.ToolStrip();
            this.grbFolder.SuspendLayout();
            this.grbAuth.SuspendLayout();
            this.grbServer.SuspendLayout();
            this.toolbarMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBarTotal
            // 
            this.progressBarTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarTotal.Location = new System.Drawing.Point(6, 408);
            this.progressBarTotal.Name = "progressBarTotal";
            this.progressBarTotal.Size = new System.Drawing.Size(561, 16);
            this.progressBarTotal.TabIndex = 25;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(6, 390);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(561, 16);
            this.progressBar.TabIndex = 24;
            // 
            // lsbResult
            // 
            this.lsbResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lsbResult.FormattingEnabled = true;
            this.lsbResult.IntegralHeight = false;
            this.lsbResult.Location = new System.Drawing.Point(7, 167);
            this.lsbResult.Name = "lsbResult";
            this.lsbResult.Size = new System.Drawing.Size(559, 217);
            this.lsbResult.TabIndex = 9;
            // 
            // grbFolder
            // 
            this.grbFolder.Controls.Add(this.txtFolder);
            this.grbFolder.Location = new System.Drawing.Point(6, 117);
            this.grbFolder.Name = "grbFolder";
            this.grbFolder.Size = new System.Drawing.Size(560, 44);
            this.grbFolder.TabIndex = 6;
            this.grbFolder.TabStop = false;
            this.grbFolder.Text = "Server Folder Name";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(10, 14);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(540, 20);
            this.txtFolder.TabIndex = 7;
            this.txtFolder.Text = "Inbox";
            // 
            // grbAuth
            // 
            this.grbAuth.Controls.Add(this.txtUserName);
            this.grbAuth.Controls.Add(this.txtPassword);
            this.grbAuth.Controls.Add(this.lblPassword);
            this.grbAuth.Controls.Add(this.lblUserName);
            this.grbAuth.Location = new System.Drawing.Point(288, 43);
            this.grbAuth.Name = "grbAuth";
            this.grbAuth.Size = new System.Drawing.Size(278, 72);
            this.grbAuth.TabIndex = 5;
            this.grbAuth.TabStop = false;
            this.grbAuth.Text = "Imap Authentication";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(74, 16);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(194, 20);
            this.txtUserName.TabIndex = 4;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(74, 40);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(194, 20);
            this.txtPassword.TabIndex = 5;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 42);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 18);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(58, 13);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "Username:";
            // 
            // grbServer
            // 
            this.grbServer.Controls.Add(this.cbxSecurity);
            this.grbServer.Controls.Add(this.txtServer);
            this.grbServer.Controls.Add(this.txtPort);
            this.grbServer.Controls.Add(this.lblPort);
            this.grbServer.Controls.Add(this.lblServer);
            this.grbServer.Location = new System.Drawing.Point(6, 43);
            this.grbServer.Name = "grbServer";
            this.grbServer.Size = new System.Drawing.Size(278, 72);
            this.grbServer.TabIndex = 4;
            this.grbServer.TabStop = false;
            this.grbServer.Text = "Server";
            // 
            // cbxSecurity
            // 
            this.cbxSecurity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxSecurity.FormattingEnabled = true;
            this.cbxSecurity.Items.AddRange(new object[] {
            "Unsecure",
            "Explicit",
            "Implicit"});
            this.cbxSecurity.Location = new System.Drawing.Point(151, 40);
            this.cbxSecurity.Name = "cbxSecurity";
            this.cbxSecurity.Size = new System.Drawing.Size(117, 21);
            this.cbxSecurity.TabIndex = 3;
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(66, 16);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(202, 20);
            this.txtServer.TabIndex = 1;
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(66, 40);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(78, 20);
            this.txtPort.TabIndex = 2;
            this.txtPort.Text = "143";
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(12, 42);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(29, 13);
            this.lblPort.TabIndex = 2;
            this.lblPort.Text = "Port:";
            // 
            // lblServer
            // 
            this.lblServer.Location = new System.Drawing.Point(12, 18);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(41, 13);
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "Server:";
            // 
            // btnDownload
            // 
            this.btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(90, 36);
            this.btnDownload.Text = "Download";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnProxy
            // 
            this.btnProxy.Image = ((System.Drawing.Image)(resources.GetObject("btnProxy.Image")));
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new System.Drawing.Size(71, 36);
            this.btnProxy.Text = "Proxy";
            this.btnProxy.Click += new System.EventHandler(this.btnProxy_Click);
            // 
            // imapClient
            // 
            this.imapClient.Config = imapConfig1;
            this.imapClient.Progress += new System.EventHandler<ImapProgressEventArgs>(this.imapClient_Progress);
            // 
            // toolbarMain
            // 
            this.toolbarMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDownload,
            this.btnProxy});
            this.toolbarMain.Location = new System.Drawing.Point(0, 0);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.Size = new System.Drawing.Size(573, 39);
            this.toolbarMain.TabIndex = 26;
            // 
            // Imap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(573, 432);
            this.Controls.Add(this.progressBarTotal);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lsbResult);
            this.Controls.Add(this.grbFolder);
            this.Controls.Add(this.grbAuth);
            this.Controls.Add(this.grbServer);
            this.Controls.Add(this.toolbarMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Imap";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultimate Imap Download";
            this.grbFolder.ResumeLayout(false);
            this.grbFolder.PerformLayout();
            this.grbAuth.ResumeLayout(false);
            this.grbAuth.PerformLayout();
            this.grbServer.ResumeLayout(false);
            this.grbServer.PerformLayout();
            this.toolbarMain.ResumeLayout(false);
            this.toolbarMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
