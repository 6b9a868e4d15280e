/*
 * Lets the user pick a DNS record type from a combo box, enter a host or address, and run an
 * asynchronous lookup through the ComponentPro DnsClient. The constructor registers the license
 * key, builds the label-to-type map and fills the combo box from its keys. A click checks the
 * input, disables the query button, clears the output and starts the lookup. The completion
 * handler either shows the error or writes the answer, authority and additional record sections
 * through the WriteLine helpers, then re-enables the button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ComponentPro;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace QueryDnsInfo
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Maps each label shown in the combo box to the record type sent in the query; the combo
        /// box items are its keys, so every selectable label has an entry.
        /// </summary>
        private readonly Dictionary<string, DnsRecordType> _queryTypeMap;

        /// <summary>
        /// Prepare for the query.
        /// </summary>
        public Main()
        {
            // Runs before InitializeComponent and before any DnsClient is created, so the key is
            // registered ahead of every use of the library.
            LicenseManager.SetLicenseKey(LicenseKey.Key);

            InitializeComponent();

            // Add throws on a repeated key, so each label must appear only once in this list.
            _queryTypeMap = new Dictionary<string, DnsRecordType>();
            _queryTypeMap.Add("A", DnsRecordType.A);
            _queryTypeMap.Add("A6", DnsRecordType.A6);
            _queryTypeMap.Add("AAAA", DnsRecordType.AAAA);
            _queryTypeMap.Add("AFSDB", DnsRecordType.AFSDB);
            // ALL is the one label whose text differs from its enum name; choosing it requests
            // ANY.
            _queryTypeMap.Add("ALL", DnsRecordType.ANY);
            _queryTypeMap.Add("CNAME", DnsRecordType.CNAME);
            _queryTypeMap.Add("GPOS", DnsRecordType.GPOS);
            _queryTypeMap.Add("HINFO", DnsRecordType.HINFO);
            _queryTypeMap.Add("ISDN", DnsRecordType.ISDN);
            _queryTypeMap.Add("KEY", DnsRecordType.KEY);
            _queryTypeMap.Add("MB", DnsRecordType.MB);
            _queryTypeMap.Add("MD", DnsRecordType.MD);
            _queryTypeMap.Add("MF", DnsRecordType.MF);
            _queryTypeMap.Add("MG", DnsRecordType.MG);
            _queryTypeMap.Add("MINFO", DnsRecordType.MINFO);
            _queryTypeMap.Add("MR", DnsRecordType.MR);
            _queryTypeMap.Add("MX", DnsRecordType.MX);
            _queryTypeMap.Add("NS", DnsRecordType.NS);
            _queryTypeMap.Add("NSAP", DnsRecordType.NSAP);
            _queryTypeMap.Add("NSAPPTR", DnsRecordType.NSAPPTR);
            _queryTypeMap.Add("NULL", DnsRecordType.NULL);
            _queryTypeMap.Add("NXT", DnsRecordType.NXT);
            _queryTypeMap.Add("PTR", DnsRecordType.PTR);
            _queryTypeMap.Add("PX", DnsRecordType.PX);
            _queryTypeMap.Add("RP", DnsRecordType.RP);
            _queryTypeMap.Add("RT", DnsRecordType.RT);
            _queryTypeMap.Add("SIG", DnsRecordType.SIG);
            _queryTypeMap.Add("SOA", DnsRecordType.SOA);
            _queryTypeMap.Add("SRV", DnsRecordType.SRV);
            _queryTypeMap.Add("TXT", DnsRecordType.TXT);
            _queryTypeMap.Add("WKS", DnsRecordType.WKS);
            _queryTypeMap.Add("X25", DnsRecordType.X25);

            foreach (string type in _queryTypeMap.Keys)
            {
                cbx.Items.Add(type);
            }

            // Preselects the first listed label, so a label is already selected and the map lookup
            // in btnGet_Click has a key before the first click.
            cbx.SelectedIndex = 0;
        }

        /// <summary>
        /// Start asynchronous resolution.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGet_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected; whitespace or any other text goes straight to the
            // lookup.
            if (txtAddress.Text.Length == 0)
            {
                MessageBox.Show("Please enter server address");
                return;
            }

            // Disable the query button until we complete the query.
            btnQuery.IsEnabled = false;

            // Clear the result.
            txtResult.Text = "";
            
            // Create and send the request.
            DnsClient dnsClient = new DnsClient();
            // A new client is made for each click, and the handler is attached before LookupAsync
            // starts; the button stays disabled until completion, so queries do not overlap.
            dnsClient.LookupCompleted += new ExtendedAsyncCompletedEventHandler<DnsQueryMessage>(dnsClient_LookupCompleted);
            dnsClient.LookupAsync(txtAddress.Text, _queryTypeMap[(string)cbx.SelectedItem], null);
        }

        /// <summary>
        /// Handle the LookupCompleted event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dnsClient_LookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
        {
            DnsClient dnsClient = (DnsClient)sender;
            if (e.Error != null)
            {
                // Show error.
                Exception error = e.Error;
                // Unwraps one level only, showing the inner message when the library wrapped the
                // cause.
                if (error.InnerException != null)
                {
                    error = error.InnerException;
                }
                MessageBox.Show("Error: " + error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Re-enabled here as well, since the return skips the line at the end of the
                // method.
                btnQuery.IsEnabled = true;
                return;
            }

            // Show result.
            DnsQueryMessage message = e.Result;
            // A null result writes nothing but still falls through to re-enable the button.
            if (message != null)
            {
                if (message.Answers.Count > 0)
                {
                    WriteLine("Answer Records:");
                    foreach (IDnsResourceRecord record in message.Answers)
                    {
                        WriteLine("  " + record.ToString());
                    }
                }

                if (message.Authorities.Count > 0)
                {
                    // A blank line separates sections; if there were no answers, the output starts
                    // with this blank line.
                    WriteLine();
                    WriteLine("Authority Records:");
                    foreach (IDnsResourceRecord record in message.Authorities)
                    {
                        WriteLine("  " + record.ToString());
                    }
                }

                if (message.AdditionalRecords.Count > 0)
                {
                    WriteLine();
                    WriteLine("Additional Records:");
                    foreach (IDnsResourceRecord record in message.AdditionalRecords)
                    {
                        WriteLine("  " + record.ToString());
                    }
                }
            }

            btnQuery.IsEnabled = true;
        }

        /// <summary>
        /// Convenient method to write.
        /// </summary>
        private void WriteLine()
        {
            txtResult.Text += Environment.NewLine;
        }

        /// <summary>
        /// Convenient method to writeline.
        /// </summary>
        /// <param name="text"></param>
        private void WriteLine(string text)
        {
            // Each call reassigns the whole Text, so output grows by copying the existing string
            // every time.
            txtResult.Text += text;
            txtResult.Text += Environment.NewLine;
        }
    }
}
