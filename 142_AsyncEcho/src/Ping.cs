/*
 * A Windows Forms window that pings a user-entered host over and over using ICMP echoes. The Ping
 * button clears the list, logs the target and sends one asynchronous echo. Each completion adds a
 * reply line to the list and sends the next echo while _start is still set. Pressing Stop clears
 * _start, so the loop ends once the echo already in flight completes; an error also clears it and
 * resets the button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro;
using ComponentPro.Net;
using System.Windows.Forms;

namespace AsyncEcho
{
	/// <summary>
	/// This is the main class of this sample.
	/// </summary>
	public class Ping : Form
	{
        /// <summary>
        /// Set when building the controls throws; OnLoad then closes the form.
        /// </summary>
        readonly bool _exception;
        bool _start;

        IContainer components;
        Button btnPing;
        Label lblName;
        TextBox txtAddress;
        IcmpClient echoClient;
        ListBox lsv;
        Label label1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Ping()
		{
            try
            {
                InitializeComponent();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, "Error");
                _exception = true;
                // Returning here skips the EchoCompleted subscription, because echoClient may
                // never have been created.
                return;
            }

            echoClient.EchoCompleted += echoClient_EchoCompleted;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (_exception)
            {
                Close();
            }
        }

        /// <summary>
        /// Ping button click event handler impl.
        /// </summary>
        void btnPing_Click(object sender, EventArgs e)
        {
            // The button caption doubles as the start/stop state, so the same click either starts
            // the loop or asks it to stop.
            if (btnPing.Text == "Ping")
            {
                if (txtAddress.Text.Length == 0)
                {
                    MessageBox.Show("Please enter a server address to ping");
                    return;
                }

                _start = true;

                lsv.Items.Clear();

                lsv.Items.Add(string.Format("Pinging {0}", txtAddress.Text));

                Echo();

                btnPing.Text = "Stop";
            }
            else
            {
                _start = false;

                btnPing.Text = "Ping";
            }
        }

		/// <summary>
		/// Echo implementation.
		/// </summary>
		void Echo()
		{
			echoClient.ServerAddress = txtAddress.Text;

			echoClient.EchoAsync(10, null);
		}

        /// <summary>
        /// EchoClient EchoCompleted event handler impl.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void echoClient_EchoCompleted(object sender, ExtendedAsyncCompletedEventArgs<EchoReplyMessage> e)
		{
			if (e.Error != null) // Async exception occurred
			{
                _start = false;

                btnPing.Text = "Ping";

				MessageBox.Show("An exception occurred: " + e.Error.Message);	
			}
			else if (e.Result != null) // An echo reply was received
			{
				ShowResult(e.Result);

                // Only this handler sends the next echo, so if a completion has neither Error nor
                // Result, no further echo is sent.
                if (_start)
                {
                    echoClient.EchoAsync(10, null);
                }
			}
		}

        /// <summary>
        /// Helper, display echo result.
        /// </summary>
        void ShowResult(EchoReplyMessage msg)
		{
			if (msg == null)
			{
				return;
			}

			// Bytes is the reply's payload length, and time is cut down to whole milliseconds, so
			// 23.9 ms shows as 23.
			lsv.Items.Add(string.Format("Reply from {0}: bytes={1} time={2}ms TTL={3}",
				echoClient.ServerAddress,
				msg.Data.Length,
				(long)msg.ResponseTime.TotalMilliseconds,
				msg.IpHeader.TimeToLive));

			// Update repaints the list right away instead of waiting for the next paint.
			lsv.Update();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        void InitializeComponent()
        {
            this.btnPing = new Button();
            this.lblName = new Label();
            this.txtAddress = new TextBox();
            this.echoClient = new IcmpClient();
            this.lsv = new ListBox();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // btnPing
            // 
            this.btnPing.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnPing.Location = new Point(438, 7);
            this.btnPing.Name = "btnPing";
            this.btnPing.Size = new Size(73, 22);
            this.btnPing.TabIndex = 7;
            this.btnPing.Text = "Ping";
            this.btnPing.Click += btnPing_Click;
            // 
            // lblName
            // 
            this.lblName.Location = new Point(6, 10);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(135, 18);
            this.lblName.TabIndex = 4;
            this.lblName.Text = "Server Name/IP Address:";
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new Point(138, 8);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new Size(245, 20);
            this.txtAddress.TabIndex = 5;
            this.txtAddress.Text = "www.google.com";
            // 
            // echoClient
            // 
            this.echoClient.Identifier = 0;
            this.echoClient.SequenceNumber = 1;
            this.echoClient.ServerAddress = null;
            // 
            // lsv
            // 
            this.lsv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lsv.FormattingEnabled = true;
            this.lsv.Location = new Point(6, 62);
            this.lsv.Name = "lsv";
            this.lsv.Size = new Size(505, 303);
            this.lsv.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.Location = new Point(6, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(512, 18);
            this.label1.TabIndex = 9;
            this.label1.Text = "This example requires administrative privileges to execute properly otherwise you will get permission denied error.";
            // 
            // Ping
            // 
            this.AcceptButton = this.btnPing;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(519, 374);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lsv);
            this.Controls.Add(this.txtAddress);
            this.Controls.Add(this.btnPing);
            this.Controls.Add(this.lblName);
            this.Cursor = Cursors.Default;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Ping";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "UltimateTraceRoute - Ping";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
	}
}
