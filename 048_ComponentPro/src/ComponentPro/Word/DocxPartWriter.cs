/*
 * Writes the conditional parts of a table style as WordprocessingML markup through the writer held
 * in c_VGR. WriteStyle opens one tblStylePr element for an override kind and names it with
 * GetType. It then hands the paragraph, character, table, row and cell formats to their own
 * writers, and every writer except the paragraph one opens and closes its own wrapper element.
 * Inside each writer, properties come out in a fixed order, and most are written only when the
 * format's IsSet reports the matching numeric key, so unset properties leave no markup. Each
 * method closes every element it opens, so the writer is back at the depth it had on entry.
 */
using System.Drawing;
using System.Collections.Generic;

namespace ComponentPro.Word
{
  internal partial class DocxPartWriter
  {
    #region Styles

    /// <summary>
    /// Emits one tblStylePr element for the given override kind. Each sub-format is skipped when
    /// its c_LVX flag is true. The fixed sequence here (pPr, rPr, tblPr, trPr, tcPr) sets the order
    /// of the child elements in the output, so reordering these blocks reorders the markup.
    /// </summary>
    private void WriteStyle(TableStyleOverrideType p_Type, ConditionalTableStyle p_Style)
    {
      c_VGR.WriteStartElement("w", "tblStylePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      //Write type.
      c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetType(p_Type));

      //Write paragraph format.
      if (!p_Style.c_VCY.c_LVX)
      {
        // Only the paragraph wrapper is opened in this method, and WriteParagraphFormat fills in
        // its children. The character, table, row and cell writers below open and close their own
        // wrappers, so they must not be wrapped here as well.
        c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WriteParagraphFormat(p_Style.c_VCY, null);
        c_VGR.WriteEndElement();
      }

      //Write character format.
      if (!p_Style.CharacterFormat.c_LVX)
      {
        WriteCharacterFormat(p_Style.CharacterFormat);
      }

      //Write table format.
      if (!p_Style.c_LCY.c_LVX)
      {
        WriteTableFormat(p_Style.c_LCY);
      }

      //Write row format.
      if (!p_Style.c_OCY.c_LVX)
      {
        WriteRowFormat(p_Style.c_OCY);
      }

      //Write cell format.
      if (!p_Style.c_QCY.c_LVX)
      {
        WriteCellFormat(p_Style.c_QCY);
      }

      // Closes tblStylePr. Every branch above has already closed whatever it opened, so this end
      // pairs with the start element at the top of the method.
      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Maps the variant kind to the schema's type token. Any TableStyleOverrideType value not listed here falls
    /// through and yields an empty string, which the caller writes as the type attribute unchanged.
    /// </summary>
    private string GetType(TableStyleOverrideType p_Type)
    {
      string type = "";

      switch (p_Type)
      {
        case TableStyleOverrideType.A:
          {
            type = "firstRow";
          }
          break;
        case TableStyleOverrideType.B:
          {
            type = "lastRow";
          }
          break;
        case TableStyleOverrideType.C:
          {
            type = "band1Horz";
          }
          break;
        case TableStyleOverrideType.D:
          {
            type = "band2Horz";
          }
          break;
        case TableStyleOverrideType.E:
          {
            type = "firstCol";
          }
          break;
        case TableStyleOverrideType.F:
          {
            type = "lastCol";
          }
          break;
        case TableStyleOverrideType.G:
          {
            type = "band1Vert";
          }
          break;
        case TableStyleOverrideType.H:
          {
            type = "band2Vert";
          }
          break;
        case TableStyleOverrideType.J:
          {
            type = "neCell";
          }
          break;
        case TableStyleOverrideType.K:
          {
            type = "nwCell";
          }
          break;
        case TableStyleOverrideType.M:
          {
            type = "seCell";
          }
          break;
        case TableStyleOverrideType.L:
          {
            type = "swCell";
          }
          break;
      }

      return type;
    }

    /// <summary>
    /// Writes tblPr for a table-style table format. The row and column band sizes need both the
    /// c_NLW type test and their own key. Borders and margins also need their c_LVX flag to be
    /// false, and the other children depend only on their keys. Shading is always called and checks
    /// its own keys, so tblPr is written even when no child qualifies.
    /// </summary>
    private void WriteTableFormat(TableStyleTableFormat p_Pr)
    {
      c_VGR.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      //Write row band size.
      if (p_Pr.c_NLW is c_A1A && p_Pr.IsSet(5))
      {
        c_VGR.WriteStartElement("tblStyleRowBandSize", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.c_BDY.ToString());
        c_VGR.WriteEndElement();
      }

      //Write column band size.
      if (p_Pr.c_NLW is c_A1A && p_Pr.IsSet(4))
      {
        c_VGR.WriteStartElement("tblStyleColBandSize", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.c_DDY.ToString());
        c_VGR.WriteEndElement();
      }

      //Write alignment.
      if (p_Pr.IsSet(9))
      {
        c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Right and Center map to their own tokens, and every other alignment value, including
        // unlisted ones, is written as left.
        switch (p_Pr.c_PZW)
        {
          case ComponentPro.Word.RowAlignment.Right:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
            }
            break;
          case ComponentPro.Word.RowAlignment.Center:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
            }
            break;
          default:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
            }
            break;
        }
        c_VGR.WriteEndElement();
      }

