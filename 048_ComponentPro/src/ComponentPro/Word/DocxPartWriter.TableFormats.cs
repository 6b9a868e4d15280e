/*
 * Writes the table parts of a WordprocessingML part through c_VGR. For rows, cells and paragraphs
 * in cells it writes the cnfStyle marker. For each cell it writes the tcPr block with width,
 * spans, merges, borders, shading, margins, text direction, fit and alignment. The three c_HD0
 * overloads look up the owning table's style and test its conditional style keys against the
 * element's row or cell position and the table's Apply switches, then join the twelve resulting
 * flags into one digit string. WriteCellProperties calls the cell overload first inside tcPr and
 * then WriteCellWidth. It may call itself once more for a tcPrChange block, and the shared c_SNY
 * flag tells both it and WriteCellWidth to read the previous format. Smaller helpers write padding
 * margins and on/off character elements, and copy missing character properties from one format to
 * another.
 */
using System;
using System.Resources;

using System.Drawing;


using System.Xml.Schema;
using PatternValue = ComponentPro.Word.TextureStyle;



namespace ComponentPro.Word
{
  internal partial class DocxPartWriter
  {
    /// <summary>
    /// Writes a cnfStyle element for a table row when the table's style has conditional styles and
    /// at least one first-row, last-row or horizontal band condition fits this row. Only keys A to
    /// D are checked, so every column and corner flag stays "0". A style that is found must be a
    /// c_A1A, because its ConditionalStyles is read through an as cast with no null check.
    /// </summary>
    private void c_HD0(TableRow row) 
    {    
      // The style is looked up by the owning table's StyleName. A name with no match gives null,
      // and then nothing is written.
      IStyle style = c_U7Q.Styles.FindByName(row.c_APW.StyleName);

      if(style != null && (style as c_A1A).ConditionalStyles.Count > 0)
      {
        // The row index decides every flag. For example, in a four-row table with banding on,
        // index 1 gets oddHBand, index 2 gets evenHBand, and index 3 gets neither because it is
        // the last row.
        int rowIndex = row.GetRowIndex();
        Table table = row.c_APW;
        // Each flag is kept as a "0" or "1" string so that the twelve flags can be joined straight
        // into the val attribute.
        string firstRow = "0";
        string lastRow = "0";
        string firstColumn = "0";
        string lastColumn = "0";
        string oddVBand = "0";
        string evenVBand = "0";
        string oddHBand = "0";
        string evenHBand = "0";
        string firstRowFirstColumn = "0";
        string firstRowLastColumn = "0";
        string lastRowFirstColumn = "0";
        string lastRowLastColumn = "0";

        // The loop visits each key in the style's conditional styles. Keys other than A to D fall
        // through the switch and have no effect.
        foreach(TableStyleOverrideType conditionType in (style as c_A1A).ConditionalStyles.Keys)
        {
          switch(conditionType)
          {
            case TableStyleOverrideType.A:
              // The first-row flag needs both row index 0 and the table's ApplyFirstRowFormat
              // switch.
              if(rowIndex == 0 && table.ApplyFirstRowFormat == true)
              {
                firstRow = "1";
              }
              break;
            case TableStyleOverrideType.B:
              // Index 0 is excluded, so a one-row table counts only as a first row and never also
              // as a last row.
              if(rowIndex != 0 && rowIndex == table.Rows.Count - 1 && table.ApplyLastRowFormat == true )
              {
                lastRow = "1";
              }
              break;
            case TableStyleOverrideType.C:
              // Odd bands skip the last row. Row 0 is never odd, so it is left to the first-row
              // rule.
              if(rowIndex != table.Rows.Count - 1 && (rowIndex % 2) == 1 && table.ApplyHorizontalBandingFormat == true)
              {
                oddHBand = "1";
              }
              break;
            case TableStyleOverrideType.D:
              // Even bands skip both row 0 and the last row, which leaves those rows to the
              // first-row and last-row rules.
              if(rowIndex != 0 && rowIndex != table.Rows.Count - 1 && (rowIndex % 2) == 0 && table.ApplyHorizontalBandingFormat == true)
              {
                evenHBand = "1";
              }
              break;
          }
        }


        // For example, row index 1 of a four-row table whose style has key C, with banding on,
        // gives "000000100000": only the seventh digit is set.
        string cnfValue = firstRow + lastRow + firstColumn + lastColumn + oddVBand + evenVBand + oddHBand + evenHBand + firstRowLastColumn + firstRowFirstColumn + lastRowLastColumn + lastRowFirstColumn;

        // When no flag is set, no cnfStyle element is written at all.
        if(cnfValue != "000000000000")
        {
          c_VGR.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
          // The joined digit string goes into val, and the same twelve flags are then repeated as
          // separate attributes.
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", cnfValue);

          c_VGR.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRow);

          c_VGR.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRow);

          c_VGR.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstColumn);

