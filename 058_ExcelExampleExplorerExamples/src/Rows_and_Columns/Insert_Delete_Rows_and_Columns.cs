/*
 * Demonstrates inserting and then deleting rows and columns on a small country, quarter and sales
 * table. With rbtInsert checked, a click builds the table in A1:C10, calls InsertRow and
 * InsertColumn, saves the workbook and remembers the path. With rbtDelete checked, a click reopens
 * that file, calls DeleteRow and DeleteColumn with the same argument pairs, and saves the result
 * under a _RowsColumnsDeleted suffix. rbtDelete starts disabled and is enabled only after an
 * insert run has saved a file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;


namespace ExcelExampleExplorer.Examples.Rows_and_Columns
{
	/// <summary>
	/// Demonstrates inserting and deleting rows and columns.
	/// </summary>
	public class Insert_Delete_Rows_and_Columns : ExampleControlBase
	{
		/// <summary>
		/// Path written by InsertRowsAndColumns after saving and opened by DeleteRowsAndColumns; it
		/// is null until the first insert run completes.
		/// </summary>
		string _savedFileName = null;

		public Insert_Delete_Rows_and_Columns()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// rbtInsert starts checked, so the first click runs the insert step.
			if ( this.rbtInsert.Checked )
			{
				InsertRowsAndColumns();
			}
			else
			{
				DeleteRowsAndColumns();
			}
		}

		private void InsertRowsAndColumns()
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

			// Called after the table is written, so the inserts act on the filled A1:C10 table;
			// DeleteRowsAndColumns later passes these same argument pairs to the delete calls.
			worksheet.InsertRow(2,8);
			worksheet.InsertColumn(2,3);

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

			// Set only after SaveAs and AskAndOpen return, so if either throws, the path and
			// rbtDelete keep their previous state.
			_savedFileName = outputFileName;
			rbtDelete.Enabled = true;
		}

		private void DeleteRowsAndColumns()
		{
			WorkbookManager manager = new WorkbookManager();
			// Reopens the inserted file from disk, so the delete step sees what the insert step
			// saved rather than a rebuilt table.
			Workbook workbook = manager.Workbooks.Open(_savedFileName);
			Worksheet worksheet = workbook.Worksheets[0];
			
			worksheet.DeleteRow(2,8);
			worksheet.DeleteColumn(2,3);


			string outputFileName = null;
			if ( ExcelVersion == 97 )
			{
				// The suffix leaves the inserted file on disk unchanged; the 2007 and fallback
				// branches call SaveAs with the path alone, unlike the insert step.
				outputFileName = OutputFile + "_RowsColumnsDeleted" + ".xls";
				workbook.SaveAs( outputFileName, ComponentPro.Excel.ExcelVersion.Excel97To2003 );
			}
			else if ( ExcelVersion == 2007 )
			{
				outputFileName = OutputFile + "_RowsColumnsDeleted" + ".xlsx";
				workbook.SaveAs(outputFileName);
			}
			else
			{
				outputFileName = OutputFile + "_RowsColumnsDeleted" + ".xlsx";
				workbook.SaveAs(outputFileName);
			}

			workbook.Close();

			AskAndOpen( outputFileName );
		}


		public override string Title 
		{
			get { return "Insert Delete Rows and Columns"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to insert and delete rows and columns.";
			}
		}

		#region Windows Form Designer generated code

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
			this.rbtDelete = new System.Windows.Forms.RadioButton();
			this.rbtInsert = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// rbtDelete
			// 
			this.rbtDelete.AutoSize = true;
			this.rbtDelete.Enabled = false;
			this.rbtDelete.Location = new System.Drawing.Point( 3, 27 );
			this.rbtDelete.Name = "rbtDelete";
			this.rbtDelete.Size = new System.Drawing.Size( 150, 17 );
			this.rbtDelete.TabIndex = 5;
			this.rbtDelete.Text = "Delete Rows and Columns";
			this.rbtDelete.UseVisualStyleBackColor = true;
			// 
			// rbtInsert
			// 
			this.rbtInsert.AutoSize = true;
			this.rbtInsert.Checked = true;
			this.rbtInsert.Location = new System.Drawing.Point( 3, 3 );
			this.rbtInsert.Name = "rbtInsert";
			this.rbtInsert.Size = new System.Drawing.Size( 145, 17 );
			this.rbtInsert.TabIndex = 4;
			this.rbtInsert.TabStop = true;
			this.rbtInsert.Text = "Insert Rows and Columns";
			this.rbtInsert.UseVisualStyleBackColor = true;
			// 
			// HTML_to_DOC
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.rbtDelete );
			this.Controls.Add( this.rbtInsert );
			this.Name = "HTML_to_DOC";
			this.Size = new System.Drawing.Size( 455, 236 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Neither radio button has an event handler wired in InitializeComponent, so unlike
		/// Grouping, the main button text does not change when the choice switches.
		/// </summary>
		private System.Windows.Forms.RadioButton rbtDelete;
		private System.Windows.Forms.RadioButton rbtInsert;
	}
}
