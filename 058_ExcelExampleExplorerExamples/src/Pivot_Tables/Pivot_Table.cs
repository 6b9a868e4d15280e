/*
 * Creates a workbook holding a brand, quarter and sales table plus a pivot table that puts quarter
 * and brand on rows and sums sales. The workbook is saved in Excel 2007 or 2010 format.
 * GenerateButton_Click rejects the Excel 97-2003 setting with a warning before doing any work.
 * Otherwise it sets the workbook version to the format it will later save in and writes the cells.
 * It then builds the pivot cache and pivot table in that order, and ends by saving, closing and
 * handing the file name to AskAndOpen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Pivot_Tables
{
    public class Pivot_Table : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox txtFileName;
        private Label label2;
        private Button btnBrowse;
        private RadioButton rbtHtml;
        private RadioButton rbtEPub;
        private RadioButton rbtRTF;

        public Pivot_Table()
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
            // This check runs before any workbook exists, so the 97 setting yields only a warning
            // box and no output file.
            if (ExcelVersion == 97)
            {
                System.Windows.Forms.MessageBox.Show("Not available in Excel 97 to 2003", "Warning", MessageBoxButtons.OK);
                return;
            }

            // Create new workbook
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();
            // The version is chosen before content is added: 2007 selects Excel 2007, and any
            // other remaining value selects Excel 2010.
            if (ExcelVersion == 2007)
            {
                workbook.Version = ComponentPro.Excel.ExcelVersion.Excel2007;
            }
            else
            {
                workbook.Version = ComponentPro.Excel.ExcelVersion.Excel2010;
            }
            Worksheet worksheet = workbook.Worksheets[0];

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

            // The cache is built over A1:C10, so row 1 gives the field names and rows 2 to 10 the
            // records; extending the data means extending this range too.
            PivotCache cache = workbook.PivotCaches.Add(worksheet["A1:C10"]);
            // The pivot table is named PivotTableForChart and anchored at F15, to the right of and
            // below the source data.
            PivotTable pivotTable = worksheet.PivotTables.Add("PivotTableForChart", worksheet["F15"], cache);

            // Field indices follow the cache's column order: 0 is Brand, 1 is Quarter and 2 is
            // Sales.
            PivotField fBrand = pivotTable.Fields[0];
            PivotField fSales = pivotTable.Fields[2];
            PivotField fQuarter = pivotTable.Fields[1];
            // Both Quarter and Brand become row fields, and Sales is added as a summed data field
            // captioned Sum of Sales.
            fQuarter.Axis = PivotAxisTypes.pivRow;
            fBrand.Axis = PivotAxisTypes.pivRow;
            pivotTable.DataFields.Add(fSales, "Sum of Sales", PivotSubtotalTypes.pivSum);

            //save the file
            string filename = null;
            // The branches pair extension and format: 97 gives .xls as Excel 97-2003, 2007 gives
            // .xlsx as Excel 2007, and any other value gives .xlsx as Excel 2010, matching the
            // Version set above.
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
            // Close follows the save, and AskAndOpen is handed the name with its extension.
            workbook.Close();
            AskAndOpen(filename);
        }
        //##Title
        public override string Title
        {
            get { return "Create Pivot Table"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to create a pivot table."; }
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
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.rbtHtml = new System.Windows.Forms.RadioButton();
            this.rbtEPub = new System.Windows.Forms.RadioButton();
            this.rbtRTF = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // Pivot_Chart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Pivot_Chart";
            this.Size = new System.Drawing.Size(455, 151);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
