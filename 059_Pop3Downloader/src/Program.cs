using System;
using System.Windows.Forms;

namespace Pop3Downloader
{
	/// <summary>
	/// This is a sample code to download emails from POP3 server by using Ultimate POP3 downloader library.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			// Visual styles and the text rendering default must be set before the first form is
			// created.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Pop3Form());
		}
	}
}
