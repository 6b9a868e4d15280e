using System;
using System.Windows;
using ComponentPro.Net;
using System.Windows.Forms;
using System.Windows.Controls;

namespace FtpUpload
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        Ftp client = new Ftp();

        public Main()
        {
            // Set license key.
            ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);

            InitializeComponent();

			// Subscribe to client.Progress to receive progress notifications during operations that transfer files or data. 
            client.Progress += new EventHandler<ComponentPro.IO.FileSystemProgressEventArgs>(client_Progress);

            // This event is fired when an UploadFileAsync operation has completed. 
            client.UploadFileCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler<long>(client_UploadFileCompleted);

          	// Populate SslSecurityMode enumeration. 
            PopulateEnum(typeof(SslSecurityMode), cbxMode);
            cbxMode.SelectedIndex = 0;
        }

        // Populate given enum type into given combobox. 
        private void PopulateEnum(Type enumType, System.Windows.Controls.ComboBox ddl)
        {
            Array values = Enum.GetValues(enumType);
            // Items are added in the order GetValues returns them, which the index cast in
            // btnUpload_Click depends on.
            foreach (object val in values)
            {
                ddl.Items.Add(val);
            }
        }

        /// <summary> 
        /// This is the event handler for Browse button click event. 
        /// </summary> 
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Display an OpenFileDialog. 
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "All files (*.*)|*.*";
            dlg.Title = "Select a file to upload";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtPath.Text = dlg.FileName;
            }
        }

        /// <summary> 
        ///  Enable or disable all UI controls given the dialog enable mode. 
        ///  Dialog will be disabled during file transfer operation. 
        /// </summary> 
        private void EnableDialog(bool enable)
        {
            // The caption set here is what btnUpload_Click reads to choose between starting and
            // cancelling.
            btnUpload.Content = enable ? "Upload" : "Cancel";
            txtPath.IsEnabled = enable;
            txtRemotePath.IsEnabled = enable;
            txtServer.IsEnabled = enable;
            txtPort.IsEnabled = enable;
            cbxMode.IsEnabled = enable;
            txtUsername.IsEnabled = enable;
            txtPassword.IsEnabled = enable;
            // The bar is reset both when a transfer starts and when it ends, so a cancelled or
            // failed upload does not leave a partial value behind.
            progressBar.Value = 0;
        }

        /// <summary> 
        /// This is the event handler for Upload button click event. 
        /// </summary> 
        private void btnUpload_Click(object sender, EventArgs e)
        {
            // The button's caption doubles as the state: "Upload" means idle, anything else means
            // a transfer is running and a click cancels it.
            if ((string)btnUpload.Content == "Upload")
            {
                // Show error message box if local file name is not given. 
                if (string.IsNullOrEmpty(txtPath.Text))
                {
                    System.Windows.MessageBox.Show("Local file name cannot be empty", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Get port number. 
                int port;
                try
                {
                    // Text that is not a whole number, or that does not fit in an int, throws here
                    // and is shown as the error message.
                    port = int.Parse(txtPort.Text);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Invalid Port. Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Zero passes this check although it is no usable server port.
                if (port < 0 || port > 65535)
                {
                    System.Windows.MessageBox.Show("Invalid port number", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Show error message box if host name is empty. 
                if (txtServer.Text.Length == 0)
                {
                    System.Windows.MessageBox.Show("Host name cannot be empty", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Start establishing connection. 
                bool connected = false;
                try
                {
                    // The mode is cast from the combo box index, which matches the enum value only
                    // while the items stay in GetValues order and the values run from zero in
                    // steps of one. The first item is selected at start.
                    client.Connect(txtServer.Text, port, (SslSecurityMode)cbxMode.SelectedIndex);
                    connected = true;

                    // Attempt to authenticate using given username and password.  Some FTP server allows to login with 
                    // blank username and password (anonymous access). 
                    client.Authenticate(txtUsername.Text, txtPassword.Text);
                }
                catch (Exception ex)
                {
                    // Disconnect only once Connect has succeeded; a failed login still leaves an
                    // open connection that has to be closed here.
                    if (connected)
                        client.Disconnect();

                    System.Windows.MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Start upload file asynchronously. 
                client.UploadFileAsync(txtPath.Text, ComponentPro.IO.FileSystemPath.Combine(txtRemotePath.Text, ComponentPro.IO.FileSystemPath.GetRemoteFileName(txtPath.Text)), null);

                // Disable dialog during transfer. 
                EnableDialog(false);
            }
            else
            {
                // Cancel the transfer. 
                client.Cancel();
            }
        }

        // This event handler receives UploadFileAsync completed notification. 
        private void client_UploadFileCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<long> e)
        {
            // This local shadows the field, so the sender is the client that is disconnected
            // below.
            Ftp client = (Ftp)sender;

            // Check error. 
            if (e.Error != null)
            {
                // See error message. 
                Exception ex = e.Error;
                // Only one level is unwrapped, so the message shown is the direct cause and not
                // any deeper one.
                if (ex.InnerException != null)
                    ex = ex.InnerException;
                System.Windows.MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Disconnect from FTP server. 
            client.Disconnect();

            // Enable dialog. 
            EnableDialog(true);
        }

        // This event handler receives progress notifications during data transfer operations. 
        private void client_Progress(object sender, ComponentPro.IO.FileSystemProgressEventArgs e)
        {
            // Display percentage progress in progress bar. 
            progressBar.Value = (double)e.Percentage;
        }
    }
}
