/*
 * Main window of the program: it builds the shared controls, then points a TextExtractorExample at
 * a fixed PDF in the common data folder before running it.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	class MyMainForm : MainForm
	{
        public MyMainForm()
        {
            CreateControls();
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
            TextExtractorExample example = _example as TextExtractorExample;
            if (example == null)
                return;
            // Set before base.OnGenerate, because Execute reports an error and returns null if
            // SourcePdf is blank.
            example.SourcePdf = CommonDataPath + "\\PDF\\Technical Specification.pdf";
            base.OnGenerate(sender, e);
        }
	}
}
