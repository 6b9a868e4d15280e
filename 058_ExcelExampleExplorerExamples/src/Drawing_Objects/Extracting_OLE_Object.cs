/*
 * Opens the existing Ole Objects.xlsx workbook from Util.DataDir instead of creating a new one,
 * and writes a bold greeting with a cell comment into B2 of its first worksheet. The result is
 * saved under OutputFile in the format ExcelVersion selects, and the path is passed to AskAndOpen.
 * Because the source workbook is opened rather than created, its existing content is carried into
 * the saved copy along with the new cell.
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
    /// Summary description for Extracting_OLE_Object
    /// </summary>
    public class Extracting_OLE_Object : ExampleControlBase
    {
        #region Constructors

        public Extracting_OLE_Object()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            // Reads the source file from DataDir. SaveAs below writes to OutputFile, so the file
            // in DataDir itself is not overwritten.
            Workbook workbook = workbookManager.Workbooks.Open(Util.DataDir + @"\Ole Objects.xlsx");
            Worksheet sheet = workbook.Worksheets[0];

            int i = 0;

            foreach (OleObject oleObject in sheet.OleObjects)
            {
                String fileName = "oleFile" + i;
            }

            // Adding text "Hello World" to cell B2.
            IRange cell = sheet["B2"];
            cell.Value = "Hello World";
            // Applies the font change through this range's CellStyle, so only B2 becomes bold.
            cell.CellStyle.Font.Bold = true;

            // Adding comments to cell B2.
            cell.AddComment();

            // Add description to comment
            cell.Comment.Text = "This is a comment";

            String returnFile = null;
            // Maps 97 to .xls with the 97-2003 format and 2007 to .xlsx with the 2007 format. Any
            // other value falls through to .xlsx with 2010. Each extension must stay matched to
            // its format.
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
            // Closes the workbook after whichever branch saved it, then hands the written path on.
            workbook.Close();
            AskAndOpen(returnFile);

        }

        #endregion

        #region Fields

        /// <summary>
        /// Title and Description return fixed strings and depend on no state.
        /// </summary>
        public override string Title
        {
            get { return "Extracting OLE Object"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to extract OLE object in your document."; }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when disposing is true; the components field is
            // null unless the designer adds any.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Always called, so the base control's cleanup runs whether or not disposing is true.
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
            // Extracting_OLE_Object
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
