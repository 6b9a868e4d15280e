/*
 * Runs a WPF window that queries a time server named in the combo box and either prints the
 * server's reply into the text box or also applies it to the system clock. Each button handler
 * creates its own NtpTimeClient, clears the output, then writes progress lines through WriteLine.
 * Any exception in a handler is shown in a message box, and the lines written before it stay in
 * the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace TimeDemo
{
	/// <summary>
	/// Interaction logic for Main.xaml
	/// </summary>

	public partial class Main : System.Windows.Window
	{
		public Main()
		{
			// The license key is set before the window's components are initialized.
			ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey( ComponentPro.LicenseKey.Key );
			InitializeComponent();
		}

		private void WriteLine( string msg, params object[] parameters )
		{
			// Appends one formatted line ending in CRLF, so output builds up until Clear is
			// called.
			txtTime.Text += string.Format( msg, parameters ) + "\r\n";
		}

		private void Clear()
		{
			txtTime.Text = "";
		}

		private void btnGet_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				NtpTimeClient client = new NtpTimeClient();
				Clear();
				
				WriteLine( "Connecting to time server {0}...", cbxServer.Text );

				client.ServerName = cbxServer.Text;
				NtpMessage msg = client.GetTime();

				// Adds the reply's offset to the local clock, e.g. a local time of 10:00:00 with a
				// 2-second offset prints 10:00:02.
				WriteLine( "Server's time: {0}", DateTime.Now.Add( msg.TimeOffset.ToTimeSpan() ) );
				WriteLine( "Server's NTP Version: {0}", msg.ProtocolVersion );
				WriteLine( "Sent at: {0} UTC", msg.OriginateTimestamp );
				WriteLine( "Received at: {0} UTC", msg.DestinationTimestamp );
				WriteLine( "Server's Stratum: {0}", msg.Stratum );
				WriteLine( "Ntp Message Mode: {0}", msg.Mode );
				WriteLine( "Poll Interval: {0}", msg.PollInterval );
			}
			catch ( Exception ex )
			{
				MessageBox.Show(  string.Format( "An error occurred: {0}", ex.Message )  );
			}
		}

		private void btnSync_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				NtpTimeClient client = new NtpTimeClient();
				Clear();

				WriteLine( "Connecting to time server {0}...", cbxServer.Text );

				client.ServerName = cbxServer.Text;
				NtpMessage msg = client.GetTime();

				WriteLine( "Server's time: {0}", DateTime.Now.Add( msg.TimeOffset.ToTimeSpan() ) );

				WriteLine( "Synchronizing time...");

				// If AdjustTime throws, the catch shows the error and "Done." is never written.
				SystemTimeHelper.AdjustTime( msg );
				WriteLine( "Done.");
			}
			catch ( Exception ex )
			{
				MessageBox.Show(  string.Format( "An error occurred: {0}", ex.Message )  );
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
