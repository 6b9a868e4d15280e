/*
 * Builds a one-sheet workbook that demonstrates page setup: header and footer codes, a header
 * image, first page number, margins, zoom, paper size and print quality. It then fills A1:C10 with
 * sample sales data and builds a pivot table from it at F15, summing sales by quarter and brand.
 * Next it inserts two rows at the top for a merged note. Finally it saves the workbook under
 * OutputDir with a unique name and the extension of SaveAsFormat, and returns that path.
 */
using System.Drawing;
using ComponentPro.Excel;
using ComponentPro.Excel.PivotTables;

namespace ComponentPro.Samples
{
	class PageSetupHeadersandFootersExample : ExcelExampleBase
	{
    public PageSetupHeadersandFootersExample(string commonDataPath, string outputDir)
				: base(commonDataPath, outputDir) { }
		public PageSetupHeadersandFootersExample(string commonDataPath, string outputDir, string xmlFile)
				: base(commonDataPath, outputDir, xmlFile) { }

		public override string Execute()
		{
      var manager = new WorkbookManager();
      var workbook = manager.Workbooks.Add();
			var sheet = workbook.Worksheets[0];

      #region Center Header
      
      // These are Excel header and footer codes: &P page number, &D date, &F file name and &A
      // sheet name.
      sheet.PageSetup.CenterHeader = "&P";
      
      #endregion
      
      #region Left Header

      sheet.PageSetup.LeftHeader = "&D" ;

      #endregion

      #region Center Footer
      sheet.PageSetup.CenterFooter = "&F";
      #endregion

      #region Left Footer
      sheet.PageSetup.LeftFooter = "&A";
      #endregion

      #region Right Header image
      var headerImg = Image.FromFile(System.IO.Path.Combine(this.CommonDataPath, "logo.gif"));
      sheet.PageSetup.RightHeaderImage = headerImg;
      // &G marks where the RightHeaderImage set just above is printed; Image.FromFile throws if
      // logo.gif is missing from the data folder.
      sheet.PageSetup.RightHeader = "&G";
      #endregion

      #region AutoFirstPageNumber, FirstPageNumber
      // Turning off automatic numbering lets FirstPageNumber take effect; the later assignment of
      // 1 replaces this 2.
      sheet.PageSetup.AutoFirstPageNumber = false;
      sheet.PageSetup.FirstPageNumber = 2;
      #endregion

      #region LeftMargin / RightMargin / TopMargin / BottomMargin
      sheet.PageSetup.LeftMargin = 2.00;
      sheet.PageSetup.RightMargin = 2.00;
      sheet.PageSetup.TopMargin = 2.00;
      sheet.PageSetup.BottomMargin = 2.00;
      #endregion
      #region Zoom
      sheet.PageSetup.Zoom = 90;
      #endregion
      #region PaperSize
      sheet.PageSetup.PaperSize = ExcelPaperSize.PaperA3Sheet;
      #endregion
      #region PrintQuality
      sheet.PageSetup.PrintQuality = 200;
      #endregion

      #region FirstPageNumber
      sheet.PageSetup.FirstPageNumber = 1;
      #endregion
			IRange cell;

			// The sales figures are assigned as strings, like the labels.
			cell = sheet["A1"]; cell.Value = "Brand";
			cell = sheet["B1"]; cell.Value = "Quarter";
			cell = sheet["C1"]; cell.Value = "Sales";
			cell = sheet["A2"]; cell.Value = "Audi";
			cell = sheet["A3"]; cell.Value = "Audi";
			cell = sheet["A4"]; cell.Value = "BMW";
			cell = sheet["A5"]; cell.Value = "BMW";
			cell = sheet["A6"]; cell.Value = "BMW";
			cell = sheet["A7"]; cell.Value = "BMW";
			cell = sheet["A8"]; cell.Value = "Nissan";
			cell = sheet["A9"]; cell.Value = "Nissan";
			cell = sheet["A10"]; cell.Value = "Nissan";
			cell = sheet["B2"]; cell.Value = "Qtr3";
			cell = sheet["B3"]; cell.Value = "Qtr4";
			cell = sheet["B4"]; cell.Value = "Qtr3";
			cell = sheet["B5"]; cell.Value = "Qtr4";
			cell = sheet["B6"]; cell.Value = "Qtr3";
			cell = sheet["B7"]; cell.Value = "Qtr4";
			cell = sheet["B8"]; cell.Value = "Qtr3";
			cell = sheet["B9"]; cell.Value = "Qtr4";
			cell = sheet["B10"]; cell.Value = "Qtr3";
			cell = sheet["C2"]; cell.Value = "2500";
			cell = sheet["C3"]; cell.Value = "1000";
			cell = sheet["C4"]; cell.Value = "1600";
			cell = sheet["C5"]; cell.Value = "1100";
			cell = sheet["C6"]; cell.Value = "2020";
			cell = sheet["C7"]; cell.Value = "3000";
			cell = sheet["C8"]; cell.Value = "3420";
			cell = sheet["C9"]; cell.Value = "2000";
			cell = sheet["C10"]; cell.Value = "3430";

			// The pivot source A1:C10 covers the header row ("Brand", "Quarter", "Sales")
			// and all data rows.
			var cache = workbook.PivotCaches.Add(sheet["A1:C10"]);
			var table = sheet.PivotTables.Add("PivotTableForChart", sheet["F15"], cache);

			// Fields follow the source column order: 0 is Brand, 1 Quarter, 2 Sales.
			var pf1 = table.Fields[0];
			var pf2 = table.Fields[1];
			var pf3 = table.Fields[2];

			pf2.Axis = PivotAxisTypes.Row;
			pf1.Axis = PivotAxisTypes.Row;

			//construct data fields
			table.DataFields.Add(pf3, "Sum of Sales", PivotSubtotalTypes.Sum);

			// The rows are inserted only after the data and pivot table are built, making room at
			// the top for the note written to A1.
			sheet.InsertRow(1);
			sheet.InsertRow(1);
			sheet["A1"].Text = "Note: Please check File->Properties for document properties and File->PageSetUp for page set up options";
			sheet["A1:J1"].Merge();


			// A new GUID per run keeps earlier outputs from being overwritten; with Excel2007 the
			// name ends in "_<guid>.xlsx".
			var outputPath = OutputDir + "\\" + GetType().Name + "_" + System.Guid.NewGuid().ToString() + this.GetExtension(this.SaveAsFormat);

			workbook.SaveAs(outputPath);
			workbook.Close();

			return outputPath;
		}
	}
}