      //Write cell space.
      if (p_Pr.IsSet(6))
      {
        c_VGR.WriteStartElement("tblCellSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The spacing is multiplied by 20 before GetTwips formats it. For example, a spacing of
        // 1.5 passes 30 to GetTwips. The row format uses the same step.
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.c_EDY * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
        c_VGR.WriteEndElement();
      }

      //Write left indentation.
      if (p_Pr.IsSet(7))
      {
        c_VGR.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Math.Round uses its default round-half-to-even rule here. For example, 7.23 times 20 is
        // 144.6, which becomes 145, while an exact half such as 0.125 times 20 (2.5) becomes 2.
        int val = (int)System.Math.Round(p_Pr.c_FDY * 20);
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", val.ToString());
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
        c_VGR.WriteEndElement();
      }

      //Write borders.
      if (!p_Pr.c_N4X.c_LVX && p_Pr.IsSet(1))
      {
        c_VGR.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WriteBorders(p_Pr.c_N4X, 8);
        c_VGR.WriteEndElement();
      }

      //Write cell margins.
      if (!p_Pr.c_GDY.c_LVX && p_Pr.IsSet(3))
      {
        c_VGR.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WriteCellMargin(p_Pr.c_GDY);
        c_VGR.WriteEndElement();
      }

      //Write shading
      WriteShading(p_Pr);

      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes trPr for a row format. The wrapper is written even when none of the flags or keys
    /// below produce a child.
    /// </summary>
    private void WriteRowFormat(TableStyleRowFormat p_Pr)
    {
      c_VGR.WriteStartElement("trPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      // Write row hidden.
      if (p_Pr.c_KDY)
      {
        // The row flags c_KDY and c_MDY each add an empty marker element when true, and no key
        // check is involved.
        c_VGR.WriteStartElement("hidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();
      }

      //Write row header.
      if (p_Pr.c_MDY)
      {
        c_VGR.WriteStartElement("tblHeader", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();
      }

      //Write row splitting between pages.
      if (!p_Pr.c_LDY)
      {
        // The test is inverted: cantSplit is written when c_LDY is false, so a true c_LDY leaves
        // the element out.
        c_VGR.WriteStartElement("cantSplit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();
      }

      //Write cell space.
      if (p_Pr.IsSet(1))
      {
        // Key 1 is the row format's own cell-spacing key, while the table format uses key 6 for
        // the same element. Key numbers are therefore specific to each format class and cannot be
        // copied between them.
        c_VGR.WriteStartElement("tblCellSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.c_EDY * 20));
        c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
        c_VGR.WriteEndElement();
      }

      //Write row alignment.
      if (p_Pr.IsSet(5))
      {
        c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // As in the table format, anything but Right or Center becomes left.
        switch (p_Pr.c_PZW)
        {
          case ComponentPro.Word.RowAlignment.Right:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
            }
            break;
          case ComponentPro.Word.RowAlignment.Center:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
            }
            break;
          default:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
            }
            break;
        }
        c_VGR.WriteEndElement();
      }

      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes tcPr with its children in this order: borders, shading, noWrap, margins, then vAlign.
    /// The wrapper itself is always written.
    /// </summary>
    private void WriteCellFormat(TableStyleCellFormat p_Pr)
    {
      c_VGR.WriteStartElement("tcPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      //Write borders.
      if (!p_Pr.c_N4X.c_LVX && p_Pr.IsSet(1))
      {
        c_VGR.WriteStartElement("tcBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WriteBorders(p_Pr.c_N4X, 8);
        c_VGR.WriteEndElement();
      }

      //Write shading
      WriteShading(p_Pr);

      //Write word wrap.
      if (!p_Pr.c_NDY)
      {
        // noWrap is written when c_NDY is false, which is the inverse of the flag.
        c_VGR.WriteStartElement("noWrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();
      }

      //Write cell margins.
      if (!p_Pr.c_GDY.c_LVX && p_Pr.IsSet(3))
      {
        c_VGR.WriteStartElement("tcMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        WriteCellMargin(p_Pr.c_GDY);
        c_VGR.WriteEndElement();
      }

      //Write vertical alignment.
      if (p_Pr.c_QZW != default(VerticalAlignment))
      {
        // The whole element is skipped when the alignment equals the enum's default value. Top,
        // Middle and Bottom map to top, center and bottom, and Middle is the one whose token
        // differs from its member name.
        c_VGR.WriteStartElement("vAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        switch (p_Pr.c_QZW)
        {
          case VerticalAlignment.Top:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "top");
            }
            break;
          case VerticalAlignment.Middle:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
            }
            break;
          case VerticalAlignment.Bottom:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "bottom");
            }
            break;
        }
        c_VGR.WriteEndElement();
      }

      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Shading is written when any of keys 10, 11 or 12 is set. A color whose Name is exactly
    /// "ffffff" becomes auto, Color.Empty gets no attribute at all, and any other color goes
    /// through GetColor. The fill from c_AAL follows the same three cases.
    /// </summary>
    private void WriteShading(TableStyleTableFormat p_Pr)
    {
      if (p_Pr.IsSet(10) || p_Pr.IsSet(11) || p_Pr.IsSet(12))
      {
        c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The pattern comes from c_AWX through GetStyle and is written as w:val whichever of the
        // three keys triggered the element.
        string style = GetStyle(p_Pr.c_AWX);
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style);

        if (p_Pr.c_WUN.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if (p_Pr.c_WUN != Color.Empty)
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Pr.c_WUN));
        }

        if (p_Pr.c_AAL.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if (p_Pr.c_AAL != Color.Empty)
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Pr.c_AAL));
        }
        c_VGR.WriteEndElement();
      }
    }

