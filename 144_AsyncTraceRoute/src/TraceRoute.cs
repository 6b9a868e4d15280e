/*
 * A window that runs an asynchronous trace route to the typed address and builds one list row per
 * hop as events arrive. HopStarting clears the shared StringBuilder and adds a row with the hop
 * number. Each ReplyPacketReceived and ReplyReceived appends to that buffer and rewrites the last
 * row. The button both starts and stops a trace, and the completion handler restores the controls
 * and reports any error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using ComponentPro.Net;
using ComponentPro;

namespace AsyncTraceRoute
{
    public class TraceRoute : Form
    {
        private readonly StringBuilder _sb = new StringBuilder();
        /// <summary>
        /// Set when InitializeComponent throws. OnLoad then closes the form, because the
        /// constructor cannot close it before it loads.
        /// </summary>
        private readonly bool _exception;
        private System.ComponentModel.IContainer components;
        private Button btnTrace;
        private Label lblName;
        private TextBox txtAddress;
        private ListBox lsv;
        private CheckBox chkResolve;
        private Label label1;
        private TraceRouteClient traceRouteClient;

        public TraceRoute()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error");
                _exception = true;
                return;
            }

            // Reached only after InitializeComponent succeeds, so traceRouteClient exists when it
            // is subscribed.
            traceRouteClient.TracertCompleted += traceRouteClient_TraceRouteCompleted;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_exception)
                Close();
        }

        private void traceRouteClient_ReplyReceived(object sender, TraceRouteReplyReceivedEventArgs e)
        {
            TraceRouteReply reply = e.Reply;
            if (reply.HostName != null)
                _sb.Append(String.Format("  {0} [{1}]", reply.HostName, reply.Host));
            else
                _sb.Append(String.Format("  {0}", reply.Host));
            // Replaces the row that HopStarting added for this hop instead of adding a new row.
            lsv.Items[lsv.Items.Count - 1] = _sb.ToString();
        }

        private void traceRouteClient_HopStarting(object sender, TraceRouteHopStartingEventArgs e)
        {
            // Resets the shared buffer so each hop's row starts fresh, e.g. hop 3 gives "   3  ".
            _sb.Length = 0;
            String s = e.Hop.ToString();
            _sb.Append(s.PadLeft(4) + "  ");
            lsv.Items.Add(_sb.ToString());
        }

        private void traceRouteClient_ReplyPacketReceived(object sender, TraceRouteReplyPacketReceivedEventArgs e)
        {
            // A negative reply time is shown as "*"; 12 becomes "   12 ms".
            if (e.ReplyTime > -1)
            {
                String s = e.ReplyTime.ToString();
                _sb.Append(s.PadLeft(5) + @" ms");
            }
            else
                _sb.Append("   *    ");
            lsv.Items[lsv.Items.Count - 1] = _sb.ToString();
        }

        private void btnTrace_Click(object sender, EventArgs e)
        {
            // The button caption doubles as the state flag, where "Tracert" means no trace is
            // running.
            if (btnTrace.Text == @"Tracert")
            {
                lsv.Items.Clear();
                btnTrace.Text = @"Stop";
                txtAddress.Enabled = false;
                chkResolve.Enabled = false;
                traceRouteClient.ResolveAddresses = chkResolve.Checked;
                traceRouteClient.TracertAsync(txtAddress.Text, null);
            }
            else
            {
                // Only requests a stop. The controls are re-enabled in the completion handler.
                traceRouteClient.Stop();
            }
        }

        private void ShowError(Exception ex)
        {
            // Prefers the inner exception's message when one is present.
            if (ex.InnerException != null)
                MessageBox.Show(@"An error occurred: " + ex.InnerException.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show(@"An error occurred: " + ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void traceRouteClient_TraceRouteCompleted(object sender, ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection> e)
        {
            if (e.Error != null)
                ShowError(e.Error);
            // Restores the idle caption so the next click starts a new trace.
            btnTrace.Text = @"Tracert";
            txtAddress.Enabled = true;
            chkResolve.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // traceRouteClient was created with this container, so it is disposed along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires every client event handler except TracertCompleted, which the constructor
        /// subscribes.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            btnTrace = new Button();
            lblName = new Label();
            txtAddress = new TextBox();
            lsv = new ListBox();
            traceRouteClient = new TraceRouteClient(components);
            chkResolve = new CheckBox();
            label1 = new Label();
            SuspendLayout();
            // 
            // btnTrace
            // 
            btnTrace.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnTrace.Location = new Point(443, 7);
            btnTrace.Name = "btnTrace";
            btnTrace.Size = new Size(75, 22);
            btnTrace.TabIndex = 5;
            btnTrace.Text = "Tracert";
            btnTrace.Click += new EventHandler(btnTrace_Click);
            // 
            // lblName
            // 
            lblName.Location = new Point(6, 10);
            lblName.Name = "lblName";
            lblName.Size = new Size(135, 18);
            lblName.TabIndex = 4;
            lblName.Text = "Server Address:";
            // 
            // txtAddress
            // 
            txtAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtAddress.Location = new Point(91, 8);
            txtAddress.Name = "txtAddress";
            txtAddress.Size = new Size(346, 20);
            txtAddress.TabIndex = 1;
            txtAddress.Text = "www.google.com";
            // 
            // lsv
            // 
            lsv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lsv.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            lsv.FormattingEnabled = true;
            lsv.IntegralHeight = false;
            lsv.ItemHeight = 14;
            lsv.Location = new Point(6, 77);
            lsv.Name = "lsv";
            lsv.Size = new Size(512, 309);
            lsv.TabIndex = 2;
            // 
            // traceRouteClient
            // 
            traceRouteClient.Timeout = 5000;
            traceRouteClient.ReplyReceived += traceRouteClient_ReplyReceived;
            traceRouteClient.ReplyPacketReceived += traceRouteClient_ReplyPacketReceived;
            traceRouteClient.HopStarting += traceRouteClient_HopStarting;
            // 
            // chkResolve
            // 
            chkResolve.Checked = true;
            chkResolve.CheckState = CheckState.Checked;
            chkResolve.Location = new Point(91, 31);
            chkResolve.Name = "chkResolve";
            chkResolve.Size = new Size(96, 26);
            chkResolve.TabIndex = 3;
            chkResolve.Text = "Resolve Name";
            // 
            // label1
            // 
            label1.Location = new Point(6, 56);
            label1.Name = "label1";
            label1.Size = new Size(512, 18);
            label1.TabIndex = 6;
            label1.Text = "This example requires administrative privileges to execute properly otherwise you will get permission denied error.";
            // 
            // TraceRoute
            // 
            AcceptButton = btnTrace;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(526, 394);
            Controls.Add(label1);
            Controls.Add(chkResolve);
            Controls.Add(lsv);
            Controls.Add(txtAddress);
            Controls.Add(btnTrace);
            Controls.Add(lblName);
            Cursor = Cursors.Default;
            Name = "TraceRoute";
            StartPosition = FormStartPosition.CenterScreen;
            Text = @"UltimateTraceRoute - Tracert";
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
