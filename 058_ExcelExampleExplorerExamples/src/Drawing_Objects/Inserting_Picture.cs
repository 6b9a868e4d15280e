#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Drawing_Objects
{
    /// <summary>
    /// Summary description for Inserting_Picture
    /// </summary>
    public class Inserting_Picture : ExampleControlBase
    {
        #region Constructors

        public Inserting_Picture()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Places two pictures from the data folder on the first sheet, a GIF and a multi-frame
        /// TIFF, then saves in the chosen format.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();

            Worksheet sheet = workbook.Worksheets[0];

            // Add a picture to the worksheet. Specify the file name of the picture,
            // then set the upper left corner where the picture will be placed.
            BitmapShape picture = sheet.Pictures.AddPicture(Util.DataDir + @"\Logo.gif");
            // Left and Top set the upper-left corner after the picture has been added.
            picture.Left = 100;
            picture.Top = 100;

            // Add a picture in tiff format with multiple frames in it.
            picture = sheet.Pictures.AddPicture(Util.DataDir + @"\mul.tif");
            // The second picture has the same Top as the first and sits 300 further right, so the
            // two are side by side. Whether they overlap depends on the first picture's width.
            picture.Left = 400;
            picture.Top = 100;

            String returnFile = null;
            // ExcelVersion 97 gives .xls, and 2007 gives .xlsx in 2007 format. Every other value
            // is saved as 2010 format with .xlsx.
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
            // The workbook is saved and closed before the user is offered the file.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

        public override string Title
        {
            get { return "Adding Picture"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to add a picture to your document."; }
        }

        #endregion


        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so this check skips the call.
                if (components != null)
                {
                    components.Dispose();
                }
            }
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
            // Inserting_Picture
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
