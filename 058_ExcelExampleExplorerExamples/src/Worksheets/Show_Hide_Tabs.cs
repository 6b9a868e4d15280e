/*
 * A two-step example driven by two radio buttons. The first step writes a country, quarter and
 * sales table to the first sheet, turns off the workbook's sheet tabs, saves the file and records
 * its path. The second step reopens that file, turns the tabs back on and saves it again.
 * _savedFileName passes the path between the steps, and rbtShow stays disabled until the first
 * step has saved. The radio buttons' Click handlers change the caption of the host's generate
 * button through MainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Worksheets
{	
	public class Show_Hide_Tabs : ExampleControlBase
	{
		private System.ComponentModel.IContainer components = null;

		public Show_Hide_Tabs()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// Only one of the two radio buttons in this container can be checked; within this
			// class rbtShow is enabled only after _savedFileName gets a path, so ShowTabss has a
			// file to open.
			if(this.rbtCreateAndHide.Checked)
			{
				CreateAndHideTabss();
			}
			else
			{
				ShowTabss();
			}

		}

		/// <summary>
		/// Path from the latest completed CreateAndHideTabss; it is null before the first run and
		/// is replaced by each later run.
		/// </summary>
		string _savedFileName;
		private void CreateAndHideTabss()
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

			// DisplayWorkbookTabs is set on the workbook, not on a sheet, so it hides the whole
			// sheet tab strip while the sheet data stays as written.
			workbook.DisplayWorkbookTabs = false;

 			string newName = null;
            // 97 selects .xls in the Excel 97 format and 2007 selects .xlsx in the 2007 format;
            // every other value, such as 2010, takes the last branch and produces .xlsx in the
            // 2010 format.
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

			// The path is recorded and rbtShow is enabled only after saving returns, so if SaveAs
			// throws, the show option stays disabled.
			_savedFileName = newName;
			this.rbtShow.Enabled = true;
		}

		private void ShowTabss()
		{
			WorkbookManager manager = new WorkbookManager();
			// The file is reopened from disk because CreateAndHideTabss closed its workbook; the
			// reopened workbook starts with its tabs hidden.
			Workbook workbook = manager.Workbooks.Open(_savedFileName);

			Worksheet sheet1 = workbook.Worksheets[0];
			workbook.DisplayWorkbookTabs = true;

 			// The name is built the same way as in CreateAndHideTabss, so with unchanged
 			// OutputFile and ExcelVersion the save replaces the file that was just opened.
 			string newName = null;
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
		}

		public override string Title
		{
			get
			{
				return "Show/hide tabs";
			}
		}


		public override string Description
		{
			get
			{
				return "This example demonstrates how to show and hide tabs";
			}
		}

		/// <summary>
		/// Runs on rbtCreateAndHide's Click event, as wired in InitializeComponent; "&amp;&amp;"
		/// displays as a single ampersand.
		/// </summary>
		private void rbtHide_CheckedChanged(object sender, System.EventArgs e)
		{
			this.MainForm.UpdateGenerateButtonText("Generate && Hide");
		}

		/// <summary>
		/// Wired to rbtShow's Click event, which can fire only after the first step has enabled the
		/// button.
		/// </summary>
		private void rbtShow_Click(object sender, System.EventArgs e)
		{
			this.MainForm.UpdateGenerateButtonText("Open && Show");
		}

		private System.Windows.Forms.RadioButton rbtShow;
		private System.Windows.Forms.RadioButton rbtCreateAndHide;


		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on an explicit Dispose call, since they may
			// already be collected when a finalizer runs.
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
			this.rbtCreateAndHide = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// rbtShow
			// 
			this.rbtShow.AutoSize = true;
			this.rbtShow.Enabled = false;
			this.rbtShow.Location = new System.Drawing.Point(3, 27);
			this.rbtShow.Name = "rbtShow";
			this.rbtShow.Size = new System.Drawing.Size(79, 17);
			this.rbtShow.TabIndex = 7;
			this.rbtShow.Text = "Show Tabs";
			this.rbtShow.UseVisualStyleBackColor = true;
			this.rbtShow.Click += new System.EventHandler(this.rbtShow_Click);
			// 
			// rbtCreateAndHide
			// 
			this.rbtCreateAndHide.AutoSize = true;
			this.rbtCreateAndHide.Checked = true;
			this.rbtCreateAndHide.Location = new System.Drawing.Point(3, 3);
			this.rbtCreateAndHide.Name = "rbtCreateAndHide";
			this.rbtCreateAndHide.Size = new System.Drawing.Size(152, 17);
			this.rbtCreateAndHide.TabIndex = 6;
			this.rbtCreateAndHide.TabStop = true;
			this.rbtCreateAndHide.Text = "Create XLS and Hide Tabs";
			this.rbtCreateAndHide.UseVisualStyleBackColor = true;
			this.rbtCreateAndHide.Click += new System.EventHandler(this.rbtHide_CheckedChanged);
			// 
			// Show_Hide_Tabs
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rbtShow);
			this.Controls.Add(this.rbtCreateAndHide);
			this.Name = "Show_Hide_Tabs";
			this.Size = new System.Drawing.Size(455, 89);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
