using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;
using ComponentPro.Excel.Drawing;


namespace ExcelExampleExplorer.Examples.Data
{
	/// <summary>
	/// Demonstrates finding and replacing text.
	/// </summary>
	public class Find_and_Replace : ExampleControlBase
	{
		public Find_and_Replace()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// Create the Excel document.
			WorkbookManager manager = new WorkbookManager();
			Workbook workbook = manager.Workbooks.Add();
			Worksheet sheet = workbook.Worksheets[0];
			
			// Add cell values.
			sheet["A1"].Value = "Product ID";
			sheet["B1"].Value = "Name";
			sheet["C1"].Value = "Qty";

			sheet["A2"].Value = "1";
			sheet["B2"].Value = "Strawberry";
			sheet["C2"].Value = "100";

			sheet["A3"].Value = "2";
			sheet["B3"].Value = "Banana";
			sheet["C3"].Value = "200";

			sheet["A4"].Value = "3";
			sheet["B4"].Value = "Blackberry";
			sheet["C4"].Value = "60";

			sheet["A5"].Value = "4";
			sheet["B5"].Value = "Watermelow";
			sheet["C5"].Value = "130";

			// Replace later turns this label into Sum:. The formula in C7 is left as written.
			sheet["B7"].Value = "Total:";
			sheet["C7"].Formula = "=SUM(C2:C5)";			

			// Find sum.
			IRange foundCell = sheet.FindFirst("=SUM(C2:C5)", FindType.Formulas);
			// Each address is written below the data after its own search. Later searches
			// therefore scan a sheet that already holds the earlier result lines.
			sheet["A10"].Value = "Cell with the input formula 'SUM(C2:C5)': " + foundCell.AddressLocal;

			// Find number.
			foundCell = sheet.FindFirst(4.0, FindType.Values);
			sheet["A11"].Value = "Cell with the input number '4': " + foundCell.AddressLocal;

			// Find string.
			foundCell = sheet.FindFirst("Banana", FindType.Text);
			sheet["A12"].Value = "Cell with the input string 'Banana': " + foundCell.AddressLocal;

			// Find string that starts with
			foundCell = sheet.FindStringStartsWith("Water", FindType.Text);
			// Among the data values, only Watermelow in B5 starts with Water.
			sheet["A13"].Value = "Cell starting with the input string 'Water': " + foundCell.AddressLocal;

			// Find string that ends with
			foundCell = sheet.FindStringEndsWith("ID", FindType.Text);
			// Product ID in A1 is the only data value ending with ID.
			sheet["A14"].Value = "Cell ending with the input string 'ID': " + foundCell.AddressLocal;

			// Replace Total in the document with Sum.
			sheet.Replace("Total:", "Sum:");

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
			get { return "Find and Replace"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to find and replace a text in your document.";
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
