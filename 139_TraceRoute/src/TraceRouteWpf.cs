/*
 * Runs an asynchronous traceroute from a WPF window and shows one list row per hop. The button
 * starts a trace or stops the running one, depending on its caption. When each hop starts, the
 * shared StringBuilder is reset and a new row is added. Each reply packet then appends a time or
 * an asterisk, and the hop's reply appends the host. After each append, the last row is
 * overwritten with the whole buffer. On completion, any error is reported and the input controls
 * are restored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using ComponentPro.Net;

namespace TraceRoute
{
    public partial class App : Application {
    }

    public partial class Main : System.Windows.Window {
        public Main() {
            // The license key is set before the window's controls are built and before any client
            // call.
            ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);
            this.InitializeComponent();

            // These handlers are subscribed once, for the window's lifetime. The packet and reply
            // handlers rewrite the last row, so they rely on HopStarting having added that row
            // first.
            traceRouteClient.HopStarting += new EventHandler<TraceRouteHopStartingEventArgs>(traceRouteClient_HopStarting);
            traceRouteClient.ReplyPacketReceived += new EventHandler<TraceRouteReplyPacketReceivedEventArgs>(traceRouteClient_ReplyPacketReceived);
            traceRouteClient.ReplyReceived += new EventHandler<TraceRouteReplyReceivedEventArgs>(traceRouteClient_ReplyReceived);
            traceRouteClient.TracertCompleted += new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.Net.TraceRouteReplyCollection>(traceRouteClient_TraceRouteCompleted);
        }

        private ComponentPro.Net.TraceRouteClient traceRouteClient = new ComponentPro.Net.TraceRouteClient();

        /// <summary>
        /// Holds the text of the current hop's row, shared by the three hop handlers and cleared
        /// only in HopStarting.
        /// </summary>
        private readonly System.Text.StringBuilder _sb = new System.Text.StringBuilder();

        private void btnTracert_Click(object sender, RoutedEventArgs e) {

            // The caption doubles as state: "Tracert" means no trace is running.
            if (btnTrace.Content as string == "Tracert") {
                lsv.Items.Clear();

                btnTrace.Content = "Stop";
                txtAddress.IsEnabled = false;
                chkResolve.IsEnabled = false;

                traceRouteClient.ResolveAddresses = chkResolve.IsChecked.Value;
                traceRouteClient.TracertAsync(txtAddress.Text, null);
            }
            else {
                // Controls are not reset here; the completed handler does that.
                traceRouteClient.Stop();
            }
        }

        private void traceRouteClient_TraceRouteCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection> e) {
            if (e.Error != null) {
                Exception error = e.Error;
                // Only one level is unwrapped, so an inner exception's own inner exception is not
                // shown.
                if (error.InnerException != null) {
                    error = error.InnerException;
                }

                MessageBox.Show("Error: " + error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            btnTrace.Content = "Tracert";
            txtAddress.IsEnabled = true;
            chkResolve.IsEnabled = true;
        }

        private void traceRouteClient_ReplyReceived(object sender, TraceRouteReplyReceivedEventArgs e) {
            TraceRouteReply reply = e.Reply;

            // Update the item after it is added.
            if (reply.HostName != null) {
                _sb.Append(string.Format("  {0} [{1}]", reply.HostName, reply.Host));
            }
            else {
                _sb.Append(string.Format("  {0}", reply.Host));
            }

            lsv.Items[lsv.Items.Count - 1] = _sb.ToString();
        }

        private void traceRouteClient_HopStarting(object sender, TraceRouteHopStartingEventArgs e) {
            // Reset the string that will be added to the list.
            _sb.Length = 0;

            string content = e.Hop.ToString();
            // The hop number is right-aligned to four characters, so hop 3 becomes "   3  ".
            _sb.Append(content.PadLeft(4) + "  ");

            lsv.Items.Add(_sb.ToString());
        }

        private void traceRouteClient_ReplyPacketReceived(object sender, TraceRouteReplyPacketReceivedEventArgs e) {
            // Update the item after it is added.
            if (e.ReplyTime > -1) {
                string content = e.ReplyTime.ToString();
                _sb.Append(content.PadLeft(5) + " ms");
            }
            else {
                _sb.Append("   *    ");
            }

            lsv.Items[lsv.Items.Count - 1] = _sb.ToString();
        }
    }
}

namespace ComponentPro
{
    public static class LicenseKey {
        public const string Key = "{TrialLicenseKey}";
    }
}
