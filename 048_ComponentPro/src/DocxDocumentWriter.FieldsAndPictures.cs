/*
 * Writes WordprocessingML for symbols, mail-merge fields, field marks and pictures through the
 * shared XmlWriter _writer, and records OLE content types found in embedded objects. Pictures go
 * SavePicture → SaveDrawing → SaveInlinePicture or SaveAnchoredPicture, which call c_Q5Y for
 * stored XML and then c_R5Y for the graphic. c_R5Y either reuses an image relationship or creates
 * one through c_SZY, which files the picture into per-part dictionaries (c_YOY, c_ZOY, c_APY,
 * c_BPY, or c_CPY keyed by header/footer part). Merge fields are written either as a fldSimple
 * with an instruction or as plain formatted text runs, and field marks pop c_LLY at each field
 * end. Several methods write back into the model objects as they go (mergeField.Text,
 * picture.IsBelowText, picture.c_SZW).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentWriter
{
    /// <summary>
    /// Returns the scaled width and height of the picture as a style string in points
    /// </summary>
    /// <param name="picture"></param>
    /// <returns></returns>
    private string GetPictureSizeStyle(Picture picture)
    {
        // Builds a "width:Wpt;height:Hpt" string from size times percentage scale; for Width 150
        // and WidthScale 50 the width part is 150*50/100 = 75, giving "width:75pt".
        string style = String.Empty;
        float size = picture.Width * picture.WidthScale / 100;
        // float.ToString uses the current culture, so a culture with a comma decimal separator
        // would print "7,5"; the Replace turns it into "7.5".
        style = "width:" + size.ToString().Replace(",", ".") + "pt";
        style += ";";
        size = picture.Height * picture.HeightScale / 100;
        style += "height:" + size.ToString().Replace(",", ".") + "pt";

        return style;
    }
    
    /// <summary>
    /// 从xml树中获取分析OLE application类型
    /// </summary>
    /// <param name="node"></param>
    private void c_E3Y(XmlNode node)
    {
        // Looks up an OLEObject element below node via DocxXmlHelper.FindElement and hands its
        // ProgID to the string overload; a missing element or missing ProgID attribute returns
        // without recording anything.
        XmlNode oleNode = DocxXmlHelper.FindElement(node, "OLEObject");
        if (node == null || oleNode == null)
        {
            return;
        }

        XmlAttribute progId = oleNode.Attributes["ProgID"];
        if (progId == null)
        {
            return;
        }

        this.c_E3Y(progId.Value);
    }
    
    /// <summary>
    /// Stream overload: reads forward to the first OLEObject element; when none exists
    /// ReadToFollowing leaves the reader at end of stream, and the LocalName check ends the method
    /// in that case.
    /// </summary>
    private void c_E3Y(Stream stream)
    {
        XmlReader reader = c_FXA.c_OTX(stream);
        reader.ReadToFollowing("OLEObject");
        if (reader.LocalName != "OLEObject")
        {
            return;
        }
        // GetAttribute returns null when the ProgID attribute is absent, which ends the method
        // without recording a type.
        string progId = reader.GetAttribute("ProgID");
        if (progId == null)
        {
            return;
        }
        this.c_E3Y(progId);
    }
    
    /// <summary>
    /// Maps a ProgID to a MIME content type, e.g. "Excel.Sheet.12" gives the spreadsheetml sheet
    /// type; any unlisted ProgID falls to the generic oleObject type.
    /// </summary>
    private void c_E3Y(string progId)
    {
        string contentType = null;
        switch (progId)
        {
            case "Excel.Chart.8":
            case "Excel.Sheet.8":
                contentType = "application/vnd.ms-excel";
                break;
            case "Excel.Sheet.12":
                contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                break;
            case "Excel.SheetBinaryMacroEnabled.12":
                contentType = "application/vnd.ms-excel.sheet.binary.macroEnabled.12";
                break;
            case "Excel.SheetMacroEnabled.12":
                contentType = "application/vnd.ms-excel.sheet.macroEnabled.12";
                break;
            case "PowerPoint.Show.8":
                contentType = "application/vnd.ms-powerpoint";
                break;
            case "PowerPoint.Show.12":
                contentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                break;
            case "Word.Document.8":
                contentType = "application/msword";
                break;
            case "Word.Document.12":
                contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                break;
            case "Word.DocumentMacroEnabled.12":
                contentType = "application/vnd.ms-word.document.macroEnabled.12";
                break;
            case "PowerPoint.ShowMacroEnabled.12":
                contentType = "application/vnd.ms-powerpoint.presentation.macroEnabled.12";
                break;
            case "PowerPoint.SlideMacroEnabled.12":
                contentType = "application/vnd.ms-powerpoint.slide.macroEnabled.12";
                break;
            case "PowerPoint.Slide.12":
                contentType = "application/vnd.openxmlformats-officedocument.presentationml.slide";
                break;
            default:
                contentType = "application/vnd.openxmlformats-officedocument.oleObject";
                break;
        }

        if (contentType == null)
        {
            return;
        }

        // Each content type is stored once in c_OOY, no matter how many embedded objects share it.
        if (!c_OOY.Contains(contentType))
        {
            c_OOY.Add(contentType);
        }
    }
    
    /// <summary>
    /// Special character
    /// </summary>
    /// <param name="symbol"></param>
    private void SaveSymbol(Symbol symbol)
    {
        // Writes one w:r holding the run properties followed by a w:sym element.
        _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        SaveRunProperties(symbol.CharacterFormat);
        
        _writer.WriteStartElement("sym", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The char value is "F0" followed by the uppercase hex code, so CharacterCode 65 (0x41)
        // yields "F041".
        _writer.WriteAttributeString("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                                   "F0" + Convert.ToString(symbol.CharacterCode, 16).ToUpper());
        _writer.WriteAttributeString("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                                   symbol.FontName);
        
        // _fontNames is created lazily on the first symbol and collects each symbol font name
        // once, with no duplicates.
        if (this._fontNames == null)
        {
            this._fontNames = new List<string>();
        }
        if (!this._fontNames.Contains(symbol.FontName))
        {
            this._fontNames.Add(symbol.FontName);
        }

        _writer.WriteEndElement();
        _writer.WriteEndElement();
    }

   
    /// <summary>
    /// Mail merge field
    /// </summary>
    /// <param name="mergeField"></param>
    private void SaveMergeField(MergeField mergeField)
    {
        // When c_EWW is set and Text is non-null, the field goes out as plain text runs through
        // SaveMergeFieldText instead of a fldSimple field.
        if (mergeField.c_EWW && mergeField.Text != null)
        {
            SaveMergeFieldText(mergeField);
            return;
        }

        // The instr attribute has to be written right after this start element, before any child
        // run, because XmlWriter rejects attributes once content has been written; that is why
        // SaveMergeFieldCode comes first.
        _writer.WriteStartElement("fldSimple", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        SaveMergeFieldCode(mergeField);

        // Existing text runs of the field become its displayed result; with none, a single run is
        // synthesized from Text.
        if (mergeField.TextItems.Count > 0)
        {
            for (int i = 0, count = mergeField.TextItems.Count; i < count; i++)
            {
                SaveTextRun(mergeField.TextItems[i]);
            }
        }
        else
        {
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
              SaveRunProperties(mergeField.CharacterFormat);
              
              // The placeholder is assigned to mergeField.Text on the model object itself, so an
              // empty Text stays as the guillemet form after saving.
              _writer.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
              char lq = '«';
              char rq = '»';
            // 如果merge field 值为空，则输出 «FieldName» 显示在文档中
              mergeField.Text = mergeField.Text == string.Empty ? lq + mergeField.FieldName + rq : mergeField.Text;
              _writer.WriteString(mergeField.Text);
              _writer.WriteEndElement();

              _writer.WriteEndElement();
        }

        _writer.WriteEndElement();
    }

    
    /// <summary>
    /// Builds the instruction by appending parts in a fixed order: name, then the b, f, @ and *
    /// switches (each introduced by c_JMY), then c_QFX.
    /// </summary>
    private void SaveMergeFieldCode(MergeField mergeField)
    {
        StringBuilder instruction = new StringBuilder();
        instruction.Append(" MERGEFIELD ");
        // A non-empty Prefix is joined to the name with a colon, e.g. Prefix "P" and FieldName
        // "Name" give " MERGEFIELD P:Name".
        if (mergeField.Prefix != String.Empty)
		{
			instruction.AppendFormat(mergeField.Prefix);
			instruction.Append(":");
        }

        
        instruction.Append(mergeField.FieldName);
		

        // Example: FieldName "City" with TextBefore "in " adds " " + c_JMY + "b in " after the
        // name.
        if (mergeField.TextBefore != String.Empty)
        {
            instruction.Append(" " + this.c_JMY + "b ");
            instruction.Append(mergeField.TextBefore);
        }

        if (mergeField.TextAfter != String.Empty)
        {
            instruction.Append(" " + this.c_JMY + "f ");
            instruction.Append(mergeField.TextAfter);
        }

        // Unlike the other parts, DateFormat is tested with IsNullOrEmpty, and its value is
        // wrapped on both sides by c_KMY.
        if (!String.IsNullOrEmpty(mergeField.DateFormat))
        {
            instruction.Append(" " + this.c_JMY + "@ ");
            instruction.Append(this.c_KMY + mergeField.DateFormat + this.c_KMY);
        }

        // The * switch is written for any TextFormat other than None, with its word taken from
        // c_B1X.
        if (mergeField.TextFormat != TextFormat.None)
        {
            instruction.Append(" " + this.c_JMY + "* ");
            instruction.Append(c_B1X(mergeField.TextFormat));
        }

        instruction.Append(mergeField.c_QFX);
        
        _writer.WriteAttributeString("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                                   instruction.ToString());
    }
    
    /// <summary>
    /// Returns the switch word for a text format, e.g. Titlecase gives "Caps"; any value not listed
    /// returns an empty string.
    /// </summary>
    private string c_B1X(TextFormat textFormat)
    {
        string switchName = "";
        switch (textFormat)
        {
            case TextFormat.Uppercase:
                switchName = "Upper";
                break;
            case TextFormat.Lowercase:
                switchName = "Lower";
                break;
            case TextFormat.Titlecase:
                switchName = "Caps";
                break;
            case TextFormat.FirstCapital:
                switchName = "FirstCap";
                break;
        }
        return switchName;
    }

    
    /// <summary>
    /// Mail merge field in the form of plain text
    /// </summary>
    /// <param name="mergeField"></param>
    private void SaveMergeFieldText(MergeField mergeField)
    {
        // Empty or null Text writes nothing at all, not even TextBefore or TextAfter.
        if (string.IsNullOrEmpty(mergeField.Text))
        {
            return;
        }
        // All parts go into one w:r as separate w:t elements; xml:space="preserve" keeps leading
        // and trailing spaces of the before and after text.
        _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        SaveRunProperties(mergeField.CharacterFormat);
        
        if (!string.IsNullOrEmpty(mergeField.TextBefore))
        {
            _writer.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");

            _writer.WriteString(mergeField.TextBefore);
            _writer.WriteEndElement();
        }

        // Any parse or format failure is swallowed by the empty catch, so the unformatted Text is
        // written unchanged.
        try
        {
            // The number format wins over the date format. Commas become dots before parsing, so
            // "1,5" parses as 1.5 and "1,234.5" fails; commas grouping thousands in a number with
            // no dot, as in "1,000", are read as thousands separators.
            if (mergeField.NumberFormat != string.Empty)
            {
					// Example: "1,000" has no dot and matches the thousands pattern, so it is kept
					// and the invariant parse reads it as 1000, since double.Parse allows
					// thousands separators by default; "2,5" does not match and becomes "2.5".
					string numberText = mergeField.Text;
					if (numberText.IndexOf('.') >= 0 || !System.Text.RegularExpressions.Regex.IsMatch(numberText, @"^[-+]?\d{1,3}(,\d{3})+$"))
						numberText = numberText.Replace(",", ".");
                double number = double.Parse(numberText, CultureInfo.InvariantCulture);
						// The .NET percent format multiplies by 100, so dividing first keeps the
						// digits: Text "25" with format "0%" becomes 0.25 and prints "25%".
						if(mergeField.NumberFormat.Contains("%"))
						{						
						number = number / 100;
						}
                string formatted = number.ToString(mergeField.NumberFormat, CultureInfo.InvariantCulture);

                // The formatted value is stored back into mergeField.Text, so the model keeps the
                // formatted form after saving.
                mergeField.Text = formatted;
            }
            else if (mergeField.DateFormat != string.Empty)
            {
                // Parsing and output both use the current culture, so the same text can read as a
                // different date under other regional settings.
                DateTime date = DateTime.Parse(mergeField.Text);

                string formattedDate = date.ToString(mergeField.DateFormat, DateTimeFormatInfo.CurrentInfo);

                mergeField.Text = formattedDate;
            }
        }
        catch
        {
        }

        // The value text is written in every case, formatted or not.
        _writer.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
        _writer.WriteString(mergeField.Text);
        _writer.WriteEndElement();

        if (!string.IsNullOrEmpty(mergeField.TextAfter))
        {
            _writer.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");

            _writer.WriteString(mergeField.TextAfter);
            _writer.WriteEndElement();
        }
        _writer.WriteEndElement();
    }

    
    /// <summary>
    /// Field mark
    /// </summary>
    /// <param name="fieldMark"></param>
    private void SaveFieldMark(FieldMark fieldMark)
    {
        // word的域跟openxml的域定义不同，这里排除掉用openXml中替换符
        //word的域属性来写openXml的域
        WordField getField = this.c_D5Y(fieldMark) as WordField;
        // c_D5Y maps the mark to its field; marks with no field, or whose field type is not in
        // this list, get a w:fldChar, while the listed field types get no separate or end
        // character here.
        if (getField == null || (getField != null && (getField.FieldType != FieldType.FieldCompare &&
            getField.FieldType != FieldType.FieldDatabase &&
            getField.FieldType != FieldType.FieldMergeRec &&
            getField.FieldType != FieldType.FieldMergeSeq &&
            getField.FieldType != FieldType.FieldNext &&
            getField.FieldType != FieldType.FieldNextIf &&
            getField.FieldType != FieldType.FieldSkipIf &&
            getField.FieldType != FieldType.FieldShape &&
            getField.FieldType != FieldType.FieldHyperlink &&
            getField.FieldType != FieldType.FieldFileName &&
            getField.FieldType != FieldType.FieldIncludePicture)))
        {
            _writer.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("w", "fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Only FieldSeparator maps to "separate"; every other mark type is written as "end".
            string charType = fieldMark.Type == FieldMarkType.FieldSeparator ? "separate" : "end";
            _writer.WriteAttributeString("w", "fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                                       charType);
            _writer.WriteEndElement();
            _writer.WriteEndElement();



            // For a text form field the displayed result is written right after the separate
            // character, so it lands between separate and end.
            if (getField != null && getField.FieldType == FieldType.FieldFormTextInput)
            {
                if (fieldMark.Type == FieldMarkType.FieldSeparator)
                {
                    TextFormField formField = getField as TextFormField;
                    if (formField != null)
                    {
                        SaveTextFormFieldResult(formField);
                    }
                }
            }
        }

        // c_LLY is popped at each field end, including for field types that wrote no fldChar; a
        // null or empty stack is left alone.
        if (fieldMark.Type == FieldMarkType.FieldEnd)
        {
            if (c_LLY != null && c_LLY.Count > 0)
            {
                c_LLY.Pop();
            }
        }
    }

    
    /// <summary>
    /// Returns true for a hyperlink field found through c_D5Y; any other field is passed on to
    /// c_F5Y with the field itself, and an item with no field gives false.
    /// </summary>
    private bool c_F5Y(ParagraphItem item)
    {
        WordField field = this.c_D5Y(item) as WordField;
        if (field != null)
        {
            if (field.FieldType == FieldType.FieldHyperlink)//代表这是个超链接
            {
                return true;
            }
            else
            {
                return c_F5Y(field);
            }
        }
        return false;
    }
    
    /// <summary>
    /// Picture
    /// </summary>
    /// <param name="picture"></param>
    private void SavePicture(Picture picture)
    {
        // A picture already marked as processed writes nothing.
        if (picture.IsProcessed)
        {
            return;
        }

        bool isPictureBullet = IsPictureBullet(picture);

        // Picture bullets and pictures with zero or negative width or height produce no run.
        if (!isPictureBullet && picture.Width > 0 && picture.Height > 0)
        {
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            SaveRunProperties(picture.c_BWW);

            // c_YYW selects VML output; otherwise a DrawingML w:drawing is written.
            if (picture.c_YYW)
            {
                SaveVmlPicture(picture);
            }
            else
            {
                SaveDrawing(picture);
            }

            _writer.WriteEndElement();
        }
    }
    
    /// <summary>
    /// A picture counts as a bullet when any item of its paragraph is a bookmark start named
    /// "_PictureBullets"; where the picture sits in the paragraph is not checked.
    /// </summary>
    private bool IsPictureBullet(Picture picture)
    {
        foreach (ParagraphItem item in picture.OwnerParagraph.Items)
        {
            BookmarkStart bookmark = item as BookmarkStart;
            if (bookmark != null)
            {
                if (bookmark.Name == "_PictureBullets")
                {
                    return true;
                }
            }
        }
        return false;
    }

    
    private void SaveDrawing(Picture picture)
    {
        // Without ImageBytes not even the empty w:drawing element is written.
        if (picture.ImageBytes == null) { return; }
        _writer.WriteStartElement("drawing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // IsBelowText is set here, before SaveAnchoredPicture reads it for behindDoc, so Behind
        // wrapping always yields behindDoc="1".
        if (picture.TextWrappingStyle == TextWrappingStyle.Behind)
        {
            picture.IsBelowText = true;
        }
        // Every wrapping style except Inline, Behind included, takes the anchored path.
        if (picture.TextWrappingStyle != TextWrappingStyle.Inline)
        {
            SaveAnchoredPicture(picture);
        }
        else
        {
            SaveInlinePicture(picture);
        }
        _writer.WriteEndElement();
    }
    
    private void SaveInlinePicture(Picture picture)
    {
        int pxToEmusUnit;
        // The size unit is 12689 when c_VYW is set, else 16910 or 12689 by c_XYW; the same value
        // is passed to c_R5Y so wp:extent and a:ext agree.
        if (picture.c_VYW)
        {
            //1磅=12700EMU
            pxToEmusUnit = 12689;
        }
        else
        {
            //EMU比率
            pxToEmusUnit = picture.c_XYW ? 16910 : 12689;
        }

        _writer.WriteStartElement("inline", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        _writer.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        // 设置大小 磅 * px转换比率

        int pixelCount = (int) Math.Round(picture.Width*picture.WidthScale/100f*pxToEmusUnit);
        // Example: Width 100 and WidthScale 50 with unit 12689 give round(100*50/100*12689) =
        // 634450.
        _writer.WriteAttributeString("cx", pixelCount.ToString());
        pixelCount = (int) Math.Round(picture.Height*picture.HeightScale/100f*pxToEmusUnit);
        _writer.WriteAttributeString("cy", pixelCount.ToString());

        _writer.WriteEndElement();
        // Order inside wp:inline: extent, then the stored XML from c_Q5Y, then docPr and graphic
        // from c_R5Y.
        c_Q5Y(picture);
        c_R5Y(picture, pxToEmusUnit);
        _writer.WriteEndElement();
    }

    
    /// <summary>
    /// Writes wp:anchor: fixed attributes first (all distances 0, simple positioning off, overlap
    /// allowed), then position, extent, stored XML, the wrap element and the graphic, in that
    /// order.
    /// </summary>
    private void SaveAnchoredPicture(Picture picture)
    {
        int pxToEmusUnit;
        if (picture.c_VYW)
        {
            //1磅=12700EMU
            pxToEmusUnit = 12689;
        }
        else
        {
            //EMU比率
            pxToEmusUnit = picture.c_XYW ? 16910 : 12689;
        }

        _writer.WriteStartElement("anchor", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        _writer.WriteAttributeString("distT", "0");
        _writer.WriteAttributeString("distB", "0");
        _writer.WriteAttributeString("distL", "0");
        _writer.WriteAttributeString("distR", "0");
        _writer.WriteAttributeString("simplePos", "0");
        _writer.WriteAttributeString("relativeHeight", "0");

        // behindDoc follows IsBelowText, which SaveDrawing forces to true for Behind wrapping.
        int flag = picture.IsBelowText ? 1 : 0;
        _writer.WriteAttributeString("behindDoc", flag.ToString());
        _writer.WriteAttributeString("locked", "0");
        // layoutInCell is "1" only when c_SDX is set.
        if (picture.c_SDX)
        {
            _writer.WriteAttributeString("layoutInCell", "1");
        }
        else
        {
            _writer.WriteAttributeString("layoutInCell", "0");
        }
        _writer.WriteAttributeString("allowOverlap", "1");


        //设置位置
        _writer.WriteStartElement("simplePos", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        _writer.WriteAttributeString("x", "0");
        _writer.WriteAttributeString("y", "0");
        _writer.WriteEndElement();

        _writer.WriteStartElement("positionH", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        // relativeFrom is the lowercased enum name of the horizontal origin.
        _writer.WriteAttributeString("relativeFrom", picture.HorizontalOrigin.ToString().ToLower());
        // Position offsets use their own unit, 16891 or 12700 by c_XYW, not the size unit; 12700
        // is the EMU count per point, so HorizontalPosition 10 with c_XYW false gives posOffset
        // 127000.
        int realPxToEmusUnit = picture.c_XYW ? 16891 : 12700;

        // An explicit alignment wins over the numeric offset, and only None writes posOffset; an
        // alignment such as Center is written as its lowercased name, "center".
        if (picture.HorizontalAlignment == WordHorizontalAlignment.None)
        {
            _writer.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            int pixelCount = (int) Math.Round(picture.HorizontalPosition*realPxToEmusUnit);
            _writer.WriteString(pixelCount.ToString());
            _writer.WriteEndElement();
        }
        else
        {
            _writer.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            string wrapStyle = picture.HorizontalAlignment.ToString().ToLower();
            _writer.WriteString(wrapStyle);
            _writer.WriteEndElement();
        }


        _writer.WriteEndElement();

        _writer.WriteStartElement("positionV", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        _writer.WriteAttributeString("relativeFrom", picture.VerticalOrigin.ToString().ToLower());
        // Vertical position follows the same rule and uses the same offset unit as the horizontal
        // one.
        if (picture.VerticalAlignment == WordVerticalAlignment.None)
        {
            _writer.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            int pixelCount = (int) Math.Round(picture.VerticalPosition*realPxToEmusUnit);
            _writer.WriteString(pixelCount.ToString());
            _writer.WriteEndElement();
        }
        else
        {
            _writer.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            string wrapStyle = picture.VerticalAlignment.ToString().ToLower();
            _writer.WriteString(wrapStyle);
            _writer.WriteEndElement();
        }

        _writer.WriteEndElement();

        //图片大小
        _writer.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        // 设置大小
        int getPixelCount = (int) Math.Round(picture.Width*picture.WidthScale/100f*pxToEmusUnit);
        // The extent uses the size unit with the same formula as the inline case.
        _writer.WriteAttributeString("cx", getPixelCount.ToString());
        getPixelCount = (int) Math.Round(picture.Height*picture.HeightScale/100f*pxToEmusUnit);
        _writer.WriteAttributeString("cy", getPixelCount.ToString());
        _writer.WriteEndElement();
        c_Q5Y(picture);
        // Square, Tight and Through all become wrapSquare with the side from GetWrapSide;
        // TopAndBottom has its own element; every other style, such as Behind, becomes wrapNone.
        switch (picture.TextWrappingStyle)
        {
            case TextWrappingStyle.Square:
            case TextWrappingStyle.Tight:
            case TextWrappingStyle.Through:
                _writer.WriteStartElement("wrapSquare",
                                        "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                _writer.WriteAttributeString("wrapText", GetWrapSide(picture.TextWrappingType));
                _writer.WriteEndElement();
                break;
            case TextWrappingStyle.TopAndBottom:
                _writer.WriteStartElement("wrapTopAndBottom",
                                        "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                _writer.WriteEndElement();
                break;
            default:
                _writer.WriteStartElement("wrapNone", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                _writer.WriteEndElement();
                break;
        }
        c_R5Y(picture, pxToEmusUnit);
        _writer.WriteEndElement();
    }

    
    /// <summary>
    /// Copies stored XML into the output: c_W5Y nodes are used when present, otherwise each stream
    /// in c_B8X is read through c_OTX and copied; with both empty nothing is written.
    /// </summary>
    private void c_Q5Y(Picture picture)
    {
        if (picture.c_W5Y.Count > 0)
        {
            foreach (XmlNode node in picture.c_W5Y)
            {
                node.WriteTo(_writer);
            }
        }
        else if (picture.c_B8X.Count > 0)
        {
            foreach (Stream stream in picture.c_B8X)
            {
                XmlReader reader = c_OTX(stream);
                // WriteNode with false does not copy default attributes from the reader.
                _writer.WriteNode(reader, false);
            }
        }
    }

    
    /// <summary>
    /// Writes wp:docPr and the a:graphic picture for one image, first choosing its relationship id
    /// and drawing id.
    /// </summary>
    private void c_R5Y(Picture picture, int emuPerUnit)
    {
        // exist image 
        bool exist = false;
        string relID = String.Empty;
        // Keys are copied to an array so the loop can index c_YOY by position.
        string[] keys = new string[c_YOY.Count];
        c_YOY.Keys.CopyTo(keys, 0);
        // Reuse is only tried outside headers and footers: the first picture in c_YOY for which
        // c_YRG returns true lends its relationship id and c_SZW, so matching images share one
        // relationship.
        if (!(this.c_CYY(picture) is HeaderFooter))
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (picture.c_YRG(c_YOY[keys[i]]))
                {
                    picture.c_SZW = c_YOY[keys[i]].c_SZW;
                    exist = true;
                    relID = keys[i];
                    break;
                }
            }
        }

        // Otherwise a new relationship is made by c_SZY and a fresh c_SZW taken from c_T3Y; header
        // and footer pictures always take this path.
        if (!exist)
        {
            relID = c_SZY(picture, false, null);
            picture.c_SZW = c_T3Y();
        }

        _writer.WriteStartElement("wp", "docPr", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        // The docPr id is the c_SZW value chosen above; name is left empty.
        _writer.WriteAttributeString("id", picture.c_SZW.ToString());
        _writer.WriteAttributeString("name", "");

        // 锚文字
        if (picture.AlternativeText != null)
        {
            // descr is written only for non-null alternative text; an empty string still writes an
            // empty attribute.
            _writer.WriteAttributeString("descr", picture.AlternativeText);
        }

        // The hyperlink, if any, is written as a child of docPr, so it must come before docPr's
        // end element.
        SavePictureHyperlink(picture);

        _writer.WriteEndElement();

        _writer.WriteStartElement("a", "graphic", "http://schemas.openxmlformats.org/drawingml/2006/main");

        _writer.WriteStartElement("a", "graphicData", "http://schemas.openxmlformats.org/drawingml/2006/main");

        _writer.WriteAttributeString("uri", "http://schemas.openxmlformats.org/drawingml/2006/picture");

        _writer.WriteStartElement("pic", "pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");

        _writer.WriteStartElement("pic", "nvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");

        _writer.WriteStartElement("pic", "cNvPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
        //id
        _writer.WriteAttributeString("id", "0");
        //image name
        _writer.WriteAttributeString("name", "");
        //image description
        _writer.WriteAttributeString("descr", "");
        // cNvPr id, name and descr are fixed values, independent of the picture.
        _writer.WriteEndElement();

        _writer.WriteStartElement("pic", "cNvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");

        _writer.WriteStartElement("a", "picLocks", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteAttributeString("noChangeAspect", "1");
        _writer.WriteAttributeString("noChangeArrowheads", "1");
        _writer.WriteEndElement();

        _writer.WriteEndElement();

        _writer.WriteEndElement();

        _writer.WriteStartElement("pic", "blipFill", "http://schemas.openxmlformats.org/drawingml/2006/picture");

        _writer.WriteStartElement("a", "blip", "http://schemas.openxmlformats.org/drawingml/2006/main");
        // r:embed carries the relationship id chosen above, linking the blip to the image.
        _writer.WriteAttributeString("r", "embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships",
                                   relID);
        _writer.WriteEndElement();

        _writer.WriteStartElement("a", "stretch", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteStartElement("a", "fillRect", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteEndElement();
        _writer.WriteEndElement();

        _writer.WriteEndElement();

        _writer.WriteStartElement("pic", "spPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
        _writer.WriteAttributeString("bwMode", "auto");

        _writer.WriteStartElement("a", "xfrm", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteStartElement("a", "off", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteAttributeString("x", "0");
        _writer.WriteAttributeString("y", "0");
        _writer.WriteEndElement();

        _writer.WriteStartElement("a", "ext", "http://schemas.openxmlformats.org/drawingml/2006/main");
        // ext uses the caller's size unit, so it matches the extent written before.
        int pixelCount = (int) Math.Round(picture.Width*picture.WidthScale/100f*emuPerUnit);
        _writer.WriteAttributeString("cx", pixelCount.ToString());
        pixelCount = (int) Math.Round(picture.Height*picture.HeightScale/100f*emuPerUnit);
        _writer.WriteAttributeString("cy", pixelCount.ToString());
        _writer.WriteEndElement();

        _writer.WriteEndElement();

        _writer.WriteStartElement("a", "prstGeom", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteAttributeString("prst", "rect");
        _writer.WriteStartElement("a", "avLst", "http://schemas.openxmlformats.org/drawingml/2006/main");
        _writer.WriteEndElement();
        _writer.WriteEndElement();

        // Closes spPr, pic, graphicData and graphic, in that order.
        _writer.WriteEndElement();
        _writer.WriteEndElement();
        _writer.WriteEndElement();
        _writer.WriteEndElement();
    }

    
    /// <summary>
    /// Checks the sibling exactly two places before the picture; if it is a hyperlink field, writes
    /// a:hlinkClick with the target from SaveHyperlinkTarget, and any other field type writes
    /// nothing.
    /// </summary>
    private void SavePictureHyperlink(Picture picture)
    {
        //word的png图片在openxml中的超链接是支持的
        //取前2节点判定是否超链接域
        //WordField所有域只保存了Begin Separate End段，所以只有2个节点
        INode preNode = picture;
        // Fewer than two previous siblings leave preNode null and nothing is written.
        for (int i = 0; i < 2; i++)
        {
            preNode = preNode.PreviousSibling;
            if (preNode == null)
            {
                break;
            }
        }
        if (preNode != null)
        {
            if (preNode is WordField)
            {
                WordField preField = preNode as WordField;
                if (preField.FieldType != FieldType.FieldHyperlink)
                {
                    return;
                }

                _writer.WriteStartElement("hlinkClick", "http://schemas.openxmlformats.org/drawingml/2006/main");
                // The a namespace is declared explicitly on hlinkClick.
                _writer.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
                SaveHyperlinkTarget(preField);
                _writer.WriteEndElement();
            }
        }
    }

    
    /// <summary>
    /// Allocates a new relationship id and records the picture under it in the dictionary of the
    /// part that owns the picture or OLE object.
    /// </summary>
    private string c_SZY(Picture picture, bool isOleObject, OleObject oleObject)
    {
        string id = NextRelationshipId();

        INode ownerNode = null;
        if (!isOleObject)
        {
            // Pictures find their owner through c_B6Y, OLE objects through GetOleObjectOwner.
            ownerNode = c_B6Y(picture);
        }
        else
        {
            ownerNode = GetOleObjectOwner(oleObject);
        }

        c_TQY(picture);

        // A header/footer owner, or an owner whose own Owner is a header/footer, goes into the
        // per-part c_CPY table through c_X1Y.
        if (ownerNode is HeaderFooter)
        {
            c_X1Y(id, ownerNode as HeaderFooter, picture);
        }
        else if (ownerNode.Owner != null && ownerNode.Owner is HeaderFooter)
        {
            HeaderFooter hfpart = ownerNode.Owner as HeaderFooter;
            c_X1Y(id, hfpart, picture);
        }
        else
        {
            // Main-body owners go to c_YOY, footnotes to c_ZOY, other footnote types to c_APY and
            // comments to c_BPY; an owner of any other type is recorded nowhere, but the id is
            // still returned.
            if (ownerNode is Section || ownerNode is TextBox || ownerNode is TableRow ||
                ownerNode is Paragraph)
            {
                // Dictionary.Add throws on a duplicate key, so every id from NextRelationshipId
                // must be new to these tables.
                this.c_YOY.Add(id, picture);
            }
            if (ownerNode is Footnote)
            {
                if (((Footnote) ownerNode).FootnoteType == FootnoteType.Footnote)
                {
                    this.c_ZOY.Add(id, picture);
                }
                else
                {
                    this.c_APY.Add(id, picture);
                }
            }
            if (ownerNode is Comment)
            {
                this.c_BPY.Add(id, picture);
            }
        }
        return id;
    }

    
    /// <summary>
    /// Searches _headerFooterParts by reference for the keys holding headerFooter and adds the
    /// picture under relationId to c_CPY for each such key, creating the inner dictionary the first
    /// time; an unregistered header/footer records nothing.
    /// </summary>
    private void c_X1Y(string relationId, HeaderFooter headerFooter, Picture picture)
    {
        this.c_TQY(picture);
        string pack = string.Empty;
        foreach (HeaderFooterType hfType in this._headerFooterParts.Keys)
        {
            Dictionary<string, HeaderFooter> list = this._headerFooterParts[hfType];
            foreach (string key in list.Keys)
            {
                if (object.ReferenceEquals(list[key], headerFooter))
                {
                    pack = key;
                    Dictionary<string, Picture> shapesList = null;
                    if (this.c_CPY.ContainsKey(pack))
                    {
                        shapesList = this.c_CPY[pack];
                        shapesList.Add(relationId, picture);
                    }
                    else
                    {
                        shapesList = new Dictionary<string, Picture>();
                        shapesList.Add(relationId, picture);
                        this.c_CPY.Add(pack, shapesList);
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// Same reference search as c_X1Y but returns the first matching key, or null when the
    /// header/footer is not registered.
    /// </summary>
    private string FindHeaderFooterKey(HeaderFooter headerFooter)
    {
        foreach (HeaderFooterType hfType in this._headerFooterParts.Keys)
        {
            Dictionary<string, HeaderFooter> list = this._headerFooterParts[hfType];
            foreach (string key in list.Keys)
            {
                if (object.ReferenceEquals(list[key], headerFooter))
                {
                    return key;
                }
            }
        }
        return null;
    }

    
    /// <summary>
    /// Walks up from the picture's paragraph, or its OLE object's paragraph, to the body; inside a
    /// table cell the body comes from the row's c_APW.OwnerBody. If the body sits in a text box
    /// anchored in a paragraph, that paragraph's body is tested for a header/footer instead. A
    /// header/footer found this way is returned, otherwise the body's owner.
    /// </summary>
    private INode c_B6Y(Picture picture)
    {
        Paragraph pg = picture.OwnerParagraph;
        if (picture.Owner is OleObject)
        {
            pg = (picture.Owner as OleObject).OwnerParagraph;
        }
        TableCell cell = pg.Owner as TableCell;
        Node hf = pg.Owner.Owner;
        HeaderFooter head_Foot;
        INode body;
        if (cell != null)
        {
            body = cell.OwnerRow.c_APW.OwnerBody;
        }
        else
        {
            body = pg.Owner;
        }
        hf = body.Owner;
        if (hf is TextBox && (hf as TextBox).OwnerParagraph != null)
        {
            head_Foot = (hf as TextBox).OwnerParagraph.OwnerBody as HeaderFooter;
        }
        else
        {
            head_Foot = body as HeaderFooter;
        }
        if (head_Foot != null)
        {
            return head_Foot;
        }
        return hf;
    }

    
    /// <summary>
    /// Same owner search as c_B6Y, starting from the OLE object's own paragraph.
    /// </summary>
    private INode GetOleObjectOwner(OleObject oleObject)
    {
        Paragraph pg = oleObject.OwnerParagraph;
        TableCell cell = pg.Owner as TableCell;
        Node hf = pg.Owner.Owner;
        HeaderFooter head_Foot;
        INode body;
        if (cell != null)
        {
            body = cell.OwnerRow.c_APW.OwnerBody;
        }
        else
        {
            body = oleObject.OwnerParagraph.Owner;
        }
        hf = body.Owner;
        if (hf is TextBox && (hf as TextBox).OwnerParagraph != null)
        {
            head_Foot = (hf as TextBox).OwnerParagraph.OwnerBody as HeaderFooter;
        }
        else
        {
            head_Foot = body as HeaderFooter;
        }
        if (head_Foot != null)
        {
            return head_Foot;
        }
        return hf;
    }
}
}
