/*
 * Stamps a text watermark, and optionally an image, onto every page of an existing PDF and saves
 * the result as a new file. Execute checks that a source and a text were set. If either is
 * missing, it shows an error and returns null. Otherwise it returns the saved file's path, which
 * the form then opens.
 */
using System;
using System.IO;
using ComponentPro.Samples;
using ComponentPro.Pdf;
using ComponentPro.Licensing.Pdf;
using ComponentPro.Pdf.Graphics;
using System.Drawing;

namespace ComponentPro.Samples
{
	class StampAndWatermarkExample : ExampleBase
	{
		public string SourcePdf { get; set; }        
		public string WatermarkImagePath { get; set; }
        public string WatermarkText { get; set; }        

		public StampAndWatermarkExample():base(null, null)
		{}

		public StampAndWatermarkExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {}

        public StampAndWatermarkExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
		{}

        public override string Execute()
        {
            if (string.IsNullOrWhiteSpace(SourcePdf)) 
            { 
                ShowError("Please specify the source PDF file.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(WatermarkText)) 
            {
                ShowError("Please specify the watermark text.");
                return null; 
            }

            // Create an empty native PDF document object.
            PdfDocument doc = new PdfDocument();

            string outputPath = null;

            // Open PDF file
            using (PdfImportedDocument pdfDocument = new PdfImportedDocument(this.SourcePdf))
            {
                // Create the watermark font
                PdfFont watermarkFont = new PdfStandardFont(PdfFontFamily.Helvetica, 36);

                // Draw the watermark onto each page.
                foreach (PdfPageBase page in pdfDocument.Pages)
                {
                    PdfGraphics graphics = page.Graphics;

                    // Save graphics object state
                    PdfGraphicsState state = graphics.Save();

                    // Draw watermark text
                    graphics.SetTransparency(0.25f);
                    // Rotation and transparency apply to everything drawn after them, and the text
                    // start point (-200, 450) is in the rotated coordinates.
                    graphics.RotateTransform(-40);
                    graphics.DrawString(this.WatermarkText, watermarkFont, PdfPens.Red, PdfBrushes.Red, new PointF(-200, 450));

                    // Draw watermark image
                    if (!string.IsNullOrWhiteSpace(this.WatermarkImagePath))
                    {
                        PdfImage watermarkImage = new PdfBitmap(this.WatermarkImagePath);

                        // Restore graphics object state
                        graphics.Restore(state);
                        graphics.SetTransparency(0.25f);
                        // The image is stretched over the page's whole client area, on top of the
                        // text drawn before it.
                        graphics.DrawImage(watermarkImage, 0, 0, page.Graphics.ClientSize.Width, page.Graphics.ClientSize.Height);
                    }
                }

                // Save output file
                outputPath = Path.Combine(this.OutputDir, this.GetType().Name + "_" + Guid.NewGuid().ToString() + ".pdf");
                pdfDocument.Save(outputPath);
                pdfDocument.Close();
            }

            return outputPath;
        }

        public override string ActionTitle
        {
            get
            {
                return "Stamp Document";
            }
        }
	}
}
