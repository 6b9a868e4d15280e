using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MyMainForm : MainForm
    {
        public MyMainForm()
        {
            // Layout is suspended while the controls are created and the form is sized, and
            // resumed before the form is first shown.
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
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
            // The form has no input boxes: the source and the text are set here, as the text
            // extractor sample sets its source.
            StampAndWatermarkExample example = _example as StampAndWatermarkExample;
            if (example == null)
                return;
            example.SourcePdf = CommonDataPath + "\\PDF\\Technical Specification.pdf";
            example.WatermarkText = "Confidential";
            base.OnGenerate(sender, e);
        }
    }
}
