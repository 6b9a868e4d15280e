/*
 * Builds a workbook whose range A1:C5 is merged into one styled cell and saves it. It can later
 * reopen that saved file, unmerge the same range and save a copy. The Generate button runs
 * MergeCells or UnmergeCells depending on which radio button is checked. The two steps share only
 * _savedFileName, which MergeCells writes and UnmergeCells reads. The unmerge option starts
 * disabled and is enabled at the end of MergeCells, so a merge must finish before an unmerge can
 * be chosen.
 */
using System;
using System.Windows.Forms;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Formatting
{
    public class Merging_and_Unmerging_Cells : ExampleControlBase
    {
        /// <summary>
        /// Path of the last merged workbook; it is null until MergeCells has saved a file, and
        /// UnmergeCells opens whatever it holds.
        /// </summary>
        string _savedFileName;
        private System.ComponentModel.IContainer components = null;
        private RadioButton rbtUnmerge;
        private RadioButton rbtMerge;
        
        public Merging_and_Unmerging_Cells()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatches on the radio state: if rbtMerge is checked, MergeCells runs; otherwise, which
        /// here means rbtUnmerge is selected, UnmergeCells runs.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            if (rbtMerge.Checked)
                MergeCells();
            else
                UnmergeCells();
        }

        private void MergeCells()
        {
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];
            //--------
            //Merging cells
            //--------
            sheet["A1:C5"].Merge();
            // The value and style go on A1, the top-left cell of the merged block, which is the
            // cell whose content the merged area displays.
            sheet["A1"].Value = "Merged Cell";
            IStyle style = sheet["A1"].CellStyle;
            style.Font.Bold = true;
            style.Font.Color = ExcelStandardColor.Red;

            //The background of the merged cells can be changed by modifying the ColorIndex of the IStyle object 
            //(in this case the background of the A1 cell) 
            style.ColorIndex = ExcelStandardColor.Yellow;

            string fileName = null;
            // ExcelVersion 97 saves an .xls file in XL97 format, 2007 saves an .xlsx in XL2007,
            // and any other value falls through to an .xlsx in XL2010.
            if (this.ExcelVersion == 97)
            {
                fileName = this.OutputFile + ".xls";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL97);
            }
            else if (this.ExcelVersion == 2007)
            {
                fileName = this.OutputFile + ".xlsx";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL2007);
            }
            else
            {
                fileName = this.OutputFile + ".xlsx";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL2010);
            }

            // Remembered so the unmerge step reopens exactly this file rather than building a new
            // workbook.
            _savedFileName = fileName;

            workbook.Close();

            //Open the saved excel file.
            AskAndOpen(fileName);
            // Enabled only now, after the file exists, because UnmergeCells depends on
            // _savedFileName.
            rbtUnmerge.Enabled = true;
        }

        private void UnmergeCells()
        {
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = 
                workbookManager.Workbooks.Open(_savedFileName);
            Worksheet sheet = workbook.Worksheets[0];
            
            //--------
            //Un-merging cells
            //--------
            sheet["A1:C5"].UnMerge();

            // The _Unmerged suffix puts the result beside the merged file instead of overwriting
            // it.
            string fileName = null;
            if (this.ExcelVersion == 97)
            {
                fileName = this.OutputFile + "_Unmerged.xls";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL97);
            }
            else if (this.ExcelVersion == 2007)
            {
                fileName = this.OutputFile + "_Unmerged.xlsx";
                workbook.SaveAs(fileName);
            }
            else if (this.ExcelVersion == 2010)
            {
                fileName = this.OutputFile + "_Unmerged.xlsx";
                workbook.SaveAs(fileName);
            }

            //Close the workbook
            workbook.Close();

            //Open the saved excel file.
            AskAndOpen(fileName);
        }

        private void rbtMerge_Click(object sender, EventArgs e)
        {
            // Relabels the shared Generate button so it names the action that will run.
            MainForm.UpdateGenerateButtonText("Merge");
        }

        private void rbtUnmerge_Click(object sender, EventArgs e)
        {
            MainForm.UpdateGenerateButtonText("Unmerge");
        }

        public override string GenerateButtonText
        {
            get { return "Merge"; }
        }

        public override string Title
        {
            get { return "Merge and Unmerge"; }
        }


        public override string Description
        {
            get { return "This example demonstrates how to merge and unmerge cells."; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rbtUnmerge = new System.Windows.Forms.RadioButton();
            this.rbtMerge = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rbtUnmerge
            // 
            this.rbtUnmerge.AutoSize = true;
            this.rbtUnmerge.Enabled = false;
            this.rbtUnmerge.Location = new System.Drawing.Point(3, 27);
            this.rbtUnmerge.Name = "rbtUnmerge";
            this.rbtUnmerge.Size = new System.Drawing.Size(93, 17);
            this.rbtUnmerge.TabIndex = 7;
            this.rbtUnmerge.Text = "Unmerge Cells";
            this.rbtUnmerge.UseVisualStyleBackColor = true;
            this.rbtUnmerge.Click += new System.EventHandler(this.rbtUnmerge_Click);
            // 
            // rbtMerge
            // 
            this.rbtMerge.AutoSize = true;
            this.rbtMerge.Checked = true;
            this.rbtMerge.Location = new System.Drawing.Point(3, 3);
            this.rbtMerge.Name = "rbtMerge";
            this.rbtMerge.Size = new System.Drawing.Size(80, 17);
            this.rbtMerge.TabIndex = 6;
            this.rbtMerge.TabStop = true;
            this.rbtMerge.Text = "Merge Cells";
            this.rbtMerge.UseVisualStyleBackColor = true;
            this.rbtMerge.Click += new System.EventHandler(this.rbtMerge_Click);
            // 
            // Merging_and_Unmerging_Cells
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbtUnmerge);
            this.Controls.Add(this.rbtMerge);
            this.Name = "Merging_and_Unmerging_Cells";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
