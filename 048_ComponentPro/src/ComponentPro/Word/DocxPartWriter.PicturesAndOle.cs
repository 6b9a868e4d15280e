/*
 * Writes the VML picture and OLE object markup of a WordprocessingML document and records the
 * parts that markup refers to. WriteOleObjectElement either reuses an embedding already keyed in
 * c_NOY or allocates a new relationship, and for a new embedding it also queues a part in c_MOY
 * and a content type in c_OOY. It relies on c_F4Y, c_K4Y and c_E3Y to pick the file name,
 * relationship type and content type, and on c_H4Y and c_L4Y to build the embedded bytes. Revision
 * helpers open w:ins, w:del and w:rPrChange elements stamped with a running id and the document
 * author. The other helpers format sizes and highlight colors, collect relationship ids from
 * written XML, download an image and look up a built-in table style, and all of them write through
 * the shared writer c_VGR.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Drawing;

namespace ComponentPro.Word
{
    #region DocxPartWriter
	partial class DocxPartWriter
	{
        /// <summary>
        /// Single-character strings and a char kept as fields; backslash supplies the field code
        /// text written by c_J4Y.
        /// </summary>
        private readonly string backslash = '\\'.ToString();
        private readonly string quote = '"'.ToString();
        private readonly string nullChar = '\0'.ToString();
        private readonly char carriageReturn = '\r';

        private int c_SAR = 2;
        private int c_ZLY = 2;

        private string c_ONY = string.Empty;
        private Dictionary<string, int> c_JLY = new Dictionary<string, int>();

        /// <summary>
        /// Builds a VML style fragment from the picture's size scaled by its percentage factors,
        /// for example Width 200 at WidthScale 50 gives "width:100pt;height:…pt".
        /// </summary>
        private string c_WK0(Picture picture)
        {
            float width = picture.Width * (float)picture.WidthScale / 100;
            // float.ToString uses the current culture, so a comma decimal separator is swapped for
            // a dot; under a comma culture 72,5 becomes "72.5".
            string imageWidth = "width:" + width.ToString().Replace(",", ".") + "pt";

            imageWidth += ";";
            float height = picture.Height * (float)picture.HeightScale / 100;
            imageWidth += "height:" + height.ToString().Replace(",", ".") + "pt";
            return imageWidth;
        }
        /// <summary>
        /// Allocates a fresh relationship id for every call, so the same picture written twice gets
        /// two ids and two BodyPictures entries.
        /// </summary>
        private void WriteImageData(Picture picture)
        {
            string relationId = NextRelationshipId();
            // BodyPictures maps the id written into r:id back to the picture, so the id and the
            // entry must come from the same NextRelationshipId call.
            BodyPictures.Add(relationId, picture);
            c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
            c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships",
                relationId);
            c_VGR.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", "");
            c_VGR.WriteEndElement();
            // Sets exactly one of the two flags c_YMY or c_RMY, depending on picture.c_XYW.
            if (picture.c_XYW)
            {
                c_YMY = true;
            }
            else
            {
                c_RMY = true;
            }
        }        
        /// <summary>
        /// Writes one o:OLEObject element; all attributes are written before c_J4Y adds child
        /// elements, because XmlWriter does not accept an attribute once element content has
        /// started.
        /// </summary>
        private void WriteOleObjectElement(OleObject oleObject, string shapeId)
        {
            c_VGR.WriteStartElement("OLEObject", "urn:schemas-microsoft-com:office:office");
            String oleType;
            if (oleObject.LinkType == OleLinkType.Embed)
            {
                oleType = "Embed";
            }
            else
            {
                oleType = "Link";
            }
            c_VGR.WriteAttributeString("Type", oleType);
            c_VGR.WriteAttributeString("ProgID", oleObject.ObjectType);
            c_VGR.WriteAttributeString("ShapeID", shapeId);
            if (oleObject.DisplayAsIcon)
            {
                c_VGR.WriteAttributeString("DrawAspect", "Icon");
            }
            else
            {
                c_VGR.WriteAttributeString("DrawAspect", "Content");
            }

            string relationId = null;
            // An embedded storage name already in c_NOY reuses its relationship id and creates no
            // new part, so repeated references to one storage share one embedded file; linked
            // objects never enter c_NOY and always get a new relationship.
            if (c_NOY.ContainsKey(oleObject.OleStorageName) && 
                oleObject.LinkType == OleLinkType.Embed)
            {
                relationId = c_NOY[oleObject.OleStorageName];
                c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships",
                relationId);
                c_VGR.WriteAttributeString("ObjectID", "_" + oleObject.OleStorageName);
            }
            else
            {
                relationId = NextRelationshipId();
                c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships",
                    relationId);
                if (oleObject.LinkType == OleLinkType.Embed)
                {
                    // Registering the id here is what lets later objects with the same
                    // OleStorageName take the reuse branch above.
                    c_NOY.Add(oleObject.OleStorageName, relationId);
                }

                String target = null;
                if (oleObject.LinkType == OleLinkType.Embed)
                {
                    c_VGR.WriteAttributeString("ObjectID", "_" + oleObject.OleStorageName);
                    // The file name becomes the key of c_MOY and the part path under embeddings/,
                    // so the counter inside the name keeps keys distinct.
                    string fileName = c_F4Y(oleObject.OleType);
                    c_MOY.Add(fileName, c_H4Y(oleObject));
                    target = ("embeddings/" + fileName.ToString());
                    
                }
                else
                {
                    // Linked objects get the link-only child elements from c_J4Y; they are written
                    // only after UpdateMode, the last attribute of this element.
                    c_VGR.WriteAttributeString("UpdateMode", "Always");
                    c_J4Y();
                    target = oleObject.LinkPath.Replace(" ", "%20");
                    if (!string.IsNullOrEmpty(target) && !target.Contains("file:///"))
                    {
                        target = "file:///" + target;
                    }
                }
                // The content type comes from ObjectType, but the file name and relation type come
                // from OleType. Both must name the same format, or the part's extension and content
                // type will disagree.
                String relationType = c_K4Y(oleObject.OleType);
                // The DictionaryEntry carries the relationship type as key and the target as value
                // for c_C3Y.
                DictionaryEntry relation = new DictionaryEntry(relationType, target);
                c_C3Y(oleObject, relationId, relation);
                c_E3Y(oleObject.ObjectType);
            }
            c_VGR.WriteEndElement();
        }        

        /// <summary>
        /// Office document types are embedded straight from NativeData; PowerPoint_97_2003_Slide
        /// and every other type fall to c_L4Y, which rebuilds a compound file from the container.
        /// </summary>
        private Stream c_H4Y(OleObject oleObject)
        {
            Stream stream;
            switch (oleObject.OleType)
            {
                case OleObjectType.Excel_97_2003_Worksheet:
                case OleObjectType.ExcelBinaryWorksheet:
                case OleObjectType.ExcelChart:
                case OleObjectType.ExcelMacroWorksheet:
                case OleObjectType.ExcelWorksheet:
                case OleObjectType.PowerPoint_97_2003_Presentation:
                case OleObjectType.PowerPointMacroPresentation:
                case OleObjectType.PowerPointMacroSlide:
                case OleObjectType.PowerPointPresentation:
                case OleObjectType.PowerPointSlide:
                case OleObjectType.Word_97_2003_Document:
                case OleObjectType.WordDocument:
                case OleObjectType.WordMacroDocument:
                    stream = new MemoryStream(oleObject.NativeData);
                    break;
                case OleObjectType.PowerPoint_97_2003_Slide:
                default:
                    stream = c_L4Y(oleObject);
                    break;
            }
            return stream;
        }
        /// <summary>
        /// Opens the object's container, finds the storage named "_" plus OleStorageName, and
        /// copies each stream listed in that storage's c_MVV into a new compound file of the same
        /// name.
        /// </summary>
        private Stream c_L4Y(OleObject oleObject)
        {
            var container = new OleCompoundFile(oleObject.Container);
            var sourceStorage = container.c_YUV.c_EVV("_" + oleObject.OleStorageName);
            var targetContainer = new OleCompoundFile("_" + oleObject.OleStorageName, true);
            // Entry 0 of the new directory gets the class id that OleProgIds.GetClassId returns
            // for the object's OleType.
            targetContainer.CompoundFileDirectory.c_O7V[0].c_T7V = OleProgIds.GetClassId(oleObject.OleType);
            for (int i = 0, n = sourceStorage.c_MVV.Length; i < n; i++)
            {
                var output = targetContainer.c_YUV.c_NZQ(sourceStorage.c_MVV[i]);
                var input = sourceStorage.c_ZUV(sourceStorage.c_MVV[i]);
                // Each stream is read into a buffer sized to the whole input and written out in a
                // single Write.
                byte[] buffer = new byte[input.Length];
                input.Read(buffer, 0, buffer.Length);
                output.Write(buffer, 0, buffer.Length);
                input.Close();
                input.Dispose();
                output.Close();
                output.Dispose();
            }

            // The finished compound file is serialized by c_CBC into a fresh MemoryStream, which
            // becomes the embedded part's content.
            var result = new MemoryStream();
            targetContainer.c_CBC(result);
            return result;
        }
        /// <summary>
        /// Writes the three child elements that only linked OLE objects carry: LinkType,
        /// LockedField and FieldCodes.
        /// </summary>
        private void c_J4Y()
        {
            c_VGR.WriteStartElement("LinkType", "urn:schemas-microsoft-com:office:office");
            c_VGR.WriteString("EnhancedMetaFile");
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("LockedField", "urn:schemas-microsoft-com:office:office");
            c_VGR.WriteString("false");
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("FieldCodes", "urn:schemas-microsoft-com:office:office");
            // backslash is a backslash, so the field code text is two backslash characters followed by
            // "f 0".
            c_VGR.WriteString(backslash + backslash + "f 0");
            c_VGR.WriteEndElement();
        }
        /// <summary>
        /// Maps the ProgID for the type to an embedded file name; for example Excel.Sheet.12 with a
        /// counter value of 3 gives Microsoft_Office_Excel_Worksheet3.xlsx, and Excel.Chart.8
        /// shares the .xls name with Excel.Sheet.8.
        /// </summary>
        private string c_F4Y(OleObjectType objectType)
        {
            string result = null;
            string progId = OleProgIds.c_EQC(objectType, false);
            // The file name carries the NextCounterId() value, so it changes with each embedding. Any type
            // not listed falls back to oleObjectN.bin.
            switch (progId)
            {
                case "Excel.Chart.8":
                case "Excel.Sheet.8":
                    result = ("Microsoft_Office_Excel_97-2003_Worksheet" + NextCounterId().ToString() + ".xls");
                    break;
                case "Excel.Sheet.12":
                    result = ("Microsoft_Office_Excel_Worksheet" + NextCounterId().ToString() + ".xlsx");
                    break;
                case "Excel.SheetMacroEnabled.12":
                    result = ("Microsoft_Office_Excel_Macro-Enabled_Worksheet" + NextCounterId().ToString() + ".xlsm");
                    break;
                case "Excel.SheetBinaryMacroEnabled.12":
                    result = ("Microsoft_Office_Excel_Binary_Worksheet" + NextCounterId().ToString() + ".xlsb");
                    break;
                case "PowerPoint.Show.8":
                    result = ("Microsoft_Office_PowerPoint_97-2003_Presentation" + NextCounterId().ToString() + ".ppt");
                    break;
                case "PowerPoint.Show.12":
                    result = ("Microsoft_Office_PowerPoint_Presentation" + NextCounterId().ToString() + ".pptx");
                    break;
                case "Word.Document.8":
                    result = ("Microsoft_Office_Word_97-2003_Document" + NextCounterId().ToString() + ".doc");
                    break;
                case "Word.Document.12":
                    result = ("Microsoft_Office_Word_Document" + NextCounterId().ToString() + ".docx");
                    break;
                case "Word.DocumentMacroEnabled.12":
                    result = ("Microsoft_Office_Word_Macro-Enabled_Document" + NextCounterId().ToString() + ".docm");
                    break;
                case "PowerPoint.ShowMacroEnabled.12":
                    result = ("Microsoft_Office_PowerPoint_Macro-Enabled_Presentation" + NextCounterId().ToString() + ".pptm");
                    break;
                case "PowerPoint.SlideMacroEnabled.12":
                    result = ("Microsoft_Office_PowerPoint_Macro-Enabled_Slide" + NextCounterId().ToString() + ".sldm");
                    break;
                case "PowerPoint.Slide.12":
                    result = ("Microsoft_Office_PowerPoint_Slide" + NextCounterId().ToString() + ".sldx");
                    break;
                default:
                    result = ("oleObject" + NextCounterId().ToString() + ".bin");
                    break;
            }
            return result;
        }
        /// <summary>
        /// The ProgIDs of the newer package formats get the package relationship type; the .8
        /// formats and all others get the oleObject type, matching the .bin fallback of c_F4Y for
        /// unknown types.
        /// </summary>
        private string c_K4Y(OleObjectType objectType)
        {
            string result = null;
            string progId = OleProgIds.c_EQC(objectType, false);
            switch (progId)
            {
                case "Excel.Sheet.12":
                case "Excel.SheetBinaryMacroEnabled.12":
                case "PowerPoint.Show.12":
                case "Word.Document.12":
                case "Word.DocumentMacroEnabled.12":
                case "Excel.SheetMacroEnabled.12":
                case "PowerPoint.ShowMacroEnabled.12":
                case "PowerPoint.SlideMacroEnabled.12":
                case "PowerPoint.Slide.12":
                    result = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                    break;
                default:
                    result = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finds an OLEObject element under the node and registers the content type of its ProgID;
        /// it returns without effect when either the element or the attribute is missing.
        /// </summary>
        private void c_E3Y(XmlNode node)
        {
            XmlNode oleNode = DocxXmlHelper.FindElement(node, "OLEObject");
            if (oleNode == null)
            {
                return;
            }
            XmlAttribute progIdAttribute = oleNode.Attributes["ProgID"];
            if (progIdAttribute == null)
            {
                return;
            }
            c_E3Y(progIdAttribute.Value);
        }
        /// <summary>
        /// Maps a ProgID to a content type and adds it to c_OOY only once, so repeated objects of
        /// one format leave a single entry; unknown ProgIDs get the generic oleObject content type.
        /// </summary>
        private void c_E3Y(string progId)
        {
            string result = null;
            switch (progId)
            {
                case "Excel.Chart.8":
                case "Excel.Sheet.8":
                    result = ("application/vnd.ms-excel");
                    break;
                case "Excel.Sheet.12":
                    result = ("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                    break;
                case "Excel.SheetBinaryMacroEnabled.12":
                    result = ("application/vnd.ms-excel.sheet.binary.macroEnabled.12");
                    break;
                case "Excel.SheetMacroEnabled.12":
                    result = ("application/vnd.ms-excel.sheet.macroEnabled.12");
                    break;
                case "PowerPoint.Show.8":
                    result = ("application/vnd.ms-powerpoint");
                    break;
                case "PowerPoint.Show.12":
                    result = ("application/vnd.openxmlformats-officedocument.presentationml.presentation");
                    break;
                case "Word.Document.8":
                    result = ("application/msword");
                    break;
                case "Word.Document.12":
                    result = ("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                    break;
                case "Word.DocumentMacroEnabled.12":
                    result = ("application/vnd.ms-word.document.macroEnabled.12");
                    break;
                case "PowerPoint.ShowMacroEnabled.12":
                    result = ("application/vnd.ms-powerpoint.presentation.macroEnabled.12");
                    break;
                case "PowerPoint.SlideMacroEnabled.12":
                    result = ("application/vnd.ms-powerpoint.slide.macroEnabled.12");
                    break;
                case "PowerPoint.Slide.12":
                    result = ("application/vnd.openxmlformats-officedocument.presentationml.slide");
                    break;
                default:
                    result = ("application/vnd.openxmlformats-officedocument.oleObject");
                    break;
            }
            if (result != null && !c_OOY.Contains(result))
            {
                c_OOY.Add(result);
            }
        }
        
        private XmlDocument c_J8Z = new XmlDocument();
        /// <summary>
        /// Post-increment returns the current c_NNY before advancing it, so a counter at 0 yields
        /// "0" and then "1".
        /// </summary>
        private string c_DXY()
        {
            return (c_NNY++).ToString();
        }
        /// <summary>
        /// Opens w:ins for an insert revision or w:del for a delete revision, checking insert
        /// first; when neither flag is set nothing is opened and the caller must not write an end
        /// element.
        /// </summary>
        private void c_PB0(ParagraphItem item)
        {
            if (item.IsInsertRevision)
            {
                c_KD0("ins");
            }
            else if (item.IsDeleteRevision)
            {
                c_KD0("del");
            }
        }
        /// <summary>
        /// Opens the element and leaves it open. WriteRunProperties closes it itself; after c_PB0 the caller
        /// must write the matching end element.
        /// </summary>
        private void c_KD0(string elementName)
        {
            c_VGR.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Each revision element takes the next c_DXY value as its w:id.
            c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_DXY());
            string author;
            // Without built-in document properties the author attribute is still written, with an
            // empty value.
            if (c_U7Q.BuiltinDocumentProperties != null)
            {
                author = c_U7Q.BuiltinDocumentProperties.Author;
            }
            else
            {
                author = string.Empty;
            }
            c_VGR.WriteAttributeString("author", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", author);
        }
        /// <summary>
        /// Writes w:rPrChange with a nested w:rPr holding the earlier run properties.
        /// </summary>
        private void WriteRunProperties(CharacterFormat format)
        {
            c_KD0("rPrChange");
            c_VGR.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // c_FF0 runs only when IsSet reports key 73 or 74; otherwise the w:rPr stays empty.
            if (format.IsSet(73) ||
                format.IsSet(74))
            {
                c_FF0(format);
            }
            // The first end element closes w:rPr and the second closes the w:rPrChange opened by
            // c_KD0.
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }
        /// <summary>
        /// System.Math.Round rounds halves to the even neighbour, so 2.5 gives "2" and 3.5 gives
        /// "4"; the invariant culture keeps the digits free of local formatting.
        /// </summary>
        public string c_EQC(float c_JNB)
        {
            return ((int)System.Math.Round(c_JNB)).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns true only when top and bottom are exactly 0 and left and right are exactly 108;
        /// any other value counts as non-default.
        /// </summary>
        public bool IsDefaultCellPaddings(Paddings c_AM0)
        {
            if (c_AM0.Top != 0f ||
                 c_AM0.Bottom != 0f ||
                 c_AM0.Left != 108.0f ||
                 c_AM0.Right != 108.0f)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Downloads the URL and decodes the bytes as an image; any exception, including the cast
        /// failing for a scheme that does not produce an HttpWebRequest, ends in a null result.
        /// </summary>
        public Image c_L7X(string c_ZND)
        {
            Image image = null;
            try
            {
                System.Net.HttpWebRequest request = 
                    (System.Net.HttpWebRequest)System.Net.WebRequest.Create(c_ZND);
                if (request != null)
                {
                    request.AllowWriteStreamBuffering = true;
                    System.Net.WebResponse response = request.GetResponse();
                    Stream stream = response.GetResponseStream();
                    // The response is copied into memory in 4096-byte chunks; memory is left open
                    // because Image.FromStream needs its stream to stay open for the life of the
                    // image.
                    MemoryStream memory = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memory.Write(buffer, 0, read);
                    }
                    // Rewinding is required because the copy left the position at the end, where
                    // FromStream would find no data.
                    memory.Position = 0;
                    image = Image.FromStream(memory);
                    response.Close();
                }
            }
            catch
            {
            }
            return image;
        }
        /// <summary>
        /// Pre-increment, so the first call returns the previous c_OMY plus one.
        /// </summary>
        private int c_T3Y()
        {
            return ++c_OMY;
        }

        /// <summary>
        /// Rewinds the stream and scans every node for relationship ids, returning them in document
        /// order with duplicates kept.
        /// </summary>
        private List<string> c_U7X(Stream stream)
        {
            stream.Position = 0;
            var xmlReader = c_FXA.c_OTX(stream);
            List<string> list = new List<string>();
            bool bContinue = false;
            do
            {
                bContinue = false;
                xmlReader.Read();
                string attribute = string.Empty, href = string.Empty;
                // Elements are matched by local name only, so an element with a listed name in any
                // namespace is checked; XmlReader.GetAttribute returns null when the attribute is
                // absent.
                switch (xmlReader.LocalName)
                {
                    case "fill":
                    case "chart":
                    case "imagedata":
                    case "stroke":
                    case "control":
                    case "OLEObject":
                    case "hyperlink":
                        attribute = xmlReader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        href = xmlReader.GetAttribute("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        break;
                    case "blip":
                        attribute = xmlReader.GetAttribute("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        break;
                    // relIds can carry up to four ids; each non-empty one is added here, so
                    // dm="rId5" lo="rId6" adds rId5 then rId6.
                    case "relIds":
                        attribute = xmlReader.GetAttribute("dm", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        if (!string.IsNullOrEmpty(attribute))
                        {
                            list.Add(attribute);
                        }

                        attribute = xmlReader.GetAttribute("lo", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        if (!string.IsNullOrEmpty(attribute))
                        {
                            list.Add(attribute);
                        }

                        attribute = xmlReader.GetAttribute("qs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        if (!string.IsNullOrEmpty(attribute))
                        {
                            list.Add(attribute);
                        }

                        attribute = xmlReader.GetAttribute("cs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        if (!string.IsNullOrEmpty(attribute))
                        {
                            list.Add(attribute);
                        }
                        // bContinue stops the shared check below from adding the last value read
                        // (cs) a second time.
                        bContinue = true;
                        break;
                }
                if (attribute != null && attribute != string.Empty &&
                    !bContinue)
                {
                    list.Add(attribute);
                }
                // href is collected separately, so an element with both id and href contributes
                // two entries.
                if (href != null && href != string.Empty)
                {
                    list.Add(href);
                }

            } while (!xmlReader.EOF);
            return list;
        }

        /// <summary>
        /// Maps a color to a highlight name; Gold maps to darkYellow, DarkGray or ARGB
        /// (0,128,128,128) map to darkGray, and every color not listed maps to none.
        /// </summary>
        private string c_TCZ(Color color)
        {
            if (color == System.Drawing.Color.Black)
            {
                return "black";
            }
            else if (color == System.Drawing.Color.Blue)
            {
                return "blue";
            }
            else if (color == System.Drawing.Color.Cyan)
            {
                return "cyan";
            }
            else if (color == System.Drawing.Color.DarkBlue)
            {
                return "darkBlue";
            }
            else if (color == System.Drawing.Color.DarkCyan)
            {
                return "darkCyan";
            }
            else if (color == System.Drawing.Color.DarkGray ||
                     color == System.Drawing.Color.FromArgb(0, 128, 128, 128))
            {
                return "darkGray";
            }
            else if (color == System.Drawing.Color.DarkGreen)
            {
                return "darkGreen";
            }
            else if (color == System.Drawing.Color.DarkMagenta)
            {
                return "darkMagenta";
            }
            else if (color == System.Drawing.Color.DarkRed)
            {
                return "darkRed";
            }
            else if (color == System.Drawing.Color.Green)
            {
                return "green";
            }
            else if (color == System.Drawing.Color.Gold)
            {
                return "darkYellow";
            }
            else if (color == System.Drawing.Color.LightGray)
            {
                return "lightGray";
            }
            else if (color == System.Drawing.Color.Magenta)
            {
                return "magenta";
            }
            else if (color == System.Drawing.Color.Red)
            {
                return "red";
            }
            else if (color == System.Drawing.Color.White)
            {
                return "white";
            }
            else if (color == System.Drawing.Color.Yellow)
            {
                return "yellow";
            }
            else
            {
                return "none";
            }
        }

        /// <summary>
        /// Tries the names Normal Table, NormalTable, Table Normal and TableNormal in that order; a
        /// name that is missing or is not a table style moves on to the next, and true means one of
        /// them is a table style.
        /// </summary>
        private bool c_ECZ()
        {
            Style style = c_U7Q.Styles.FindByName("Normal Table") as Style;
            if (style == null || (style != null && style.StyleType != StyleType.TableStyle))
            {
                style = c_U7Q.Styles.FindByName("NormalTable") as Style;
                if (style == null || (style != null && style.StyleType != StyleType.TableStyle))
                {
                    style = c_U7Q.Styles.FindByName("Table Normal") as Style;
                    if (style == null || (style != null && style.StyleType != StyleType.TableStyle))
                    {
                        style = c_U7Q.Styles.FindByName("TableNormal") as Style;
                        if (style == null || (style != null && style.StyleType != StyleType.TableStyle))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
    #endregion
}
