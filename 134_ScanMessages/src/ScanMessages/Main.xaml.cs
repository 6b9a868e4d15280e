/*
 * A WPF window lets the user pick a folder and scans the message files in it for bounced e-mail
 * with the ComponentPro BounceInspector. The constructor registers the license key before it
 * builds the window, then fills the path box from DataDir. A scan calls ProcessMessages on the
 * chosen path. Each Progress event is passed to the UI thread through Dispatcher.Invoke, and each
 * identified bounce becomes a row in the result list. When processing returns, a summary with
 * counts, errors and any cancellation is shown, and exceptions go to ShowError.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;

using ComponentPro.Licensing.Common;
using ComponentPro.Net.Mail;
using MessageBox = System.Windows.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace ScanMessages
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Holds the last resolved data folder and is rewritten on every read of DataDir.
        /// </summary>
        private string _dataDir;        
        /// <summary>
        /// One display row for ltvResult, holding one text value for each column of a bounce
        /// result.
        /// </summary>
        private class CustomListItem
        {
            public string File { get; set; }
            public string Subject { get; set; }
            public string Email { get; set; }
            public string Category { get; set; }
            public string Type { get; set; }
            public string DSNAction { get; set; }
            public string DSNDiagnosticCode { get; set; }
        }
        public Main()
        {
            LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);

            InitializeComponent();
            txtPath.Text = this.DataDir;
        }
        //folder where messages are scanned
        public string DataDir
        {
            get
            {
                // For example, a base directory of C:\App\bin\Debug\ resolves to C:\App\Data.
                _dataDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"..\..\Data");
                if (!Directory.Exists(_dataDir))
                {
                    // The fallback would be C:\App\bin\Debug\Data, and the code does not check
                    // that it exists.
                    _dataDir = AppDomain.CurrentDomain.BaseDirectory + "Data";
                }
                return _dataDir;
            }
        }
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog f = new FolderBrowserDialog();
            // The dialog opens at the current path, and the text box changes only on OK.
            f.SelectedPath = txtPath.Text;
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtPath.Text = f.SelectedPath;
            }
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            BounceInspector bounceInspector = new BounceInspector();
            // The handler is subscribed before ProcessMessages is called, so rows are added as the
            // scan reports progress.
            bounceInspector.Progress += new EventHandler<ProgressEventArgs>(inspector_Progress);
            // Rows from an earlier scan are removed first.
            ltvResult.Items.Clear();
            try
            {
                BounceResultCollection results = bounceInspector.ProcessMessages(txtPath.Text);

                // Display summary.
                string summary = String.Format("{0}/{1} bounced e-mails found.", results.BounceCount, results.Count);
                if (results.HasErrors)
                    summary += "\r\nCompleted with errors.";
                // A CancelledIndex of -1 means no cancellation, so only the summary is shown, for
                // example "3/10 bounced e-mails found."
                MessageBox.Show(results.CancelledIndex != -1 ? ("Operation has been cancelled by user. " + summary) : summary,
                    "BounceInspector");
            }
            catch (Exception exc)
            {
                ShowError(exc);
            }
        }

        private void inspector_Progress(object sender, ProgressEventArgs e)
        {
            // Invoke waits for Filter_Progress to finish, so rows are added on the UI thread
            // whichever thread raises the event.
            this.Dispatcher.Invoke(new EventHandler<ProgressEventArgs>(Filter_Progress), sender, e);
        }

        private void Filter_Progress(object sender, ProgressEventArgs e)
        {
            try
            {
                BounceResult result = e.Result;
                // A result with no parsed message is skipped and adds no row.
                if (result.MailMessage == null)
                    return;
                if (result.Identified)
                {
                    CustomListItem l = new CustomListItem();

                    l.File = System.IO.Path.GetFileName(result.FilePath);
                    l.Subject = result.MailMessage.Subject;
                    // Only the first address of the result is shown.
                    l.Email = result.Addresses[0];
                    l.Category = result.BounceCategory.Name;
                    l.Type = result.BounceType.Name;
                    l.DSNAction = result.Dsn.Action.ToString();
                    l.DSNDiagnosticCode = result.Dsn.DiagnosticCode;
                    ltvResult.Items.Add(l);
                }

            }
            catch (Exception exc)
            {
                // The exception is caught here, so a failure on one result is shown and does not
                // go back into the inspector's event call.
                MessageBox.Show(exc.Message);
            }
        }

        public static void ShowError(Exception exc)
        {
            // The inner exception's message is shown when there is one, otherwise the outer
            // message.
            if (exc.InnerException != null)
                MessageBox.Show(String.Format("An error occurred: {0}", exc.InnerException.Message), "Error");
            else
                MessageBox.Show(String.Format("An error occurred: {0}", exc.Message), "Error");
        }
    }
}
