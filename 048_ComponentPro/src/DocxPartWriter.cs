/*
 * Serializes pieces of a WordprocessingML package through the shared XmlWriter c_VGR. Header,
 * footer, comments and extended-properties parts are each built in a fresh MemoryStream that is
 * handed to StartPart, flushed and rewound before it is returned. Header writing can insert a VML
 * text or picture watermark and records the picture against the header's relationship key in
 * headerFooterParts and c_CPY. While the body is written, comment references and marks fill c_ATW
 * and c_KOY, so CreateCommentsStream writes only the comments collected before it is called.
 * Smaller helpers write underline values and resolve right-to-left paragraph direction through a
 * style's BaseFormat chain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxPartWriter
{
    /// <summary>
    /// Writes one empty w:u element whose w:val is the WordprocessingML name for the given style.
    /// Any value not listed in the switch, including a style meaning no underline, falls to the
    /// default branch.
    /// </summary>
    private void WriteUnderline(UnderlineStyle style)
    {
        // Only the namespace is given, so the writer takes the prefix from a declaration already
        // in scope, such as the w prefix declared on a part's root element.
        c_VGR.WriteStartElement("u", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        switch (style)
        {
            case UnderlineStyle.U_Single:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
                break;
            case UnderlineStyle.U_SingleOnWords:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "words");
                break;
            case UnderlineStyle.U_Double:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "double");
                break;
            case UnderlineStyle.U_Dotted:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dotted");
                break;
            case UnderlineStyle.U_ThickSingle:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "thick");
                break;
            case UnderlineStyle.U_DottedThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dottedHeavy");
                break;
            case UnderlineStyle.U_Dashed:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dash");
                break;
            case UnderlineStyle.U_DotDash:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dotDash");
                break;
            case UnderlineStyle.U_DotDotDash:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dotDotDash");
                break;
            case UnderlineStyle.U_Wavy:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "wave");
                break;
            case UnderlineStyle.U_DashedLong:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dashLong");
                break;
            case UnderlineStyle.U_DottedThick2:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dottedHeavy");
                break;
            case UnderlineStyle.U_DashedThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dashedHeavy");
                break;
            case UnderlineStyle.U_DashedLongThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dashLongHeavy");
                break;
            case UnderlineStyle.U_DashDotThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dashDotHeavy");
                break;
            case UnderlineStyle.U_DashDotDotThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dashDotDotHeavy");
                break;
            case UnderlineStyle.U_WavyThick:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "wavyHeavy");
                break;
            case UnderlineStyle.U_WavyDouble:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "wavyDouble");
                break;
            // An explicit "none" is written rather than leaving the element out, so the run still
            // states that it has no underline.
            default:
                c_VGR.WriteAttributeString("w", "val",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "none");
                break;
        }
        // Nothing is written between the val attribute and this call, so the element has no
        // children.
        c_VGR.WriteEndElement();//end u
    }

    /// <summary>
    /// Decides whether a paragraph is right-to-left. The first level that sets Bidi explicitly
    /// wins, in this order: the paragraph's own format, then the style's format, then each base
    /// format along the BaseFormat chain. If no level sets it, or the style is null, the result is
    /// false.
    /// </summary>
    private bool c_XDZ(ParagraphStyle style, ParagraphFormat format)
    {
        // The paragraph's own setting is tested before the null-style check, so direct formatting
        // decides the result even when there is no style.
        if (format.IsSet(ParagraphFormatProperty.Bidi))
        {
            if (!format.Bidi)
            {
                return false;
            }
            return true;
        }
        // Without a style there is neither a style format nor a BaseFormat chain to consult.
        if (style == null)
        {
            return false;
        }
        // Example: the format leaves Bidi unset and the style sets Bidi to true, so the method
        // returns true here without visiting any base formats.
        if (style != null && style.ParagraphFormat.IsSet(ParagraphFormatProperty.Bidi))
        {
            if (!style.ParagraphFormat.Bidi)
            {
                return false;
            }
            return true;
        }
        // Walks the BaseFormat chain until it ends or an entry is not a ParagraphFormat. Whichever
        // happens first ends the search with false.
        for (ParagraphFormat baseFormat = style.ParagraphFormat.BaseFormat as ParagraphFormat;
            baseFormat != null; baseFormat = baseFormat.BaseFormat as ParagraphFormat)
        {
            if (baseFormat.IsSet(ParagraphFormatProperty.Bidi))
            {
                if (!baseFormat.Bidi)
                {
                    return false;
                }
                return true;
            }
        }
        // Reached when the chain runs out without any level setting Bidi.
        return false;
    }

    /// <summary>
    /// Builds the header part. When the document has a watermark and the header's c_MUW flag is
    /// set, the watermark run goes into a paragraph of its own and the body items follow it.
    /// Otherwise the body items are written through WriteBodyItems just as the footer's are. The returned
    /// stream is rewound to position 0 so the caller can read it straight away.
    /// </summary>
    internal MemoryStream CreateHeaderStream(HeaderFooter header, WordDocument document)
    {
        // Everything below is written through c_VGR after StartPart receives this stream, and the
        // same stream is returned once c_VGR has been flushed.
        MemoryStream stream = new MemoryStream();
        StartPart(stream);
        // The root declares the w prefix, so later child elements written with only the main
        // namespace resolve to w.
        c_VGR.WriteStartElement("w", "hdr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Each attribute written with XmlnsPrefix declares one more prefix on the root. Nested
        // VML, DrawingML and relationship content written later can then use these prefixes
        // without declaring them again.
        c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "w10", null, "urn:schemas-microsoft-com:office:word");
        c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
        c_VGR.WriteAttributeString(XmlnsPrefix, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        c_VGR.WriteAttributeString(XmlnsPrefix, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

        // The watermark path needs both a document watermark and the header's c_MUW flag. If
        // either is missing, the header is written like a footer.
        if (document.Watermark.Type != WatermarkType.NoWatermark && header.c_MUW)
        {
            // This branch runs when the header has no body items or only one paragraph with no
            // items. The watermark then needs a host paragraph written here. Example: a header
            // holding one empty paragraph gets that paragraph's pPr followed by the watermark run.
            if (header.c_FTD.Count == 0 || (header.c_FTD.Count == 1 && (header.c_FTD[0] is Paragraph) && (header.c_FTD[0] as Paragraph).Items.Count == 0))
            {
                c_VGR.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (header.c_FTD.Count == 0)
                {
                    // A header with no items at all has no paragraph format to copy, so the new
                    // paragraph is given the "Header" style.
                    c_VGR.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Header");
                    c_VGR.WriteEndElement();
                }
                else
                {
                    Paragraph paragraph = header.c_FTD[0] as Paragraph;
                    // The empty paragraph is replaced by this one, so its format is copied in to
                    // keep its properties.
                    c_EB0(paragraph.ParagraphFormat, paragraph);
                }
                // pPr has to be closed before the watermark run, because run content follows the
                // paragraph properties.
                c_VGR.WriteEndElement();

                if (header.Document.Watermark.Type != WatermarkType.NoWatermark)
                {
                    // The watermark run is written only for FirstPageHeader, OddHeader and
                    // EvenHeader. Other c_RJA values get an empty paragraph.
                    if (header.c_RJA == HeaderFooterType.FirstPageHeader || header.c_RJA == HeaderFooterType.OddHeader || header.c_RJA == HeaderFooterType.EvenHeader)
                    {
                        if (header.c_MUW)
                        {
                            WriteWatermark(header.Document.Watermark);
                        }
                    }
                }
                // Closes the host paragraph opened above.
                c_VGR.WriteEndElement();
            }


            if (header.c_FTD.Count > 0)
            {
                // This condition is the exact negation of the empty test above, given that the
                // count is above zero. Only one of the two blocks writes content, and in this case
                // the method writes no separate watermark paragraph.
                if (header.c_FTD.Count > 1 || !(header.c_FTD[0] is Paragraph) || (header.c_FTD[0] as Paragraph).Items.Count > 0)
                {
                    foreach (BodyItem item in header.c_FTD)
                    {
                        // c_PQY skips paragraphs that hold only a page-number field, so those
                        // paragraphs are left out of the header on this path.
                        if (!c_PQY(item))
                        {
                            WriteBodyItem(item, true);
                        }
                    }
                }
            }


            // A picture watermark also needs its image recorded against this header's relationship
            // key. If no entry in headerFooterParts matches the header, the key stays as the empty string.
            if (document.Watermark.Type == WatermarkType.PictureWatermark)
            {
                // The loop does not stop at the first match, so if the header is registered under
                // several ids, the last one enumerated becomes the key.
                string key = string.Empty;
                foreach (HeaderFooterType type in headerFooterParts.Keys)
                {
                    Dictionary<string, HeaderFooter> entries = headerFooterParts[type];
                    foreach (string entryKey in entries.Keys)
                    {
                        if (entries[entryKey] == header)
                        {
                            key = entryKey;
                        }
                    }
                }
                // c_ONY is the relationship id that WritePictureWatermark wrote into imagedata. It is added here
                // so the picture and the id stay paired for this header's part.
                c_TQY((document.Watermark as PictureWatermark).c_O3X);
                if (c_CPY.ContainsKey(key))
                {
                    Dictionary<string, Picture> pictures = c_HLY[key];
                    pictures.Add(c_ONY, (document.Watermark as PictureWatermark).c_O3X);
                }
                else
                {
                    // The first picture recorded for a key creates that key's map in c_CPY.
                    Dictionary<string, Picture> pictures = new Dictionary<string, Picture>();
                    pictures.Add(c_ONY, (document.Watermark as PictureWatermark).c_O3X);
                    c_CPY.Add(key, pictures);
                }
            }
        }
        else
        {
            // The normal path, identical to CreateFooterStream's body writing.
            WriteBodyItems(header.c_FTD, true);
        }

        c_VGR.WriteEndElement();//end hdr
        // Flushing pushes buffered XML into the stream. Without it, rewinding could leave the
        // caller reading a truncated part.
        c_VGR.Flush();
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Builds the footer part. Footers never carry a watermark, so all body items go straight
    /// through WriteBodyItems. The namespace declarations are the same as the header's, so drawing and VML
    /// content inside a footer still resolves.
    /// </summary>
    internal MemoryStream CreateFooterStream(HeaderFooter footer)
    {
        // Follows the same StartPart, root, flush and rewind sequence as CreateHeaderStream, with
        // ftr as the root element.
        MemoryStream stream = new MemoryStream();
        StartPart(stream);
        c_VGR.WriteStartElement("w", "ftr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "w10", null, "urn:schemas-microsoft-com:office:word");
        c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
        c_VGR.WriteAttributeString(XmlnsPrefix, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        c_VGR.WriteAttributeString(XmlnsPrefix, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        WriteBodyItems(footer.c_FTD, true);
        c_VGR.WriteEndElement(); //end ftr
        // The flush has to happen before the rewind, or buffered output would still be held in
        // c_VGR.
        c_VGR.Flush();
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// A TextWatermark goes to the text writer. Every other type takes the picture branch through
    /// an as-cast. The caller in this file reaches this method only after checking that the type is
    /// not NoWatermark.
    /// </summary>
    private void WriteWatermark(Watermark watermark)
    {
        if (watermark.Type == WatermarkType.TextWatermark)
        {
            WriteTextWatermark(watermark as TextWatermark);
        }
        else
        {
            WritePictureWatermark(watermark as PictureWatermark);
        }
    }

    /// <summary>
    /// Emits a run containing w:pict with a VML shape. The shape's v:textpath child draws the
    /// watermark text, sized and placed by GetTextWatermarkStyle.
    /// </summary>
    private void WriteTextWatermark(TextWatermark watermark)
    {
        c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString("id", "PowerPlusWaterMarkObject31");
        c_VGR.WriteAttributeString("type", "#_x0000_t136");
        c_VGR.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");
        // The style string carries size, optional rotation and margin-centred placement. It is
        // built separately and written as a single attribute.
        string style = GetTextWatermarkStyle(watermark);
        c_VGR.WriteAttributeString("style", style);

        StringBuilder builder = new StringBuilder();

        //fillcolor
        c_VGR.WriteAttributeString("fillcolor", "#" + ColorToHex(watermark.Color));

        // All shape attributes must be written before the first child element, because XmlWriter
        // cannot add attributes once a child is open. That is why fillcolor and stroked come
        // before the optional fill element.
        c_VGR.WriteAttributeString("stroked", "f");

        //设置透明度
        if (watermark.Semitransparent == true)
        {
            // A semitransparent watermark gets a v:fill child with opacity .5, which is half
            // opacity. An opaque one gets no fill child.
            c_VGR.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
            c_VGR.WriteAttributeString("opacity", ".5");
            c_VGR.WriteEndElement(); //end fill
        }

        c_VGR.WriteStartElement("textpath", "urn:schemas-microsoft-com:vml");

        builder.Remove(0, builder.Length);
        // quote wraps the font name inside the style value, producing
        // font-family:<quote>name<quote>.
        builder.Append("font-family:" + quote);
        // nullChar is removed from the font name and the text, so it cannot break the attribute value
        // that wraps them in quote.
        builder.Append(watermark.FontName.Replace(nullChar, string.Empty));
        builder.Append(quote);
        // Sizes 36 and 144 are both written as 2in. Any other size is written in points, so Size
        // 72 produces ";font-size:72pt".
        if (watermark.Size == 36 || watermark.Size == 144)
        {
            builder.Append(";font-size:2in");
        }
        else
        {
            builder.Append(";font-size:");
            builder.Append(watermark.Size);
            builder.Append("pt");
        }
        c_VGR.WriteAttributeString("style", builder.ToString());
        // The string attribute carries the watermark text itself, with nullChar stripped in the
        // same way as the font name.
        c_VGR.WriteAttributeString("string", watermark.Text.Replace(nullChar, string.Empty));
        // The end tags close textpath, shape, pict and r, the reverse of the order they were
        // opened.
        c_VGR.WriteEndElement();//end textpath
        c_VGR.WriteEndElement();//end shape
        c_VGR.WriteEndElement(); //end pict
        c_VGR.WriteEndElement();//end r
    }

    /// <summary>
    /// Emits a run containing a VML shape whose imagedata child points at the picture by
    /// relationship id instead of embedding it.
    /// </summary>
    private void WritePictureWatermark(PictureWatermark watermark)
    {
        c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString("id", "WordPictureWatermark1");
        c_VGR.WriteAttributeString("type", "##_x0000_t75");
        c_VGR.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");
        string style = GetPictureWatermarkStyle(watermark);
        c_VGR.WriteAttributeString("style", style);

        c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
        // An id is allocated only while c_ONY is empty. Later calls reuse it, and
        // CreateHeaderStream pairs that same id with the picture in the header's picture map.
        if (c_ONY == "")
        {
            c_ONY = NextRelationshipId();
        }
        // The id attribute is written in the relationships namespace, so it resolves against the r
        // prefix declared on the part root.
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", c_ONY);

        // When Washout is set, gain and blacklevel are written with fixed values. Otherwise
        // imagedata carries only the id.
        if (watermark.Washout == true)
        {
            c_VGR.WriteAttributeString("gain", "19661f");
            c_VGR.WriteAttributeString("blacklevel", "22938f");
        }

        c_VGR.WriteEndElement();//end imagedata
        c_VGR.WriteEndElement();//end shape
        c_VGR.WriteEndElement(); //end pict
        c_VGR.WriteEndElement();//end r
    }

    /// <summary>
    /// Builds the VML style string for a text watermark: absolute position, width and height in
    /// points, rotation for the diagonal layout, and centring within the margins.
    /// </summary>
    private string GetTextWatermarkStyle(TextWatermark watermark)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("position:absolute;margin-left:0;margin-top:0;width:");
        // -1 means no explicit width. An explicit value is divided by 20 to give points, so 2880
        // becomes 144pt.
        if (watermark.c_A4X != -1)
        {
            float width = watermark.c_A4X / 20f;
            // XmlConvert formats the number culture-invariantly, so the decimal separator is
            // always a dot.
            builder.Append(XmlConvert.ToString(width));
        }
        else
        {
            // Without an explicit width, c_BZY.Width is scaled by 0.6934. For example, 200 gives
            // 138.68.
            builder.Append(XmlConvert.ToString(watermark.c_BZY.Width * 0.6934f));
        }
        builder.Append("pt;height:");
        // The height follows the same rule as the width. For example, 1440 gives 72pt.
        if (watermark.c_Y3X != -1)
        {
            float height = watermark.c_Y3X / 20f;
            builder.Append(XmlConvert.ToString(height));

        }
        else
        {
            // The fallback height uses a factor of 0.67 instead, so a c_BZY.Height of 100 gives
            // 67.
            builder.Append(XmlConvert.ToString(watermark.c_BZY.Height * 0.67f));
        }

        builder.Append("pt;");
        if (watermark.Layout == WatermarkLayout.Diagonal)
        {
            // Only the Diagonal layout adds rotation:315. Other layouts write no rotation.
            builder.Append("rotation:315;");
        }
        // Placement is centred both ways relative to the page margins and does not depend on the
        // watermark's size.
        builder.Append("mso-position-horizontal:center;mso-position-horizontal-relative:margin;mso-position-vertical:center;mso-position-vertical-relative:margin");
        return builder.ToString();
    }

    /// <summary>
    /// Builds the VML style for a picture watermark from the picture's width and height, scaled by
    /// Scaling as a percentage unless Scaling is 0 or 100.
    /// </summary>
    private string GetPictureWatermarkStyle(PictureWatermark watermark)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("position:absolute;margin-left:0;margin-top:0;width:");
        float width;
        // Scaling of 0 and 100 both keep the picture's own size.
        if (watermark.Scaling == 0 || watermark.Scaling == 100)
        {
            width = watermark.c_O3X.Width;
        }
        else
        {
            width = watermark.c_O3X.Width * (watermark.Scaling / 100);
        }
        // ToString follows the current culture, so a comma decimal separator is replaced with a
        // dot. For example, "12,5" becomes "12.5".
        builder.Append(width.ToString().Replace(",", "."));
        builder.Append("pt;height:");
        float height;
        if (watermark.Scaling == 0 || watermark.Scaling == 100)
        {
            height = watermark.c_O3X.Height;
        }
        else
        {
            height = watermark.c_O3X.Height * (watermark.Scaling / 100);
        }

        builder.Append(height.ToString().Replace(",", "."));
        // Uses the same margin-centred placement as the text watermark, but has no rotation for
        // any layout.
        builder.Append("pt;mso-position-horizontal:center;mso-position-horizontal-relative:margin;mso-position-vertical:center;mso-position-vertical-relative:margin");
        return builder.ToString();
    }

    /// <summary>
    /// Creates the inner map the first time a type is registered. Dictionary.Add throws if the same
    /// id is registered twice for one type.
    /// </summary>
    private void RegisterHeaderFooter(HeaderFooter headerFooter, HeaderFooterType type, string id)
    {
        if (!HeaderFooterParts.ContainsKey(type))
        {
            Dictionary<string, HeaderFooter> entries = new Dictionary<string, HeaderFooter>();
            HeaderFooterParts.Add(type, entries);
        }
        HeaderFooterParts[type].Add(id, headerFooter);
    }

    /// <summary>
    /// Returns true only for the first item of a paragraph in a header whose c_MUW flag is set,
    /// when the document has a watermark. Items in footers, items with a previous sibling, and
    /// paragraphs outside any HeaderFooter all return false.
    /// </summary>
    private bool c_MUW(ParagraphItem item)
    {
        if (item.Document.Watermark.Type == WatermarkType.NoWatermark)
        {
            return false;
        }

        HeaderFooter headerFooter = null;
        // A paragraph inside a table cell is owned by the cell, not the header. The owner is found
        // through the cell's row and its c_APW's OwnerBody.
        if (item.OwnerParagraph.OwnerBody is TableCell)
        {
            TableCell cell = item.OwnerParagraph.OwnerBody as TableCell;
            headerFooter = cell.OwnerRow.c_APW.OwnerBody as HeaderFooter;
        }
        else
        {
            headerFooter = item.OwnerParagraph.OwnerBody as HeaderFooter;
        }

        if (headerFooter != null)
        {
            Section section = headerFooter.Owner as Section;

            // The header-footer is compared with the section's three footer slots, so a flagged
            // footer is still excluded.
            if (section.HeadersFooters[HeaderFooterType.EvenFooter] == headerFooter ||
                    section.HeadersFooters[HeaderFooterType.FirstPageFooter] == headerFooter ||
                        section.HeadersFooters[HeaderFooterType.OddFooter] == headerFooter)

            {
                return false;
            }


            // PreviousSibling being null makes only the first item of the paragraph qualify.
            if (headerFooter.c_MUW && item.PreviousSibling == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true for a paragraph of one to four items whose first item is a FieldPage field and
    /// whose last is a FieldEnd mark. For example, a page field, two other items and a field end
    /// give true, while five items give false.
    /// </summary>
    private bool c_PQY(BodyItem item)
    {
        bool result = false;
        // Tables always return false. Any other body item is cast to Paragraph, so callers are
        // expected to pass only tables and paragraphs.
        if (item is Table)
        {
            return result;
        }

        Paragraph paragraph = item as Paragraph;

        if (paragraph.Items.Count > 0 && paragraph.Items.Count <= 4)
        {
            WordField firstItem = paragraph.Items[0] as WordField;
            FieldMark lastItem = paragraph.Items[paragraph.Items.Count - 1] as FieldMark;
            if (firstItem != null && lastItem != null && firstItem.FieldType == FieldType.FieldPage && lastItem.Type == FieldMarkType.FieldEnd)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Records a picture under the relationship key of the header or footer that owns it. Every
    /// matching entry in headerFooterParts receives the id. A duplicate id for the same key makes
    /// Dictionary.Add throw.
    /// </summary>
    private void c_X1Y(string id, HeaderFooter headerFooter, Picture picture)
    {
        // c_TQY receives the picture even when the header-footer is not registered. In that case
        // nothing is added to c_CPY.
        c_TQY(picture);

        string key = string.Empty;
        foreach (HeaderFooterType type in headerFooterParts.Keys)
        {
            Dictionary<string, HeaderFooter> entries = headerFooterParts[type];
            foreach (string entryKey in entries.Keys)
            {
                // The loop does not break on a match, so the scan covers every type's entries.
                if (entries[entryKey] == headerFooter)
                {
                    key = entryKey;
                    Dictionary<string, Picture> pictures = null;
                    if (c_CPY.ContainsKey(key))
                    {
                        pictures = c_CPY[key];
                        pictures.Add(id, picture);
                    }
                    else
                    {
                        pictures = new Dictionary<string, Picture>();
                        pictures.Add(id, picture);
                        c_CPY.Add(key, pictures);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Returns the first id registered for the header-footer, or null if it is not registered.
    /// CreateHeaderStream's own lookup instead keeps the last match and falls back to an empty
    /// string.
    /// </summary>
    private string FindHeaderFooterKey(HeaderFooter headerFooter)
    {

        foreach (HeaderFooterType type in headerFooterParts.Keys)
        {
            Dictionary<string, HeaderFooter> entries = headerFooterParts[type];
            foreach (string entryKey in entries.Keys)
            {
                if (entries[entryKey] == headerFooter)
                {

                    return entryKey;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Writes the comment's reference run. It reuses an id already mapped for this comment's c_K7W,
    /// or else takes a new one from NextCounterId. The comment is stored under that id so CreateCommentsStream can write
    /// its body later. Setting c_ALY records that a comments part is needed.
    /// </summary>
    private void WriteCommentReference(Comment comment)
    {
        string id = null;
        // c_SLY may be null, so it is checked before any lookup.
        if (c_SLY != null && c_SLY.ContainsKey(comment.Format.c_K7W))
        {
            id = c_SLY[comment.Format.c_K7W];
        }
        else
        {
            id = NextCounterId().ToString();
        }
        // Dictionary.Add throws on a duplicate id. Two comments resolving to the same c_SLY id
        // therefore cannot both be recorded.
        c_ATW.Add(id, comment);
        c_ALY = true;

        // A markup comment writes its range, or its commented body, before the reference run, so
        // the reference follows the range end.
        if (comment.IsMarkupComment)
        {
            c_A2W(comment, id);
        }

        // The reference run contains only a commentReference element carrying the same id used for
        // the range and for the comments part.
        c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteStartElement("commentReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id);

        c_VGR.WriteEndElement();
        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// When CommentedBody is set, the commented content is whole body items. The current element is closed
    /// so the range can surround those paragraphs. A new paragraph and pPr are then opened with the
    /// owner paragraph's format, so the caller's pending end tags still balance.
    /// </summary>
    private void c_A2W(Comment comment, string commentId)
    {
        if (comment.CommentedBody != null)
        {
            // Closes the element the caller had open, usually the current paragraph's pPr or
            // paragraph. This lets whole body items be written at body level.
            c_VGR.WriteEndElement();
            WriteCommentRangeStart(commentId);
            WriteBodyItems(comment.CommentedBody.BodyItems, false);
            WriteCommentRangeEnd(commentId);

            // A fresh paragraph is opened so that the caller's later end tags close it instead of
            // an enclosing element.
            c_VGR.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_EB0(comment.OwnerParagraph.ParagraphFormat, comment.OwnerParagraph);
            // Only pPr is closed here. The paragraph stays open for the reference run and for the
            // caller.
            c_VGR.WriteEndElement();
        }
        else
        {
            // With no commented items and no CommentedBody, no range is written, and only the reference
            // marks the comment.
            if (comment.CommentedItems.Count > 0)
            {
                // Here the range sits inside the current paragraph and wraps only the commented
                // paragraph items, written in order.
                WriteCommentRangeStart(commentId);
                foreach (ParagraphItem item in comment.CommentedItems)
                {
                    WriteParagraphItem(item);
                }
                WriteCommentRangeEnd(commentId);
            }
        }
    }

    /// <summary>
    /// Writes an empty range marker. The start and end markers are paired only by carrying the same
    /// id.
    /// </summary>
    private void WriteCommentRangeStart(string commentId)
    {
        c_VGR.WriteStartElement("commentRangeStart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentId);
        c_VGR.WriteEndElement();
    }

    private void WriteCommentRangeEnd(string commentId)
    {
        c_VGR.WriteStartElement("commentRangeEnd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentId);
        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes one comment element for each entry in c_ATW, in the dictionary's enumeration order.
    /// The keys are the ids already written into commentReference elements in the body.
    /// </summary>
    internal MemoryStream CreateCommentsStream()
    {
        MemoryStream stream = new MemoryStream();
        StartPart(stream);

        c_VGR.WriteStartElement("w", "comments", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "w10", null, "urn:schemas-microsoft-com:office:word");
        c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
        c_VGR.WriteAttributeString(XmlnsPrefix, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        c_VGR.WriteAttributeString(XmlnsPrefix, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

        // Comments recorded after this call are not included, so the document body has to be
        // written first.
        foreach (string commentId in c_ATW.Keys)
        {
            Comment comment = c_ATW[commentId];
            WriteComment(comment, commentId);
        }

        c_VGR.WriteEndElement(); //end comments
        c_VGR.Flush();
        stream.Position = 0;
        return stream;
    }


    /// <summary>
    /// Writes one comment element with its author, initials and body items. InsertHeldBackParagraph is passed the
    /// next index, so it can act on what follows each item.
    /// </summary>
    internal void WriteComment(Comment comment, string id)
    {
        c_VGR.WriteStartElement("w", "comment", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The id must match the one used by the comment's reference and range markers in the
        // document part.
        c_VGR.WriteAttributeString("w", "id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id);
        c_VGR.WriteAttributeString("w", "author", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
            comment.Format.User);

        c_VGR.WriteAttributeString("w", "initials", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", comment.Format.UserInitials);

        BodyItem item = null;
        for (int index = 0; index < comment.Body.c_FTD.Count; index++)
        {
            item = comment.Body.c_FTD[index];
            WriteBodyItem(item, true);
            // This call runs after every item, including the last, when index + 1 equals the item
            // count.
            InsertHeldBackParagraph(comment.Body.c_FTD, index + 1);

        }

        c_VGR.WriteEndElement();//end comment
    }

    /// <summary>
    /// A begin mark records c_N2W in CommentIds.c_A7Y, takes a new counter id, stores it in c_KOY
    /// and writes a range start. An end mark writes a range end only if c_SLY maps its c_N2W.
    /// </summary>
    private void WriteCommentMark(CommentMark mark)
    {
        string id = null;
        if (mark.Type == CommentMarkType.CommentBegin)
        {
            CommentIds.c_A7Y.Add(mark.c_N2W);
            id = NextCounterId().ToString();
            // Dictionary.Add throws if the same c_N2W begins a comment twice.
            c_KOY.Add(mark.c_N2W, id);
            WriteCommentRangeStart(id);
        }
        else
        {
            // When c_SLY is null or lacks the key, the end mark writes nothing.
            if (c_SLY != null && c_SLY.ContainsKey(mark.c_N2W))
            {
                id = c_SLY[mark.c_N2W];
                WriteCommentRangeEnd(id);
            }
        }
    }

    /// <summary>
    /// Writes the extended-properties part. Each property is written only when it differs from its
    /// unset marker: null for strings, TimeSpan.MinValue for editing time, and int.MinValue for
    /// counts. A null properties object gives an empty Properties root with no AppVersion.
    /// </summary>
    internal MemoryStream CreateExtendedPropertiesStream(BuiltinDocumentProperties properties)
    {
        MemoryStream stream = new MemoryStream();
        StartPart(stream);
        c_VGR.WriteStartElement("Properties", "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties");
        c_VGR.WriteAttributeString(XmlnsPrefix, "vt", null, "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
        if (properties != null)
        {
            if (properties.Template != null)
            {
                // WriteStartElement without a namespace places the child in the default namespace
                // declared by the Properties root, so every child ends up in the
                // extended-properties namespace.
                c_VGR.WriteStartElement("Template");
                c_VGR.WriteString(properties.Template);
                c_VGR.WriteEndElement();
            }
            if (properties.TotalEditingTime != TimeSpan.MinValue)
            {
                c_VGR.WriteStartElement("TotalTime");
                // TotalMinutes is truncated to whole minutes and written culture-invariantly. For
                // example, 90 seconds is written as 1.
                c_VGR.WriteString(XmlConvert.ToString((int)properties.TotalEditingTime.TotalMinutes));
                c_VGR.WriteEndElement();
            }
            if (properties.PageCount != int.MinValue)
            {
                c_VGR.WriteStartElement("Pages");
                // Unlike TotalTime, the counts are formatted with ToString.
                c_VGR.WriteString(properties.PageCount.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.WordCount != int.MinValue)
            {
                c_VGR.WriteStartElement("Words");
                c_VGR.WriteString(properties.WordCount.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.CharCount != int.MinValue)
            {
                c_VGR.WriteStartElement("Characters");
                c_VGR.WriteString(properties.CharCount.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.ApplicationName != null)
            {
                c_VGR.WriteStartElement("Application");
                c_VGR.WriteString(properties.ApplicationName);
                c_VGR.WriteEndElement();
            }

            if (properties.DocSecurity != int.MinValue)
            {
                c_VGR.WriteStartElement("DocSecurity");
                c_VGR.WriteString(properties.DocSecurity.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.LinesCount != int.MinValue)
            {
                c_VGR.WriteStartElement("Lines");
                c_VGR.WriteString(properties.LinesCount.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.ParagraphCount != int.MinValue)
            {
                c_VGR.WriteStartElement("Paragraphs");
                c_VGR.WriteString(properties.ParagraphCount.ToString());
                c_VGR.WriteEndElement();
            }

            if (properties.Manager != null)
            {
                c_VGR.WriteStartElement("Manager");
                c_VGR.WriteString(properties.Manager);
                c_VGR.WriteEndElement();
            }

            if (properties.Company != null)
            {
                c_VGR.WriteStartElement("Company");
                c_VGR.WriteString(properties.Company);
                c_VGR.WriteEndElement();
            }
            // AppVersion is written with a fixed value whenever properties is not null, regardless
            // of the other fields.
            c_VGR.WriteStartElement("AppVersion");
            c_VGR.WriteString("12.0000");
            c_VGR.WriteEndElement();

        }
        // Closes Properties. The flush and rewind then leave the stream ready to read from
        // position 0.
        c_VGR.WriteEndElement();
        c_VGR.Flush();
        stream.Position = 0;
        return stream;

    }
}
}