          c_VGR.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastColumn);

          c_VGR.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddVBand);

          c_VGR.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);

          c_VGR.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddHBand);

          c_VGR.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);

          c_VGR.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowFirstColumn);

          c_VGR.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowLastColumn);

          c_VGR.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowFirstColumn);

          c_VGR.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowLastColumn);

          c_VGR.WriteEndElement();
        }
      }
    }

    //TableCell
    private void c_HD0(TableCell cell) 
    {
      // Works like the row overload on the same table style, but checks only keys E to M, so
      // firstRow, lastRow and the horizontal band flags always stay "0" here. The column position
      // comes from GetCellIndex within the owning row's Cells. The row index is used only by the
      // corner cases.
      IStyle style = c_U7Q.Styles.FindByName(cell.OwnerRow.c_APW.StyleName);

      if(style != null && (style as c_A1A).ConditionalStyles.Count > 0)
      {
        int cellIndex = cell.GetCellIndex();
        int rowIndex = cell.OwnerRow.GetRowIndex();
        Table table = cell.OwnerRow.c_APW;

        string firstRow = "0";
        string lastRow = "0";
        string firstColumn = "0";
        string lastColumn = "0";
        string oddVBand = "0";
        string evenVBand = "0";
        string oddHBand = "0";
        string evenHBand = "0";
        string firstRowFirstColumn = "0";
        string firstRowLastColumn = "0";
        string lastRowFirstColumn = "0";
        string lastRowLastColumn = "0";

        // Keys outside E to M fall through the switch without setting anything.
        foreach(TableStyleOverrideType conditionType in (style as c_A1A).ConditionalStyles.Keys)
        {
          switch(conditionType)
          {
            case TableStyleOverrideType.E:
              // The first-column flag needs cell index 0 and the table's ApplyFirstColumnFormat
              // switch.
              if(cellIndex == 0 && table.ApplyFirstColumnFormat == true)
              {
                firstColumn = "1";
              }
              break;
            case TableStyleOverrideType.F:
              // Index 0 is excluded, so the only cell in a one-cell row counts only as a first
              // column.
              if(cellIndex != 0 && cellIndex ==  cell.OwnerRow.Cells.Count - 1 && table.ApplyLastColumnFormat == true)
              {
                lastColumn = "1";
              }
              break;
            case TableStyleOverrideType.G:
              // Odd vertical bands skip the row's last cell, and even ones skip both the first and
              // the last cell.
              if(cellIndex != cell.OwnerRow.Cells.Count - 1 && (cellIndex % 2) == 1 && table.ApplyVerticalBandingFormat == true)
              {
                oddVBand = "1";
              }
              break;
            case TableStyleOverrideType.H:
              // For example, in a row of five cells with vertical banding on, indexes 1 and 3 are
              // odd bands, index 2 is an even band, and indexes 0 and 4 get neither flag.
              if(cellIndex != 0 && cellIndex != cell.OwnerRow.Cells.Count - 1 && (cellIndex % 2) == 0 && table.ApplyVerticalBandingFormat == true)
              {
                evenVBand = "1";
              }
              break;
            case TableStyleOverrideType.J:
              // Top-right corner: row 0, the last cell of a row that has more than one cell, and
              // both the first-row and last-column switches on.
              if(rowIndex == 0 && cellIndex != 0 && cellIndex == cell.OwnerRow.Cells.Count - 1 && table.ApplyFirstRowFormat == true && table.ApplyLastColumnFormat == true)
              {
                firstRowLastColumn = "1";
              }
              break;
            case TableStyleOverrideType.K:
              // Top-left corner: row 0 and cell 0, with both the first-row and first-column
              // switches on.
              if(rowIndex == 0 && cellIndex == 0 && table.ApplyFirstRowFormat == true && table.ApplyFirstColumnFormat == true)
              {
                firstRowFirstColumn = "1";
              }
              break;
            case TableStyleOverrideType.M:
              // Bottom-right corner: the table must have more than one row and the row more than
              // one cell, and both the last-row and last-column switches must be on.
              if(rowIndex != 0 && rowIndex == table.Rows.Count - 1 && cellIndex != 0 && cellIndex == cell.OwnerRow.Cells.Count - 1 && table.ApplyLastRowFormat == true && table.ApplyLastColumnFormat == true)
              {
                lastRowLastColumn = "1";
              }
              break;
            case TableStyleOverrideType.L:
              // Bottom-left corner: the last row of a table with more than one row, cell 0, with
              // both the last-row and first-column switches on.
              if(rowIndex != 0 && rowIndex == table.Rows.Count - 1 && cellIndex == 0 && table.ApplyLastRowFormat == true && table.ApplyFirstColumnFormat == true)
              {
                lastRowFirstColumn = "1";
              }
              break;
          }
        }


        // For example, cell 0 of row 0, with keys E and K in the style and the first-row and
        // first-column switches on, gives "001000000100".
        string cnfValue = firstRow + lastRow + firstColumn + lastColumn + oddVBand + evenVBand + oddHBand + evenHBand + firstRowLastColumn + firstRowFirstColumn + lastRowLastColumn + lastRowFirstColumn;
        if(cnfValue != "000000000000")
        {
          c_VGR.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", cnfValue);

          c_VGR.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRow);

          c_VGR.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRow);

          c_VGR.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstColumn);

          c_VGR.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastColumn);

          c_VGR.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddVBand);

          c_VGR.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);

          c_VGR.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddHBand);

          c_VGR.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);

          c_VGR.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowFirstColumn);

          c_VGR.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowLastColumn);

          c_VGR.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowFirstColumn);

          c_VGR.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowLastColumn);

          c_VGR.WriteEndElement();       
        }
        else
        {
          // Here, unlike in the row overload, a result with every flag at "0" sets the c_E8Z
          // field, and no cnfStyle is written for the cell.
          c_E8Z = true;
        }
      }
    }

    //Paragraph
    private void c_HD0(Paragraph paragraph) 
    {  
      // Writes a cnfStyle for a paragraph that sits inside a table cell. OwnerBody must be a
      // TableCell, because the result of the as cast is used with no null check. The flags come
      // only from the row keys A to D, the same as in the row overload.
      TableCell cell = paragraph.OwnerBody as TableCell;     
      IStyle style = c_U7Q.Styles.FindByName(cell.OwnerRow.c_APW.StyleName);

      if(style != null && (style as c_A1A).ConditionalStyles.Count > 0)
      {
        cell.GetCellIndex();
        int rowIndex = cell.OwnerRow.GetRowIndex();
        Table table = cell.OwnerRow.c_APW;

        // The paragraph only gets a cnfStyle when HasEnabledCondition finds a column, band or corner condition
        // that the table turns on. When it does, the element is written even if every row flag
        // below stays "0".
        if(HasEnabledCondition(style, rowIndex, table) == true)
        {
          string firstRow = "0";
          string lastRow = "0";
          string firstColumn = "0";
          string lastColumn = "0";
          string oddVBand = "0";
          string evenVBand = "0";
          string oddHBand = "0";
          string evenHBand = "0";
          string firstRowFirstColumn = "0";
          string firstRowLastColumn = "0";
          string lastRowFirstColumn = "0";
          string lastRowLastColumn = "0";

          // Only the row conditions are checked here, with the same position rules as the row
          // overload, so every column and corner digit of the value is "0".
          foreach(TableStyleOverrideType conditionType in (style as c_A1A).ConditionalStyles.Keys)
          {
            switch(conditionType)
            {
              case TableStyleOverrideType.A:
                if(rowIndex == 0 && table.ApplyFirstRowFormat == true)
                {
                  firstRow = "1";
                }
                break;
              case TableStyleOverrideType.B:
                if(rowIndex != 0 && rowIndex == table.Rows.Count - 1 && table.ApplyLastRowFormat == true )
                {
                  lastRow = "1";
                }
                break;
              case TableStyleOverrideType.C:
                if(rowIndex != table.Rows.Count - 1 && (rowIndex % 2) == 1 && table.ApplyHorizontalBandingFormat == true)
                {
                  oddHBand = "1";
                }
                break;
              case TableStyleOverrideType.D:
                if(rowIndex != 0 && rowIndex != table.Rows.Count - 1 && (rowIndex % 2) == 0 && table.ApplyHorizontalBandingFormat == true)
                {
                  evenHBand = "1";
                }
                break;
            }
          }

          // For example, a paragraph in row 0 of a table whose style has keys A and E, with the
          // first-row and first-column switches on, gets "100000000000", because the first-column
          // digit is never set here.
          string cnfValue = firstRow + lastRow + firstColumn + lastColumn + oddVBand + evenVBand + oddHBand + evenHBand + firstRowLastColumn + firstRowFirstColumn + lastRowLastColumn + lastRowFirstColumn;

          c_VGR.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", cnfValue);

          c_VGR.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRow);

          c_VGR.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRow);

          c_VGR.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstColumn);

          c_VGR.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastColumn);

          c_VGR.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddVBand);

          c_VGR.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);

          c_VGR.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", oddHBand);

          c_VGR.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);

          c_VGR.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowFirstColumn);

          c_VGR.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", firstRowLastColumn);

          c_VGR.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowFirstColumn);

          c_VGR.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lastRowLastColumn);

          c_VGR.WriteEndElement();  
        }
      }
    }

    /// <summary>
    /// Returns true as soon as one of the listed keys is in the style and its table switch is on.
    /// The column and vertical band keys E, F, G and H need no position check, so they pass for any
    /// row. The corner keys K and L also require the first row, or the last row of a table with
    /// more than one row. Keys J and M and the row keys A to D are not checked, so they alone never
    /// make this method return true.
    /// </summary>
    private bool HasEnabledCondition(IStyle style, int rowIndex, Table table) 
    {
      if((style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.E) == true && table.ApplyFirstColumnFormat == true)
      {
        return true;
      }

      if((style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.F) == true && table.ApplyLastColumnFormat == true)
      {
        return true;
      }

      if((style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.G) == true && table.ApplyVerticalBandingFormat == true)
      {
        return true;
      }

      if((style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.H) == true && table.ApplyVerticalBandingFormat == true)
      {
        return true;
      }

      if(rowIndex == 0 && (style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.K) == true && table.ApplyFirstRowFormat == true && table.ApplyFirstColumnFormat == true)
      {
        return true;
      }

      if(rowIndex != 0 && rowIndex == table.Rows.Count - 1 && (style as c_A1A).ConditionalStyles.ContainsKey(TableStyleOverrideType.L) == true && table.ApplyLastRowFormat == true && table.ApplyFirstColumnFormat == true)
      {
        return true;
      }

      return false;
    }

    //CellFormat
    private void WriteCellProperties(CellFormat cellFormat)
    {      
      // Writes the tcPr block for the cell that owns cellFormat. c_NLW must be a TableCell with an
      // owning row and table, because both are used right away with no null checks. The cell's
      // cnfStyle and tcW are written before all the elements listed below.
      TableCell cell = cellFormat.c_NLW as TableCell; 

      // The table format and the row format serve only as fallbacks for shading when the cell sets
      // none of its own.
      RowFormat tableFormat = cell.OwnerRow.c_APW.TableFormat;
      RowFormat rowFormat = cell.OwnerRow.RowFormat;

      c_VGR.WriteStartElement("tcPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      c_HD0(cell);

      WriteCellWidth(cell);

      // The cell's properties in the schema's order (gridSpan, hMerge, vMerge, tcBorders, shd, noWrap, tcMar,
      // textDirection, tcFitText, vAlign).
      // Columns the row reports past this cell's index are taken off the span, clamped at 0 so the
      // span never grows. Example: GridSpan 3, CountIndentColumns gives 4 and cell index 3, so the offset is 1
      // and gridSpan is written as 2.
      int spanOffset = CountIndentColumns(cell.OwnerRow) - cell.GetCellIndex();
      if(spanOffset < 0)
      {
        spanOffset = 0;
      }

      if(cell.GridSpan > 1)
      {
        c_VGR.WriteStartElement("gridSpan", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // For example, GridSpan 2 with an offset of 0 writes val 2. A span of 1 or less writes no
        // gridSpan from this check.
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (cell.GridSpan - spanOffset).ToString());       
        c_VGR.WriteEndElement();
      }

      TableCell ownerCell = cellFormat.c_NLW as TableCell;
      // This second gridSpan is driven by GetGridSpan and applies only when the table's XmlFormat.HasContent is
      // false. It uses the same offset as the first one.
      if(ownerCell != null && ownerCell.OwnerRow != null && ownerCell.OwnerRow.c_APW != null && ownerCell.OwnerRow.c_APW.XmlFormat.HasContent == false)
      {
        int gridSpan = GetGridSpan(ownerCell);
        if(gridSpan > 1)
        {
          c_VGR.WriteStartElement("gridSpan", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (gridSpan - spanOffset).ToString());      
          c_VGR.WriteEndElement();
        }
      }

      // Start maps to "restart" and Continue to "continue". Any other value except None leaves the
      // element with no val attribute.
      if(cellFormat.HorizontalMerge != CellMerge.None)
      {
        c_VGR.WriteStartElement("hMerge", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");        
        switch(cellFormat.HorizontalMerge)
        {
          case CellMerge.Start:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "restart");     
            break;
          case CellMerge.Continue:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continue");     
            break;
        }
        c_VGR.WriteEndElement();
      }

      // Uses the same mapping as hMerge above: Start becomes "restart", Continue becomes
      // "continue", and any other value except None gets no val.
      if(cellFormat.VerticalMerge != CellMerge.None)
      {
        c_VGR.WriteStartElement("vMerge", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");      
        CellMerge verticalMerge = cellFormat.VerticalMerge;
        switch(verticalMerge)
        {
          case CellMerge.Start:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "restart");     
            break;
          case CellMerge.Continue:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continue");     
            break;
        }

        c_VGR.WriteEndElement();
      }

      // tcBorders is written for every cell, even one with no borders set, because it is opened
      // without any condition.
      c_VGR.WriteStartElement("tcBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      c_S9Z(cellFormat.Borders, 8);
      c_VGR.WriteEndElement();

      string cellShading;
      string rowShading;
      string tableShading;
      // Only one shd element is written. The levels are checked in the order cell, row, table, and
      // the first one with a back color or pattern wins; lower levels are ignored even if they are
      // set. At the cell level, the c_WUN color also counts and is written to the color attribute.
      if(cellFormat.BackColor != Color.Empty || cell.c_WUN != Color.Empty || cell.c_AWX !=  PatternValue.None)
      {
        c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        // A color whose Name is "ffffff" is written as "auto", not as a hex value. Any other
        // non-empty color goes through ColorToHex.
        if(cellFormat.BackColor.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if(cellFormat.BackColor != Color.Empty)
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(cellFormat.BackColor));
        }

        if(cell.c_WUN.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");            
        }
        else if(cell.c_WUN != Color.Empty)
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(cell.c_WUN));            
        }
                
        // The pattern value from c_X9Z is written even when only a color caused this branch to
        // run.
        cellShading = c_X9Z(cell.c_AWX);
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", cellShading);           

        c_VGR.WriteEndElement();
      }
      else if(rowFormat.BackColor != Color.Empty || rowFormat.c_AWX !=  PatternValue.None)
      {
        // Row and table shading write only fill and the pattern value, with no color attribute.
        c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if(rowFormat.BackColor.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if(rowFormat.BackColor != Color.Empty)
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(rowFormat.BackColor));
        }
      
        rowShading = c_X9Z(rowFormat.c_AWX);
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", rowShading);           

        c_VGR.WriteEndElement();
      }
      else if(tableFormat.BackColor != Color.Empty || tableFormat.c_AWX !=  PatternValue.None)
      {
        c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if(tableFormat.BackColor.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if(tableFormat.BackColor != Color.Empty)
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(tableFormat.BackColor));
        }
      
        tableShading = c_X9Z(tableFormat.c_AWX);
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", tableShading);           

        c_VGR.WriteEndElement();
      }

      // noWrap is written only to turn wrapping off. When TextWrap is true, nothing is written.
      if(cellFormat.TextWrap == false)
      {
        c_VGR.WriteStartElement("noWrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "true");     
        c_VGR.WriteEndElement();
      }

      // Cell margins are written only when the cell does not use the table's paddings.
      if(cellFormat.SamePaddingsAsTable == false)
      {
        c_VGR.WriteStartElement("tcMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WritePaddings(cellFormat.Paddings);
        c_VGR.WriteEndElement();
      }

      // Only the vertical directions write textDirection: bottom-to-top becomes btLr and
      // top-to-bottom becomes tbRl.
      if(cellFormat.TextDirection != TextDirection.Horizontal)
      {
        c_VGR.WriteStartElement("textDirection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        
        switch (cellFormat.TextDirection)
        {
          case TextDirection.Horizontal:            
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTb");                  
            break;              
          case TextDirection.VerticalBottomToTop:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "btLr");                  
            break;
          case TextDirection.VerticalTopToBottom:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRl");                  
            break;
        }              
        c_VGR.WriteEndElement();
      }

      if(cellFormat.FitText == true)
      {
        c_VGR.WriteStartElement("tcFitText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "true");         
        c_VGR.WriteEndElement();
      }

      // VerticalAlignment None writes nothing, and Middle is written as "center".
      if(cellFormat.VerticalAlignment != VerticalAlignment.None)
      {
        c_VGR.WriteStartElement("vAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");        

        switch(cellFormat.VerticalAlignment)
        {
          case VerticalAlignment.Top:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "top");     
            break;
          case VerticalAlignment.Middle:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");     
            break;
          case VerticalAlignment.Bottom:
            c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "bottom");     
            break;
        }
        c_VGR.WriteEndElement();
      }
      
      // c_SNY makes sure only one level of tcPrChange is written. While it is true, the nested
      // WriteCellProperties writes the previous format (c_PVX) and cannot start another change block. WriteCellWidth also
      // reads it to pick c_PVX over CellFormat. It must be reset afterwards or later cells would
      // be written from their previous formats.
      if(cell.c_FUY != null && c_SNY == false)
      {
        c_SNY = true;
        
        c_KD0("tcPrChange");        
        WriteCellProperties(cell.c_PVX);                
        c_VGR.WriteEndElement();
        
        c_SNY = false;
      }

      // c_JD0 runs last inside tcPr, after any tcPrChange block and just before tcPr is closed.
      c_JD0(cellFormat);

      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Returns true only when cellFormat belongs to a TableCell whose owning row's
    /// RowFormat.Borders.NoBorder is false. A format that is not owned by a TableCell, or a cell
    /// with no owning row, gives false.
    /// </summary>
    private bool IsInBorderedRow(CellFormat cellFormat)
    {
      if(cellFormat.c_NLW != null && cellFormat.c_NLW is TableCell)
      {
        TableCell cell = cellFormat.c_NLW as TableCell;

        if(cell.OwnerRow != null && cell.OwnerRow.RowFormat.Borders.NoBorder == false)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Writes the tcW element for the cell. c_SNY chooses the format: the previous format c_PVX
    /// while a tcPrChange is being written, and the current CellFormat otherwise. The first
    /// matching rule wins, in the order auto, percent, fixed width. If no rule matches, tcW is
    /// written with no attributes.
    /// </summary>
    private void WriteCellWidth(TableCell cell)
    {
      CellFormat format = null;
      if(c_SNY == true)
      {
        format = cell.c_PVX;
      }
      else
      {
        format = cell.CellFormat;
      }

      c_VGR.WriteStartElement("tcW", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      // When c_GWX is set, the width is written as auto with w "0", whatever the other width
      // values are.
      if(format.c_GWX == true)
      {
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");        
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");        
      }
      else if(cell.c_JWX != 100f)
      {
        // A c_JWX other than 100 is written as a pct width of c_JWX times 50, formatted through
        // c_EQC. For example, 40 gives 2000.
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "pct");        
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(cell.c_JWX * 50));      
      }
      else if(cell.Width != 0)
      {
        // A fixed width is written as dxa: the value times 20, rounded with Math.Round. For
        // example, a width of 72 gives 1440.
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");

        int width;
        if(c_SNY == true)
        {
          width = (int)Math.Round(cell.c_PVX.c_Q8U * 20);          
        }
        else
        {
          width = (int)Math.Round(cell.Width * 20);
        }
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", width.ToString());      
      }
      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes each cell margin side as a dxa value of the padding times 20, formatted through
    /// c_EQC, in the order top, left, bottom, right. A side is written only when its value is not
    /// negative and HasKey reports its key. For example, Top 5 with key 2 present writes top with w
    /// 100.
    /// </summary>
    private void WritePaddings(Paddings paddings)
    {  
      if(paddings.Top >= 0 && paddings.HasKey(2))
      {
        c_VGR.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(paddings.Top * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");  
        c_VGR.WriteEndElement();
      }

      if(paddings.Left >= 0 && paddings.HasKey(1))
      {
        c_VGR.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(paddings.Left * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");  
        c_VGR.WriteEndElement();
      }

      if(paddings.Bottom >= 0 && paddings.HasKey(3))
      {
        c_VGR.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(paddings.Bottom * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");  
        c_VGR.WriteEndElement();
      }

      if(paddings.Right >= 0 && paddings.HasKey(4))
      {
        c_VGR.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(paddings.Right * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");  
        c_VGR.WriteEndElement();
      }
    }




    /// <summary>
    /// Returns true when IsSet(2) holds. Otherwise it returns true when the format belongs to a
    /// document whose c_P5W is null and HasKey(0) holds. A format with no Document can pass only
    /// through the first test.
    /// </summary>
    private bool c_BF0(CharacterFormat characterFormat)
    {
      if(characterFormat.IsSet(2) == true)
      {
        return true;
      }

      if(characterFormat.Document != null && characterFormat.Document.c_P5W == null && characterFormat.HasKey(0) == true)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Writes a bare element when IsToggleOn(key) is true, and an element with val "0" when the
    /// toggle is off but c_HFZ(key) holds. In every other case nothing is written. In
    /// WordprocessingML the bare form means the property is on.
    /// </summary>
    private void WriteOnOffElement(short key, string elementName, CharacterFormat characterFormat)
    {
      bool isSet = false;
      isSet = characterFormat.IsToggleOn(key);
      if(isSet == true)
      { 
        c_VGR.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();
      }
      else if(isSet == false && characterFormat.c_HFZ(key) )
      {
        c_VGR.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
        c_VGR.WriteEndElement();
      }
    }

    /// <summary>
    /// Adds each source property whose OpcodeValue key is missing from the target. Existing target
    /// entries win, and duplicates are never added. If either property set is null, nothing
    /// changes.
    /// </summary>
    private void MergeMissingProperties(CharacterFormat target, CharacterFormat source)
    {

      // target and source themselves must not be null, because their PropertySprms are read before
      // any check.
      SprmList targetProperties = target.PropertySprms;
      SprmList sourceProperties = source.PropertySprms;
      c_Y5A property = null;

      if(sourceProperties == null || targetProperties == null)
        return;

      // The source count is read only once. New entries go into the target's c_XTY and not into
      // the source, so the loop bound stays valid.
      for(int i = 0, count = sourceProperties.Count; i < count; i++)
      {
        property = sourceProperties.c_VTY(i);

        // A null result from the target's indexer for this OpcodeValue is taken to mean the key is
        // absent, and only that case adds the property.
        if(targetProperties[property.OpcodeValue] == null)
        {
          targetProperties.c_XTY.Add(property);
        }
      }

    }
  }
}
