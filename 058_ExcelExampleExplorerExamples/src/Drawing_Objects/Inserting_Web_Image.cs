/*
 * Downloads an image over HTTP into memory, decodes it with System.Drawing, and places it on the
 * first worksheet of a new workbook. The workbook is then saved under OutputFile in the format
 * ExcelVersion selects, and the path is passed to AskAndOpen. The download runs synchronously
 * inside the click handler, so the handler does not continue until the bytes arrive. A download or
 * decode exception ends the handler before anything is saved.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Drawing_Objects
{
    /// <summary>
    /// Summary description for Inserting_Web_Image
    /// </summary>
    public class Inserting_Web_Image : ExampleControlBase
    {
        #region Constructors

        public Inserting_Web_Image()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();

            Worksheet sheet = workbook.Worksheets[0];

            // Download a picture from Internet to memory first.
            System.Net.WebClient client = new System.Net.WebClient();
            string url = "http://www.productsite.example/images/logo.png";
            // DownloadData returns the whole response body as one byte array and throws
            // WebException if the request fails.
            byte[] data1 = client.DownloadData(url);

            // Then add the picture with the data stream to the worksheet.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(data1);
            // An Image made with FromStream needs its stream to stay open while the image is in
            // use, which is why memoryStream is closed only at the end of the handler.
            Image image = Image.FromStream(memoryStream);

            // AddPicture takes the decoded image, a name and a storage format, and returns the
            // shape. Left and Top then set the shape's upper-left corner.
            BitmapShape picture = sheet.Pictures.AddPicture(image, "Logo", ExcelImageFormat.Png);
            picture.Left = 100;
            picture.Top = 100;

            String returnFile = null;
            // 97 gives .xls with the 97-2003 format and 2007 gives .xlsx with 2007; any other
            // value gives .xlsx with 2010. Keep each extension paired with its format.
            if (ExcelVersion == 97)
            {
                returnFile = OutputFile + ".xls";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version97To2003);
            }
            else if (ExcelVersion == 2007)
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2007);
            }
            else
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2010);
            }
            workbook.Close();
            AskAndOpen(returnFile);
            // Runs after SaveAs and Close, so the stream stays open for the whole time the image
            // built from it may be read.
            memoryStream.Close();
        }

        #endregion

        #region Fields

        public override string Title
        {
            get { return "Inserting Web Image"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to download an image on the Internet " +
                "to a data stream and add it to your document."; }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit dispose; the components field stays
            // null unless the designer adds any.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Always runs, so the base control's cleanup happens in both cases.
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Inserting_Web_Image
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
