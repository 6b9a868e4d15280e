/*
 * Enables visual styles and runs the Ping form until it closes.
 */
using System;
using System.Windows.Forms;

namespace AsyncEcho
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Ping());
        }
    }
}
