/*
 * Builds a new workbook with a bold label in B2 and a text box holding placeholder text on its
 * first worksheet. It then saves the workbook under OutputFile in the format that ExcelVersion
 * selects, closes it, and passes the saved path to AskAndOpen. The workbook is created and
 * released inside GenerateButton_Click, so no workbook state is kept between clicks.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Controls
{
    /// <summary>
    /// Summary description for Adding_Textbox
    /// </summary>
    public class Adding_Textbox : ExampleControlBase
    {
        #region Constructors

        public Adding_Textbox()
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

            IRange linkedLabelCell = sheet["B2"];
            linkedLabelCell.Value = "Message:";
            linkedLabelCell.CellStyle.Font.Bold = true;

            // Specifying position of the object.
            TextBoxShape textBox = sheet.TextBoxes.AddTextBox(2, 3, 52, 300);
            // Sets the text shown inside the box when the file opens. The shape above sits at row
            // 2, column 3, with height 52 and width 300, in the same argument order as the combo
            // box example.
            textBox.Text = "Type your message here";

            // Auto-fits column 1 after the label is written, so the width reflects the final cell
            // contents.
            sheet.AutoFitColumn(1);

            String returnFile = null;
            // ExcelVersion picks both the extension and the SaveAs format: 97 gives .xls with the
            // 97-2003 format, 2007 gives .xlsx with 2007, and any other value gives .xlsx with
            // 2010. Keep each extension and format paired when editing a branch.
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
            // Closes the workbook only after every SaveAs branch has written the file.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

		public override string Title
		{
			get { return "Adding Textbox"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add a textbox."; }
		}

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit dispose, not from a finalizer. The
            // components field stays null unless the designer adds components.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs in both cases, so the base control's own cleanup always happens.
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
            // Adding_Textbox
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
