using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;

namespace ExcelExampleExplorer.Examples.Worksheets
{
	/// <summary>
	/// Demonstrates copying and moving worksheets.
	/// </summary>
	public class Copy_and_Move_Sheets : ExampleControlBase
	{
		public Copy_and_Move_Sheets()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			// Open the Excel document.
			WorkbookManager manager = new WorkbookManager();
			// The workbook must already hold at least three sheets.
			Workbook workbook = manager.Workbooks.Open(Util.DataDir + @"\Copy Move.xlsx");

			// AddCopy adds one sheet before worksheets[3] is read, so the index counts that copy.
			// With three sheets to start there are four, and index 3 is the last one.
			WorksheetCollection worksheets = workbook.Worksheets;

			// Add a copy of the 1st worksheet.
			worksheets.AddCopy( 0 );

			// Move the 4th worksheet to the 1st position.
			worksheets[3].Move( 0 );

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
			get { return "Copy and Move Sheets"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to copy and move sheets in your document.";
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
