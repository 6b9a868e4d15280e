/*
 * Configures page setup for the first worksheet of a new workbook, covering text and picture
 * headers and footers, margins, zoom, paper size, print quality and page numbering. It then writes
 * a small brand, quarter and sales table, builds a pivot table over it and adds a merged note row
 * at the top. GenerateButton_Click does this in that order, with page setup applied before any
 * cell is written. It finishes by saving in the format chosen by the inherited ExcelVersion value,
 * closing the workbook and passing the file name to AskAndOpen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Page_Setup
{
    public class Page_Setup_Headers_and_Footers : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Page_Setup_Headers_and_Footers()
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

            // Set Page Header & Footer
            worksheet.PageSetup.CenterHeader = "&P";
            // The header and footer texts are Excel codes: &P prints the page number in the centre
            // header, &D the date in the left header, &F the file name in the centre footer and &A
            // the sheet name in the left footer.
            worksheet.PageSetup.LeftHeader = "&D";
            worksheet.PageSetup.CenterFooter = "&F";
            worksheet.PageSetup.LeftFooter = "&A";
            // Set the page setup block.
            System.Drawing.Image image = System.Drawing.Image.FromFile(System.IO.Path.Combine(Util.DataDir, "logo.gif"));
            // The picture is read from logo.gif in Util.DataDir; Image.FromFile throws if that
            // file is missing, so nothing gets saved in that case.
            worksheet.PageSetup.RightHeaderImage = image;
            // &G in the right header is the code that places the picture assigned to
            // RightHeaderImage on the line above.
            worksheet.PageSetup.RightHeader = "&G";
            // Automatic numbering is turned off so that the FirstPageNumber value takes effect.
            worksheet.PageSetup.AutoFirstPageNumber = false;
            worksheet.PageSetup.FirstPageNumber = 2;
            // All four margins receive the same value of 2.
            worksheet.PageSetup.LeftMargin = 2;
            worksheet.PageSetup.RightMargin = 2;
            worksheet.PageSetup.TopMargin = 2;
            worksheet.PageSetup.BottomMargin = 2;
            // Zoom 90 prints the sheet at 90 percent, on A4 paper, with print quality set to 200.
            worksheet.PageSetup.Zoom = 90;
            worksheet.PageSetup.PaperSize = ExcelPaperSize.PaperA4;
            worksheet.PageSetup.PrintQuality = 200;
            // This assignment replaces the 2 set above, so the first page number stored with the
            // sheet is 1.
            worksheet.PageSetup.FirstPageNumber = 1;

            IRange range;
            // A header row goes into A1:C1 and nine data rows into A2:C10, with the sales figures
            // assigned as strings.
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

            // The cache covers A1:C10, so row 1 gives the field names and rows 2 to 10 the
            // records; more data rows need a wider range here.
            PivotCache cache = workbook.PivotCaches.Add(worksheet["A1:C10"]);
            PivotTable pivotTable = worksheet.PivotTables.Add("PivotTableForChart", worksheet["F15"], cache);
            // Field indices follow the cache columns: 0 is Brand, 2 is Sales and 1 is Quarter.
            PivotField fBrand = pivotTable.Fields[0];
            PivotField fSales = pivotTable.Fields[2];
            PivotField fQuarter = pivotTable.Fields[1];
            // Quarter and Brand are both row fields, and Sales is summed into a data field
            // captioned Sum of Sales, in a table anchored at F15.
            fQuarter.Axis = PivotAxisTypes.pivRow;
            fBrand.Axis = PivotAxisTypes.pivRow;
            pivotTable.DataFields.Add(fSales, "Sum of Sales", PivotSubtotalTypes.pivSum);

            // Two rows are inserted at the top after the table and pivot table are built, which
            // frees row 1 for the note written next.
            worksheet.InsertRow(1);
            worksheet.InsertRow(1);
            worksheet["A1"].Text = "Note: Please check File->Properties for document properties and File->PageSetUp for page set up options";
            // The note is merged across ten columns, A1:J1, so its long text sits in one wide
            // cell.
            worksheet["A1:J1"].Merge();
            
            // Save the file
            string filename = null;
            // ExcelVersion sets extension and format together: 97 gives .xls as Excel 97-2003,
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
            // The save happens before Close, and AskAndOpen receives the name with the extension
            // picked above.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Adding Page Headers and Footers"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to add page headers and footers to your document."; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the disposing path disposes the container; base.Dispose runs either way.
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
            // Headers_and_Footers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Headers_and_Footers";
            this.Size = new System.Drawing.Size(455, 151);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
