/*
 * Enables visual styles and runs the TraceRoute form until it closes.
 */
using System;
using System.Windows.Forms;

namespace AsyncTraceRoute
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new TraceRoute());
        }
    }
}
