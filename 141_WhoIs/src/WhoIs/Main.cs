/*
 * Runs a WHOIS lookup for the domain typed into the window. Each button click builds a new client,
 * points it at either the one server typed by the user or the client's built-in server list, and
 * starts an asynchronous lookup. The completion handler then shows the response text, or a message
 * box if the lookup failed or returned nothing. The constructor registers the license key before
 * anything else runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Licensing.Common;

namespace WhoIs
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        public Main() {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            InitializeComponent();
        }

        private void btnGet_Click(object sender, RoutedEventArgs e) {
            if (txtAddress.Text.Length == 0) {
                MessageBox.Show("Please enter a domain name to query");
                return;
            }

            WhoIsClient domainWhoIsClient = new WhoIsClient();
            if (txtWhoIsServer.Text.Length > 0) {
                //using only one WhoIs server for this extension or IP prefix
                domainWhoIsClient.WhoIsServers.Clear();
                // Port 43 is the standard WHOIS port.
                domainWhoIsClient.WhoIsServers.Add(new WhoIsServer(txtWhoIsServer.Text, 43, "*.*", "no match"));
            }
            else {
                //using the embedded list
                domainWhoIsClient.LoadWhoIsServersFromResource();
            }

            // The old output is cleared first, so a failed or empty lookup leaves the box blank.
            txtInfo.Text = string.Empty;
            // Each click creates its own client, so the handler is attached once to that client
            // only.
            domainWhoIsClient.LookupCompleted += domainWhoIsClient_LookupCompleted;
            domainWhoIsClient.LookupAsync(txtAddress.Text, null);
        }

        void domainWhoIsClient_LookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DomainLookupResult> e) {
            WhoIsClient whoIsClient = (WhoIsClient)sender;

            if (e.Error != null) {
                Exception ex = e.Error;
                // Only one level of wrapping is removed, so the message shows the inner cause.
                if (ex.InnerException != null) {
                    ex = ex.InnerException;
                }
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            DomainLookupResult result = e.Result;
            if (result != null) {
                // A reply that is only whitespace counts as empty.
                if (result.Result.Trim().Length == 0) {
                    MessageBox.Show("Response from the server is empty", "WhoIs", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                txtInfo.Text = result.Result;
            }
            else {
                // A null result is reported as the domain's extension having no matching server.
                MessageBox.Show("No Domain Extension matches for this domain", "WhoIs", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
