/*
 * Builds a one-sheet workbook, attaches two custom document properties, saves it in the format
 * chosen by ExcelVersion and passes the saved path to AskAndOpen. The sheet gets a note in its
 * first cell that is merged across A1:J1. All the work happens in GenerateButton_Click, while
 * Title and Description supply the text the host shows for the example.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Worksheets
{	
	public class Adding_Custom_Document_Properties : ExampleControlBase
	{
		private System.ComponentModel.IContainer components = null;

		public Adding_Custom_Document_Properties()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager manager = new WorkbookManager();

            Workbook workbook = manager.Workbooks.Add();
            workbook.Worksheets[0]["A1"].Text = "Note: Please check File->Properties for document properties";
            // Merging A1 through J1 makes the note one cell ten columns wide; the text stays in
            // A1, the top-left cell of the merge.
            workbook.Worksheets[0]["A1:J1"].Merge();
            // Each DocumentProperty is a name and a value added to the workbook's custom property
            // collection, and SaveAs below writes them into the file.
            workbook.CustomDocumentProperties.Add(new DocumentProperty("My Author", "Joe"));
            workbook.CustomDocumentProperties.Add(new DocumentProperty("Organization", "ComponentPro"));

            string newName = null;
            // ExcelVersion 97 picks the binary .xls format and 2007 picks .xlsx in the 2007
            // format; any other number, for example 2003, falls through to the last branch and is
            // saved as .xlsx in the 2010 format.
            if (ExcelVersion == 97)
            {
                newName = OutputFile + ".xls";
                workbook.SaveAs(newName, ComponentPro.Excel.ExcelVersion.Excel97);
            }
            else if (ExcelVersion == 2007)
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
            // newName already carries the extension chosen above, so AskAndOpen receives the exact
            // path that SaveAs wrote.
            AskAndOpen(newName);
        }

        public override string Title
		{
			get
			{
                return "Adding custom document properties";
			}
		}

        public override string Description
        {
            get
            {
                return "This example demonstrates how to add custom document properties to your document.";
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, because from a
			// finalizer other managed objects may already have been collected.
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
