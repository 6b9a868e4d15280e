/*
 * Reads parts of a WordprocessingML package into document objects: it finds form field kinds,
 * reads footnote and endnote parts, resolves note references and custom marks, and reads OLE
 * objects, VML pictures, text boxes and watermarks. Most readers copy an element's subtree into a
 * MemoryStream with ReadElementStream and open a fresh XmlReader on it through c_FXA.c_OTX, so the
 * stream Position must be 0 before each new reader or scan. The walkers keep the root's local name
 * and call Read until a node with that name comes back. Shared state includes c_U7Q, the owner
 * passed to every new node; c_URX, a pending character format that some readers apply and then
 * clear; and c_JRX, the current part name, whose "header" or "footer" prefix selects the
 * relationship source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
{
    /// <summary>
    /// Creates the form field that matches the type found in the stream.
    /// </summary>
    /// <param name="stream">A type of <see cref="Stream">Stream</see> stream</param>
    /// <returns>A type of <see cref="FormField">FormField</see> instance</returns>
    private FormField c_EEX(Stream stream)
    {
        // Rewinds so the scan covers the whole stream; the first checkBox, ddList or textInput
        // node in document order decides the result, and null is returned when none appears.
        stream.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(stream);
        while (xtr.Read())
        {
            // Only the local name is compared, so, for example, a stream holding ddList before
            // checkBox yields a DropDownFormField.
            switch (xtr.LocalName)
            {
                case "checkBox":
                    return new CheckBoxFormField(c_U7Q);
                case "ddList":
                    return new DropDownFormField(c_U7Q);
                case "textInput":
                    return new TextFormField(c_U7Q);
                default:
                    break;
            }
        }
        return null;
    }

    /// <summary>
    /// True only for the check box, drop-down and text input form field types of c_XSW; every other
    /// field type gives false.
    /// </summary>
    private bool c_HFX()
    {
        switch (c_XSW.FieldType)
        {
            case FieldType.FieldFormCheckBox:
            case FieldType.FieldFormDropDown:
            case FieldType.FieldFormTextInput:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Parse footnotes.xml file of Ooxml word file package for footnotes and endnotes.
    /// </summary>
    /// <param name="isFootnote">Flag that indicates whether the text is footnote </param>
    private void c_NSX(bool isFootnote)
    {
        // Chooses the part name from the flag; the part is looked up under "word/" through c_ZUX,
        // and a package without it returns with nothing read.
        string strFileName = string.Empty;
        if (isFootnote)
            strFileName = "footnotes.xml";
        else
            strFileName = "endnotes.xml";

        PackageFile xtpPart = c_ZUX("word/", strFileName);
        if (xtpPart == null)
            return;

        XmlReader xtr = c_FXA.c_OTX(xtpPart.c_ZCG);
        xtr.MoveToContent();

        string id = string.Empty;
        string type = string.Empty;
        // True when c_H1X has already moved the reader past the note it consumed, so the next pass
        // must not call Read again.
        bool bIsNextNodeRead = false;
        do
        {
            // c_H1X reads the whole note subtree through ReadElementStream, which leaves the reader already on
            // the next node; reading again would skip a sibling.
            if (!bIsNextNodeRead)
            {
                xtr.Read();
            }
            id = xtr.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            type = xtr.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Nodes without a w:id, such as whitespace, end elements and the root, are passed
            // over; the loop still advances because bIsNextNodeRead is cleared before moving on.
            if (id == null || id == string.Empty)
            {
                bIsNextNodeRead = false;
                continue;
            }
            // For ids "0" and "1", this condition holds for any non-null type, so a node with
            // either id that carries a type attribute is skipped; only one without a type goes on
            // to be read as a note.
            if (id == "0" || id == "1")
            {
                if (type != null && (type != string.Empty || type != "normal"))
                {
                    bIsNextNodeRead = false;
                    continue;
                }
            }
            // A note with a type attribute is kept as a raw stream by c_H1X; one without a type is
            // parsed into a Footnote through ReadBody and stored as a DictionaryEntry keyed by its
            // id string.
            if (type != null && type != string.Empty)
            {
                c_H1X(xtr, isFootnote);
                bIsNextNodeRead = true;
            }
            else
            {
                Footnote footnote = new Footnote(c_U7Q);

                ReadBody(xtr, footnote);

                DictionaryEntry entry = new DictionaryEntry(id, footnote);
                if (isFootnote)
                    c_WRX.Add(entry);
                else
                {
                    // Endnotes go to c_XRX with FootnoteType.Endnote; footnotes go to c_WRX with
                    // the type left as constructed.
                    footnote.FootnoteType = FootnoteType.Endnote;
                    c_XRX.Add(entry);
                }
                // Clearing the flag makes the next pass call Read before it looks at attributes
                // again.
                bIsNextNodeRead = false;
            }
        }
        while (!xtr.EOF);
    }

    /// <summary>
    /// Copies the whole note element into a stream; an empty element is dropped, and any other one
    /// is added as the stream itself, not parsed, to c_U7Q.c_M1X for footnotes or c_U7Q.c_L1X for
    /// endnotes.
    /// </summary>
    private void c_H1X(XmlReader reader, bool isFootnote)
    {
        Stream note = ReadElementStream(reader);

        XmlReader xtr = c_FXA.c_OTX(note);
        if (xtr.IsEmptyElement)
            return;

        if (isFootnote)
        {
            c_U7Q.c_M1X.Add(note);
        }
        else
        {
            c_U7Q.c_L1X.Add(note);
        }
    }

    /// <summary>
    /// Reads a note reference element; c_VRX is set from the element name before the id check, so
    /// it changes even when null is returned for a missing id.
    /// </summary>
    private Footnote c_SZX(XmlReader reader)
    {
        string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        string isAuto = reader.GetAttribute("customMarkFollows", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        bool isAutoNumbered = true;
        string localName = reader.LocalName;
        // A local name such as "footnoteReference" counts as a footnote; any name not starting
        // with "footnote" is treated as an endnote.
        bool isFootnote = localName.StartsWith("footnote");
        c_VRX = isFootnote;

        if (id == null)
        {
            return null;
        }
        // customMarkFollows "0" keeps automatic numbering; any other value, such as "1" or "true",
        // turns it off and sends the reader to c_Q1X for the custom mark.
        if (isAuto != null)
        {
            isAutoNumbered = (isAuto == "0" ? true : false);
        }
        Footnote footnote = c_P1X(isFootnote, id);
        if (!isAutoNumbered)
        {
            c_Q1X(reader, footnote);
        }
        return footnote;
    }

    /// <summary>
    /// Searches c_LSX for footnotes or c_OSX for endnotes, comparing each entry key's string form
    /// with id; the first match wins, and null is returned when nothing matches.
    /// </summary>
    private Footnote c_P1X(bool isFootnote, string id)
    {
        Footnote footnote = null;
        if (isFootnote)
        {
            for (int i = 0, count = c_LSX.Count; i < count; i++)
            {
                DictionaryEntry entry = (DictionaryEntry)c_LSX[i];
                if (entry.Key.ToString() == id)
                {
                    DictionaryEntry dictEntry = (DictionaryEntry)c_LSX[i];
                    footnote = (Footnote)dictEntry.Value;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0, count = c_OSX.Count; i < count; i++)
            {
                DictionaryEntry entry = (DictionaryEntry)c_OSX[i];
                if (entry.Key.ToString() == id)
                {
                    footnote = (Footnote)c_OSX[i].Value;
                    break;
                }
            }
        }
        return footnote;
    }

    private void c_Q1X(XmlReader reader, Footnote footnote)
    {
        footnote.IsAutoNumbered = false;
        // SkipToContent moves the reader to the run content after the reference, where the sym element or
        // the literal mark text is found.
        SkipToContent(reader);

        // Both attributes are read from the node where SkipToContent left the reader, before
        // ReadString moves it on through that node's text.
        string strFont = reader.GetAttribute("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        string strChar = reader.GetAttribute("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        string customData = reader.ReadString();
        // A symbol mark needs both font and char. For example, char "F041" drops its "F0" prefix
        // to "41", which parses as hex to 65; "2A" has no prefix and parses to 42. A remaining
        // value above FF makes byte.Parse throw.
        if (strFont != null && strChar != null)
        {
            footnote.SymbolFontName = strFont;
            if (strChar.Length > 2 && strChar.StartsWith("F0", StringComparison.OrdinalIgnoreCase))
                strChar = strChar.Substring(2);
            byte charCode = byte.Parse(strChar, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            footnote.SymbolCode = charCode;
        }
        else if (customData != null)
        {
            footnote.CustomMarker = customData;
        }
    }

    /// <summary>
    /// Builds a one-character text range holding U+0002; c_URX is applied when present but, unlike
    /// in the picture reader, is not cleared here.
    /// </summary>
    private TextRange c_TZX()
    {
        TextRange objTr = new TextRange(c_U7Q);
        objTr.Text = "\u0002";
        if (c_URX != null)
        {
            objTr.ApplyCharacterFormat(c_URX);
        }
        return objTr;
    }

    private ParagraphItem c_NZX(XmlReader reader)
    {
        System.IO.Stream objStream = ReadElementStream(reader);
        // HasElement rewinds the stream after each scan, so both checks and the readers below
        // start from the beginning.
        bool isVmlObj = HasElement(objStream, "control");
        bool isOLEObj = HasElement(objStream, "OLEObject");

        // OLEObject is checked first, so an element that holds both OLEObject and control is read
        // as an OLE object; one with neither yields null.
        if (isOLEObj)
        {
            return ReadOleObject(objStream);
        }
        else if (isVmlObj)
        {
            // Rewinds again because ReadKeptShape expects to read from the start.
            objStream.Position = 0;
            return ReadKeptShape(objStream);
        }

        return null;
    }

    /// <summary>
    /// Parse Ole objects.
    /// </summary>
    /// <param name="stream">The Memory stream with ole objects content</param>
    private ParagraphItem ReadOleObject(Stream stream)
    {
        // The object is created before the empty check, so an empty root returns null and discards
        // it.
        OleObject oleObj = new OleObject(c_U7Q);

        XmlReader xtr = c_FXA.c_OTX(stream);
        if (xtr.IsEmptyElement)
            return null;

        // The walk ends at the first node whose local name equals the root's, which is normally
        // the root's end tag.
        string rootNode = xtr.LocalName;
        xtr.Read();

        SkipToContent(xtr);

        while (xtr.LocalName != rootNode)
        {
            if (xtr.NodeType == XmlNodeType.Element)
            {
                switch (xtr.LocalName)
                {
                    case "shape":
                        ReadOleShape(xtr, oleObj);
                        break;
                    case "OLEObject":
                        ReadOleObjectElement(xtr, oleObj);
                        break;
                    default:
                        break;
                }
                // The extra Read moves off the node where the handler left the reader, so the loop
                // condition sees the next node.
                xtr.Read();
            }
            else
            {
                xtr.Read();
            }
        }
        return oleObj;
    }


    /// <summary>
    /// Requires the reader to be on a "shape" element and throws XmlException otherwise; an empty
    /// shape yields no picture.
    /// </summary>
    private void ReadOleShape(XmlReader reader, OleObject oleObject)
    {
        if (reader.LocalName != "shape")
            throw new XmlException("OLE image data");
        if (reader.IsEmptyElement)
            return;

        // The prefix of c_JRX tells c_F2X which relationship table to resolve the image id
        // against.
        bool isHeaderFooter = (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer")) ? true : false;

        string style = reader.GetAttribute("style");

        // Searches inside the shape only; when none is found the reader stays on the shape's end
        // tag and the name check below returns.
        reader.ReadToDescendant("imagedata", "urn:schemas-microsoft-com:vml");
        if (reader.LocalName != "imagedata")
            return;

        string rId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        Picture imgBar = new Picture(c_U7Q);
        if (rId != null)
        {
            // The picture is tied to the OLE object with c_DNW before the image bytes are loaded,
            // and then set as the object's picture.
            byte[] buf = c_F2X(rId, isHeaderFooter, false);
            imgBar.c_DNW(oleObject);
            imgBar.LoadImage(buf);
            oleObject.SetPicture(imgBar);
        }
        // The size from the style is applied even when there is no image id, but the picture is
        // attached to the object only in the id branch above.
        if (style != null)
        {
            ApplyPictureSize(imgBar, style);
            imgBar.c_YYW = true;
        }
    }

    private void ReadOleObjectElement(XmlReader reader, OleObject oleObject)
    {
        if (reader.LocalName != "OLEObject")
            throw new XmlException("OLE Object data");

        // set the OLE object type
        string type = reader.GetAttribute("Type");
        // Type "Link" gives a linked object and any other present value gives an embedded one;
        // with no Type attribute, the object's LinkType is left unchanged.
        if (type != null)
        {
            if (type == "Link")
            {
                oleObject.SetLinkType(OleLinkType.Link);
            }
            else
            {
                oleObject.SetLinkType(OleLinkType.Embed);
            }
        }

        string progId = reader.GetAttribute("ProgID");
        if (progId != null)
        {
            oleObject.ObjectType = progId;
        }

        // Underscores are removed from the storage name, so "_1234567" is stored as "1234567".
        string storageId = reader.GetAttribute("ObjectID");
        if (storageId != null)
        {
            oleObject.OleStorageName = storageId.Replace("_", string.Empty);
        }

        string relId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        // LinkType is read after SetLinkType, so the branch follows the Type attribute when present.
        if (oleObject.LinkType == OleLinkType.Embed)
        {
            // A missing embedding part stops here, leaving the object without native data.
            PackageFile embedPart = GetEmbeddingPart(relId);
            if (embedPart == null)
                return;

            byte[] objData = null;
            embedPart.c_ZCG.Position = 0;
            // For the listed Office document types the part bytes are kept as they are; all other
            // types are unpacked through OleCompoundFile and OleObjectData, and a Package object also takes the extra
            // values PackageFileName and PackageExtension.
            if (c_N2X(oleObject.OleType))
            {
                // The whole part is read into an array of its length with a single Read call; the
                // position is reset afterwards so later readers of the part start at its
                // beginning.
                objData = new byte[embedPart.c_ZCG.Length];
                embedPart.c_ZCG.Read(objData, 0, objData.Length);
            }
            else
            {
                OleCompoundFile srcNLf = new OleCompoundFile(embedPart.c_ZCG);
                OleObjectData ds = new OleObjectData();
                // For the remaining types the compound file is parsed and only NativeData is kept;
                // package name and extension are set only for OleObjectType.Package.
                ds.c_ZCC(srcNLf.c_YUV);
                objData = ds.NativeData;
                if (oleObject.OleType == OleObjectType.Package)
                {
                    oleObject.SetPackageName(ds.PackageFileName, ds.PackageExtension);
                }
            }
            embedPart.c_ZCG.Position = 0;

            oleObject.SetNativeData(objData);
            oleObject.CreateObjectData(objData, string.Empty);
        }
        else
        {
            oleObject.LinkPath = GetLinkTarget(relId);
        }

    }

    /// <summary>
    /// Resolves the relationship id to a path: header and footer parts use the table from
    /// c_ZYX(c_JRX), and all other parts use c_LRX. In the header branch, a Dictionary indexer
    /// throws KeyNotFoundException for an unknown id.
    /// </summary>
    private PackageFile GetEmbeddingPart(string relationId)
    {
        bool isHeaderFooter = (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer")) ? true : false;
        string sourcePath = null;
        if (isHeaderFooter)
        {
            Dictionary<string, DictionaryEntry> dict = c_ZYX(c_JRX);
            DictionaryEntry entry = dict[relationId];
            sourcePath = (string)entry.Value;
        }
        else
        {
            sourcePath = c_LRX[relationId].Value.ToString();
        }
        if (sourcePath == null)
        {
            return null;
        }

        // Replacing with null removes the text, so "embeddings/oleObject1.bin" becomes
        // "oleObject1.bin", which is then looked up under "word/embeddings/".
        sourcePath = sourcePath.Replace("embeddings/", null);
        return c_ZUX("word/embeddings/", sourcePath);
    }

    private string GetLinkTarget(string relationId)
    {
        // isHeaderFooter is fixed at false, so the target always comes from c_LRX.
        bool isHeaderFooter = false;
        string sourcePath = null;
        if (!isHeaderFooter)
        {
            sourcePath = c_LRX[relationId].Value.ToString();
        }
        if (sourcePath == null)
        {
            return null;
        }

        return sourcePath.Replace("file:///", string.Empty);
    }

    /// <summary>
    /// Returns true for exactly the fifteen Excel, PowerPoint, Visio and Word types listed, which
    /// selects the raw-copy branch in ReadOleObjectElement.
    /// </summary>
    private bool c_N2X(OleObjectType objectType)
    {
        bool bIsBigEndian = false;
        if (objectType == OleObjectType.Excel_97_2003_Worksheet || objectType == OleObjectType.ExcelBinaryWorksheet || objectType == OleObjectType.ExcelChart ||
            objectType == OleObjectType.ExcelMacroWorksheet || objectType == OleObjectType.ExcelWorksheet || objectType == OleObjectType.PowerPoint_97_2003_Presentation ||
            objectType == OleObjectType.PowerPoint_97_2003_Slide || objectType == OleObjectType.PowerPointMacroPresentation || objectType == OleObjectType.PowerPointMacroSlide ||
            objectType == OleObjectType.PowerPointPresentation || objectType == OleObjectType.PowerPointSlide || objectType == OleObjectType.VisioDrawing ||
            objectType == OleObjectType.Word_97_2003_Document || objectType == OleObjectType.WordDocument || objectType == OleObjectType.WordMacroDocument)
        {
            bIsBigEndian = true;
        }
        return bIsBigEndian;
    }

    /// <summary>
    /// Inspects if It's Vml shape element.
    /// </summary>
    /// <param name="stream">The stream to search.</param>
    /// <param name="elementName">The element name to look for.</param>
    /// <returns>Indicates whether the element is equal to the specified one.</returns>
    private bool HasElement(Stream stream, string elementName)
    {
        // Matches any node with the given local name in any namespace, including an end tag, and
        // leaves Position at 0 on both returns so callers can reuse the stream.
        stream.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(stream);
        while (xtr.Read())
        {
            if (xtr.LocalName == elementName)
            {
                stream.Position = 0;
                return true;
            }
        }
        stream.Position = 0;
        return false;
    }

    /// <summary>
    /// Requires a "pict" element and throws XmlException otherwise; the copied subtree is
    /// classified by GetPictShapeKind and then read as a text box for A, a picture for C or a
    /// watermark for D, with any other kind going to ReadKeptShape.
    /// </summary>
    private ParagraphItem c_OZX(XmlReader reader, Paragraph paragraph)
    {
        if (reader.LocalName != "pict")
            throw new XmlException("picture shape element");

        MemoryStream objMemory = ReadElementStream(reader);
        objMemory.Position = 0;
        c_GXA shapeElementType = GetPictShapeKind(objMemory);
        
        objMemory.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(objMemory);

        switch (shapeElementType)
        {
            case c_GXA.A:
                return c_G3X(objMemory);
            case c_GXA.C:
                objMemory.Position = 0;
                return c_H3X(objMemory);
            case c_GXA.D:
                // A watermark is stored on the document instead of the paragraph, so null is
                // returned and nothing is added at this point.
                c_J3X(objMemory, paragraph);
                break;
            default:
                objMemory.Position = 0;
                return ReadKeptShape(objMemory);
        }
        return null;
    }

    /// <summary>
    /// Loads a text or picture watermark from the shape.
    /// </summary>
    /// <param name="stream">A type of <see cref="Stream">Stream</see>.</param>
    /// <param name="paragraph">The paragraph that holds the shape.</param>
    private void c_J3X(MemoryStream stream, Paragraph paragraph)
    {
        // Only the first watermark found is loaded; a later one is ignored, but its header or
        // footer is still flagged below.
        if (c_U7Q.Watermark.Type == WatermarkType.NoWatermark)
        {
            string watermarkId = FindAttributeValue(stream, "shape", "id", null);
            // FindAttributeValue returns null when no shape has an id, and StartsWith then throws.
            if (watermarkId.StartsWith("PowerPlusWaterMarkObject"))
            {
                //Text watermark
                c_M3X(stream);
            }
            else if (watermarkId.StartsWith("WordPictureWatermark"))
            {
                //Image watermark
                CreatePictureWatermark(stream);
            }
        }

        // Marks the owning header or footer through c_MUW whenever a watermark shape is met in it,
        // whether or not a new watermark was created.
        if (paragraph.OwnerBody is HeaderFooter)
        {
            HeaderFooter hdf = paragraph.OwnerBody as HeaderFooter;
            if (hdf != null)
                hdf.c_MUW = true;
        }
    }

    private void CreatePictureWatermark(MemoryStream stream)
    {
        // c_LUW switches the document's watermark type first, so the cast that follows sees a
        // PictureWatermark.
        c_U7Q.c_LUW(WatermarkType.PictureWatermark);
        PictureWatermark pictureWatermark = c_U7Q.Watermark as PictureWatermark;

        string relIdStr = FindAttributeValue(stream, "imagedata", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        Picture watermarkImg = new Picture(c_U7Q);
        // The image id is always resolved as a header or footer relationship, because c_F2X
        // receives true here.
        watermarkImg.LoadImage(c_F2X(relIdStr, true, false));
        pictureWatermark.c_O3X = watermarkImg;

        string gain = FindAttributeValue(stream, "imagedata", "gain", null);
        string blacklevel = FindAttributeValue(stream, "imagedata", "blacklevel", null);
        // Washout is turned off only when neither gain nor blacklevel is present; if either one
        // appears, it keeps its current value.
        if (gain == null && blacklevel == null)
        {
            pictureWatermark.Washout = false;
        }

        stream.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(stream);
        c_R3X(xtr, pictureWatermark);
    }

    /// <summary>
    /// Reads the watermark picture's width and height from the shape style; a shape without a style
    /// ends the whole walk.
    /// </summary>
    private void c_R3X(XmlReader reader, PictureWatermark watermark)
    {
        if (reader.IsEmptyElement)
            return;
        string rootNode = reader.LocalName;
        reader.Read();
        // Stops at the root's end tag, so a shape type written before the shape is passed over.
        while (reader.LocalName != rootNode)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "shape":
                        string style = reader.GetAttribute("style");
                        if (style == null)
                            return;

                        // float.MaxValue marks a side not yet seen, so a size is applied only when
                        // both sides were parsed.
                        float width = float.MaxValue;
                        float height = float.MaxValue;

                        string[] styleArray = style.Split(';');
                        string styleItem = null;
                        // The loop breaks at height, so "width:200pt;height:100pt" sets both
                        // sides, while "height:100pt;width:200pt" leaves width unset and no size
                        // is applied. Items with a space after the semicolon do not match
                        // StartsWith.
                        for (int i = 0, count = styleArray.Length; i < count; i++)
                        {
                            styleItem = styleArray[i];
                            if (styleItem.StartsWith("width:"))
                            {
                                styleItem = styleItem.Replace("width:", string.Empty);
                                width = c_U3X(styleItem);
                            }
                            else if (styleItem.StartsWith("height:"))
                            {
                                styleItem = styleItem.Replace("height:", string.Empty);
                                height = c_U3X(styleItem);
                                break;
                            }
                        }

                        if (width != float.MaxValue && height != float.MaxValue)
                        {
                            watermark.c_O3X.Height = height;
                            watermark.c_O3X.Width = width;
                        }
                        break;
                    default:
                        break;
                }
                reader.Read();
            }
            else
            {
                reader.Read();
            }
        }
    }

    private void c_M3X(Stream stream)
    {
        c_U7Q.c_LUW(WatermarkType.TextWatermark);
        TextWatermark textWatermark = c_U7Q.Watermark as TextWatermark;
        
        // FindAttributeValue leaves Position at 0, so the reader opened next starts from the
        // beginning.
        string semitransparent = FindAttributeValue(stream, "fill", "opacity", null);
        if (semitransparent == null)
        {
            textWatermark.Semitransparent = false;
        }
        XmlReader xtr = c_FXA.c_OTX(stream);
        c_W3X(xtr, textWatermark);
    }

    /// <summary>
    /// Copies textpath and shape attributes into the text watermark; a shape without fillcolor ends
    /// the walk at once.
    /// </summary>
    private void c_W3X(XmlReader reader, TextWatermark watermark)
    {
        if (reader.IsEmptyElement)
            return;
        string rootNode = reader.LocalName;
        reader.Read();
        while (reader.LocalName != rootNode)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "textpath":
                        if (reader.GetAttribute("string") != null)
                        {
                            watermark.Text = reader.GetAttribute("string");
                        }
                        if (reader.GetAttribute("style") != null)
                        {
                            // textpath is a child of shape, so c_C4X has already stored the
                            // shape's scaled width and height; they are captured here and written
                            // back by c_B4X after it sets the size.
                            int textHeight = watermark.c_Y3X;
                            int textWidth = watermark.c_A4X;
                            c_B4X(reader, watermark, textHeight, textWidth);
                        }
                        break;
                    case "shape":
                        string color = reader.GetAttribute("fillcolor");
                        if (color == null)
                            return;
                        // "auto" maps to white, and every other value is converted by c_CWX.
                        if (color == "auto")
                            watermark.Color = Color.White;
                        else
                            watermark.Color = c_CWX(color);
                        c_C4X(reader, watermark);
                        break;
                    default:
                        break;
                }
                reader.Read();
            }
            else
            {
                reader.Read();
            }
        }
    }

    /// <summary>
    /// Multiplies each dimension by 20 and truncates, so a c_U3X result of 100.5 for width is
    /// stored as 2010.
    /// </summary>
    private void c_C4X(XmlReader reader, TextWatermark watermark)
    {
        string style = reader.GetAttribute("style");
        if (string.IsNullOrEmpty(style))
            return;
        string[] styleArray = style.Split(';');
        string styleItem = null;
        bool isHorizontalWatermark = true;
        for (int i = 0, count = styleArray.Length; i < count; i++)
        {
            styleItem = styleArray[i];
            if (styleItem.StartsWith("width:"))
            {
                styleItem = styleItem.Replace("width:", string.Empty);
                watermark.c_A4X = (int)(c_U3X(styleItem)*20);
            }
            else if (styleItem.StartsWith("height:"))
            {
                styleItem = styleItem.Replace("height:", string.Empty);
                watermark.c_Y3X = (int)(c_U3X(styleItem) * 20);
            }
            else if (styleItem.StartsWith("rotation"))
            {
                isHorizontalWatermark = false;
            }
        }
        if (isHorizontalWatermark)
        {
            watermark.Layout = WatermarkLayout.Horizontal;
        }
    }

    /// <summary>
    /// The first style item is taken as the font family with quotes and its prefix removed, so
    /// "font-family:\"Arial\"" becomes "Arial".
    /// </summary>
    private void c_B4X(XmlReader reader, TextWatermark watermark, int textHeight, int textWidth)
    {
        string style = reader.GetAttribute("style");
        if (style.Length == 0)
            return;
        string[] styleArray = style.Split(';');
        string fontName = styleArray[0];
        fontName = fontName.Replace("\"", string.Empty);
        watermark.FontName = fontName.Replace("font-family:", string.Empty);
        // A size is read only when the style has exactly two items; with one item or three or
        // more, the size and the stored dimensions are left unchanged.
        string fontSize = (styleArray.Length == 2 ? styleArray[1] : string.Empty);
        if (fontSize != string.Empty)
        {
            // "2in" is mapped to 144, which is 2 inches at 72 points per inch; any other size goes
            // through c_U3X.
            if (fontSize == "font-size:2in")
            {
                watermark.Size = 144;
            }
            else
            {
                fontSize = fontSize.Replace("font-size:", string.Empty);
                watermark.Size = c_U3X(fontSize);
            }
            watermark.c_Y3X = textHeight;
            watermark.c_A4X = textWidth;
        }
    }

    /// <summary>
    /// Returns the first non-null value of the attribute on an element with the given local name;
    /// matching elements without the attribute are passed over, and the stream is rewound on every
    /// return.
    /// </summary>
    private string FindAttributeValue(Stream stream, string elementName, string attributeName, string namespaceUri)
    {
        stream.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(stream);
        while (xtr.Read())
        {
            if (xtr.LocalName == elementName)
            {
                string value = xtr.GetAttribute(attributeName, namespaceUri);
                if (value != null)
                {
                    stream.Position = 0;
                    return value;
                }
            }
        }
        stream.Position = 0;
        return null;
    }

    private Picture c_H3X(MemoryStream stream)
    {
        XmlReader xtr = c_FXA.c_OTX(stream);
        Picture picture = new Picture(c_U7Q);
        // The pending run format is copied into the picture and then cleared, so it is not applied
        // to later items.
        if (c_URX != null)
            picture.c_BWW.c_MMW(c_URX);

        c_URX = null;
        c_H3X(xtr, picture);
        return picture;
    }

    private void c_H3X(XmlReader reader, INode node)
    {
        if (reader.IsEmptyElement)
            return;
        string rootNode = reader.LocalName;
        reader.Read();
        while (reader.LocalName != rootNode)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    // Style attributes are applied before the children, so c_H4X sees the width
                    // and height taken from the style.
                    case "shape":
                        c_G4X(reader, node);
                        Picture pct = node as Picture;
                        pct.c_YYW = true;
                        c_H4X(reader, node);
                        break;
                }
                reader.Read();
            }
            else
            {
                reader.Read();
            }
        }
    }

    private void c_H4X(XmlReader reader, INode node)
    {
        if (reader.IsEmptyElement)
            return;
        string rootNode = reader.LocalName;
        reader.Read();

        Picture pic = node as Picture;
        while (reader.LocalName != rootNode)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "imagedata":
                        string relId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        if (string.IsNullOrEmpty(relId))
                            break;
                        bool isHeaderFooter = (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer")) ? true : false;
                        // Saves the style size before LoadImage and restores it afterwards, so the
                        // image's own size does not replace it.
                        float width = pic.Width;
                        float height = pic.Height;
                        pic.LoadImage(c_F2X(relId, isHeaderFooter, false));
                        pic.Width = width;
                        pic.Height = height;
                        break;
                    case "wrap":
                        string type = reader.GetAttribute("type");
                        if (type != null)
                        {
                            pic.TextWrappingStyle = ParseWrappingStyle(type);
                        }
                        string side = reader.GetAttribute("side");
                        // A wrap element without a side attribute still applies its type.
                        if (side == null)
                            break;
                        pic.TextWrappingType = ParseWrappingType(side);
                        break;
                    case "bordertop":
                        c_L4X(reader, pic.c_N4X.Top);
                        break;
                    case "borderleft":
                        c_L4X(reader, pic.c_N4X.Left);
                        break;
                    case "borderbottom":
                        c_L4X(reader, pic.c_N4X.Bottom);
                        break;
                    case "borderright":
                        c_L4X(reader, pic.c_N4X.Right);
                        break;
                    default:
                        break;
                }
                reader.Read();
            }
            else
            {
                reader.Read();
            }
        }
    }

    /// <summary>
    /// Reads a VML border: the width is divided by 20, so "10" gives 0.5; a non-integer such as
    /// "1.5" makes int.Parse throw.
    /// </summary>
    private void c_L4X(XmlReader reader, Border border)
    {
        string lineStyle = reader.GetAttribute("type");
        if (lineStyle != null)
        {
            border.BorderType = c_NPQ(lineStyle, border);
        }
        lineStyle = reader.GetAttribute("width");
        if (lineStyle != null)
        {
            border.LineWidth = int.Parse(lineStyle, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
        }
    }

    private void c_G4X(XmlReader reader, INode node)
    {
        Picture imgBar = node as Picture;
        string styleValue = reader.GetAttribute("style");
        if (styleValue != null)
        {
            // Items that c_L4Z cannot split give null and are skipped; alt is always assigned, so
            // a missing attribute sets AlternativeText to null.
            styleValue = styleValue.Trim();
            char[] delimiter = { ';' };
            string[] splitedString = styleValue.Split(delimiter);
            string[] spltString2 = new string[2];
            for (int i = 0, count = splitedString.Length; i < count; i++)
            {
                spltString2 = c_L4Z(splitedString[i]);
                if (spltString2 != null)
                {
                    c_G4X(imgBar, spltString2[0], spltString2[1]);
                }
            }
        }
        imgBar.AlternativeText = reader.GetAttribute("alt");
    }

    private void c_G4X(Picture picture, string name, string value)
    {
        int zIndex;
        switch (name)
        {
            case "margin-left":
                picture.HorizontalPosition = c_U4X(value);
                break;
            case "margin-top":
                picture.VerticalPosition = c_U4X(value);
                break;
            case "width":
                picture.Width = c_U4X(value);
                break;
            case "height":
                picture.Height = c_U4X(value);
                break;
            // A positive z-index puts the picture in front of text, and zero or a negative one
            // puts it behind; for example, "-251658240" gives Behind.
            case "z-index":
                zIndex = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                picture.c_V4X = zIndex;
                picture.IsBelowText = zIndex > 0 ? false : true;
                if (picture.IsBelowText)
                {
                    picture.TextWrappingStyle = TextWrappingStyle.Behind;
                }
                else
                    picture.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
                break;
            case "mso-position-horizontal":
                picture.HorizontalAlignment = ParseHorizontalAlignment(value);
                break;
            case "mso-position-vertical":
                picture.VerticalAlignment = ParseVerticalAlignment(value);
                break;
            case "mso-position-vertical-relative":
                picture.VerticalOrigin = ParseVerticalOrigin(value);
                break;
            case "mso-position-horizontal-relative":
                picture.HorizontalOrigin = ParseHorizontalOrigin(value);
                break;
            // Items are applied in style order, so a relative origin given after
            // "position:absolute" replaces Column or Paragraph, while one given before it is
            // overwritten.
            case "position":
                if (!string.IsNullOrEmpty(value) && value == "absolute")
                {
                    picture.HorizontalOrigin = HorizontalOrigin.Column;
                    picture.VerticalOrigin = VerticalOrigin.Paragraph;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rewinds and walks the copied pict subtree into a new TextBox.
    /// </summary>
    private TextBox c_G3X(MemoryStream stream)
    {
        stream.Position = 0;
        XmlReader xtr = c_FXA.c_OTX(stream);
        TextBox txb = new TextBox(c_U7Q);
        c_G3X(xtr, txb);
        return txb;
    }

    private void c_G3X(XmlReader reader, INode node)
    {
        if (reader.IsEmptyElement)
            return;

        string rootNode = reader.LocalName;
        reader.Read();

        // SkipToContent moves past the leading markup so the loop starts on the shape element.
        SkipToContent(reader);

        while (reader.LocalName != rootNode)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    // Shape style is read first, and then c_B5X walks the shape's children into
                    // the same text box.
                    case "shape":
                        ReadTextBoxStyle(reader, node);
                        c_B5X(reader, node);
                        break;
                }
                reader.Read();
            }
            else
            {
                reader.Read();
            }
        }
    }

    /// <summary>
    /// The loop stops at the first end tag of any name, or at any node named like the root, so a
    /// child element left with unread children ends the walk at that child's end tag.
    /// </summary>
    private void c_B5X(XmlReader reader, INode node)
    {
        if (reader.IsEmptyElement)
            return;
        string rootNode = reader.LocalName;
        reader.Read();

        bool bIsNextNodeRead = false;

        while (reader.NodeType != XmlNodeType.EndElement &&
            reader.LocalName != rootNode)
        {
            // Reset on each pass, so only the fill handler can skip the extra Read.
            bIsNextNodeRead = false;
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "stroke":
                        ReadTextBoxStroke(reader, node as TextBox);
                        break;
                    case "textbox":
                        ReadTextBoxInset(reader, node as TextBox);
                        c_E5X(reader, node as TextBox);

                        // Clears the pending run format after c_E5X and before the content is
                        // read, so the text box content starts without it.
                        c_URX = null;

                        ReadTextBoxContent(reader, node);
                        break;
                    case "wrap":
                        string type = reader.GetAttribute("type");
                        if (type == null)
                            break;
                        (node as TextBox).TextBoxFormat.TextWrappingStyle = ParseWrappingStyle(type);
                        break;
                    case "fill":
                        // ReadTextBoxFillType reports whether it already advanced the reader, so the extra read
                        // is skipped and no sibling is lost.
                        bIsNextNodeRead = ReadTextBoxFill(reader, node as TextBox);
                        break;
                }
            }
            if (!bIsNextNodeRead)
                reader.Read();
        }
    }
}
}
