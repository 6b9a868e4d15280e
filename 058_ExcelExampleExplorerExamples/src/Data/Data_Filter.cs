/*
 * Builds a new one-sheet workbook holding a small product and total table in A1:B7, with a count
 * formula beside it and filter dropdowns over the table. It then saves the workbook in the format
 * picked by ExcelVersion and passes the saved path to AskAndOpen. All the work happens inside
 * GenerateButton_Click, and the class keeps no state between clicks apart from the designer's
 * components field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;
using ComponentPro.Excel.Drawing;



namespace ExcelExampleExplorer.Examples.Data
{
	/// <summary>
	/// Demonstrates adding data filter dropdowns.
	/// </summary>
	public class Data_Filter : ExampleControlBase
	{
		public Data_Filter()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			WorkbookManager manager = new WorkbookManager();
			Workbook workbook = manager.Workbooks.Add();
			Worksheet sheet = workbook.Worksheets[0];

			// add cell values
			sheet["A1"].Value = "Products";
			sheet["B1"].Value = "Total";
			sheet["A2"].Value = "Pen";
			sheet["B2"].Value = "2000";
			sheet["A3"].Value = "Book";
			sheet["B3"].Value = "1500";
			sheet["A4"].Value = "Ink";
			sheet["B4"].Value = "1500";
			sheet["A5"].Value = "Notebook";
			sheet["B5"].Value = "2000";
			sheet["A6"].Value = "Eraser";
			sheet["B6"].Value = "1000";
			sheet["A7"].Value = "Pencil";
			sheet["B7"].Value = "1500";

			sheet["D1"].Value = "Count:";
			// SUBTOTAL with function 2 counts numeric cells and skips rows hidden by a filter, so
			// the count in E1 follows whatever the dropdowns over A1:B7 leave visible.
			sheet["E1"].Formula = "=SUBTOTAL(2,B1:B7)";

			// Set auto filters.
			sheet.AutoFilters.FilterRange = sheet["A1:B7"];

			string outputFileName = null;
			// ExcelVersion picks the format: 97 gives an .xls in the 97-2003 format, 2007 gives an
			// .xlsx in the 2007 format, and any other value falls through to an .xlsx in the 2010
			// format.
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
			// The workbook is saved and closed before AskAndOpen gets the path, so what opens is
			// the file written to disk.
			workbook.Close();

			AskAndOpen( outputFileName );
		}


		public override string Title 
		{
			get { return "Creating Data Filter"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to add data filter dropdowns to your document.";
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
			this.SuspendLayout();
			// 
			// Bookmark
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Bookmark";
			this.Size = new System.Drawing.Size( 455, 89 );
			this.ResumeLayout( false );

		}

		private System.ComponentModel.IContainer components;
		#endregion
	}
}
