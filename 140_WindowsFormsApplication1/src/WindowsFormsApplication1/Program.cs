using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// The start of the viewer demo (the part has none): it sets the licence key of the PDF component the viewer
    /// reads the document with, and shows the form.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ComponentPro.Licensing.Pdf.LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);
            Application.EnableVisualStyles();
            Application.Run(new ViewerDemo());
        }
    }
}
