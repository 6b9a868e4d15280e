using System;
using System.Drawing;
using System.Windows.Forms;

using ComponentPro.Excel;
using ComponentPro.Excel.Util;

namespace ExcelExampleExplorer.Examples.Data
{
	/// <summary>
	/// Demonstrates exporting worksheet data to a grid.
	/// </summary>
	public class Exporting_Data : ExampleControlBase
	{
		public Exporting_Data()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Unlike the other panels, this one writes no file. The result is shown in dataGrid.
		/// </summary>
		public override void GenerateButton_Click( object sender, EventArgs e )
		{
			// Open the Excel file.
			WorkbookManager manager = new WorkbookManager();
			Workbook workbook = manager.Workbooks.Open( Util.DataDir + @"\Data Table.xlsx" );
			// Only A1:C10 of the first sheet is exported. Cells outside that block never reach the
			// grid.
			Worksheet sheet = workbook.Worksheets[0];

			// Export the cells as DataTable.
			System.Data.DataTable dataTable = sheet.ExportDataTable(sheet["A1:C10"], ExportDataTableOptions.None);
 
			// Bind the DataTable to the datagrid.
			dataGrid.DataSource = dataTable;
		}

		/// <summary>
		/// Replaces the button caption because this panel loads data rather than generating a file.
		/// </summary>
		public override string GenerateButtonText
		{
			get { return "Load"; }
		}

		public override string Title 
		{
			get { return "Exporting Data"; }
		}

		public override string Description
		{
			get 
			{
				return "This example demonstrates how to export data in an Excel document to a grid control.";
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
			this.dataGrid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.CaptionBackColor = System.Drawing.SystemColors.ButtonFace;
			this.dataGrid.ColumnHeadersVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Location = new System.Drawing.Point( 3, 0 );
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.RowHeadersVisible = false;
			this.dataGrid.Size = new System.Drawing.Size( 449, 254 );
			this.dataGrid.TabIndex = 26;
			// 
			// Exporting_Data
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.dataGrid );
			this.Name = "Exporting_Data";
			this.Size = new System.Drawing.Size( 597, 314 );
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout( false );

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid dataGrid;
	}
}
