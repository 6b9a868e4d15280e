using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;
using ComponentPro.Excel.Drawing;


namespace ExcelExampleExplorer.Examples.Data
{
	/// <summary>
	/// Demonstrates adding formulas to cells.
	/// </summary>
	public class Formula : ExampleControlBase
	{
		public Formula()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// open an Excel file
			WorkbookManager manager = new WorkbookManager();
			// Text stored in column 3 is copied into column 4 as a formula, so each of those cells
			// must hold formula text the library can parse.
			Workbook workbook = manager.Workbooks.Open(Util.DataDir + @"\Formula.xlsx");
			Worksheet sheet = workbook.Worksheets[0];

			// The loop covers rows 19 to 152, which is 134 rows, because 153 is excluded. The
			// bounds are tied to the layout of Formula.xlsx.
			int row;

			// get values from the third column and add the formulas to the fourth column
			for (row = 19; row < 153; row++)
			{				
				//get the values
				string sSheetCell = sheet[row, 3].Value;
				//add formulas
				sheet[row, 4].Formula = sSheetCell;
			}

			string outputFileName = null;
			// 97 writes the binary .xls format and 2007 writes .xlsx. Any other value falls
			// through to the 2010 .xlsx format.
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
		}


		public override string Title
		{
			get { return "Formula"; }
		}

		public override string Description
		{
			get
			{
				return "This example demonstrates how to add formulas to cells within your document.";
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
