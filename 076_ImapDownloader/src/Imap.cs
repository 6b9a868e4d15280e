/*
 * Downloads every message of one IMAP folder into .eml files through a chain of asynchronous
 * client calls, each started from the previous call's completed event: connect, authenticate,
 * select the folder, list unique ids, download the messages one at a time, then disconnect. Every
 * stage first checks the _disconnect flag, so a cancel request takes effect at the next stage,
 * which disconnects instead of going on. The download button's text doubles as the running state.
 * The disconnect completion restores the form and sets _disconnected, which closing the window
 * waits for. Messages whose file already exists are skipped.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Form = System.Windows.Forms.Form;

namespace ImapDownloader
{
    /// <summary>
    /// This example shows how to retrieve email from an IMAP server.
    /// </summary>
    public partial class Imap : Form
    {
        /// <summary>
        /// Set when component setup throws the license exception; OnLoad then closes the form.
        /// </summary>
        private readonly bool _exception;
        private string _mailsDir;
        private string _workingDir;

        /// <summary>
        /// _disconnect asks the running chain to stop at its next stage; _disconnected is set once
        /// a disconnect has completed and is polled while the window closes.
        /// </summary>
        private bool _disconnect;
        private bool _disconnected;
        /// <summary>
        /// Messages listed from the selected folder, walked in order by _index, which points at the
        /// next message to consider.
        /// </summary>
        private ImapMessageCollection _list;
        private int _index;

        /// <summary>
        /// Gets the directory of the project.
        /// </summary>
        public string WorkingDir
        {
            get
            {
                // Computed once and cached, always with a trailing backslash so file and folder
                // names can be appended directly.
                if (_workingDir == null)
                {
                    _workingDir = AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\")
                        ? AppDomain.CurrentDomain.BaseDirectory
                        : AppDomain.CurrentDomain.BaseDirectory + '\\';
                }
                return _workingDir;
            }
        }

        /// <summary>
        /// Gets the mail files directory.
        /// </summary>
        public string MailsDir
        {
            get
            {
                if (_mailsDir == null)
                {
                    _mailsDir = WorkingDir;
                    // Prefers a Mails folder two levels above the base directory, as when running
                    // from bin\Debug inside a project; otherwise uses Mails under the base
                    // directory. For a base of X\bin\Debug\ the first candidate resolves to
                    // X\Mails.
                    if (!Directory.Exists(_mailsDir + "..\\..\\Mails"))
                    {
                        _mailsDir = _mailsDir + "Mails";
                    }
                    else
                    {
                        _mailsDir = _mailsDir + "..\\..\\Mails";
                    }
                }
                return _mailsDir;
            }
        }

        /// <summary>
        /// initialize the default settings.
        /// </summary>
        public Imap()
        {
            // If the license check fails, the rest of setup, including the event wiring below, is
            // skipped and OnLoad closes the form.
            try
            {
                InitializeComponent();
            }
            catch (ComponentPro.Licensing.Mail.UltimateLicenseException exc)
            {
                MessageBox.Show(exc.Message, @"Error");
                _exception = true;
                return;
            }
            // Index 0 maps to no security in btnDownload_Click.
            cbxSecurity.SelectedIndex = 0;
            txtFolder.Text = "Inbox";
            // Sets a 20-second timeout
            imapClient.Timeout = 20000;
            imapClient.Proxy.ProxyType = ProxyType.None;

            // Downloaded messages are written straight into this folder, so it must exist before
            // the first run.
            if (!Directory.Exists(MailsDir))
            {
                Directory.CreateDirectory(MailsDir);
            }

            // These completion handlers advance the chain; every asynchronous call made later
            // relies on its handler being attached here.
            imapClient.SelectCompleted += imapClient_SelectFolderCompleted;
            imapClient.ListMessagesCompleted += imapClient_ListMessagesCompleted;
            imapClient.ConnectCompleted += imapClient_ConnectCompleted;
            imapClient.DownloadMessageCompleted += imapClient_DownloadMessageCompleted;
            imapClient.DisconnectCompleted += imapClient_DisconnectCompleted;
            imapClient.AuthenticateCompleted += imapClient_AuthenticateCompleted;
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The flag set by a failed setup closes the form as soon as it loads.
            if (_exception)
            {
                Close();
            }
        }

        /// <summary>
        /// Write a new line to list box
        /// </summary>
        /// <param name="str"></param>
        private void WriteLine(string str)
        {
            lsbResult.Items.Add(str);
        }

        /// <summary>
        /// Write a new line in the list box
        /// </summary>
        /// <param name="str"></param>
        /// <param name="parameters"></param>
        private void WriteLine(string str, params object[] parameters)
        {
            // Uses composite formatting, so literal braces in str must be doubled.
            lsbResult.Items.Add(string.Format(str, parameters));
        }

        /// <summary>
        /// Download button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            // The button text tells which state the form is in: Download starts a new run, Cancel
            // stops the running one.
            if (btnDownload.Text == "Download")
            {
                if (string.IsNullOrEmpty(txtServer.Text))
                {
                    MessageBox.Show(@"Please enter server name", @"Error");
                    return;
                }
                int port;
                try
                {
                    // Parse throws FormatException for non-numeric text and OverflowException
                    // beyond the int range; both are reported with the same message as an
                    // out-of-range value such as 0 or 70000.
                    port = Int32.Parse(txtPort.Text);
                    if (port < 1 || port > 65535)
                    {
                        MessageBox.Show(@"Invalid port, port must be from 1->65535", @"Error");
                        return;
                    }
                }
                catch (FormatException)
                {
                    MessageBox.Show(@"Invalid port, port must be from 1->65535", @"Error");
                    return;
                }
                catch (OverflowException)
                {
                    MessageBox.Show(@"Invalid port, port must be from 1->65535", @"Error");
                    return;
                }

                if (string.IsNullOrEmpty(txtUserName.Text))
                {
                    MessageBox.Show(@"Please enter user name");
                    return;
                }

                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    MessageBox.Show(@"Please enter password");
                    return;
                }

                if (string.IsNullOrEmpty(txtFolder.Text))
                {
                    MessageBox.Show(@"Folder name cannot be empty");
                    return;
                }

                // Clears the flags left by a previous run so the new chain isn't stopped at its
                // first stage.
                _disconnect = false;
                _disconnected = false;
                // Inputs and proxy settings stay locked until SetDisconnectedStatus re-enables
                // them.
                grbAuth.Enabled = false;
                grbFolder.Enabled = false;
                grbServer.Enabled = false;
                progressBarTotal.Value = 0;
                progressBar.Value = 0;
                btnDownload.Text = @"Cancel";
                btnDownload.Image = Properties.Resources.Stop;
                btnProxy.Enabled = false;
                WriteLine("Connecting to the IMAP server {0}:{1}, security: {2}...", txtServer.Text, port, cbxSecurity.Text);
                SecurityMode mode;
                // Any index other than 0 or 1 falls through to implicit security.
                switch (cbxSecurity.SelectedIndex)
                {
                    case 0: mode = SecurityMode.None; break;
                    case 1: mode = SecurityMode.Explicit; break;
                    default: mode = SecurityMode.Implicit; break;
                }
                // Only starts the connect; the rest of the run continues from
                // imapClient_ConnectCompleted.
                imapClient.ConnectAsync(txtServer.Text, port, mode);
            }
            else
            {
                // Setting the flag makes the next stage disconnect; the button stays disabled
                // until SetDisconnectedStatus re-enables it.
                imapClient.Cancel();
                _disconnect = true;
                btnDownload.Enabled = false;
            }
        }

        #region Connect

        private void imapClient_ConnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            // Every completion handler follows this pattern: on error, report it and disconnect
            // instead of moving on to the next stage.
            if (e.Error != null)
            {
                ShowError(e.Error);
                Disconnect();
                return;
            }
            Authenticate();
        }

        #endregion

        #region Authenticate

        private void Authenticate()
        {
            // Each stage checks the cancel flag first, so a cancel made while the previous call
            // was running stops the chain here.
            if (_disconnect)
            {
                Disconnect();
                return;
            }
            WriteLine(@"Connected.");
            WriteLine("Authorizing as {0}...", txtUserName.Text);
            imapClient.AuthenticateAsync(txtUserName.Text, txtPassword.Text);
        }

        /// <summary>
        /// Runs after login; success moves on to folder selection.
        /// </summary>
        private void imapClient_AuthenticateCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ShowError(e.Error);
                Disconnect();
                return;
            }
            SelectFolder();
        }

        #endregion

        #region SelectFolder

        private void SelectFolder()
        {
            if (_disconnect)
            {
                Disconnect();
                return;
            }
            WriteLine(@"Logged In.");
            WriteLine("Selecting working folder {0}...", txtFolder.Text);
            imapClient.SelectAsync(txtFolder.Text, true);
        }

        private void imapClient_SelectFolderCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ShowError(e.Error);
                Disconnect();
                return;
            }
            ListMessages();
        }

        #endregion

        #region Download Mails

        private void ListMessages()
        {
            if (_disconnect)
            {
                Disconnect();
                return;
            }
            // WorkingFolder reflects the folder just selected; its TotalMessages is only reported,
            // not used for the download loop.
            Folder folder = imapClient.WorkingFolder;
            WriteLine(@"Folder selected and {0} messages found.", folder.TotalMessages);
            WriteLine(@"Retrieving the list of messages...");
            // Only unique ids are requested, since naming the files and downloading need nothing
            // else.
            imapClient.ListMessagesAsync(ImapEnvelopeParts.UniqueId);
        }

        private void imapClient_ListMessagesCompleted(
            object sender, ExtendedAsyncCompletedEventArgs<ImapMessageCollection> e)
        {
            if (e.Error != null)
            {
                ShowError(e.Error);
                Disconnect();
                return;
            }
            // Restarts the walk at the first listed message.
            _list = e.Result;
            WriteLine(@"List of messages retrieved.");
            _index = 0;
            DownloadEml();
        }

        #endregion

        #region Common

        /// <summary>
        /// Only reports the error; callers decide whether to disconnect afterwards.
        /// </summary>
        private static void ShowError(Exception exc)
        {
            string message;
            // Adds the inner exception's message on a second line when there is one.
            if (exc.InnerException != null)
            {
                message = string.Format(null, "An error occurred: {0}\r\n{1}", exc.Message,
                    exc.InnerException.Message);
            }
            else
            {
                message = string.Format(null, "An error occurred: {0}", exc.Message);
            }
            MessageBox.Show(message, @"Error");
        }

        /// <summary>
        /// Only starts the disconnect; the form is reset later in imapClient_DisconnectCompleted.
        /// </summary>
        private void Disconnect()
        {
            WriteLine("Disconnecting...");
            imapClient.DisconnectAsync();
        }

        private void SetDisconnectedStatus()
        {

            WriteLine(@"Disconnected.");
            grbAuth.Enabled = true;
            grbFolder.Enabled = true;
            grbServer.Enabled = true;
            progressBarTotal.Value = 0;
            progressBar.Value = 0;
            btnDownload.Text = @"Download";
            // Reloads the original Download image from the form's resources, replacing the Stop
            // image set when the run began.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Imap));
            btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
            btnProxy.Enabled = true;
            btnDownload.Enabled = true;
            // _disconnected lets OnClosing stop waiting; clearing _disconnect keeps a later run
            // from stopping at once.
            _disconnected = true;
            _disconnect = false;
        }

        private void imapClient_DisconnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            // A failed disconnect is reported, but the form is reset anyway.
            if (e.Error != null)
            {
                ShowError(e.Error);
            }
            SetDisconnectedStatus();
        }

        #endregion

        #region EML

        private void imapClient_DownloadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            if (e.Error != null)
            {
                ShowError(e.Error);
                Disconnect();
                return;
            }
            // Each finished download starts the next one, so messages are fetched strictly one at
            // a time.
            DownloadEml();
        }

        private void DownloadEml()
        {
            if (_disconnect)
            {
                Disconnect();
                return;
            }
            // Loops only to skip messages already saved; it starts at most one download, then
            // returns to wait for that download's completion event.
            while (true)
            {
                // Reached on an empty folder or after the last message, ending the run with a
                // disconnect.
                if (_index >= _list.Count)
                {
                    Disconnect();
                    return;
                }
                // _index advances before the download starts, so the next call moves on to the
                // following message.
                ImapMessage msg = _list[_index++];
                String filePath = MailsDir + "\\" + GetFilename(msg.UniqueId) + ".eml";

                // A file left by an earlier run means the message was already downloaded.
                if (File.Exists(filePath))
                {
                    WriteLine("Skipping message '{0}'...", msg.UniqueId);
                    continue;
                }

                WriteLine("Retrieving message '{0}'...", msg.UniqueId);
                // Share of listed messages reached, counting this one: with 4 messages the first
                // download sets 25 and the last sets 100. Skipped messages don't update it.
                progressBarTotal.Value = _index * 100 / _list.Count;
                imapClient.DownloadMessageAsync(msg.UniqueId, filePath);
                break;
            }
        }

        /// <summary>
        /// Turns a unique id into a file name: spaces, dots, hyphens, digits and upper-case letters
        /// are kept, and every other character becomes an underscore plus its code in at least two
        /// hex digits. For example 12a becomes 12_61.
        /// </summary>
        private static string GetFilename(string uniqueId)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < uniqueId.Length; i++)
            {
                if (" .-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(uniqueId[i]) < 0)
                {
                    str.AppendFormat("_{0:X2}", (int)uniqueId[i]);
                }
                else
                {
                    str.Append(uniqueId[i]);
                }
            }
            return str.ToString();
        }

        #endregion

        #region Proxy Settings
        /// <summary>
        /// Copies the client's current proxy settings into the dialog; the edited values are
        /// written back only when the dialog returns OK.
        /// </summary>
        private void btnProxy_Click(object sender, EventArgs e)
        {
            ProxySettings dlg = new ProxySettings();
            dlg.ProxyServer = imapClient.Proxy.Server;
            dlg.Port = imapClient.Proxy.Port;
            dlg.UserName = imapClient.Proxy.UserName;
            dlg.Password = imapClient.Proxy.Password;
            dlg.Domain = imapClient.Proxy.Domain;
            dlg.AuthenticationMethod = imapClient.Proxy.AuthenticationMethod;
            dlg.Type = imapClient.Proxy.ProxyType;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                imapClient.Proxy.Server = dlg.ProxyServer;
                // A port of 0 or less keeps the current proxy port.
                if (dlg.Port > 0)
                {
                    imapClient.Proxy.Port = dlg.Port;
                }
                imapClient.Proxy.UserName = dlg.UserName;
                imapClient.Proxy.Password = dlg.Password;
                imapClient.Proxy.Domain = dlg.Domain;
                imapClient.Proxy.AuthenticationMethod = dlg.AuthenticationMethod;
                imapClient.Proxy.ProxyType = dlg.Type;
            }
        }
        #endregion

        #region On Close

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // While a run is active, requests a stop and pumps window messages until the
            // disconnect completes, so the completion events can still run on this thread before
            // the form closes.
            if (btnDownload.Text == "Cancel")
            {
                _disconnect = true;
                while (!_disconnected)
                {
                    System.Threading.Thread.Sleep(50);
                    Application.DoEvents();
                }
            }
            base.OnClosing(e);
        }

        #endregion

        /// <summary>
        /// Only download progress is shown; DoEvents keeps the window repainting and responsive
        /// while a message transfers.
        /// </summary>
        private void imapClient_Progress(object sender, ImapProgressEventArgs e)
        {
            if (e.State == ImapTransferState.Downloading)
            {
                progressBar.Value = (int)e.Percentage;
                Application.DoEvents();
            }
        }
    }
}
