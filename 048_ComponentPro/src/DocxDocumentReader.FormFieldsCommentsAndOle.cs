using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Drawing;
using ComponentPro.Word;

#region IEnumSTATPROPSETSTG
namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
{
    #region FormFields
    /// <summary>
    /// Handles one child of a form field's properties. The cast with as gives null when node is not
    /// a FormField, and the first assignment would then throw.
    /// </summary>
    private void ReadFormFieldElement(System.Xml.XmlReader reader, INode node)
    {
        FormField field = node as FormField;
        switch (reader.LocalName)
        {
            case "name":
                // Name and the two macros take the attribute as read, so a missing val stores
                // null. Help and status text keep their old value instead.
                field.Name = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                break;

            case "enabled":
                field.Enabled = ReadOnOff(reader);
                break;

            case "calcOnExit":
                field.CalculateOnExit = ReadOnOff(reader);
                break;

            case "helpText":
                string helpText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (helpText != null)
                    field.Help = helpText;
                break;

            case "statusText":
                string statusText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (statusText != null)
                    field.StatusBarHelp = statusText;
                break;

            case "entryMacro":
                field.MacroOnStart = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                break;

            case "exitMacro":
                field.MacroOnEnd = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                break;

            case "checkBox":
                // Each kind of field gets its own child handler. If the field is another subtype,
                // the cast passes null and the nested handler throws on first use.
                c_J0Z(reader, new c_VXA(ReadCheckBoxElement), field as CheckBoxFormField);
                break;

            case "textInput":
                c_J0Z(reader, new c_VXA(ReadTextInputElement), field as TextFormField);
                break;

            case "ddList":
                c_J0Z(reader, new c_VXA(ReadDropDownElement), field as DropDownFormField);
                break;
        }
    }

    private void ReadCheckBoxElement(System.Xml.XmlReader reader, INode node)
    {
        CheckBoxFormField field = node as CheckBoxFormField;
        switch (reader.LocalName)
        {
            case "sizeAuto":
                bool autoSize = ReadOnOff(reader);
                // A present sizeAuto element with no attribute counts as true, so it selects Auto.
                field.SizeType = autoSize == true ? CheckBoxSizeType.Auto : CheckBoxSizeType.Exactly;
                break;

            case "default":
                field.DefaultCheckBoxValue = ReadOnOff(reader);
                break;

            case "checked":
                field.Checked = ReadOnOff(reader);
                break;

            case "size":
                // The stored value is in half-points and is halved with integer division, so 21
                // gives 10. Giving an explicit size also forces Exactly, whatever sizeAuto said.
                field.CheckBoxSize = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 2;
                field.SizeType = CheckBoxSizeType.Exactly;
                break;
        }
    }

    private void ReadTextInputElement(System.Xml.XmlReader reader, INode node)
    {
        TextFormField field = node as TextFormField;
        string format;
        switch (reader.LocalName)
        {
            case "type":
                string type = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Current date, current time and plain date all map to Date. Any unknown or
                // missing type becomes Regular.
                field.Type = c_V6Z(type);
                break;
            case "default":
                field.DefaultText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                break;
            case "maxLength":
                // int.Parse throws if val is missing or not a whole number. The same holds for
                // result and default in drop-down lists.
                field.MaximumLength = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                break;
            case "format":
                format = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // This depends on type having been read before format. If format comes first,
                // field.Type still holds its earlier value when choosing between TextFormat and
                // StringFormat.
                if (field.Type == TextFormFieldType.Regular)
                    field.TextFormat = c_W6Z(format);
                else
                    field.StringFormat = format;
                break;
        }
    }

    private void ReadDropDownElement(System.Xml.XmlReader reader, INode node)
    {
        DropDownFormField field = node as DropDownFormField;
        string listItem;
        int index, value;
        switch (reader.LocalName)
        {
            case "listEntry":
                listItem = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Entries are added in document order, so result and default are read as indexes
                // into this list.
                field.DropDownItems.Add(listItem);
                break;

            case "result":
                index = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                field.DropDownSelectedIndex = index;
                break;

            case "default":
                value = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                field.DefaultDropDownIndex = value;
                break;
        }
    }

    /// <summary>
    /// True only for the three form field types, checked against the field currently being read.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private bool c_HFX()
    {
        FieldType fieldType = c_XSW.FieldType;
        switch (fieldType)
        {
            case FieldType.FieldFormCheckBox:
            case FieldType.FieldFormDropDown:
            case FieldType.FieldFormTextInput:
                return true;
        }
        return false;
    }
#endif

    /// <summary>
    /// Matches exact, case-sensitive strings. Anything else, including null, gives None.
    /// </summary>
    private TextFormat c_W6Z(string format)
    {
        switch (format)
        {
            case "Uppercase":
                return TextFormat.Uppercase;
            case "Lowercase":
                return TextFormat.Lowercase;
            case "First capital":
                return TextFormat.FirstCapital;
            case "Title case":
                return TextFormat.Titlecase;
        }
        return TextFormat.None;
    }

    private TextFormFieldType c_V6Z(string type)
    {
        switch (type)
        {
            case "number":
                return TextFormFieldType.Number;
            case "currentDate":
            case "currentTime":
            case "date":
                return TextFormFieldType.Date;
        }
        return TextFormFieldType.Regular;
    }

    #endregion

    #region Comments

    /// <summary>
    /// Does nothing when the comments part is missing or empty. The stream is rewound first because
    /// it may have been read before.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void c_JSX()
    {
        PackageFile parts = c_ZUX("word/", "comments.xml");
        if (parts == null || parts.c_ZCG == null || parts.c_ZCG.Length == 0)
            return;
        parts.c_ZCG.Position = 0;
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(parts.c_ZCG);
        reader.XmlResolver = null;
        SkipToElement(reader, "comments");
        // Null is passed as the node because the root has no model object. Each child comment
        // creates its own object in c_NUX.
        c_J0Z(reader, new c_VXA(ReadBody), null);
    }
#endif

    /// <summary>
    /// Creates the id-to-comment map on first use. Dictionary.Add throws on a second comment with
    /// the same id.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void c_NUX(System.Xml.XmlReader reader)
    {
        if (c_ZKX == null)
            c_ZKX = new Dictionary<string, Comment>();

        Comment comment = new Comment(c_U7Q);
        string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_ZKX.Add(id, comment);
        ReadCommentAttributes(reader, comment);
        c_J0Z(reader, new c_VXA(ReadBody), comment);
    }
#endif

    private void ReadCommentAttributes(System.Xml.XmlReader reader, Comment comment)
    {
        // The id must be an integer here, although the dictionary key above keeps it as the raw
        // string.
        comment.Format.c_K7W = int.Parse(reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
        string author = reader.GetAttribute("author", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (author != null)
        {
            comment.Format.User = author;
        }
        string initials = reader.GetAttribute("initials", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (initials != null)
        {
            comment.Format.UserInitials = initials;
        }
    }

    /// <summary>
    /// A start mark that arrives outside a paragraph is held in c_DSX until a paragraph exists.
    /// Only ids found in c_B6G are pushed onto c_KSX.
    /// </summary>
    private void c_B2Z(System.Xml.XmlReader reader, Paragraph paragraph)
    {
        string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        CommentMark mark = new CommentMark(c_U7Q, int.Parse(id));
        if (paragraph != null)
            paragraph.Items.Add(mark);
        else
            c_DSX = mark;

        if (c_B6G.ContainsKey(id))
            c_KSX.Push(c_B6G[id]);
    }

    private void c_C2Z(System.Xml.XmlReader reader, Paragraph paragraph)
    {
        int id = int.Parse(reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
        CommentMark mark = new CommentMark(c_U7Q, id, CommentMarkType.CommentEnd);
        if (paragraph != null)
            paragraph.Items.Add(mark);
        else
            c_DSX = mark;
        // Pops only when the stack is not empty, so an end mark with no matching start does not
        // throw.
        if (c_ESX != null && c_ESX.Count > 0)
            c_ESX.Pop();
    }

    private void c_N3Z(ParagraphItem item)
    {
        if (c_VJX != null)
            c_VJX.CommentedItems.Add(item);
    }
    #endregion

    #region OleObjects
    /// <summary>
    /// Returns a control shape, an embedded or linked object, or null. Control is checked first, so
    /// a node with both is treated as a control.
    /// </summary>
    private ParagraphItem ReadObjectOrControl(System.Xml.XmlReader reader)
    {
        System.Xml.XmlNode node = ReadElementNode(reader);

        bool isShape = HasElement(node, "control");
        if (isShape)
            return CreateShape(node);

        bool isOle = HasElement(node, "OLEObject");
        if (isOle)
            return CreateOleObject(node);

        return null;
    }

    private OleObject CreateOleObject(System.Xml.XmlNode xmlNode)
    {
        OleObject oleObject = new OleObject(c_U7Q);
        // Object data is read before the preview image. ReadOleImageData attaches the picture to the object
        // that ReadOleObjectElement has already filled.
        ReadOleObjectElement(oleObject, xmlNode);
        ReadOleImageData(oleObject, xmlNode);
        return oleObject;
    }

    private void ReadOleObjectElement(OleObject oleObject, System.Xml.XmlNode xmlNode)
    {
        System.Xml.XmlNode oleNode = DocxXmlHelper.FindElement(xmlNode, "OLEObject");
        if (oleNode == null)
            return;

        System.Xml.XmlAttribute attrib = oleNode.Attributes["Type"];
        string linkType;
        if (attrib != null)
        {
            linkType = attrib.Value;
            // Only the exact value Link gives a link. Any other Type value gives embed. When Type
            // is absent, the link type is left unchanged.
            if (linkType == "Link")
                oleObject.SetLinkType(OleLinkType.Link);
            else
                oleObject.SetLinkType(OleLinkType.Embed);
        }

        attrib = oleNode.Attributes["ProgID"];
        // ProgID is read without a null check, so an OLEObject without it throws here.
        oleObject.ObjectType = attrib.Value;

        attrib = oleNode.Attributes["ObjectID"];
        if (attrib != null)
        {
            // Underscores are removed from the object id, so "_123" becomes "123".
            oleObject.OleStorageName = attrib.Value.Replace("_", string.Empty);
        }

        attrib = oleNode.Attributes["DrawAspect"];
        if (attrib != null && attrib.Value == "Content")
        {
            oleObject.DisplayAsIcon = false;
        }

        attrib = oleNode.Attributes["id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
        if (attrib == null) return;
        string rsId = attrib.Value;

        if (oleObject.LinkType == OleLinkType.Embed)
        {
            PackageFile zipEntry = GetEmbeddingPart(rsId);
            if (zipEntry == null)
                return;
            byte[] rawData = null;

            zipEntry.c_ZCG.Position = 0;
            // Office document types take the whole part as raw bytes. Other types are unwrapped
            // from a compound file, and only Package objects also get the two values from OleObjectData.
            if (c_N2X(oleObject.OleType))
            {
                rawData = new byte[zipEntry.c_ZCG.Length];
                zipEntry.c_ZCG.Read(rawData, 0, rawData.Length);
            }
            else
            {
                OleCompoundFile csf = null;
                csf = new OleCompoundFile(zipEntry.c_ZCG);
                OleObjectData format = new OleObjectData();
                format.c_ZCC(csf.c_YUV);
                rawData = format.NativeData;
                if (oleObject.OleType == OleObjectType.Package)
                    oleObject.SetPackageName(format.PackageFileName, format.PackageExtension);
            }
            // Rewinds the stream afterwards so later readers of the same part start at the
            // beginning.
            zipEntry.c_ZCG.Position = 0;
            oleObject.SetNativeData(rawData);
            oleObject.CreateObjectData(rawData, string.Empty);
        }
        else
        {
            oleObject.LinkPath = GetLinkTarget(rsId);
        }
    }

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private bool c_N2X(OleObjectType objectType)
    {
        bool isOfficeObject = false;
        if (objectType == OleObjectType.Excel_97_2003_Worksheet ||
            objectType == OleObjectType.ExcelBinaryWorksheet ||
            objectType == OleObjectType.ExcelChart ||
            objectType == OleObjectType.ExcelMacroWorksheet ||
            objectType == OleObjectType.ExcelWorksheet ||
            objectType == OleObjectType.PowerPoint_97_2003_Presentation ||
            objectType == OleObjectType.PowerPoint_97_2003_Slide ||
            objectType == OleObjectType.PowerPointMacroPresentation ||
            objectType == OleObjectType.PowerPointMacroSlide ||
            objectType == OleObjectType.PowerPointPresentation ||
            objectType == OleObjectType.PowerPointSlide ||
            objectType == OleObjectType.VisioDrawing ||
            objectType == OleObjectType.Word_97_2003_Document ||
            objectType == OleObjectType.WordDocument ||
            objectType == OleObjectType.WordMacroDocument)
            isOfficeObject = true;
        return isOfficeObject;
    }
#endif

    private void ReadOleImageData(OleObject oleObject, System.Xml.XmlNode xmlNode)
    {
        System.Xml.XmlNode node = DocxXmlHelper.FindElement(xmlNode, "imagedata");
        if (node == null) return;

        // Parts whose name starts with header or footer resolve images and relationships through
        // their own map rather than the main document's.
        bool isHeaderFooter = c_JRX.StartsWith("header") ||
                                c_JRX.StartsWith("footer");

        System.Xml.XmlAttribute attrib = node.Attributes["id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
        if (attrib == null) return;
        string oleImageRsId = attrib.Value;

        byte[] rawData = c_F2X(oleImageRsId, isHeaderFooter, false);

        Picture picture = new Picture(c_U7Q);
        picture.c_DNW(oleObject);
        picture.LoadImage(rawData);
        oleObject.SetPicture(picture);

        // Style from the shape, if present, sets the picture's size and position.
        attrib = DocxXmlHelper.FindElementAttribute(xmlNode, "shape", "style", null );
        if (attrib != null)
        {
            ReadPictureStyle(picture, attrib.Value);
            picture.c_YYW = true;
        }
    }

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private PackageFile GetEmbeddingPart(string relationshipId)
    {
        bool isHeaderFooter = c_JRX.StartsWith("header") ||
                                c_JRX.StartsWith("footer");

        string fileName = null;
        if (isHeaderFooter)
        {
            Dictionary<string, DictionaryEntry> dict = c_ZYX(c_JRX);
            // A relationship id that is not in the map throws KeyNotFoundException here, and so
            // does the main-document lookup.
            DictionaryEntry entry = dict[relationshipId];
            fileName = (string)entry.Value;
        }
        else
            fileName = c_LRX[relationshipId].Value.ToString();

        if (fileName == null) return null;
        // Removes the embeddings/ prefix because c_ZUX looks the name up inside word/embeddings/.
        fileName = fileName.Replace("embeddings/", null);
        return c_ZUX("word/embeddings/", fileName);
    }
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private string GetLinkTarget(string relationshipId)
    {
        bool isHeaderFooter = c_JRX.StartsWith("header") ||
                                c_JRX.StartsWith("footer");

        string fileName = null;
        if (isHeaderFooter)
        {
            Dictionary<string, DictionaryEntry> dict = c_ZYX(c_JRX);
            DictionaryEntry entry = dict[relationshipId];
            fileName = (string)entry.Value;
        }
        else
            fileName = c_LRX[relationshipId].Value.ToString();

        if (fileName == null) return null;

        return fileName.Replace("file:///", string.Empty);
    }
#endif
    #endregion

    #region Common
    private void c_XZX(ParagraphItem item)
    {
        if (c_BSX == c_HXA.B)
        {
            item.SetDeleted(true);
        }
        else if (c_BSX == c_HXA.C)
        {
            item.SetInserted(true);
        }
    }

    /// <summary>
    /// Any extra entries already on the format are copied aside and cleared before the properties
    /// are read. Afterwards entry 51849, if it was there, is put back, a new 10883 entry is added,
    /// and every older entry whose key the reader did not set is restored.
    /// </summary>
    private void c_D1Z(System.Xml.XmlReader reader, CharacterFormat format)
    {
        format.c_ZEY = true;
        SprmList extObj = null;

        if (format.PropertySprms != null && format.PropertySprms.Count > 0)
        {
            extObj = new SprmList();
            foreach (c_Y5A obj in format.PropertySprms)
            {
                extObj.c_JEC(obj);
            }
            format.PropertySprms.c_KXB();
        }

        c_J0Z(reader, new c_WXA(ReadCharacterProperty), format);
        // Runs only if entries existed before reading, so a format that had none gets no 10883
        // entry.
        if (format.PropertySprms != null && extObj != null)
        {
            c_Y5A data = extObj[51849];
            if (data != null)
            {
                format.PropertySprms.c_JEC(data);
            }
            c_Y5A newData = new c_Y5A(10883);
            format.PropertySprms.c_JEC(newData);

            foreach (c_Y5A oldData in extObj)
            {
                if (format.PropertySprms.c_S3W(oldData.c_XFB) == false)
                {
                    format.PropertySprms.c_JEC(oldData);
                }
            }
        }
    }

    /// <summary>
    /// Same as c_D1Z for paragraph formats, with keys 50799 and 9828.
    /// </summary>
    private void c_S1Z(System.Xml.XmlReader reader, ParagraphFormat format)
    {
        format.c_ZEY = true;
        SprmList extObj = null;

        if (format.PropertySprms != null && format.PropertySprms.Count > 0)
        {
            extObj = new SprmList();
            foreach (c_Y5A obj in format.PropertySprms)
            {
                extObj.c_JEC(obj);
            }
            format.PropertySprms.c_KXB();
        }

        c_J0Z(reader, new c_WXA(ReadParagraphProperty), format);
        if (format.PropertySprms != null && extObj != null)
        {
            c_Y5A data = extObj[50799];
            if (data != null)
            {
                format.PropertySprms.c_JEC(data);
            }
            c_Y5A newData = new c_Y5A(9828);
            format.PropertySprms.c_JEC(newData);
            foreach (c_Y5A oldData in extObj)
            {
                if (format.PropertySprms.c_S3W(oldData.c_XFB) == false)
                {
                    format.PropertySprms.c_JEC(oldData);
                }
            }
        }
    }

    private void c_M2Z(BodyItem item, bool isMainDocument)
    {
        if (isMainDocument)
        {
            item.SetDeleted(true);
            return;
        }
        item.SetInserted(true);
    }

    private System.Xml.XmlNode c_P2Z(System.Xml.XmlReader reader)
    {
        System.Xml.XmlNode node = ReadElementNode(reader);
        if (node.ChildNodes.Count == 0)
            return null;

        // An element holding only a comment between two whitespace nodes counts as empty, just
        // like one with no children.
        if (node.ChildNodes.Count == 3 &&
            node.ChildNodes[0].LocalName == "#whitespace" &&
            node.ChildNodes[1].LocalName == "#comment" &&
            node.ChildNodes[2].LocalName == "#whitespace")
            return null;
        return node;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Walks the children of the current element, calling handler once per child, and stops at the
    /// element's end tag or at end of file. An empty element has no children, so it returns at once
    /// and the handler is never called.
    /// </summary>
    private void c_J0Z(System.Xml.XmlReader reader, c_VXA handler, INode node)
    {
        if (reader.IsEmptyElement)
            return;

        c_R0Z(reader);

        string localName = reader.LocalName;
        // Moves past the opening tag and any nameless nodes. If the element has no children, the
        // reader stops on its own end tag, so the loop below never runs.
        c_V0Z(reader, reader.LocalName);

        if (!reader.EOF && reader.LocalName != localName)
        {
            do
            {
                // Whitespace and text nodes have an empty local name. They are skipped here so
                // handlers only see elements.
                if (reader.LocalName != string.Empty)
                    handler(reader, node);
                // After ReadElementNode has consumed a whole subtree with ReadNode, the reader already sits
                // on the next node. The flag makes this step skip one Read so that node is not
                // lost.
                Advance(reader);
            } while (!reader.EOF && reader.LocalName != localName);
        }
    }

    private void c_J0Z(System.Xml.XmlReader reader, c_WXA handler, FormatBase format)
    {
        if (reader.IsEmptyElement)
            return;

        c_R0Z(reader);

        string localName = reader.LocalName;
        c_V0Z(reader, reader.LocalName);

        if (!reader.EOF && reader.LocalName != localName)
        {
            do
            {
                handler(reader, format);
                Advance(reader);
            }
            while (!reader.EOF && reader.LocalName != localName);
        }
    }

    private void c_J0Z(System.Xml.XmlReader reader, c_XXA handler, IStyle style)
    {
        if (reader.IsEmptyElement)
            return;

        c_R0Z(reader);

        string localName = reader.LocalName;
        c_V0Z(reader, reader.LocalName);

        if (!reader.EOF && reader.LocalName != localName)
        {
            do
            {
                handler(reader, style);
                Advance(reader);
            }
            while (!reader.EOF && reader.LocalName != localName);
        }
    }

    /// <summary>
    /// Returns quietly when the root element is not rootName. The handler then never runs.
    /// </summary>
    private void ReadRootElement(Stream stream, string rootName, c_VXA handler)
    {
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
        reader.XmlResolver = null;
        reader.MoveToContent();

        if (reader.LocalName != rootName)
            return;
        c_J0Z(reader, handler, null);
    }

    private bool IsPictureGraphic(System.Xml.XmlNode xmlNode)
    {
        bool isPicture = false;
        System.Xml.XmlAttribute attrib = DocxXmlHelper.FindElementAttribute(xmlNode, "graphicData", "uri", null );
        if (attrib != null && attrib.Value == "http://schemas.openxmlformats.org/drawingml/2006/picture")
        {
            isPicture = true;
        }
        return isPicture;
    }

    /// <summary>
    /// Reads at least once, even when already on localName. It loops forever if localName never
    /// appears before end of file, because EOF is not checked.
    /// </summary>
    private void ReadToElement(System.Xml.XmlReader reader, string localName)
    {
        do
        {
            reader.Read();
        } while (reader.LocalName != localName);
    }

    /// <summary>
    /// Unlike ReadToElement, this does not read when already positioned on localName, and it stops at end
    /// of file.
    /// </summary>
    private void SkipToElement(System.Xml.XmlReader reader, string localName)
    {
        while (reader.LocalName != localName && !reader.EOF)
            reader.Read();
    }

    /// <summary>
    /// Advances the reader unless ReadElementNode has just set c_VYZ. In that case it only clears the flag,
    /// because ReadNode already moved the reader past the node it read.
    /// </summary>
    private void Advance(System.Xml.XmlReader reader)
    {
        if (c_VYZ == false)
            reader.Read();
        else
            c_VYZ = false;
    }

    /// <summary>
    /// Reads at least once and then skips nameless nodes and whitespace, leaving the reader on the
    /// next named node.
    /// </summary>
    private void SkipToNamedNode(System.Xml.XmlReader reader)
    {
        do
        {
            reader.Read();
        } while (reader.LocalName == string.Empty || reader.NodeType == XmlNodeType.Whitespace);
    }

    /// <summary>
    /// Skips the named start tag and any nameless nodes. It returns early on the matching end tag
    /// so an element with no children ends the loop there.
    /// </summary>
    private void c_V0Z(System.Xml.XmlReader reader, string localName)
    {
        while (reader.LocalName == localName || reader.LocalName == string.Empty)
        {
            reader.Read();
            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
                return;
        }
    }

    /// <summary>
    /// Loads the current element and its subtree into a DOM node and sets c_VYZ, so the next Advance
    /// call does not read past a sibling.
    /// </summary>
    private System.Xml.XmlNode ReadElementNode(System.Xml.XmlReader reader)
    {
        c_VYZ = true;
        return c_XWT.ReadNode(reader);
    }

    private string c_W0Z(System.Xml.XmlReader reader, string name, string namespaceUri)
    {
        if (reader.AttributeCount == 0)
            return null;
        if (namespaceUri == null)
            return reader.GetAttribute(name);
        else
            return reader.GetAttribute(name, namespaceUri);
    }

    /// <summary>
    /// The attribute is in twentieths of a point, so 240 gives 12.0. float.MaxValue marks a missing
    /// attribute.
    /// </summary>
    private float ReadTwipsAttribute(System.Xml.XmlReader reader, string name, string namespaceUri)
    {
        string val = c_W0Z(reader, name, namespaceUri);
        if (val != null)
            return (int.Parse(val, NumberStyles.Integer, CultureInfo.InvariantCulture)) / 20.0f;
        else
            return float.MaxValue;
    }

    /// <summary>
    /// Adds a zero before a leading dot so ".5in" becomes "0.5in". Inch values are converted to
    /// points, and everything else is parsed as points.
    /// </summary>
    private float c_U4X(string value)
    {
        if (value.StartsWith(".")) value = "0" + value;
        if (value.EndsWith("in"))
        {
            float inchVal = float.Parse(value.Replace("in", string.Empty), CultureInfo.InvariantCulture);
            return (float)UnitsConvertor.Instance.ConvertUnits(inchVal, PrintUnits.Inch, PrintUnits.Point);
        }

        // If Convert fails, float.Parse is tried next, and any exception from that reaches the
        // caller.
        try
        {
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
        catch (Exception) { }

        return float.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Renk convert işlemleri yapılmaktadır.
    /// </summary>
    private Color ParseColor(string color)
    {
        if (color == null)
            return Color.Empty;

        // The word auto is taken as black. A null colour gives Color.Empty, which callers can read
        // as unset.
        if (color == "auto")
            return Color.Black;

        if (color.StartsWith("fill darken") || color.StartsWith("fill lighten"))
        {
            return c_OKY(color);
        }

        // Tries hex first and falls back to named colours only when the hex parse gives Empty.
        Color retColor = ParseHexColor(color);
        if (retColor == Color.Empty)
            retColor = ParseNamedColor(color);
        return retColor;
    }

    private Color c_OKY(string color)
    {
        // One is added to the result of IndexOf, so equalIndex is never -1 and that part of the
        // check always passes. Without a "(", parsing starts at index 0.
        int equalIndex = color.IndexOf("(") + 1;
        int closeIndex = color.IndexOf(")");
        if (equalIndex != -1 && closeIndex != -1)
        {
            int val = int.Parse(color.Substring(equalIndex, closeIndex - equalIndex));
            string fillVal = color.StartsWith("fill darken") ? "1" : "2";
            int alpha = int.Parse("ef", NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int r = int.Parse("f0", NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int g = int.Parse("0" + fillVal, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            // The resulting colour packs the darken or lighten flag into green and the amount into
            // blue, for example "fill darken(153)" gives alpha 0xEF, red 0xF0, green 1 and blue
            // 153. An amount above 255 gives more than two hex digits and makes FromArgb throw.
            int b = int.Parse(val.ToString("X2"), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb(alpha, r, g, b);
        }
        return Color.White;
    }

    /// <summary>
    /// Renk Hexadecimal olarak gelirse burasi calisir
    /// <list type="bullet">
    /// <item>  <description>6 karakterden 3 karakter gonderilirse her karakter dubleks alinip konuyor</description></item>
    /// <item>  <description>6 karakterden fazla gelirse 6. karakterden sonrasi kesilir</description></item>
    /// <item>  <description>6 karakterden az gelirse bas taratfa 0 eklenip 6 karakter yapılıyor</description></item>
    /// </list>
    /// </summary>
    private Color ParseHexColor(string color)
    {
        color = color.Replace("#", string.Empty);
        if (color.Length > 6)
        {
            color = color.Substring(0, 6);
        }
        else if (color.Length < 6 && color.Length != 3)
        {
            int max = 6 - color.Length;
            for (int i = 0; i < max; i++)
                color = color.Insert(0, "0");
        }
        else if (color.Length == 3)
        {
            // Doubles each digit of a three-digit form, so "f0a" becomes "ff00aa".
            color = color.Insert(0, color[0].ToString());
            color = color.Insert(2, color[2].ToString());
            color = color.Insert(4, color[4].ToString());
        }
        try
        {
            string red = color.Substring(0, 2);
            string green = color.Substring(2, 2);
            string blue = color.Substring(4, 2);

            int r = int.Parse(red, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int g = int.Parse(green, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int b = int.Parse(blue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb(r, g, b);
        }
        catch { }
        return Color.Empty;
    }

    /// <summary>
    /// Renk name gelirse burasi calisir
    /// <list type="bullet">
    /// <item>  <description> eger renk degerinin yanisira baska [red] vs degerler olursa onlarin baslangic index'inden sonrasi kesilir</description></item>
    /// <item>  <description>renk name belirlenir</description></item>
    /// </list>
    /// </summary>
    private Color ParseNamedColor(string color)
    {
        int firstindex = color.IndexOf("[");
        if (firstindex != -1)
        {
            color = color.Remove(firstindex, color.Length - firstindex);
            color = color.Trim();
        }

        try
        {
            return ColorTranslator.FromHtml(color);
        }
        catch { }
        return Color.Empty;
    }

    /// <summary>
    /// An element with no attributes, or with any val other than 0, false or off, reads as true.
    /// </summary>
    private bool ReadOnOff(System.Xml.XmlReader reader)
    {
        bool val = true;
        if (reader.AttributeCount > 0)
        {
            string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value == "0" || value == "false" || value == "off")
                val = false;
        }
        return val;
    }

    /// <summary>
    /// Strips the folder prefix from the name and looks it up in that folder's parts. It returns
    /// null when the name is absent.
    /// </summary>
    private PackageFile c_ZUX(string folder, string fileName)
    {
        fileName = fileName.Replace(folder, string.Empty);
        PackageFolder relationshipPart = c_U7Q.c_CTX.FindFolder(folder);

        if (relationshipPart.Files.ContainsKey(fileName))
            return relationshipPart.Files[fileName];
        return null;
    }

    private bool IsTextBoxShape(System.Xml.XmlNode xmlNode)
    {
        System.Xml.XmlNode node = DocxXmlHelper.FindElement(xmlNode, "shape");
        if (node == null) return false;

        System.Xml.XmlAttribute attrib = node.Attributes["type"];
        // A shape with no type attribute still passes. Only a type other than the text box type
        // rejects it.
        if (attrib != null && attrib.Value != "#_x0000_t202")
        {
            return false;
        }

        node = DocxXmlHelper.FindElement(xmlNode, "textbox");
        if (node != null) return true;
        return false;
    }

    /// <summary>
    /// Only shape ids starting with one of the two watermark prefixes count as a watermark.
    /// </summary>
    private bool c_F5Z(System.Xml.XmlNode xmlNode)
    {
        System.Xml.XmlAttribute attrib = DocxXmlHelper.FindElementAttribute(xmlNode, "shape", "id", null );
        if (attrib == null) return false;

        if (!attrib.Value.StartsWith("PowerPlusWaterMarkObject") &&
        !attrib.Value.StartsWith("WordPictureWatermark"))
            return false;

        return true;
    }
    #endregion
}
#endregion
}
