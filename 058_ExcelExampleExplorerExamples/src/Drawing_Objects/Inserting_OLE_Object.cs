#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Drawing_Objects
{
    /// <summary>
    /// Summary description for Inserting_OLE_Object
    /// </summary>
    public class Inserting_OLE_Object : ExampleControlBase
    {
        #region Constructors

        public Inserting_OLE_Object()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Embeds a PDF from the data folder in the first sheet, shown with a PDF icon, then saves
        /// in the chosen format.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Image.FromFile throws if PdfLogo.png is missing from Util.DataDir. Images.pdf is
            // read from the same folder.
            System.Drawing.Image iconImage = System.Drawing.Image.FromFile(System.IO.Path.Combine(Util.DataDir, "PdfLogo.png"));

            // Adding an OLE object to range A2:B4. In this example, the OLE object is an embedded
            // PDF file, the icon image is a PDF file icon.
            OleObject oleObject = sheet.OleObjects.Add(Util.DataDir + @"\Images.pdf", iconImage, OleLinkType.Embed);
            // Embed stores the PDF content inside the workbook rather than linking to the file.
            // Location is set after Add, placing the object over A2:B4.
            oleObject.Location = sheet["A2:B4"];

            String returnFile = null;
            // ExcelVersion 97 gives .xls, and 2007 gives .xlsx in 2007 format. Any other value is
            // saved as 2010 format with .xlsx.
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
            // Save and Close both finish before the user is asked to open the file.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

        public override string Title
        {
            get { return "Inserting OLE Object"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to insert an OLE object to your document."; }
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
                // components stays null because InitializeComponent never creates it.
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
            // Inserting_OLE_Object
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
