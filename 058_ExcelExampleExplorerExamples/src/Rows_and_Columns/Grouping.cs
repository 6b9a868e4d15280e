/*
 * Demonstrates a two-step round trip on a small country, quarter and sales table. With the Group
 * radio button checked, a click builds the table in A1:C10, groups that range by columns and by
 * rows, saves it and remembers the path. With Ungroup checked, a click reopens that saved file,
 * removes both groupings and saves a copy under an _Ungrouped suffix. The Ungroup button starts
 * disabled and is enabled only after a grouped file has been saved, so the second step has a file
 * to open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;

namespace ExcelExampleExplorer.Examples.Rows_and_Columns
{
	/// <summary>
	/// Demonstrates grouping and ungrouping cells.
	/// </summary>
	public class Grouping : ExampleControlBase
	{
		/// <summary>
		/// Path of the last grouped workbook. It is null until CreateAndGroup finishes, and Ungroup
		/// reads it as the file to reopen.
		/// </summary>
		string _savedFileName = null;

		public Grouping()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// The radio state picks the step; rbtGroup starts checked, so the first click creates
			// and groups.
			if ( this.rbtGroup.Checked )
			{
				CreateAndGroup();
			}
			else
			{
				Ungroup();
			}
		}

		private void CreateAndGroup()
		{
			WorkbookManager manager = new WorkbookManager();
			Workbook workbook = manager.Workbooks.Add();
			Worksheet worksheet = workbook.Worksheets[0];

			worksheet["A1"].Value = "Country";
			worksheet["B1"].Value = "Quarter";
			worksheet["C1"].Value = "Sales";

			worksheet["A2"].Value = "USA";
			worksheet["A3"].Value = "USA";
			worksheet["A4"].Value = "USA";
			worksheet["A5"].Value = "England";
			worksheet["A6"].Value = "England";
			worksheet["A7"].Value = "England";
			worksheet["A8"].Value = "France";
			worksheet["A9"].Value = "France";
			worksheet["A10"].Value = "France";

			worksheet["B2"].Value = "Qt1";
			worksheet["B3"].Value = "Qt2";
			worksheet["B4"].Value = "Qt3";
			worksheet["B5"].Value = "Qt1";
			worksheet["B6"].Value = "Qt2";
			worksheet["B7"].Value = "Qt3";
			worksheet["B8"].Value = "Qt1";
			worksheet["B9"].Value = "Qt2";
			worksheet["B10"].Value = "Qt3";

			worksheet["C2"].Value = "11234";
			worksheet["C3"].Value = "17680";
			worksheet["C4"].Value = "22341";
			worksheet["C5"].Value = "9890";
			worksheet["C6"].Value = "13423";
			worksheet["C7"].Value = "7765";
			worksheet["C8"].Value = "9467";
			worksheet["C9"].Value = "14212";
			worksheet["C10"].Value = "8896";

			// The same range is grouped twice, once along columns and once along rows, so the
			// saved file carries both outlines.
			worksheet.Range["A1:C10"].Group(ExcelGroupBy.ByColumns);
			worksheet.Range["A1:C10"].Group(ExcelGroupBy.ByRows);

			string outputFileName = null;
			if ( ExcelVersion == 97 )
			{
				outputFileName = OutputFile + ".xls";
				workbook.SaveAs( outputFileName, ComponentPro.Excel.ExcelVersion.Excel97To2003 );
			}
			else if ( ExcelVersion == 2007 )
			{
				outputFileName = OutputFile + ".xlsx";
				workbook.SaveAs( outputFileName, ComponentPro.Excel.ExcelVersion.Excel2007 );
			}
			else 
			{
				outputFileName = OutputFile + ".xlsx";
				workbook.SaveAs( outputFileName, ComponentPro.Excel.ExcelVersion.Excel2010 );
			}
			workbook.Close();
			AskAndOpen( outputFileName );

			// Recorded only after SaveAs and AskAndOpen return, so if either throws, the path and
			// the Ungroup button keep their previous state.
			_savedFileName = outputFileName;
			rbtUngroup.Enabled = true;
		}

		private void Ungroup()
		{
			WorkbookManager manager = new WorkbookManager();
			// Reopens the grouped file rather than rebuilding the table, so the ungroup step works
			// on what was actually saved.
			Workbook workbook = manager.Workbooks.Open(_savedFileName);
			Worksheet worksheet = workbook.Worksheets[0];

			// Undoes both groupings on the same range and in the same order in which
			// CreateAndGroup applied them.
			worksheet.Range["A1:C10"].Ungroup(ExcelGroupBy.ByColumns);
			worksheet.Range["A1:C10"].Ungroup(ExcelGroupBy.ByRows);

			string outputFileName = null;
			if ( ExcelVersion == 97 )
			{
				// The _Ungrouped suffix leaves the grouped file on disk unchanged; for 2007 and
				// other versions, SaveAs is called with the path alone, unlike in CreateAndGroup.
				outputFileName = OutputFile + "_Ungrouped" + ".xls";
				workbook.SaveAs( outputFileName, ComponentPro.Excel.ExcelVersion.Excel97To2003 );
			}
			else if ( ExcelVersion == 2007 )
			{
				outputFileName = OutputFile + "_Ungrouped" + ".xlsx";
				workbook.SaveAs(outputFileName);
			}
			else
			{
				outputFileName = OutputFile + "_Ungrouped" + ".xlsx";
				workbook.SaveAs(outputFileName);
			}

			workbook.Close();

			AskAndOpen( outputFileName );
		}


		public override string Title 
		{
			get { return "Grouping cells"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to group cells together.";
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Hooked to rbtGroup's Click event in InitializeComponent. The doubled ampersand shows as
		/// one literal &amp; in WinForms button text instead of marking a mnemonic key.
		/// </summary>
		private void rbtGroup_CheckedChanged( object sender, System.EventArgs e )
		{
			this.MainForm.UpdateGenerateButtonText("Generate && Group");			
		}

		private void rbtUngroup_Click( object sender, System.EventArgs e )
		{
			this.MainForm.UpdateGenerateButtonText("Open && Ungroup");
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.rbtUngroup = new System.Windows.Forms.RadioButton();
			this.rbtGroup = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// rbtUngroup
			// 
			this.rbtUngroup.AutoSize = true;
			this.rbtUngroup.Enabled = false;
			this.rbtUngroup.Location = new System.Drawing.Point( 3, 27 );
			this.rbtUngroup.Name = "rbtUngroup";
			this.rbtUngroup.Size = new System.Drawing.Size( 66, 17 );
			this.rbtUngroup.TabIndex = 3;
			this.rbtUngroup.Text = "Ungroup";
			this.rbtUngroup.UseVisualStyleBackColor = true;
			this.rbtUngroup.Click += new System.EventHandler( this.rbtUngroup_Click );
			// 
			// rbtGroup
			// 
			this.rbtGroup.AutoSize = true;
			this.rbtGroup.Checked = true;
			this.rbtGroup.Location = new System.Drawing.Point( 3, 3 );
			this.rbtGroup.Name = "rbtGroup";
			this.rbtGroup.Size = new System.Drawing.Size( 132, 17 );
			this.rbtGroup.TabIndex = 2;
			this.rbtGroup.TabStop = true;
			this.rbtGroup.Text = "Create XLS and Group";
			this.rbtGroup.UseVisualStyleBackColor = true;
			this.rbtGroup.Click += new System.EventHandler( this.rbtGroup_CheckedChanged );
			// 
			// Grouping
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.rbtUngroup );
			this.Controls.Add( this.rbtGroup );
			this.Name = "Grouping";
			this.Size = new System.Drawing.Size( 391, 160 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rbtUngroup;
		private System.Windows.Forms.RadioButton rbtGroup;

		#endregion
	}
}
