/*
 * Fills the first worksheet with a small brand, quarter and sales table, builds a pivot table over
 * it, then adds horizontal and vertical page breaks. The workbook is saved in the format chosen by
 * the inherited ExcelVersion value. GenerateButton_Click runs everything in a fixed order: cell
 * data, pivot cache, pivot table, row insertion, breaks, save, close, and finally AskAndOpen with
 * the saved file name. Title and Description only return fixed strings for this example.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Page_Setup
{
    public class Page_Breaks : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Page_Breaks()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        //##OnLoad
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //##GenerateButton_Click
        public override void GenerateButton_Click(object sender, System.EventArgs e)
        {
            // Create new workbook
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();

            Worksheet worksheet = workbook.Worksheets[0];

            IRange range;
            // The table is written as a header row in A1:C1 and nine data rows in A2:C10, with the
            // sales figures assigned as strings.
            range = worksheet["A1"];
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

            // The cache is built over A1:C10, so row 1 supplies the field names and rows 2 to 10
            // the records; adding data rows means widening this range as well.
            PivotCache cache = workbook.PivotCaches.Add(worksheet["A1:C10"]);
            PivotTable pivotTable = worksheet.PivotTables.Add("PivotTableForChart", worksheet["F15"], cache);
            // Field indices follow the column order of the cache range: 0 is Brand in A, 1 is
            // Quarter in B and 2 is Sales in C.
            PivotField fBrand = pivotTable.Fields[0];
            PivotField fSales = pivotTable.Fields[2];
            PivotField fQuarter = pivotTable.Fields[1];
            // Quarter and Brand both go on the row axis, and Sales becomes a summed data field
            // captioned Sum of Sales; the table itself is anchored at F15, clear of the source
            // data in A to C.
            fQuarter.Axis = PivotAxisTypes.pivRow;
            fBrand.Axis = PivotAxisTypes.pivRow;
            pivotTable.DataFields.Add(fSales, "Sum of Sales", PivotSubtotalTypes.pivSum);

            // Insert horizontal page breaks.
            worksheet.InsertRow(1);
            // The two rows are inserted at row 1 after the pivot table exists, and the breaks are
            // added only afterwards, so their addresses are used as written and are not shifted by
            // these insertions.
            worksheet.InsertRow(1);
            // Horizontal breaks are placed by the rows of A105 and A200, giving two break
            // positions down the sheet.
            worksheet.HorizontalPageBreaks.Add(worksheet.Range["A105"]);
            worksheet.HorizontalPageBreaks.Add(worksheet.Range["A200"]);

            // The vertical break is placed by the column of H100.
            worksheet.VerticalPageBreaks.Add(worksheet.Range["H100"]);

            // Save the file
            string filename = null;
            // ExcelVersion decides extension and format together: 97 gives .xls as Excel 97-2003,
            // 2007 gives .xlsx as Excel 2007, and any other value gives .xlsx as Excel 2010.
            if (ExcelVersion == 97)
            {
                filename = OutputFile + ".xls";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel97To2003);
            }
            else if (ExcelVersion == 2007)
            {
                filename = OutputFile + ".xlsx";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel2007);
            }
            else
            {
                filename = OutputFile + ".xlsx";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel2010);
            }
            // Closing follows the save, and AskAndOpen gets the full name with the extension
            // chosen above.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Adding Page Break"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to add page breaks to your document."; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is disposed only on the disposing path, and base.Dispose always runs.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        //##design

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Page_Breaks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Breaks";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
