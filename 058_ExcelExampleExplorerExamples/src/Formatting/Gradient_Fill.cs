/*
 * Builds a workbook whose cell A1 holds rotated bold text over a two-color gradient fill, saves it
 * as .xlsx under OutputFile, and passes the path to AskAndOpen. When ExcelVersion is 97, the
 * handler only shows a warning and returns, so the rest of the code handles 2007 and treats every
 * other value as 2010. The workbook's Version is set before any styling and matches the format
 * SaveAs uses later.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Formatting
{
    /// <summary>
    /// Summary description for Gradient_Fill
    /// </summary>
    public class Gradient_Fill : ExampleControlBase
    {
        #region Constructors

        public Gradient_Fill()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            // This sample is not supported for xls format, so warn and stop.
            if (ExcelVersion == 97)
            {
                System.Windows.Forms.MessageBox.Show("Gradient Filling is not supported in Excel 97 to 2003", "Warning", System.Windows.Forms.MessageBoxButtons.OK);
                // Returning here means that for the 97 setting no workbook is created and no file
                // is written.
                return;
            }

            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            if (ExcelVersion == 2007)
            {
                // Sets Version to the same format the SaveAs branch below chooses, so these two
                // if/else blocks must be kept in step.
                workbook.Version = ComponentPro.Excel.ExcelVersion.Version2007;
            }
            else
            {
                workbook.Version = ComponentPro.Excel.ExcelVersion.Version2010;
            }

            Worksheet sheet = workbook.Worksheets[0];
            IRange cell = sheet["A1"];
            cell.Value = "Gradient Fill - Ultimate Excel";

            IStyle style = cell.CellStyle;
            // Rotation and bold are set on A1's own style, so only that cell is affected.
            style.Rotation = 45;
            style.Font.Bold = true;

            // Selects the gradient pattern that the Gradient settings below then configure.
            style.Interior.FillPattern = ExcelPattern.Gradient;

            // Specify a two color gradient and "From Corner" shading variant.
            // The colors are blue and red
            style.Interior.Gradient.TwoColorGradient(ShapeGradientShadingStyle.FromCorner, GradientShadingVariants.ShadingVariants3);

            // The fore color is given as a standard palette index and the back color as a
            // System.Drawing.Color, because the two properties take different kinds of value.
            style.Interior.Gradient.ForeColorIndex = ExcelStandardColor.Red;
            style.Interior.Gradient.BackColor = Color.Blue;

            // Auto-fits row 1 and column 1 after the text, rotation and bold font are in place, so
            // the sizes follow the final style.
            sheet.AutoFitRow(1);
            sheet.AutoFitColumn(1);

            String returnFile = null;
            // No .xls branch is needed here because 97 returned earlier; both remaining cases
            // write .xlsx and differ only in format.
            if (ExcelVersion == 2007)
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2007);
            }
            else
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2010);
            }
            // Closes the workbook after the save, then hands the written path on.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

		public override string Title
		{
			get { return "Gradient Fill"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to apply gradient fill to a cell."; }
		}

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit dispose; the components field is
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
            // Gradient_Fill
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
