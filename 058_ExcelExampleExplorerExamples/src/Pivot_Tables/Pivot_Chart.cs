/*
 * Builds a pivot table over a small sport, quarter and sales table and adds a column-type pivot
 * chart fed by that pivot table, then saves the workbook. GenerateButton_Click first rejects the
 * Excel 97-2003 setting with a warning and returns without creating anything. Otherwise it sets
 * the workbook version to match the save format and writes the data. It then creates the cache,
 * pivot table and chart in that order, and finally saves, closes and passes the file name to
 * AskAndOpen. The chart has to be created after the pivot table, since that table is assigned as
 * its PivotSource.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Pivot_Tables
{
    public class Pivot_Chart : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox txtFileName;
        private Label label2;
        private Button btnBrowse;
        private RadioButton rbtHtml;
        private RadioButton rbtEPub;
        private RadioButton rbtRTF;

        public Pivot_Chart()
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
            // The check comes before any workbook is created, so choosing 97 produces only the
            // warning box and no file.
            if (ExcelVersion == 97)
            {
                System.Windows.Forms.MessageBox.Show("Not available in Excel 97 to 2003", "Warning", MessageBoxButtons.OK);
                return;
            }

            // Create new workbook
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();
            // The workbook version is set up front: 2007 selects Excel 2007, and any other
            // remaining value selects Excel 2010.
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
            // A header row goes into A1:C1 and seven data rows into A2:C8, with the sales values
            // assigned as strings.
            range = worksheet["A1"];
            range.Value = "Sport";
            range = worksheet["B1"];
            range.Value = "Quarter";
            range = worksheet["C1"];
            range.Value = "Sales";

            range = worksheet["A2"];
            range.Value = "Golf";
            range = worksheet["A3"];
            range.Value = "Golf";
            range = worksheet["A4"];
            range.Value = "Tennis";
            range = worksheet["A5"];
            range.Value = "Tennis";
            range = worksheet["A6"];
            range.Value = "Tennis";
            range = worksheet["A7"];
            range.Value = "Tennis";
            range = worksheet["A8"];
            range.Value = "Golf";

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

            range = worksheet["C2"];
            range.Value = "1500";
            range = worksheet["C3"];
            range.Value = "2000";
            range = worksheet["C4"];
            range.Value = "600";
            range = worksheet["C5"];
            range.Value = "1500";
            range = worksheet["C6"];
            range.Value = "4070";
            range = worksheet["C7"];
            range.Value = "5000";
            range = worksheet["C8"];
            range.Value = "6430";

            // The cache spans A1:C8, so row 1 supplies the field names and rows 2 to 8 the
            // records; more rows need a wider range here.
            PivotCache cache = workbook.PivotCaches.Add(worksheet["A1:C8"]);
            // The pivot table is anchored at E20, away from the source data in columns A to C.
            PivotTable pivotTable = worksheet.PivotTables.Add("PivotTableForChart", worksheet["E20"], cache);

            // Indices follow the source columns, so fBrand holds field 0, which is the Sport
            // column, while fQuarter holds field 1 and fSales field 2.
            PivotField fBrand = pivotTable.Fields[0];
            PivotField fSales = pivotTable.Fields[2];
            PivotField fQuarter = pivotTable.Fields[1];
            // Quarter and the Sport field both go on the row axis, and Sales becomes a summed data
            // field captioned Sum of Sales.
            fQuarter.Axis = PivotAxisTypes.pivRow;
            fBrand.Axis = PivotAxisTypes.pivRow;
            pivotTable.DataFields.Add(fSales, "Sum of Sales", PivotSubtotalTypes.pivSum);

            // Add a new chart to the workbook.
            ComponentPro.Excel.Charts.Chart chart = workbook.Charts.Add();
            // The chart is named PivotChart, bound to the pivot table built above and drawn as a
            // column chart; Activate is called once source and type are set.
            chart.Name = "PivotChart";
            chart.PivotSource = pivotTable;
            chart.PivotChartType = ChartType.Column;
            chart.Activate();

            // Save the file
            string filename = null;
            // Each branch pairs an extension with a format: 97 gives .xls as Excel 97-2003, 2007
            // gives .xlsx as Excel 2007, and any other value gives .xlsx as Excel 2010, the same
            // choice as the Version set earlier.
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
            // The workbook is closed only after SaveAs, and AskAndOpen gets the name with its
            // extension.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Create Pivot Chart"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to create a pivot chart using a pivot table as datasource."; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is released only when disposing is true, and base.Dispose is always
            // called.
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
