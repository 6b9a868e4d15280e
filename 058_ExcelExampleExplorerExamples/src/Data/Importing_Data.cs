using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;


namespace ExcelExampleExplorer.Examples.Data
{
	/// <summary>
	/// Demonstrates importing data from various sources.
	/// </summary>
	public class Importing_Data : ExampleControlBase
	{
		public Importing_Data()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Preselecting index 0 makes Array the default. With the combo left at -1, no case
			// below would match and an empty sheet would be saved.
			this.cbxDataSource.SelectedIndex = 0;
		}

		public override void GenerateButton_Click( object sender, System.EventArgs e )
		{
			// Create the Excel document.
			WorkbookManager manager = new WorkbookManager();
			Workbook workbook = manager.Workbooks.Add();
			Worksheet sheet = workbook.Worksheets[0];

			// Case numbers follow the order of cbxDataSource.Items. Reordering that list means
			// reordering these cases.
			switch ( this.cbxDataSource.SelectedIndex )
			{
				case 0:		// Array
					ImportArray(sheet);
					break;
				
				case 1:	// Array list
					ImportArrayList(sheet);
					break;

				case 2:	// Data column
					ImportDataColumn(sheet);
					break;

				case 3:	// Data table
					ImportDataTable(sheet);
					break;

				case 4:	// Data view
					ImportDataView(sheet);
					break;

				case 5:	// Object array
					ImportObjectArray(sheet);
					break;

				case 6:	// Two dimensions array
					ImportTwoDimensionArray(sheet);
					break;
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

		/// <summary>
		/// Every importer in this class starts at 2, 1, leaving A1 free for the bold title.
		/// </summary>
		private void ImportArray(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import Array";
			sheet["A1"].CellStyle.Font.Bold = true;

			// The data to be exported. 1st item is header.
			string[] array = {"Ultimate Word", "Ultimate PDF", "Ultimate Excel"};

			// Export array in vertical default layout.
			sheet.ImportArray(array, 2, 1, true);
		}

		private void ImportArrayList(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import ArrayList";
			sheet["A1"].CellStyle.Font.Bold = true;
			
			// The data to be exported. 1st item is header.
			System.Collections.ArrayList tw = new System.Collections.ArrayList();
			tw.Add("Ultimate Word");
			tw.Add("Ultimate PDF");
			// ToArray gives an object array, so the ArrayList goes through the same ImportArray
			// call as the plain arrays.
			tw.Add("Ultimate Excel");

			// Export array in vertical default layout.
			sheet.ImportArray( tw.ToArray(), 2, 1, true);
		}

		private void ImportDataColumn(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import DataColumn";
			sheet["A1"].CellStyle.Font.Bold = true;

			// The data to be exported. 1st item is header.
			System.Data.DataTable tw = new System.Data.DataTable("Products");
			// The same two-row, three-column table is built in ImportDataColumn, ImportDataTable
			// and ImportDataView.
			tw.Columns.Add("Product ID", typeof(int));
			tw.Columns.Add("Product Name", typeof(string));
			tw.Columns.Add("Units In Stock", typeof(int));

			System.Data.DataRow dr = tw.NewRow();
			dr[0] = 1;
			dr[1] = "Aniseed Syrup";
			dr[2] = 15;
			tw.Rows.Add(dr);
			dr = tw.NewRow();
			dr[0] = 2;
			dr[1] = "Boston Crab Meat";
			dr[2] = 123;
			tw.Rows.Add(dr);

			// Export array in vertical default layout.
			sheet.ImportDataColumn(tw.Columns[0], true, 2, 1);
		}

		private void ImportDataTable(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import DataTable";
			sheet["A1"].CellStyle.Font.Bold = true;

			// The data to be exported. 1st item is header.
			System.Data.DataTable tw = new System.Data.DataTable("Products");
			tw.Columns.Add("Product ID", typeof(int));
			tw.Columns.Add("Product Name", typeof(string));
			tw.Columns.Add("Units In Stock", typeof(int));

			System.Data.DataRow dr = tw.NewRow();
			dr[0] = 1;
			dr[1] = "Aniseed Syrup";
			dr[2] = 15;
			tw.Rows.Add(dr);
			dr = tw.NewRow();
			dr[0] = 2;
			dr[1] = "Boston Crab Meat";
			dr[2] = 123;
			tw.Rows.Add(dr);

			// Export array in vertical default layout.
			sheet.ImportDataTable(tw, true, 2, 1);
		}

		/// <summary>
		/// Unlike the other importers, this one writes no title into A1.
		/// </summary>
		private void ImportDataView(Worksheet sheet)
		{
			// The data to be exported. 1st item is header.
			System.Data.DataTable tw = new System.Data.DataTable("Products");
			tw.Columns.Add("Product ID", typeof(int));
			tw.Columns.Add("Product Name", typeof(string));
			tw.Columns.Add("Units In Stock", typeof(int));

			System.Data.DataRow dr = tw.NewRow();
			dr[0] = 1;
			dr[1] = "Aniseed Syrup";
			dr[2] = 15;
			tw.Rows.Add(dr);
			dr = tw.NewRow();
			dr[0] = 2;
			dr[1] = "Boston Crab Meat";
			dr[2] = 123;
			tw.Rows.Add(dr);
			
			// Export array in vertical default layout.
			sheet.ImportDataView(tw.DefaultView, true, 2, 1);
		}

		private void ImportObjectArray(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import ObjectArray";
			sheet["A1"].CellStyle.Font.Bold = true;

			// The data to be exported. 1st item is header.
			object[] array = {"Ultimate Excel", 1, 2, 4.4, 5.3F, true, true, false};

			// Export array in vertical default layout.
			sheet.ImportArray(array, 2, 1, true);
		}

		private void ImportTwoDimensionArray(Worksheet sheet)
		{
			// Add a header.
			sheet["A1"].Value = "Import TwoDimensionObjectArray";
			sheet["A1"].CellStyle.Font.Bold = true;

			// The data to be exported. 1st item is header.
			object[,] array = new object[2, 3];
			array[0, 0] = "Product ID";
			array[0, 1] = 1;
			array[0, 2] = 2;
			array[1, 0] = "Product Name";
			array[1, 1] = "Pillow";
			array[1, 2] = "Bed";

			// Export array in vertical default layout.
			sheet.ImportArray(array, 2, 1);
		}

		public override string Title 
		{
			get { return "Importing Data"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to import data from an external source to your document.";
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
			this.cbxDataSource = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cbxDataSource
			// 
			this.cbxDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxDataSource.FormattingEnabled = true;
			this.cbxDataSource.Items.AddRange( new object[] {
            "Array",
            "Array List",
            "Data Column",
            "Data Table",
            "Data View",
            "Object Array",
            "Two Dimension Array"} );
			this.cbxDataSource.Location = new System.Drawing.Point( 104, 2 );
			this.cbxDataSource.Name = "cbxDataSource";
			this.cbxDataSource.Size = new System.Drawing.Size( 121, 21 );
			this.cbxDataSource.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point( 3, 5 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 88, 13 );
			this.label1.TabIndex = 1;
			this.label1.Text = "Import Data From";
			// 
			// Importing_Data
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.cbxDataSource );
			this.Name = "Importing_Data";
			this.Size = new System.Drawing.Size( 485, 116 );
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cbxDataSource;
		private System.Windows.Forms.Label label1;
		#endregion
	}
}
