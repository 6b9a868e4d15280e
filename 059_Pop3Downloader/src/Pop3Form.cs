/*
 * Connects to a POP3 server and saves every mailbox message as an .eml file in a local mail
 * folder, skipping messages whose file already exists. Clicking Download checks the inputs and
 * then starts a chain of asynchronous steps: connect, authenticate, read the mailbox stat, list
 * the messages, then download them one at a time. Each completion handler starts the next step.
 * After connecting, the step methods check _disconnect first. Error paths call Disconnect, and its
 * completion restores the UI and sets _disconnected. The shared fields _list and _index carry the
 * download position from one callback to the next.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Pop3Downloader.Properties;

namespace Pop3Downloader
{
	public class Pop3Form : Form
	{
		/// <summary>
		/// Set when the constructor catches a licensing exception and returns before the handlers
		/// are wired; OnLoad then closes the form.
		/// </summary>
		private readonly bool _exception;
		private string _mailsDir;
		private string _workingDir;
		/// <summary>
		/// Cancellation request, set by the Cancel button or by closing the form; the step methods
		/// check it and disconnect instead of starting their next operation.
		/// </summary>
		private bool _disconnect;
		/// <summary>
		/// Set only in SetDisconnectedStatus; OnClosing keeps pumping messages until it becomes
		/// true.
		/// </summary>
		private bool _disconnected;
	    private Pop3MessageCollection _list;
		/// <summary>
		/// Index of the next message to examine; DownloadEml post-increments it, so after handling
		/// message k it holds k+1.
		/// </summary>
		private int _index;
		/// <summary>
		/// Byte size of the message being downloaded, used by pop3Client_Progress as the 100% mark.
		/// </summary>
		private long _messageSize;

		// Designer variables
		private IContainer components;
		private Label lblServer;
		private TextBox txtServer;
		private TextBox txtPort;
		private Label lblPort;
		private GroupBox grbServer;
		private ComboBox cbxSecurity;
		private TextBox txtUserName;
		private TextBox txtPassword;
		private Label lblPassword;
		private GroupBox grbAuth;
		private Label lblUserName;
		private ListBox lsbResult;
		private Pop3 pop3;
		private ToolStripButton btnProxy;
		private ToolStripButton btnDownload;
		private ProgressBar progressBarTotal;
		private ProgressBar progressBar;
		private ToolStrip toolbarMain;


        /// <summary>
        /// Get packet working directory
        /// </summary>
        public string WorkingDir
        {
            get
            {
                // Computed once and cached, with a trailing backslash guaranteed so callers can
                // append relative parts; for example "C:\App" becomes "C:\App\".
                if (_workingDir == null)
                {
                    // Get the application's start-up path
                    if (!AppDomain.CurrentDomain.BaseDirectory.EndsWith(@"\"))
                        _workingDir = AppDomain.CurrentDomain.BaseDirectory + @"\";
                    else
                        _workingDir = AppDomain.CurrentDomain.BaseDirectory;
                }
                return _workingDir;
            }
        }

        /// <summary>
        /// Get or set mails directory
        /// </summary>
        public string MailsDir
        {
            get
            {
                if (_mailsDir == null)
                {
                    // Get the application's start-up path
                    _mailsDir = WorkingDir;
                    // Prefers an existing Mails folder two levels above the base directory,
                    // otherwise uses a Mails subfolder of it; the cached result has no trailing
                    // backslash, so DownloadEml adds one.
                    if (!Directory.Exists(_mailsDir + @"..\..\Mails"))
                        _mailsDir += @"Mails";
                    else
                        _mailsDir += @"..\..\Mails";
                }
                return _mailsDir;
            }
        }

		public Pop3Form()
		{
			try
			{
				InitializeComponent();
			}
			catch (ComponentPro.Licensing.Mail.UltimateLicenseException exc)
			{
				MessageBox.Show(exc.Message, "Error");
				_exception = true;
				return;
			}

			// Index 0 is "Unsecure", which btnDownload_Click maps to SecurityMode.None.
			cbxSecurity.SelectedIndex = 0;
			pop3.Timeout = 20000;
			// When attempting to connect to a POP3 server behind a corporate firewall, specify your firewall
			// host and port in the Pop3.Proxy.Server and Pop3.Proxy.Port members respectively.
			pop3.Proxy.ProxyType = ProxyType.None;
            // The folder must exist before DownloadEml writes files into it.
            if (!Directory.Exists(MailsDir))
                Directory.CreateDirectory(MailsDir);

			// Register events to track progress.
			pop3.DisconnectCompleted += pop3Client_DisconnectCompleted;
			pop3.ListMessagesCompleted += pop3Client_ListMessagesCompleted;
			pop3.AuthenticateCompleted += pop3Client_LoginCompleted;
			pop3.ConnectCompleted += pop3Client_ConnectCompleted;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_exception)
				Close();
		}

		private void WriteLine(string str)
		{
			lsbResult.Items.Add(str);
		}

		private void WriteLine(string str, params object[] parameters)
		{
			lsbResult.Items.Add(string.Format(str, parameters));
		}

		/// <summary>
		/// The button text doubles as the session state: "Download" starts a session, and any other
		/// text (it is "Cancel" while a session runs) requests cancellation.
		/// </summary>
		private void btnDownload_Click(object sender, EventArgs e)
		{
			// Do not allow any operations until the current POP3 operation completes.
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
					// Non-numeric text raises FormatException and values beyond int range raise
					// OverflowException; both, like values outside 1..65535, show the same
					// message.
					port = int.Parse(txtPort.Text);
					if ((port < 1) || (port > 65535))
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

				// Both flags are reset so a cancel left over from an earlier session neither
				// aborts this one nor satisfies OnClosing early.
				_disconnect = false;
				_disconnected = false;
				// Locks the inputs so settings can't change mid-session; SetDisconnectedStatus
				// unlocks them.
				grbAuth.Enabled = false;
				grbServer.Enabled = false;
				btnDownload.Text = "Cancel";
				btnDownload.Image = Resources.Stop;
				btnProxy.Enabled = false;

				// Connect the POP3 client to the POP3 server...
				WriteLine("Connecting to the POP3 server {0}:{1}, security: {2}...", txtServer.Text, port, cbxSecurity.Text);

				SecurityMode securityMode;
				// Index 1 maps to Explicit; index 2, and any other index, maps to Implicit.
				switch (cbxSecurity.SelectedIndex)
				{
					case 0:
						securityMode = SecurityMode.None;
						break;
					case 1:
						securityMode = SecurityMode.Explicit;
						break;
					default:
						securityMode = SecurityMode.Implicit;
						break;
				}

				pop3.ConnectAsync(txtServer.Text, port, securityMode);
			}
			else
			{
				// The button stays disabled until SetDisconnectedStatus re-enables it, so a second
				// cancel can't be issued while the disconnect is pending.
				pop3.Cancel();
				_disconnect = true;
				btnDownload.Enabled = false;
			}
		}

		private void pop3Client_ConnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
		{
			// Check for errors that may have occurred during the async operation.
			if (e.Error != null)
			{
				ShowError(e.Error);
				Disconnect();
				return;
			}

			// Add a message when connected.
			WriteLine("Connected.");
			Login();
		}

		private void Login()
		{
			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("Authorizing as {0}...", txtUserName.Text);
			pop3.AuthenticateAsync(txtUserName.Text, txtPassword.Text);
		}

		private void pop3Client_LoginCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				ShowError(e.Error);
				Disconnect();
				return;
			}

			// ListMessages performs the _disconnect check for this step.
			ListMessages();
		}


		private void ListMessages()
		{
			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("Logged In.");

			// GetMailboxStat is a blocking call; if it fails, the error is shown and the session
			// disconnects.
			try
			{
				// Display number of messages in inbox.
				Pop3MailboxStat mailboxStat = pop3.GetMailboxStat();
				WriteLine("{0} messages found.", mailboxStat.MessageCount);
			}
			catch (Exception exc)
			{
				ShowError(exc);
				Disconnect();
				return;
			}

			WriteLine("Retrieving the list of messages...");
			// UniqueId later names each file, and Size feeds _messageSize.
			pop3.ListMessagesAsync(Pop3EnvelopeParts.UniqueId | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size);
		}

		private void pop3Client_ListMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<Pop3MessageCollection> e)
		{
			// Check for errors that may have occurred during the async operation.
			if (e.Error != null)
			{
				ShowError(e.Error);
				Disconnect();
				return;
			}

			// Kept for DownloadEml; DownloadEmls resets _index to 0 before the first download.
			_list = e.Result;
			DownloadEmls();
		}

		private void DownloadEmls()
		{
			if (_disconnect)
			{
				Disconnect();
				return;
			}

			WriteLine("List of messages retrieved.");
			_index = 0;
			DownloadEml();
		}

		private void DownloadEml()
		{
			// The loop repeats only for skipped messages. Every other path ends in break or
			// return, so at most one download is in flight, and the next call comes from
			// pop3Client_DownloadMessageCompleted.
			while (true)
			{
				if (_disconnect)
				{
					Disconnect();
					return;
				}
				if (_index < _list.Count)
				{
					Pop3Message message = _list[_index++];

					// Save the message to file.
					var filename = MailsDir + @"\" + GetFilename(message.UniqueId) + ".eml";
					// An existing file counts as already downloaded, so the message is skipped
					// without any transfer.
					if (File.Exists(filename))
					{
						WriteLine("Skipping message '{0}'...", message.UniqueId);
						continue;
					}

					_messageSize = message.Size;
					progressBar.Value = 0;

                    WriteLine("Retrieving message '{0}'...", message.UniqueId);
					// The completion callback is passed per call rather than registered as an
					// event in the constructor.
					pop3.DownloadMessageAsync(message.MessageInboxIndex, filename, pop3Client_DownloadMessageCompleted);
				}
				else
				{
					// All messages downloaded, disconnect...
					Disconnect();
				}
				break;
			}
		}

		private void pop3Client_DownloadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			if (e.Error != null)
			{
				ShowError(e.Error);
				Disconnect();
				return;
			}

			// Counts examined messages, including skipped ones; for example, with _index 3 of 8,
			// the result is 300 / 8 = 37 after integer division.
			progressBarTotal.Value = (_index * 100) / _list.Count;

			DownloadEml();
		}

		/// <summary>
		/// Only starts the disconnect; the UI reset happens in pop3Client_DisconnectCompleted.
		/// </summary>
		private void Disconnect()
		{
			WriteLine("Disconnecting...");
			pop3.DisconnectAsync();
		}

		private void SetDisconnectedStatus()
		{
			WriteLine("Disconnected.");
            grbAuth.Enabled = true;
			grbServer.Enabled = true;
			btnDownload.Text = "Download";
            // Reloads the original Download icon from the form resources, replacing the Stop image
            // set at session start.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Pop3Form));
            btnDownload.Image = ((Image)(resources.GetObject("btnDownload.Image")));
			btnProxy.Enabled = true;
			btnDownload.Enabled = true;
			progressBarTotal.Value = 0;
			progressBar.Value = 0;
			// Releases the wait loop in OnClosing.
			_disconnected = true;
		}

		private void pop3Client_DisconnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
		{
			if (e.Error != null)
			{
				ShowError(e.Error);
			}

			// The UI is restored even when the disconnect reports an error.
			SetDisconnectedStatus();
		}

		private static void ShowError(Exception exc)
		{
			// Show the error...
			string str;
			if (exc.InnerException != null)
			{
				// Passing null as the provider makes string.Format use the current culture.
				str = string.Format(null, "An error occurred: {0}\r\n{1}", exc.Message, exc.InnerException.Message);
			}
			else
			{
				str = string.Format(null, "An error occurred: {0}", exc.Message);
			}
			MessageBox.Show(str, "Error");
		}

		private static string GetFilename(string uniqueId)
		{
			// Space, dot, hyphen, digits and uppercase letters are kept; any other character,
			// including lowercase letters and underscore, becomes "_" plus its code in at least
			// two hex digits. For example, "ab-1" becomes "_61_62-1".
			const string allowedChars = " .-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			var filename = new StringBuilder();
			for (var i = 0; i < uniqueId.Length; i++)
			{
				if (allowedChars.IndexOf(uniqueId[i]) < 0)
				{
					filename.AppendFormat("_{0:X2}", (int)uniqueId[i]);
					continue;
				}
				filename.Append(uniqueId[i]);
			}
			return filename.ToString();
		}

		private void btnProxy_Click(object sender, EventArgs e)
		{
			var settings = new ProxySettings();
			settings.ProxyServer = pop3.Proxy.Server;
			settings.Port = pop3.Proxy.Port;
			settings.UserName = pop3.Proxy.UserName;
			settings.Password = pop3.Proxy.Password;
			settings.AuthenticationMethod = pop3.Proxy.AuthenticationMethod;
			settings.Type = pop3.Proxy.ProxyType;

			// Changes are applied only when the dialog returns OK, and a port of 0 or less keeps
			// the current port.
			if (settings.ShowDialog() != DialogResult.OK)
				return;

			pop3.Proxy.Server = settings.ProxyServer;
			if (settings.Port > 0)
				pop3.Proxy.Port = settings.Port;
			pop3.Proxy.UserName = settings.UserName;
			pop3.Proxy.Password = settings.Password;
			pop3.Proxy.AuthenticationMethod = settings.AuthenticationMethod;
			pop3.Proxy.ProxyType = settings.Type;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Do not allow the user to close the application until the current POP3 operation completes.
			if (btnDownload.Text == "Cancel")
			{
				_disconnect = true;
				// Sleeps and calls DoEvents so the form keeps processing messages while waiting
				// for the disconnect to finish and set _disconnected.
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
			// Updates only while downloading, taking the percentage against the listed size of the
			// current message.
			if (e.State == MailClientTransferState.Downloading)
				progressBar.Value = (int)e.CalculatePercentage(_messageSize);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the components container, which also holds the pop3 component created in
			// InitializeComponent.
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
			this.components = new Container();
			Pop3Config pop3Config = new Pop3Config();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Pop3Form));
			this.lblServer = new Label();
			this.progressBarTotal = new ProgressBar();
			this.progressBar = new ProgressBar();
			this.grbAuth = new GroupBox();
			this.txtUserName = new TextBox();
			this.txtPassword = new TextBox();
			this.lblPassword = new Label();
			this.lblUserName = new Label();
			this.lsbResult = new ListBox();
			this.grbServer = new GroupBox();
			this.cbxSecurity = new ComboBox();
			this.txtServer = new TextBox();
			this.txtPort = new TextBox();
			this.lblPort = new Label();
			this.pop3 = new Pop3(this.components);
			this.btnProxy = new ToolStripButton();
			this.btnDownload = new ToolStripButton();
			this.toolbarMain = new ToolStrip();
			this.grbAuth.SuspendLayout();
			this.grbServer.SuspendLayout();
			this.toolbarMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.Location = new Point(12, 18);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new Size(41, 13);
			this.lblServer.TabIndex = 0;
			this.lblServer.Text = "Server:";
			// 
			// progressBarTotal
			// 
			this.progressBarTotal.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBarTotal.Location = new Point(6, 408);
			this.progressBarTotal.Name = "progressBarTotal";
			this.progressBarTotal.Size = new Size(561, 16);
			this.progressBarTotal.TabIndex = 27;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBar.Location = new Point(6, 390);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(561, 16);
			this.progressBar.TabIndex = 28;
			// 
			// grbAuth
			// 
			this.grbAuth.Controls.Add(this.txtUserName);
			this.grbAuth.Controls.Add(this.txtPassword);
			this.grbAuth.Controls.Add(this.lblPassword);
			this.grbAuth.Controls.Add(this.lblUserName);
			this.grbAuth.Location = new Point(288, 43);
			this.grbAuth.Name = "grbAuth";
			this.grbAuth.Size = new Size(278, 72);
			this.grbAuth.TabIndex = 5;
			this.grbAuth.TabStop = false;
			this.grbAuth.Text = "Pop3 Authentication";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new Point(74, 16);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new Size(194, 20);
			this.txtUserName.TabIndex = 4;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new Point(74, 40);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(194, 20);
			this.txtPassword.TabIndex = 5;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new Point(12, 42);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new Size(56, 13);
			this.lblPassword.TabIndex = 2;
			this.lblPassword.Text = "Password:";
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new Point(12, 18);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new Size(58, 13);
			this.lblUserName.TabIndex = 0;
			this.lblUserName.Text = "Username:";
			// 
			// lsbResult
			// 
			this.lsbResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lsbResult.FormattingEnabled = true;
			this.lsbResult.IntegralHeight = false;
			this.lsbResult.Location = new Point(6, 121);
			this.lsbResult.Name = "lsbResult";
			this.lsbResult.Size = new Size(560, 263);
			this.lsbResult.TabIndex = 9;
			// 
			// grbServer
			// 
			this.grbServer.Controls.Add(this.cbxSecurity);
			this.grbServer.Controls.Add(this.txtServer);
			this.grbServer.Controls.Add(this.txtPort);
			this.grbServer.Controls.Add(this.lblPort);
			this.grbServer.Controls.Add(this.lblServer);
			this.grbServer.Location = new Point(6, 43);
			this.grbServer.Name = "grbServer";
			this.grbServer.Size = new Size(278, 72);
			this.grbServer.TabIndex = 4;
			this.grbServer.TabStop = false;
			this.grbServer.Text = "Server";
			// 
			// cbxSecurity
			// 
			this.cbxSecurity.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxSecurity.FormattingEnabled = true;
			this.cbxSecurity.Items.AddRange(new object[] {
				"Unsecure",
				"Explicit",
				"Implicit"});
			this.cbxSecurity.Location = new Point(151, 40);
			this.cbxSecurity.Name = "cbxSecurity";
			this.cbxSecurity.Size = new Size(117, 21);
			this.cbxSecurity.TabIndex = 3;
			// 
			// txtServer
			// 
			this.txtServer.Location = new Point(66, 16);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new Size(202, 20);
			this.txtServer.TabIndex = 1;
			// 
			// txtPort
			// 
			this.txtPort.Location = new Point(66, 40);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new Size(78, 20);
			this.txtPort.TabIndex = 2;
			this.txtPort.Text = "110";
			// 
			// lblPort
			// 
			this.lblPort.Location = new Point(12, 42);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new Size(29, 13);
			this.lblPort.TabIndex = 2;
			this.lblPort.Text = "Port:";
			// 
			// pop3
			// 
			this.pop3.Config = pop3Config;
			this.pop3.Progress += new EventHandler<Pop3ProgressEventArgs>(this.pop3Client_Progress);
			// 
			// btnProxy
			// 
			this.btnProxy.Image = ((Image)(resources.GetObject("btnProxy.Image")));
			this.btnProxy.Name = "btnProxy";
			this.btnProxy.Size = new Size(83, 36);
			this.btnProxy.Text = "Proxy...";
			this.btnProxy.Click += new EventHandler(this.btnProxy_Click);
			// 
			// btnDownload
			// 
			this.btnDownload.Image = ((Image)(resources.GetObject("btnDownload.Image")));
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new Size(90, 36);
			this.btnDownload.Text = "Download";
			this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
			// 
			// toolbarMain
			// 
			this.toolbarMain.ImageScalingSize = new Size(32, 32);
			this.toolbarMain.Items.AddRange(new ToolStripItem[] {
				this.btnDownload,
				this.btnProxy});
			this.toolbarMain.Location = new Point(0, 0);
			this.toolbarMain.Name = "toolbarMain";
			this.toolbarMain.Size = new Size(574, 39);
			this.toolbarMain.TabIndex = 29;
			// 
			// Pop3Form
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(574, 431);
			this.Controls.Add(this.progressBarTotal);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.grbAuth);
			this.Controls.Add(this.lsbResult);
			this.Controls.Add(this.grbServer);
			this.Controls.Add(this.toolbarMain);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Pop3Form";
			this.StartPosition = FormStartPosition.CenterScreen;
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

	}
}
