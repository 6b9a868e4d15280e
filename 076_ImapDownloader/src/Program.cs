/*
 * Starts the application by running the IMAP download form on a single-threaded apartment UI
 * thread.
 */
using System;
using System.Windows.Forms;

namespace ImapDownloader
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Imap());
        }
    }
}
