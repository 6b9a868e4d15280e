/*
 * A two-step example driven by two radio buttons. The first step writes a country, quarter and
 * sales table to the first sheet, hides its grid lines, saves the file and remembers the path. The
 * second step reopens that file, turns the grid lines back on and saves it under a separate name.
 * _savedFileName carries the path between the steps, and the second radio button is enabled only
 * after the first step has saved. The radio buttons' Click handlers change the caption of the
 * host's generate button through MainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Worksheets
{	
	public class Grid_Lines : ExampleControlBase
	{
		private System.ComponentModel.IContainer components = null;

		public Grid_Lines()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// The two radio buttons share one container, so one of them is checked at a time;
			// within this class rbtShow is enabled only after _savedFileName is assigned, so the
			// else branch runs only when there is a file to reopen.
			if(this.rbtGridLine.Checked)
			{
				CreateAndHideGridLine();
			}
			else
			{
				ShowGridLine();
			}

		}

		/// <summary>
		/// Holds the path last written by CreateAndHideGridLine; it is null until that method
		/// finishes its save, and each new run replaces it.
		/// </summary>
		string _savedFileName;
		private void CreateAndHideGridLine()
		{
			WorkbookManager manager = new WorkbookManager();

			Workbook workbook = manager.Workbooks.Add();

			Worksheet sheet = workbook.Worksheets[0];
			sheet["A1"].Value = "Country";
			sheet["B1"].Value = "Quarter";
			sheet["C1"].Value = "Sales";
			sheet["A2"].Value = "USA";
			sheet["A3"].Value = "USA";
			sheet["A4"].Value = "USA";
			sheet["A5"].Value = "England";
			sheet["A6"].Value = "England";
			sheet["A7"].Value = "England";
			sheet["A8"].Value = "France";
			sheet["A9"].Value = "France";
			sheet["A10"].Value = "France";
			sheet["B2"].Value = "Qt1";
			sheet["B3"].Value = "Qt2";
			sheet["B4"].Value = "Qt3";
			sheet["B5"].Value = "Qt1";
			sheet["B6"].Value = "Qt2";
			sheet["B7"].Value = "Qt3";
			sheet["B8"].Value = "Qt1";
			sheet["B9"].Value = "Qt2";
			sheet["B10"].Value = "Qt3";
			sheet["C2"].Value = "11234";
			sheet["C3"].Value = "17680";
			sheet["C4"].Value = "22341";
			sheet["C5"].Value = "9890";
			sheet["C6"].Value = "13423";
			sheet["C7"].Value = "7765";
			sheet["C8"].Value = "9467";
			sheet["C9"].Value = "14212";
			sheet["C10"].Value = "8896";

			// The flag belongs to this worksheet alone and changes only how the sheet is
			// displayed; the cell data is untouched.
			sheet.IsGridLinesVisible = false;

 			string newName = null;
            // 97 gives .xls in the Excel 97 format, 2007 gives .xlsx in the 2007 format, and any
            // other number, such as 2010, gives .xlsx in the 2010 format.
            if (this.ExcelVersion == 97)
            {
                newName = OutputFile + ".xls";
                workbook.SaveAs(newName, ComponentPro.Excel.ExcelVersion.Excel97);
            }
            else if (this.ExcelVersion == 2007)
            {
                newName = OutputFile + ".xlsx";
                workbook.SaveAs(newName, ComponentPro.Excel.ExcelVersion.Excel2007);
            }
            else
            {
                newName = OutputFile + ".xlsx";
                workbook.SaveAs(newName, ComponentPro.Excel.ExcelVersion.Excel2010);
            }
			workbook.Close();
			AskAndOpen(newName);

			// The path is stored and rbtShow is enabled only after SaveAs and AskAndOpen return,
			// so if saving throws, the show step stays unavailable.
			_savedFileName = newName;
			this.rbtShow.Enabled = true;
		}

		private void ShowGridLine()
		{
			WorkbookManager manager = new WorkbookManager();
			// The file is reopened from disk because CreateAndHideGridLine closed its workbook
			// after saving; the reopened first sheet starts with its grid lines hidden.
			Workbook workbook = manager.Workbooks.Open(_savedFileName);

			Worksheet worksheet = workbook.Worksheets[0];
			worksheet.IsGridLinesVisible = true;

            // The "_GridLinesShown" suffix gives a separate path, so the file with hidden grid
            // lines stays on disk. SaveAs receives a format argument only for the Excel 97 file.
            string newName = null;
            if (this.ExcelVersion == 97)
            {
                newName = OutputFile + "_GridLinesShown.xls";
                workbook.SaveAs(newName, ComponentPro.Excel.ExcelVersion.Excel97);
            }
            else if (this.ExcelVersion == 2007)
            {

                newName = OutputFile + "_GridLinesShown.xlsx";
                workbook.SaveAs(newName);
            }
            else if (this.ExcelVersion == 2010)
            {

                newName = OutputFile + "_GridLinesShown.xlsx";
                workbook.SaveAs(newName);
            }			
            
			workbook.Close();

			AskAndOpen(newName);
		}

		public override string Title
		{
			get
			{
				return "Show/hide grid lines";
			}
		}


		public override string Description
		{
			get
			{
				return "This example demonstrates how to show/hide grid lines";
			}
		}

		/// <summary>
		/// Runs on rbtGridLine's Click event, as wired in InitializeComponent; "&amp;&amp;" in
		/// WinForms control text displays as a single ampersand.
		/// </summary>
		private void rbtGridLine_CheckedChanged(object sender, System.EventArgs e)
		{
			this.MainForm.UpdateGenerateButtonText("Hide GridLine");
		}

		/// <summary>
		/// Wired to rbtShow's Click event, so the caption changes only when the user clicks this
		/// option after it has been enabled.
		/// </summary>
		private void rbtShow_Click(object sender, System.EventArgs e)
		{
			this.MainForm.UpdateGenerateButtonText("Open && Show");
		}

		private System.Windows.Forms.RadioButton rbtShow;
		private System.Windows.Forms.RadioButton rbtGridLine;


		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on an explicit Dispose call, because during
			// finalization they may already have been collected.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbtShow = new System.Windows.Forms.RadioButton();
			this.rbtGridLine = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// rbtShow
			// 
			this.rbtShow.AutoSize = true;
			this.rbtShow.Enabled = false;
			this.rbtShow.Location = new System.Drawing.Point(3, 27);
			this.rbtShow.Name = "rbtShow";
			this.rbtShow.Size = new System.Drawing.Size(102, 17);
			this.rbtShow.TabIndex = 5;
			this.rbtShow.Text = "Show Grid Lines";
			this.rbtShow.UseVisualStyleBackColor = true;
			this.rbtShow.Click += new System.EventHandler(this.rbtShow_Click);
			// 
			// rbtGridLine
			// 
			this.rbtGridLine.AutoSize = true;
			this.rbtGridLine.Checked = true;
			this.rbtGridLine.Location = new System.Drawing.Point(3, 3);
			this.rbtGridLine.Name = "rbtGridLine";
			this.rbtGridLine.Size = new System.Drawing.Size(175, 17);
			this.rbtGridLine.TabIndex = 4;
			this.rbtGridLine.TabStop = true;
			this.rbtGridLine.Text = "Create XLS and Hide Grid Lines";
			this.rbtGridLine.UseVisualStyleBackColor = true;
			this.rbtGridLine.Click += new System.EventHandler(this.rbtGridLine_CheckedChanged);
			// 
			// Grid_Lines
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rbtShow);
			this.Controls.Add(this.rbtGridLine);
			this.Name = "Grid_Lines";
			this.Size = new System.Drawing.Size(455, 89);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
