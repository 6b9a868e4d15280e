/*
 * Downloads every message of a POP3 mailbox into .eml files through a chain of asynchronous client
 * calls. The Download click checks the inputs and begins the connect. Each completion handler then
 * ends its call, checks the cancel flag and starts the next step: authenticate, mailbox info,
 * message list, then one download at a time through DownloadEml. Every path ends in Disconnect,
 * whose completion handler puts the UI back to idle. The handlers share _disconnect, _list, _index
 * and _messageSize. Closing the form during a session waits until the disconnect has completed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;

using Pop3Downloader.Properties;

using ComponentPro;
using ComponentPro.Net.Mail;
using ComponentPro.Licensing.Mail;
using ComponentPro.Net;
using ComponentPro.Log;

namespace Pop3Downloader
{
	public class Pop3 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		#region  WinForm Designer generated code 
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.GroupBox grbServer;
		private System.Windows.Forms.ComboBox cbxSecurity;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.GroupBox grbAuth;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.ListBox lsbResult;

		private ComponentPro.Net.Mail.Pop3Client pop3Client;
		private System.Windows.Forms.ToolStripButton btnProxy;
		private System.Windows.Forms.ToolStripButton btnDownload;
		private System.Windows.Forms.ProgressBar progressBarTotal;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ToolStrip toolbarMain;


		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pop3));
            this.lblServer = new System.Windows.Forms.Label();
            this.progressBarTotal = new System.Windows.Forms.ProgressBar();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.grbAuth = new System.Windows.Forms.GroupBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lsbResult = new System.Windows.Forms.ListBox();
            this.grbServer = new System.Windows.Forms.GroupBox();
            this.cbxSecurity = new System.Windows.Forms.ComboBox();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.pop3Client = new ComponentPro.Net.Mail.Pop3Client(this.components);
            this.btnProxy = new System.Windows.Forms.ToolStripButton();
            this.btnDownload = new System.Windows.Forms.ToolStripButton();
            this.toolbarMain = new System.Windows.Forms.ToolStrip();
            this.grbAuth.SuspendLayout();
            this.grbServer.SuspendLayout();
            this.toolbarMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblServer
            // 
            this.lblServer.Location = new System.Drawing.Point(12, 18);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(41, 13);
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "Server:";
            // 
            // progressBarTotal
            // 
            this.progressBarTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarTotal.Location = new System.Drawing.Point(6, 408);
            this.progressBarTotal.Name = "progressBarTotal";
            this.progressBarTotal.Size = new System.Drawing.Size(561, 16);
            this.progressBarTotal.TabIndex = 27;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(6, 390);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(561, 16);
            this.progressBar.TabIndex = 28;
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
            this.grbAuth.Text = "Pop3 Authentication";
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
            // lsbResult
            // 
            this.lsbResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lsbResult.FormattingEnabled = true;
            this.lsbResult.IntegralHeight = false;
            this.lsbResult.Location = new System.Drawing.Point(6, 121);
            this.lsbResult.Name = "lsbResult";
            this.lsbResult.Size = new System.Drawing.Size(560, 263);
            this.lsbResult.TabIndex = 9;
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
            this.txtPort.Text = "110";
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(12, 42);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(29, 13);
            this.lblPort.TabIndex = 2;
            this.lblPort.Text = "Port:";
            // 
            // pop3Client
            // 
            this.pop3Client.SynchronizingObject = this;
            this.pop3Client.DisconnectCompleted += new System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>(this.pop3Client_DisconnectCompleted);
            this.pop3Client.ListMessagesCompleted += new System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>(this.pop3Client_ListMessagesCompleted);
            this.pop3Client.Progress += new ComponentPro.Net.Mail.Pop3ProgressEventHandler(this.pop3Client_Progress);
            this.pop3Client.AuthenticateCompleted += new System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>(this.pop3Client_LoginCompleted);
            this.pop3Client.DownloadMessageCompleted += new System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>(this.pop3Client_GetMessageCompleted);
            this.pop3Client.ConnectCompleted += new System.EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>(this.pop3Client_ConnectCompleted);
            // 
            // btnProxy
            // 
            this.btnProxy.Image = ((System.Drawing.Image)(resources.GetObject("btnProxy.Image")));
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new System.Drawing.Size(83, 36);
            this.btnProxy.Text = "Proxy...";
            this.btnProxy.Click += new System.EventHandler(this.btnProxy_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(90, 36);
            this.btnDownload.Text = "Download";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // toolbarMain
            // 
            this.toolbarMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDownload,
            this.btnProxy});
            this.toolbarMain.Location = new System.Drawing.Point(0, 0);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.Size = new System.Drawing.Size(574, 39);
            this.toolbarMain.TabIndex = 29;
            // 
            // Pop3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 431);
            this.Controls.Add(this.progressBarTotal);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.grbAuth);
            this.Controls.Add(this.lsbResult);
            this.Controls.Add(this.grbServer);
            this.Controls.Add(this.toolbarMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Pop3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultimate POP3 Download";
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

		public string WorkingDir
		{
			get
			{
				// Computed once and always ends with a backslash, so callers can append a folder
				// name directly.
				if (_workingDir == null)
					_workingDir = AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\") ? AppDomain.CurrentDomain.BaseDirectory : AppDomain.CurrentDomain.BaseDirectory + '\\';
				return _workingDir;
			}
		}

		public string MailsDir
		{
			get
			{
				if (_mailsDir == null)
				{
					_mailsDir = WorkingDir;

					// Uses a Mails folder two levels above the base directory if one exists,
					// otherwise Mails under it. For example, a base of C:\app\bin\Debug\ is
					// checked against C:\app\bin\Debug\..\..\Mails.
					if (!Directory.Exists(_mailsDir + @"..\..\Mails"))
						_mailsDir += "Mails";
					else
						_mailsDir += @"..\..\Mails";
				}
				return _mailsDir;
			}
		}

		/// <summary>
		/// Set when InitializeComponent throws a license exception. The constructor then returns
		/// before the client is configured, and OnLoad closes the form.
		/// </summary>
		private readonly bool _exception;

		private string _mailsDir;
		private string _workingDir;
		/// <summary>
		/// Cancel request. Every completion handler checks it before starting the next step, and
		/// DownloadEml checks it before each message.
		/// </summary>
		private bool _disconnect;
		/// <summary>
		/// Set only in DisconnectCompleted. OnClosing waits on it.
		/// </summary>
		private bool _disconnected;
		private Pop3MessageCollection _list;
		/// <summary>
		/// Position in _list of the next message DownloadEml examines.
		/// </summary>
		private int _index;
		/// <summary>
		/// Size of the message being downloaded, used as the base for the per-message progress
		/// percentage.
		/// </summary>
		private long _messageSize;


		public Pop3()
		{
			try
			{
				InitializeComponent();
			}
			catch (UltimateLicenseException ex)
			{
				MessageBox.Show(ex.Message, "Error");
				_exception = true;
				return;
			}

			cbxSecurity.SelectedIndex = 0;

			// Timeout in milliseconds.
			pop3Client.Timeout = 20 * 1000; //20 sec
			pop3Client.Proxy.ProxyType = ProxyType.None;

			if (!Directory.Exists(MailsDir))
				Directory.CreateDirectory(MailsDir);

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region UI help functions

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_exception)
                Close();
        }

		void WriteLine(string str)
		{
			lsbResult.Items.Add(str);
		}
		void WriteLine(string str, params object[] parameters)
		{
			lsbResult.Items.Add(string.Format(str, parameters));
		}

		#endregion


		#region Events handling

		private void btnDownload_Click(object sender, EventArgs e)
		{
			// The button text doubles as the session state: "Download" when idle, "Cancel" while a
			// session runs.
			if (btnDownload.Text == "Download")
			{
				if (string.IsNullOrEmpty(txtServer.Text))
				{
					MessageBox.Show("Please enter server name", "Error");
					return;
				}

				int port;
				try
				{
					// A non-numeric, overflowing or out-of-range port all produce the same message
					// and start nothing.
					port = int.Parse(txtPort.Text);

					// int.Parse can also throw OverflowException, which is handled below.
					if (port < 1 || port > 65535)
					{
						MessageBox.Show("Invalid port, port must be from 1->65535", "Error");
						return;
					}
				}
				catch (FormatException)
				{
					MessageBox.Show("Invalid port, port must be from 1->65535", "Error");
					return;
				}
				catch (OverflowException)
				{
					MessageBox.Show("Invalid port, port must be from 1->65535", "Error");
					return;
				}

				if (string.IsNullOrEmpty(txtUserName.Text))
				{
					MessageBox.Show("Please enter user name");
					return;
				}

				if (string.IsNullOrEmpty(txtPassword.Text))
				{
					MessageBox.Show("Please enter password");
					return;
				}

				// Inputs are disabled for the session because later handlers read txtUserName and
				// txtPassword again.
				_disconnect = false;
                _disconnected = false;
				grbAuth.Enabled = false;
				grbServer.Enabled = false;
				btnDownload.Text = "Cancel";
				btnDownload.Image = Resources.Stop;
				btnProxy.Enabled = false;

				WriteLine("Connecting to the POP3 server {0}:{1}, security: {2}...", txtServer.Text, port,
						  cbxSecurity.Text);

				SecurityMode mode;
				// Follows the combo box item order: Unsecure, Explicit, Implicit. Any other index
				// falls through to Implicit.
				switch (cbxSecurity.SelectedIndex)
				{
					case 0:
						mode = SecurityMode.Unsecure;
						break;
					case 1:
						mode = SecurityMode.Explicit;//Explicit
						break;
					default:
						mode = SecurityMode.Implicit;//Implicit
						break;
				}
			    pop3Client.BeginConnect(txtServer.Text, port, mode);
			}
			else
			{
				// Cancel aborts the pending call. The handler that next completes sees _disconnect
				// and disconnects, and only DisconnectCompleted re-enables the button.
				pop3Client.Cancel();
				_disconnect = true;
				btnDownload.Enabled = false;
			}
		}

		private static void ShowError(Exception exc)
		{
			string str;
			if (exc.InnerException != null)
				str = string.Format("An error occurred: {0}\r\n{1}", exc.Message, exc.InnerException.Message);
			else
				str = string.Format("An error occurred: {0}", exc.Message);

			MessageBox.Show(str, "Error");
		}

		private void Disconnect()
		{
			WriteLine("Disconnecting...");
            pop3Client.BeginDisconnect(false);
		}
        
		private void pop3Client_ConnectCompleted(object sender, AsyncMethodCompletedEventArgs e)
		{
			try
			{
                // End calls rethrow a failed operation. Any failure shows the error and
                // disconnects, because disconnecting is the only route back to the idle UI.
                pop3Client.EndConnect(e.AsyncResult);
			}
			catch(Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}

			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("Connected.");

			WriteLine("Authorizing as {0}...", txtUserName.Text);

            pop3Client.BeginAuthenticate(txtUserName.Text, txtPassword.Text);
		}

		private void pop3Client_DisconnectCompleted(object sender, AsyncMethodCompletedEventArgs e)
		{
			try
			{
                pop3Client.EndDisconnect(e.AsyncResult);
			}
			catch (Exception exc)
			{
				ShowError(exc);
			}

			// The UI is reset even when ending the disconnect threw.
			WriteLine("Disconnected.");
			_disconnected = true;
			grbAuth.Enabled = true;
			grbServer.Enabled = true;
			btnDownload.Text = "Download";
			// Restores the original Download image from the form's resources, replacing the Stop
			// image.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pop3));
			btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
			btnProxy.Enabled = true;
			btnDownload.Enabled = true;
			progressBarTotal.Value = 0;
			progressBar.Value = 0;
		}

		private void pop3Client_GetMessageCompleted(object sender, AsyncMethodCompletedEventArgs e)
		{
			try
			{
                pop3Client.EndDownloadMessage(e.AsyncResult);
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}

			DownloadEml();
		}

		private void DownloadEml()
		{
			// Skips messages whose file already exists. After starting one download it returns,
			// and GetMessageCompleted calls back in for the next message. The loop ends with
			// Disconnect when a cancel was requested or the list is used up.
			while (true)
			{
				if (_disconnect)
				{
					Disconnect();
					return;
				}

				if (_index >= _list.Count)
				{
					Disconnect();
					return;
				}

				Pop3Message msg = _list[_index++];

				string dest = MailsDir + "\\" + GetFilename(msg.UniqueId) + ".eml";

				if (File.Exists(dest))
				{
					WriteLine("Skipping message '{0}'...", msg.UniqueId);
				}
				else
				{
					_messageSize = msg.Size;

					progressBar.Value = 0;

					WriteLine("Retrieving message '{0}'...", msg.UniqueId);

                    pop3Client.BeginDownloadMessage(msg.SequenceNumber, dest);

					// Uses the already incremented index. With 3 messages, starting the first
					// gives 1*100/3 = 33. Skipped messages leave the bar where it was.
					progressBarTotal.Value = (_index * 100 / _list.Count);
					return;
				}
			}
		}

		private void pop3Client_ListMessagesCompleted(object sender, AsyncMethodCompletedEventArgs e)
		{
			try
			{
				_list = pop3Client.EndListMessages(e.AsyncResult);
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}

			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("List of messages retrieved.");

			// Reset so a new session starts from the first listed message.
			_index = 0;
            
			DownloadEml();
		}

		private void pop3Client_LoginCompleted(object sender, AsyncMethodCompletedEventArgs e)
		{
			try
			{
                pop3Client.EndAuthenticate(e.AsyncResult);
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}
			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("Logged In.");

			Pop3MailboxInfo info;
			try
			{
				// A synchronous call made inside the asynchronous chain; a failure takes the same
				// error-and-disconnect path.
				info = pop3Client.GetMailboxInfo();
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}
			WriteLine("{0} messages found.", info.MessageCount);
			WriteLine("Retrieving the list of messages...");
            
            // The sizes are requested so msg.Size can feed _messageSize for the progress bar.
            pop3Client.BeginListMessages(Pop3EnvelopeParts.ListMessagesAndSize);
		}

		private static string GetFilename(string uniqueId)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < uniqueId.Length; i++)
			{
				// Any character outside uppercase letters, digits, space, dot and hyphen becomes
				// "_" plus its hex code. For example, "ab1" gives "_61_621" and "_" gives "_5F".
				// Upper and lower case therefore give different file names.
				if (" .-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(uniqueId[i]) < 0)
					sb.AppendFormat("_{0:X2}", (int)uniqueId[i]);
				else
					sb.Append(uniqueId[i]);
			}
			return sb.ToString();

		}

		private void btnProxy_Click(object sender, EventArgs e)
		{
			ProxySettings dlg = new ProxySettings();

			dlg.ProxyServer = pop3Client.Proxy.Server;
			dlg.Port = pop3Client.Proxy.Port;
			dlg.UserName = pop3Client.Proxy.UserName;
			dlg.Password = pop3Client.Proxy.Password;
			dlg.AuthenticationMethod = pop3Client.Proxy.AuthenticationMethod;
			dlg.Type = pop3Client.Proxy.ProxyType;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				pop3Client.Proxy.Server = dlg.ProxyServer;

				// A port of zero or less leaves the previous proxy port unchanged.
				if (dlg.Port > 0)
					pop3Client.Proxy.Port = dlg.Port;

				pop3Client.Proxy.UserName = dlg.UserName;
				pop3Client.Proxy.Password = dlg.Password;
				pop3Client.Proxy.AuthenticationMethod = dlg.AuthenticationMethod;
				pop3Client.Proxy.ProxyType = dlg.Type;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// While a session runs, this requests a cancel and pumps messages until
			// DisconnectCompleted sets _disconnected. Without DoEvents, the completion events
			// could not run while this loop waits.
			if (btnDownload.Text == "Cancel")
			{
				_disconnect = true;
				while (!_disconnected)
				{
					Thread.Sleep(50);
					Application.DoEvents();
				}
			}
			base.OnClosing(e);
		}

		private void pop3Client_Progress(object sender, Pop3ProgressEventArgs e)
		{
			// Progress is pushed to the UI thread with Invoke, and this is skipped once the form
			// has been disposed.
			if (!IsDisposed)
			{
				Invoke(new Pop3ProgressEventHandler(Progress), new object[] { sender, e });
			}
		}
		private void Progress(object sender, Pop3ProgressEventArgs e)
		{
			// Only write-state events move the bar, with the percentage taken against
			// _messageSize.
			if (e.State == MailClientTransferState.Write)
			{
				progressBar.Value = (int)e.CalculatePercentage(_messageSize);
			}
		}

		#endregion

	}
}
