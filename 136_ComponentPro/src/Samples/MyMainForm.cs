using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MyMainForm : MainForm
    {
        public MyMainForm()
        {
            // ResumeLayout is never called after SuspendLayout, so layout stays suspended as the
            // form is first shown.
            SuspendLayout();

            CreateControls();

            // MyMainForm
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            // Controls were placed from the ClientSize in force before this line; the Anchor
            // settings move them when the size changes.
            ClientSize = new Size(522, 220);
            Name = "MyMainForm";
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
