/*
 * Builds a new workbook and attaches five hyperlinks to cells C5, C7, C9, C11 and C13 of its first
 * worksheet. The links cover a web address and a mail address (both of type Url), a file path, a
 * Unc-typed path and a cell in the same workbook. The workbook is then saved under OutputFile in
 * the format ExcelVersion selects, closed, and its path passed to AskAndOpen.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Drawing_Objects
{
    /// <summary>
    /// Summary description for Hyperlinks
    /// </summary>
    public class Hyperlinks : ExampleControlBase
    {
        #region Constructors

        public Hyperlinks()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            // Create WorkbookManager instance.
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();
            // Specify cell to insert the hyperlink.
            Worksheet sheet = workbook.Worksheets[0];
            // HyperLinks.Add takes the range the link is attached to and returns the link, whose
            // Type, Address and ScreenTip are set next. ScreenTip is the tooltip text shown when
            // the pointer rests on the cell.
            HyperLink link = sheet.HyperLinks.Add(sheet.Range["C5"]);
            link.Type = HyperLinkType.Url;
            link.Address = "http://www.productsite.example";
            link.ScreenTip = "To know more About our products go through this link";

            //Example for  Mail-to  Hyperlink
            HyperLink hyper = sheet.HyperLinks.Add(sheet.Range["C7"]);
            hyper.Type = HyperLinkType.Url;
            // A mailto address still uses HyperLinkType.Url; only the scheme in Address differs
            // from the web link above.
            hyper.Address = "mailto:test@mail.example";
            hyper.ScreenTip = "Send Mail";

            // Link file in some location
            HyperLink fileLink = sheet.HyperLinks.Add(sheet.Range["C9"]);
            fileLink.Type = HyperLinkType.File;
            fileLink.Address = @"C:\Program files";
            fileLink.ScreenTip = "File path";
            // Sets the text shown in C9. The two links above leave TextToDisplay unset.
            fileLink.TextToDisplay = "Hyperlink for files using File as type";

            // Link file in some location
            HyperLink uncLink = sheet.HyperLinks.Add(sheet.Range["C11"]);
            // Uses Unc as the type with a local drive path, like the File link above. The two
            // links differ only in Type, tip and display text.
            uncLink.Type = HyperLinkType.Unc;
            uncLink.Address = @"C:\Documents and Settings";
            uncLink.ScreenTip = "Click here for files";
            uncLink.TextToDisplay = "Hyperlink for files using Unc as type";

            // Link to the cell in the worksheet
            HyperLink link3 = sheet.HyperLinks.Add(sheet.Range["C13"]);
            link3.Type = HyperLinkType.Document;
            // Document links take a SheetName!Cell address, so the target is resolved by sheet
            // name. If the sheet is renamed, this string must change to match.
            link3.Address = "Sheet1!A15";
            link3.ScreenTip = "Click here";
            link3.TextToDisplay = "Hyperlink to cell A15";

            String returnFile = null;
            // Chooses the extension and SaveAs format together: 97 gives .xls with 97-2003, 2007
            // gives .xlsx with 2007, and any other value gives .xlsx with 2010.
            if (ExcelVersion == 97)
            {
                returnFile = OutputFile + ".xls";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version97To2003);
            }
            else if (ExcelVersion == 2007)
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2007);
            }
            else
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2010);
            }
            // Closes the workbook only after the chosen SaveAs has written the file.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

		/// <summary>
		/// Title and Description return fixed strings with no state behind them.
		/// </summary>
		public override string Title
		{
			get { return "Creating Hyperlinks"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add hyperlinks to your document."; }
		}

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit dispose; the components field is
            // null unless the designer adds components.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs unconditionally, so the base control's cleanup always happens.
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Hyperlinks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
