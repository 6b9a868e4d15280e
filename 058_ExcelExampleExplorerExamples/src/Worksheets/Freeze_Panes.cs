/*
 * Fills A1:C10 on the first sheet with a car brand, quarter and sales table, then builds a pivot
 * table from that range that sums sales by quarter and brand. It freezes the header row and saves
 * the workbook in the format chosen by ExcelVersion. The cells must be written before the pivot
 * cache is created from A1:C10, and the pivot fields are then taken by position from that table.
 * The saved path goes to AskAndOpen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Worksheets
{	
	public class Freeze_Panes : ExampleControlBase
	{
		private System.ComponentModel.IContainer components = null;

		public Freeze_Panes()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void GenerateButton_Click(object sender, System.EventArgs e)
		{
			WorkbookManager manager = new WorkbookManager();

			Workbook workbook = manager.Workbooks.Add();
			
			Worksheet worksheet = workbook.Worksheets[0];
			// range is rebound to a new cell before each write, so each Value assignment lands in
			// the cell named just above it; the result is a header in row 1 and nine data rows
			// from A2 to C10.
			ComponentPro.Excel.IRange range = worksheet["A1"];
			range.Value = "Brand";
			range = worksheet["B1"];
			range.Value = "Quarter";
			range = worksheet["C1"];
			range.Value = "Sales";
			range = worksheet["A2"];
			range.Value = "Audi";
			range = worksheet["A3"];
			range.Value = "Audi";
			range = worksheet["A4"];
			range.Value = "BMW";
			range = worksheet["A5"];
			range.Value = "BMW";
			range = worksheet["A6"];
			range.Value = "BMW";
			range = worksheet["A7"];
			range.Value = "BMW";
			range = worksheet["A8"];
			range.Value = "Nissan";
			range = worksheet["A9"];
			range.Value = "Nissan";
			range = worksheet["A10"];
			range.Value = "Nissan";
			range = worksheet["B2"];
			range.Value = "Qtr3";
			range = worksheet["B3"];
			range.Value = "Qtr4";
			range = worksheet["B4"];
			range.Value = "Qtr3";
			range = worksheet["B5"];
			range.Value = "Qtr4";
			range = worksheet["B6"];
			range.Value = "Qtr3";
			range = worksheet["B7"];
			range.Value = "Qtr4";
			range = worksheet["B8"];
			range.Value = "Qtr3";
			range = worksheet["B9"];
			range.Value = "Qtr4";
			range = worksheet["B10"];
			range.Value = "Qtr3";
			range = worksheet["C2"];
			range.Value = "2500";
			range = worksheet["C3"];
			range.Value = "1000";
			range = worksheet["C4"];
			range.Value = "1600";
			range = worksheet["C5"];
			range.Value = "1100";
			range = worksheet["C6"];
			range.Value = "2020";
			range = worksheet["C7"];
			range.Value = "3000";
			range = worksheet["C8"];
			range.Value = "3420";
			range = worksheet["C9"];
			range.Value = "2000";
			range = worksheet["C10"];
			range.Value = "3430";
			

			// The cache source includes row 1, so the headers Brand, Quarter and Sales become the
			// field names and rows 2 to 10 supply the nine records.
			PivotCache pivotCache = workbook.PivotCaches.Add(worksheet["A1:C10"]);
			// F15 lies outside A1:C10, so the pivot output does not overwrite its own source
			// cells.
			PivotTable pivotTable = worksheet.PivotTables.Add("PivotTableForChart", worksheet["F15"], pivotCache);
			
			// Field indexes follow the column order of the source range: 0 is column A (Brand), 1
			// is B (Quarter) and 2 is C (Sales).
			PivotField pivotFieldBrand = pivotTable.Fields[0];
			PivotField pivotFieldQuarter = pivotTable.Fields[1];
			PivotField pivotFieldSales = pivotTable.Fields[2];

			pivotFieldQuarter.Axis = PivotAxisTypes.Row;
			pivotFieldBrand.Axis = PivotAxisTypes.Row;

			// Sales becomes the data field, summed and shown under the caption "Sum of Sales",
			// while Quarter and Brand stay row labels.
			pivotTable.DataFields.Add(pivotFieldSales, "Sum of Sales", PivotSubtotalTypes.Sum);

			// Freezing at A2 locks the rows above row 2 and no columns, since A is the first
			// column, so the header row stays in view while the sheet scrolls.
			worksheet.Range["A2"].FreezePanes();

			string newName = null;
            // 97 gives .xls in the Excel 97 format and 2007 gives .xlsx in the 2007 format; 2010
            // or any other number reaches the final branch and is saved as .xlsx in the 2010
            // format.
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
			// The path passed here includes the extension picked by the branch above.
			AskAndOpen(newName);
		}

		public override string Title
		{
			get
			{
                return "Freeze Panes";
			}
		}

        public override string Description
        {
            get
            {
                return "This example demonstrates how to freeze panes.";
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on an explicit Dispose call and not from a
			// finalizer, where other managed objects may already be gone.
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);
		}
		#endregion
	}
}