    /// <summary>
    /// Uses the same logic as the table overload but checks keys 6, 7 and 8, because the cell
    /// format numbers its properties differently.
    /// </summary>
    private void WriteShading(TableStyleCellFormat p_Pr)
    {
      if (p_Pr.IsSet(6) || p_Pr.IsSet(7) || p_Pr.IsSet(8))
      {
        c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        string style = GetStyle(p_Pr.c_AWX);
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style);

        if (p_Pr.c_WUN.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if (p_Pr.c_WUN != Color.Empty)
        {
          c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Pr.c_WUN));
        }

        if (p_Pr.c_AAL.Name == "ffffff")
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else if (p_Pr.c_AAL != Color.Empty)
        {
          c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Pr.c_AAL));
        }
        c_VGR.WriteEndElement();
      }
    }
    /// <summary>
    /// Write character format of a table style.
    /// </summary>
    private void WriteCharacterFormat(CharacterFormat p_Pr)
    {
      // The rPr wrapper is always written, even when none of the checks below add a child.
      c_VGR.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      // The properties in the schema's order (rStyle, rFonts, b, bCs, i, iCs, caps, smallCaps, strike, dstrike,
      // outline, shadow, emboss, imprint, noProof, vanish, color, spacing, position, sz, szCs, highlight, u, bdr,
      // shd, vertAlign, rtl, cs, lang).
      //Write character style id if a character style is set.
      if (p_Pr.CharStyleName != null && p_Pr.CharStyleName.Length != 0)
      {
        // Reverse lookup: if the name appears as a value in c_U7Q.NameMap, the first key found
        // with that value is written instead, and otherwise the name itself is used. If several
        // keys share that value, the one chosen depends on the dictionary's enumeration order.
        string className = p_Pr.CharStyleName;
        Dictionary<string, string> charStyleMap = c_U7Q.NameMap;
        if (charStyleMap.ContainsValue(p_Pr.CharStyleName))
        {
          foreach (string keyClassName in charStyleMap.Keys)
          {
            if (charStyleMap[keyClassName] == p_Pr.CharStyleName)
            {
              {
                className = keyClassName;
              }
              break;
            }
          }
        }
        c_VGR.WriteStartElement("rStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Spaces are stripped from the result. For example, a name "My Char" that is not found in
        // the map is written as "MyChar".
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", className.Replace(" ", string.Empty));
        c_VGR.WriteEndElement();
      }

      // CharacterHasFont decides whether rFonts appears. All four attributes are then written
      // together, with the cs slot taking FontName.
      if (CharacterHasFont(p_Pr))
      {
        c_VGR.WriteStartElement("rFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("ascii", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.c_E1W);
        c_VGR.WriteAttributeString("hAnsi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.c_E5W);
        c_VGR.WriteAttributeString("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.c_C5W);
        c_VGR.WriteAttributeString("cs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", p_Pr.FontName);
        c_VGR.WriteEndElement();
      }

      // Each on/off property is guarded by its own key, so an unset property writes nothing.
      // WriteOnOffProperty receives the same key so it can read the matching value.
      if (p_Pr.IsSet(4))
      {
        WriteOnOffProperty(4, "b", p_Pr);
      }

      if (p_Pr.IsSet(59))
      {
        WriteOnOffProperty(59, "bCs", p_Pr);
      }

      if (p_Pr.IsSet(5))
      {
        WriteOnOffProperty(5, "i", p_Pr);
      }

      if (p_Pr.IsSet(60))
      {
        WriteOnOffProperty(60, "iCs", p_Pr);
      }

      if (p_Pr.IsSet(54))
      {
        WriteOnOffProperty(54, "caps", p_Pr);
      }

      if (p_Pr.IsSet(55))
      {
        WriteOnOffProperty(55, "smallCaps", p_Pr);
      }

      if (p_Pr.IsSet(6))
      {
        WriteOnOffProperty(6, "strike", p_Pr);
      }

      // dstrike also requires DoubleStrike to be true. The other on/off properties depend on their
      // key alone.
      if (p_Pr.IsSet(14) && p_Pr.DoubleStrike)
      {
        WriteOnOffProperty(14, "dstrike", p_Pr);
      }

      if (p_Pr.IsSet(71))
      {
        WriteOnOffProperty(71, "outline", p_Pr);
      }

      if (p_Pr.IsSet(50))
      {
        WriteOnOffProperty(50, "shadow", p_Pr);
      }

      if (p_Pr.IsSet(51))
      {
        WriteOnOffProperty(51, "emboss", p_Pr);
      }

      if (p_Pr.IsSet(52))
      {
        WriteOnOffProperty(52, "imprint", p_Pr);
      }

      if (p_Pr.IsSet(79))
      {
        WriteOnOffProperty(79, "noProof", p_Pr);
      }

      if (p_Pr.IsSet(53))
      {
        WriteOnOffProperty(53, "vanish", p_Pr);
      }

      // Either key 1 or key 89 triggers the color element, and a TextColor equal to Color.Empty is
      // written as auto.
      if (p_Pr.IsSet(1) || p_Pr.IsSet(89))
      {
        c_VGR.WriteStartElement("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (p_Pr.TextColor == Color.Empty)
        {
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
        }
        else
        {
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Pr.TextColor));
        }
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(18))
      {
        c_VGR.WriteStartElement("spacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // CharacterSpacing is multiplied by 20 before GetTwips. For example, 0.5 passes 10.
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.CharacterSpacing * 20));
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(17))
      {
        c_VGR.WriteStartElement("position", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The value is written in half-points. For example, a position of 3 becomes 6.
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.Position * 2));
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(3))
      {
        c_VGR.WriteStartElement("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The font size is doubled before GetTwips. For example, 11 passes 22 and 10.5 passes 21.
        // szCs below does the same with FontSizeBidi.
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.FontSize * 2));
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(62))
      {
        c_VGR.WriteStartElement("szCs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTwips(p_Pr.FontSizeBidi * 2));
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(63) && p_Pr.HighlightColor != Color.Empty)
      {
        // Highlight needs key 63 and a non-empty color. Among those colors, only known colors or
        // exactly this one ARGB value reach GetWordColor, and any other color writes no highlight
        // element at all.
        bool isStandardColor = ((p_Pr.HighlightColor.IsKnownColor
                || p_Pr.HighlightColor == Color.FromArgb(0x0, 0x80, 0x80, 0x80)));
        if (isStandardColor)
        {
          c_VGR.WriteStartElement("highlight", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
          c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetWordColor(p_Pr.HighlightColor));
          c_VGR.WriteEndElement();
        }
      }

      if (p_Pr.IsSet(7))
      {
        WriteCharacterUnderline(p_Pr.UnderlineStyle);
      }

      //Write border.
      WriteWordBorder(p_Pr.Border);

      // Shading is written when any of keys 9, 100, 80 or 101 is set. The CharacterFormat overload
      // it calls has no check of its own, so this condition is its only gate.
      if (p_Pr.IsSet(9) || p_Pr.IsSet(100) || p_Pr.IsSet(80) || (p_Pr.IsSet(101)))
      {
        WriteShading(p_Pr);
      }

      if (p_Pr.IsSet(10))
      {
        c_VGR.WriteStartElement("vertAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Any value other than SubScript or SuperScript, including unlisted values, is written as
        // baseline.
        switch (p_Pr.SubSuperScript)
        {
          case ComponentPro.Word.SubSuperScript.SubScript:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "subscript");
            }
            break;
          case ComponentPro.Word.SubSuperScript.SuperScript:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "superscript");
            }
            break;
          default:
            {
              c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "baseline");
            }
            break;
        }
        c_VGR.WriteEndElement();
      }

      if (p_Pr.IsSet(58))
      {
        WriteOnOffProperty(58, "rtl", p_Pr);
      }

      // This uses HasKey rather than IsSet, unlike the other on/off properties, so the cs element
      // is written whenever key 99 is present.
      if (p_Pr.HasKey(99))
      {
        WriteOnOffProperty(99, "cs", p_Pr);
      }

      if (p_Pr.IsSet(73) || p_Pr.IsSet(74))
      {
        // WriteLocale is reached only when key 73 or key 74 is set, so the lang element it writes
        // carries at least one attribute.
        WriteLocale(p_Pr);
      }

      // Insertion-author markup is written only when c_ZEY is true. WriteDelAuthor below runs
      // unconditionally and makes its own choice.
      if (p_Pr.c_ZEY)
      {
        WriteInsertAuthor(p_Pr);
      }

      WriteDelAuthor(p_Pr);

      // Closes rPr. Every child element above has been closed by then, so this end pairs with the
      // start element at the top of the method.
      c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Unlike the table and cell overloads, this one always writes both color and fill, using auto
    /// for Color.Empty. It takes the fill from TextBackgroundColor and does no key check of its
    /// own.
    /// </summary>
    private void WriteShading(CharacterFormat p_Format)
    {
      c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      string style = GetStyle(p_Format.c_AWX);
      c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style);

      if (p_Format.c_WUN != Color.Empty)
      {
        c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Format.c_WUN));
      }
      else
      {
        c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
      }

      if (p_Format.TextBackgroundColor != Color.Empty)
      {
        c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColor(p_Format.TextBackgroundColor));
      }
      else
      {
        c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
      }
      c_VGR.WriteEndElement();
    }

    private void WriteLocale(CharacterFormat p_Format)
    {
      c_VGR.WriteStartElement("lang", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

      if (p_Format.IsSet(73))
      {
        // The cast value's text has its underscores turned into hyphens, so a value named en_US
        // would be written as en-US. The eastAsia attribute below is built the same way from
        // LocaleIdFarEast.
        string localeVal = ((c_TDB)p_Format.LocaleIdASCII).ToString().Replace('_', '-');
        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", localeVal);
      }

      if (p_Format.IsSet(74))
      {
        string val = ((c_TDB)p_Format.LocaleIdFarEast).ToString().Replace('_', '-');
        c_VGR.WriteAttributeString("w", "eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", val);
      }

      c_VGR.WriteEndElement();
    }

    #endregion
  }
}
