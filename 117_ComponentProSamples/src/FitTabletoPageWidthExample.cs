using System;
using System.IO;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Rescales the cells of every table in a document so each table fits the printable page width,
    /// or the width of the cell that holds it.
    /// </summary>
    class FitTabletoPageWidthExample : WordExampleBase
    {
        public String FileName;
        public FitTabletoPageWidthExample(string commonDataPath, string outputDir) : base(commonDataPath, outputDir) { }
        public FitTabletoPageWidthExample(string commonDataPath, string outputDir, string xmlFile) : base(commonDataPath, outputDir, xmlFile) { }
        /// <summary>
        /// Execute the example
        /// </summary>
        public override string Execute()
        {
            // Returning null tells the caller there is no output, and AskAndOpen then skips
            // opening a file.
            if (String.IsNullOrWhiteSpace(FileName))
            {
                ShowError("Please specify word file name");
                return null;
            }
            WordDocument doc = new WordDocument(FileName);

            foreach (Section currentSection in doc.Sections)
            {
                foreach (Table table in currentSection.Tables)
                {
                    CalculateAndFitTableToPageWidth(table);
                }
            }
            // Set the output path of the edited document
            String outputPath = Path.Combine(OutputDir, this.GetType().Name + "_" + Guid.NewGuid() + GetExtension(SaveAsFormat));

            // Save and close the document 
            doc.Save(outputPath, SaveAsFormat);
            doc.Close();

            return outputPath;
        }
        /// <summary>
        /// Widths are scaled by one common factor per table, so the ratio between any two cells
        /// stays the same. Example: rows of 100+100 and 150 give a grid width of 200; with 400
        /// available, the cells become 200+200 and 300.
        /// </summary>
        private static void CalculateAndFitTableToPageWidth(Table table)
        {
            // calculate table grid width
            float tableGridWidth = 0;

            foreach (TableRow row in table.Rows)
            {
                float rowGridWidth = 0;

                // row grid width is equal to the culmulation of the cell width
                foreach (TableCell cell in row.Cells)
                {
                    rowGridWidth += cell.Width;
                    // The running sum is compared after every cell, so the widest row sets the
                    // grid width. If every row is empty or has zero widths, the grid width stays
                    // 0.
                    if (rowGridWidth > tableGridWidth)
                        tableGridWidth = rowGridWidth; // use the maxmimum width among the rows
                }
            }

            // Cells with no width have nothing to scale, so the table is left as it is.
            if (tableGridWidth == 0)
                return;

            float availableWidth;
            // A nested table is sized against its containing cell, not the page, so an inner table
            // never gets wider than the cell it sits in.
            TableCell parentCell = (TableCell)table.GetAncestor(NodeType.TableCell);

            // check if table is within a cell, then calculate the avaliable width
            if (parentCell == null)
            {
                // table is not within a cell, avaliable width is based on the current page size
                Section section = (Section)table.GetAncestor(NodeType.Section);
                // Printable width is page width minus the left and right margins, for example 612
                // - (72 + 72) = 468.
                availableWidth = section.PageSetup.PageSize.Width - (section.PageSetup.Margins.Left + section.PageSetup.Margins.Right);
            }
            else
            {
                // Table is in a cell, available width is the cell width
                availableWidth = parentCell.Width;
            }

            // apply the percantage to the available width
            foreach (TableRow row in table.Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    float percentage = cell.Width / tableGridWidth;
                    cell.Width = percentage * availableWidth;
                }
            }
        }
    }
}
