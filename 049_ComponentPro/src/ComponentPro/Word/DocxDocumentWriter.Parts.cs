// Written from their callers (Save, the Word 2010 writer DocxDocumentWriter's entry, and its style, header and note writers):
// the package parts no part of DocxDocumentWriter writes: settings, the settings' relationships of the source package,
// numbering, comments, the notes' separators and notes, the package relationships and the content types, and the
// styles' defaults. The numbering, settings and comments parts follow 048's twin DocxPartWriter (CreateNumberingStream,
// CreateSettingsStream, CreateCommentsStream, WriteComment) under DocxDocumentWriter's members; the package's order follows DocxPackageWriter, which drives DocxPartWriter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";

        /// <summary>
        /// word/settings.xml: write protection, view and zoom, proofing state, protection, revisions, tab stop,
        /// hyphenation, odd and even headers, form shading, the note ids (footnotePr, endnotePr: the separators 0
        /// and 1 and an id for each note part the reader kept, recorded in c_WOY/c_XOY for CopyCapturedNotes), the kept or
        /// generated compatibility settings and the document variables. It runs after the body, which sets the note
        /// flags.
        /// </summary>
        private void SaveSettings()
        {
            WordDocument document = _document;
            MemoryStream stream = new MemoryStream();
            _writer = c_CMY(stream);
            _writer.WriteStartElement("w", "settings", WordprocessingNamespace);
            _writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            if (document.c_H5W)
            {
                _writer.WriteStartElement("writeProtection", WordprocessingNamespace);
                _writer.WriteAttributeString("recommended", WordprocessingNamespace, "1");
                _writer.WriteEndElement();
            }
            if (document.ViewSetup.DocumentViewType == DocumentLayout.OutlineLayout)
            {
                WriteValue("view", "outline");
            }
            else if (document.ViewSetup.DocumentViewType == DocumentLayout.WebLayout)
            {
                WriteValue("view", "web");
            }
            _writer.WriteStartElement("zoom", WordprocessingNamespace);
            _writer.WriteAttributeString("percent", WordprocessingNamespace, document.ViewSetup.ZoomPercent.ToString(CultureInfo.InvariantCulture));
            _writer.WriteEndElement();
            WriteToggle("doNotDisplayPageBoundaries", document.c_Q5W.c_ZJY);
            WriteToggle("displayBackgroundShape", document.Background.Type != BackgroundType.None);
            WriteToggle("mirrorMargins", document.c_Q5W.c_YJY);
            if (document.c_P5W == null || (document.c_P5W.c_W8Y == null && document.c_P5W.c_X8Y == null))
            {
                _writer.WriteStartElement("proofState", WordprocessingNamespace);
                _writer.WriteAttributeString("spelling", WordprocessingNamespace, "clean");
                _writer.WriteAttributeString("grammar", WordprocessingNamespace, "clean");
                _writer.WriteEndElement();
            }
            WriteToggle("trackRevisions", document.TrackChanges);
            string protection = null;
            switch (document.ProtectionType)
            {
                case ProtectionType.AllowOnlyComments:
                    protection = "comments";
                    break;
                case ProtectionType.AllowOnlyFormFields:
                    protection = "forms";
                    break;
                case ProtectionType.AllowOnlyRevisions:
                    protection = "trackedChanges";
                    break;
            }
            if (protection != null)
            {
                _writer.WriteStartElement("documentProtection", WordprocessingNamespace);
                _writer.WriteAttributeString("edit", WordprocessingNamespace, protection);
                _writer.WriteAttributeString("enforcement", WordprocessingNamespace, "1");
                _writer.WriteEndElement();
            }
            WriteValue("defaultTabStop", ((int)Math.Round(document.Sections[0].PageSetup.DefaultTabWidth * 20)).ToString(CultureInfo.InvariantCulture));
            WriteToggle("autoHyphenation", document.c_Q5W.c_A9Y);
            WriteToggle("evenAndOddHeaders", document.Sections[0].PageSetup.DifferentOddAndEvenPages);
            WriteToggle("doNotShadeFormData", !document.c_Q5W.c_B9Y);
            if (HasFootnotes)
            {
                _writer.WriteStartElement("footnotePr", WordprocessingNamespace);
                saveNoteIds("footnote", document.c_M1X.Count, c_WOY);
                _writer.WriteEndElement();
            }
            if (HasEndnotes)
            {
                _writer.WriteStartElement("endnotePr", WordprocessingNamespace);
                saveNoteIds("endnote", document.c_L1X.Count, c_XOY);
                _writer.WriteEndElement();
            }
            if (document.c_E2Y)
            {
                foreach (XmlNode node in document.c_W5Y)
                {
                    node.WriteTo(_writer);
                }
            }
            else
            {
                _writer.WriteStartElement("compat", WordprocessingNamespace);
                WriteToggle("doNotExpandShiftReturn", document.c_Q5W.c_G9Y);
                WriteToggle("balanceSingleByteDoubleByteWidth", document.c_Q5W.c_F9Y);
                WriteToggle("adjustLineHeightInTable", document.c_Q5W.c_H9Y);
                WriteToggle("doNotUseHTMLParagraphAutoSpacing", document.c_Q5W.c_J9Y);
                WriteToggle("splitPgBreakAndParaMark", true);
                _writer.WriteEndElement();
            }
            if (document.Variables.Count > 0)
            {
                _writer.WriteStartElement("docVars", WordprocessingNamespace);
                foreach (string name in document.Variables.c_FTD.Keys)
                {
                    _writer.WriteStartElement("docVar", WordprocessingNamespace);
                    _writer.WriteAttributeString("name", WordprocessingNamespace, name);
                    _writer.WriteAttributeString("val", WordprocessingNamespace, document.Variables.c_FTD[name]);
                    _writer.WriteEndElement();
                }
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.Flush();
            _package.AddEntry("word\\settings.xml", stream, false, FileAttributes.Archive);
        }

        // The separators' ids 0 and 1, then an id (the next note id) for each note part the reader kept.
        private void saveNoteIds(string elementName, int keptCount, List<int> ids)
        {
            saveNoteId(elementName, 0);
            saveNoteId(elementName, 1);
            for (int i = 0; i < keptCount; i++)
            {
                int id = c_ZLY++;
                ids.Add(id);
                saveNoteId(elementName, id);
            }
        }

        private void saveNoteId(string elementName, int id)
        {
            _writer.WriteStartElement(elementName, WordprocessingNamespace);
            _writer.WriteAttributeString("id", WordprocessingNamespace, id.ToString(CultureInfo.InvariantCulture));
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The settings' relationships of the document read (word/_rels/settings.xml.rels: an attached template, a
        /// mail merge data source), copied as they are.
        /// </summary>
        private void SaveSettingsRelations()
        {
            DocxPackage package = _document.c_CTX;
            if (package == null)
            {
                return;
            }
            PackageFolder folder = package.FindFolder("word/");
            if (folder != null && folder.c_WYA.ContainsKey("word/_rels/settings.xml.rels"))
            {
                RelationshipPart relationships = folder.c_WYA["word/_rels/settings.xml.rels"];
                if (relationships.c_ZCG != null && _package.c_UUD("word/_rels/settings.xml.rels") == -1)
                {
                    relationships.c_ZCG.Position = 0;
                    _package.AddEntry("word\\_rels\\settings.xml.rels", relationships.c_ZCG, false, FileAttributes.Archive);
                }
            }
        }

        /// <summary>
        /// word/numbering.xml, when the document has list styles or list overrides: the picture bullets (SavePictureBullets,
        /// which records their pictures in BulletPictures for the numbering relationships), an abstract numbering for each
        /// list style, a numbering instance numId i+1 for abstract i, and the override instances c_FBZ gave ids to
        /// (c_QOY), each with its level overrides.
        /// </summary>
        private void SaveNumbering()
        {
            WordDocument document = _document;
            if (document.ListStyles.Count == 0 && document.ListOverrides.Count == 0)
            {
                return;
            }
            c_VOY = true;
            MemoryStream stream = new MemoryStream();
            _writer = c_CMY(stream);
            _writer.WriteStartElement("w", "numbering", WordprocessingNamespace);
            _writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            _writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            _writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
            if (document.ListStyles.Count > 0)
            {
                SavePictureBullets(document.ListStyles);
                int abstractId = 0;
                foreach (ListStyle listStyle in document.ListStyles)
                {
                    _writer.WriteStartElement("abstractNum", WordprocessingNamespace);
                    _writer.WriteAttributeString("abstractNumId", WordprocessingNamespace, abstractId.ToString(CultureInfo.InvariantCulture));
                    for (int i = 0; i < listStyle.Levels.Count; i++)
                    {
                        SaveListLevel(listStyle.Levels[i], i);
                    }
                    _writer.WriteEndElement();
                    abstractId++;
                }
                for (int i = 0; i < document.ListStyles.Count; i++)
                {
                    saveNumberingInstance(i + 1, i, null);
                }
                foreach (int listIndex in c_QOY.Keys)
                {
                    Dictionary<int, string> overrides = c_QOY[listIndex];
                    foreach (int id in overrides.Keys)
                    {
                        saveNumberingInstance(id, listIndex, document.ListOverrides.FindOverrideStyle(overrides[id]));
                    }
                }
            }
            _writer.WriteEndElement();
            _writer.Flush();
            _package.AddEntry("word\\numbering.xml", stream, false, FileAttributes.Archive);
        }

        // A w:num: its id, the abstract numbering it takes, and the levels an override list changes (a new start,
        // a whole level).
        private void saveNumberingInstance(int id, int abstractId, c_MZA overrides)
        {
            _writer.WriteStartElement("num", WordprocessingNamespace);
            _writer.WriteAttributeString("numId", WordprocessingNamespace, id.ToString(CultureInfo.InvariantCulture));
            WriteValue("abstractNumId", abstractId.ToString(CultureInfo.InvariantCulture));
            if (overrides != null)
            {
                for (int i = 0; i < overrides.OverrideLevels.Count; i++)
                {
                    OverrideLevelFormat format = overrides.OverrideLevels[i];
                    _writer.WriteStartElement("lvlOverride", WordprocessingNamespace);
                    _writer.WriteAttributeString("ilvl", WordprocessingNamespace, i.ToString(CultureInfo.InvariantCulture));
                    if (format.IsStart)
                    {
                        WriteValue("startOverride", format.c_HAY.ToString(CultureInfo.InvariantCulture));
                    }
                    if (format.IsOverrideLevel)
                    {
                        SaveListLevel(format.OverridedFormat, i);
                    }
                    _writer.WriteEndElement();
                }
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// word/comments.xml: each comment the body referred to (c_ATW), with its author, initials and text.
        /// </summary>
        private void SaveComments()
        {
            MemoryStream stream = new MemoryStream();
            _writer = c_CMY(stream);
            _writer.WriteStartElement("w", "comments", WordprocessingNamespace);
            saveStoryNamespaces();
            foreach (string id in c_ATW.Keys)
            {
                Comment comment = c_ATW[id];
                _writer.WriteStartElement("comment", WordprocessingNamespace);
                _writer.WriteAttributeString("id", WordprocessingNamespace, id);
                _writer.WriteAttributeString("author", WordprocessingNamespace, comment.Format.User ?? string.Empty);
                _writer.WriteAttributeString("initials", WordprocessingNamespace, comment.Format.UserInitials ?? string.Empty);
                body(comment.Body.BodyItems, true);
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.Flush();
            _package.AddEntry("word\\comments.xml", stream, false, FileAttributes.Archive);
        }

        // The prefixes a story part's content (pictures, VML shapes, relationship ids) is written with, declared on
        // its root as on the header and footer parts'.
        private void saveStoryNamespaces()
        {
            _writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
            _writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
            _writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            _writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            _writer.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
            _writer.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            _writer.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            _writer.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        }

        /// <summary>
        /// Opens the notes part's root (w:footnotes or w:endnotes) and writes its separator (id 0) and
        /// continuation separator (id 1) notes; SaveNotes closes the root.
        /// </summary>
        private void SaveNoteSeparators(string rootName, string itemName)
        {
            _writer.WriteStartElement("w", rootName, WordprocessingNamespace);
            saveStoryNamespaces();
            saveSeparatorNote(itemName, "separator", 0);
            saveSeparatorNote(itemName, "continuationSeparator", 1);
        }

        private void saveSeparatorNote(string itemName, string kind, int id)
        {
            _writer.WriteStartElement(itemName, WordprocessingNamespace);
            _writer.WriteAttributeString("type", WordprocessingNamespace, kind);
            _writer.WriteAttributeString("id", WordprocessingNamespace, id.ToString(CultureInfo.InvariantCulture));
            _writer.WriteStartElement("p", WordprocessingNamespace);
            _writer.WriteStartElement("pPr", WordprocessingNamespace);
            _writer.WriteStartElement("spacing", WordprocessingNamespace);
            _writer.WriteAttributeString("after", WordprocessingNamespace, "0");
            _writer.WriteAttributeString("line", WordprocessingNamespace, "240");
            _writer.WriteAttributeString("lineRule", WordprocessingNamespace, "auto");
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            _writer.WriteStartElement("r", WordprocessingNamespace);
            _writer.WriteStartElement(kind, WordprocessingNamespace);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        /// <summary>
        /// One note (w:footnote or w:endnote) under the id its reference was written with, with its text; an
        /// auto-numbered note's first paragraph begins with the note's number (footnoteRef or endnoteRef).
        /// </summary>
        private void SaveNote(Footnote note, bool isEndnote, int id)
        {
            _writer.WriteStartElement(isEndnote ? "endnote" : "footnote", WordprocessingNamespace);
            _writer.WriteAttributeString("id", WordprocessingNamespace, id.ToString(CultureInfo.InvariantCulture));
            pendingNoteReference = note.IsAutoNumbered ? (isEndnote ? "endnoteRef" : "footnoteRef") : null;
            pendingNoteFormat = note.MarkerCharacterFormat;
            body(note.Body.BodyItems, true);
            pendingNoteReference = null;
            pendingNoteFormat = null;
            _writer.WriteEndElement();
        }

        // The note number run the next paragraph of a note begins with (set by SaveNote, written by save(Paragraph)).
        private string pendingNoteReference;
        private CharacterFormat pendingNoteFormat;

        private void saveNoteReference()
        {
            if (pendingNoteReference == null)
            {
                return;
            }
            _writer.WriteStartElement("r", WordprocessingNamespace);
            SaveRunProperties(pendingNoteFormat);
            _writer.WriteStartElement(pendingNoteReference, WordprocessingNamespace);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            pendingNoteReference = null;
        }

        /// <summary>
        /// _rels/.rels: the main document, the core and extended properties, and the custom properties when the
        /// document has them.
        /// </summary>
        private void SavePackageRelations()
        {
            MemoryStream stream = new MemoryStream();
            _writer = c_CMY(stream);
            _writer.WriteStartElement("Relationships", RelationshipsNamespace);
            saveRelationship(stream, "rId1", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", "word/document.xml");
            saveRelationship(stream, "rId2", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "docProps/core.xml");
            saveRelationship(stream, "rId3", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", "docProps/app.xml");
            if (_document.CustomDocumentProperties != null && _document.CustomDocumentProperties.Count > 0)
            {
                saveRelationship(stream, "rId4", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", "docProps/custom.xml");
            }
            _writer.WriteEndElement();
            _writer.Flush();
            _package.AddEntry("_rels\\.rels", stream, false, FileAttributes.Archive);
        }

        /// <summary>
        /// [Content_Types].xml, from what the writing recorded: the image formats (c_RMY, c_YMY, and those of the
        /// image parts in the package), the embedded objects' types (c_OOY), and an override for each part written:
        /// document, styles, settings, numbering, fonts, comments, notes, headers and footers (HeaderFooterParts), properties,
        /// charts (ChartParts), their drawings (c_UNY), ActiveX controls (ControlParts).
        /// </summary>
        private void SaveContentTypes()
        {
            MemoryStream stream = new MemoryStream();
            _writer = c_CMY(stream);
            _writer.WriteStartElement("Types", ContentTypesNamespace);
            saveContentDefault("rels", "application/vnd.openxmlformats-package.relationships+xml");
            saveContentDefault("xml", "application/xml");
            List<string> extensions = new List<string>();
            extensions.Add("rels");
            extensions.Add("xml");
            // The images the writing recorded (c_RMY, c_YMY), and those of the parts already in the package (the
            // media copied with charts, a WMF picture bullet).
            bool jpeg = c_RMY, wmf = c_YMY;
            foreach (MemoryZipArchive.Entry entry in _package.Entries)
            {
                string extension = Path.GetExtension(entry.Name).TrimStart('.').ToLowerInvariant();
                if (extension == "jpeg")
                {
                    jpeg = true;
                }
                else if (extension == "wmf")
                {
                    wmf = true;
                }
                else if (!extensions.Contains(extension) && imageContentTypeOf(extension) != null)
                {
                    extensions.Add(extension);
                    saveContentDefault(extension, imageContentTypeOf(extension));
                }
            }
            if (jpeg)
            {
                extensions.Add("jpeg");
                saveContentDefault("jpeg", "image/jpeg");
            }
            if (wmf)
            {
                extensions.Add("wmf");
                saveContentDefault("wmf", "image/x-wmf");
            }
            foreach (string contentType in c_OOY)
            {
                string extension = embeddingExtensionOf(contentType);
                if (!extensions.Contains(extension))
                {
                    extensions.Add(extension);
                    saveContentDefault(extension, contentType);
                }
            }
            if (ControlParts.Count > 0 && !extensions.Contains("bin"))
            {
                saveContentDefault("bin", "application/vnd.ms-office.activeX");
            }

            const string wordprocessing = "application/vnd.openxmlformats-officedocument.wordprocessingml.";
            saveContentOverride("word/document.xml", wordprocessing + "document.main+xml");
            saveContentOverride("word/styles.xml", wordprocessing + "styles+xml");
            saveContentOverride("word/settings.xml", wordprocessing + "settings+xml");
            if (c_VOY)
            {
                saveContentOverride("word/numbering.xml", wordprocessing + "numbering+xml");
            }
            if (c_SOY)
            {
                saveContentOverride("word/fontTable.xml", wordprocessing + "fontTable+xml");
            }
            if (_hasComments)
            {
                saveContentOverride("word/comments.xml", wordprocessing + "comments+xml");
            }
            if (HasFootnotes)
            {
                saveContentOverride("word/footnotes.xml", wordprocessing + "footnotes+xml");
            }
            if (HasEndnotes)
            {
                saveContentOverride("word/endnotes.xml", wordprocessing + "endnotes+xml");
            }
            foreach (HeaderFooterType type in HeaderFooterParts.Keys)
            {
                bool isHeader = type == HeaderFooterType.EvenHeader || type == HeaderFooterType.OddHeader || type == HeaderFooterType.FirstPageHeader;
                foreach (string id in HeaderFooterParts[type].Keys)
                {
                    string number = id.Replace("rId", "");
                    if (isHeader)
                    {
                        saveContentOverride("word/header" + number + ".xml", wordprocessing + "header+xml");
                    }
                    else
                    {
                        saveContentOverride("word/footer" + number + ".xml", wordprocessing + "footer+xml");
                    }
                }
            }
            saveContentOverride("docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml");
            saveContentOverride("docProps/app.xml", "application/vnd.openxmlformats-officedocument.extended-properties+xml");
            if (_document.CustomDocumentProperties != null && _document.CustomDocumentProperties.Count > 0)
            {
                saveContentOverride("docProps/custom.xml", "application/vnd.openxmlformats-officedocument.custom-properties+xml");
            }
            foreach (string chart in ChartParts)
            {
                saveContentOverride(chart, "application/vnd.openxmlformats-officedocument.drawingml.chart+xml");
            }
            if (c_TNY)
            {
                for (int i = 1; i <= c_UNY; i++)
                {
                    saveContentOverride("word/drawings/drawing" + i.ToString(CultureInfo.InvariantCulture) + ".xml", "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml");
                }
            }
            foreach (string control in ControlParts)
            {
                saveContentOverride(control, "application/vnd.ms-office.activeX+xml");
            }
            _writer.WriteEndElement();
            _writer.Flush();
            _package.AddEntry("[Content_Types].xml", stream, false, FileAttributes.Archive);
        }

        private void saveContentDefault(string extension, string contentType)
        {
            _writer.WriteStartElement("Default", ContentTypesNamespace);
            _writer.WriteAttributeString("Extension", extension);
            _writer.WriteAttributeString("ContentType", contentType);
            _writer.WriteEndElement();
        }

        private void saveContentOverride(string partName, string contentType)
        {
            _writer.WriteStartElement("Override", ContentTypesNamespace);
            _writer.WriteAttributeString("PartName", "/" + partName.Replace("\\", "/"));
            _writer.WriteAttributeString("ContentType", contentType);
            _writer.WriteEndElement();
        }

        // The content type of an image part by its extension, or null for another part.
        private static string imageContentTypeOf(string extension)
        {
            switch (extension)
            {
                case "png": return "image/png";
                case "gif": return "image/gif";
                case "jpg": return "image/jpeg";
                case "bmp": return "image/bmp";
                case "tif":
                case "tiff": return "image/tiff";
                case "emf": return "image/x-emf";
            }
            return null;
        }

        // The extension an embedded object of the content type (as c_E3Y records it) is stored under.
        private static string embeddingExtensionOf(string contentType)
        {
            switch (contentType)
            {
                case "application/vnd.ms-excel": return "xls";
                case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet": return "xlsx";
                case "application/vnd.ms-powerpoint": return "ppt";
                case "application/vnd.openxmlformats-officedocument.presentationml.presentation": return "pptx";
                case "application/msword": return "doc";
                case "application/vnd.openxmlformats-officedocument.wordprocessingml.document": return "docx";
                case "application/vnd.ms-word.document.macroEnabled.12": return "docm";
                case "application/vnd.ms-excel.sheet.binary.macroEnabled.12": return "xlsb";
                case "application/vnd.ms-excel.sheet.macroEnabled.12": return "xlsm";
                case "application/vnd.ms-powerpoint.presentation.macroEnabled.12": return "pptm";
                case "application/vnd.ms-powerpoint.slide.macroEnabled.12": return "sldm";
                case "application/vnd.openxmlformats-officedocument.presentationml.slide": return "sldx";
            }
            return "bin";
        }

        /// <summary>
        /// The styles part's defaults (w:docDefaults): the document's default run format, or its default fonts and
        /// the Default Paragraph Font style's sizes; its default paragraph format; then the latent styles the
        /// reader kept (c_YBZ). As 048's twin c_VXA writes them.
        /// </summary>
        private void SaveDocDefaults()
        {
            WordDocument document = _document;
            _writer.WriteStartElement("docDefaults", WordprocessingNamespace);
            _writer.WriteStartElement("rPrDefault", WordprocessingNamespace);
            if (document.c_K4W != null)
            {
                SaveRunProperties(document.c_K4W);
            }
            else
            {
                _writer.WriteStartElement("rPr", WordprocessingNamespace);
                _writer.WriteStartElement("rFonts", WordprocessingNamespace);
                if (!string.IsNullOrEmpty(document.c_E5W))
                {
                    _writer.WriteAttributeString("ascii", WordprocessingNamespace, document.c_E5W);
                }
                if (!string.IsNullOrEmpty(document.c_F5W))
                {
                    _writer.WriteAttributeString("eastAsia", WordprocessingNamespace, document.c_F5W);
                }
                if (!string.IsNullOrEmpty(document.c_G5W))
                {
                    _writer.WriteAttributeString("hAnsi", WordprocessingNamespace, document.c_G5W);
                }
                _writer.WriteEndElement();
                float size = GetDefaultParagraphFontValue(document, 3);
                if (size != 0f)
                {
                    WriteValue("sz", (size * 2f).ToString(CultureInfo.InvariantCulture));
                }
                size = GetDefaultParagraphFontValue(document, 62);
                if (size != 0f)
                {
                    WriteValue("szCs", (size * 2f).ToString(CultureInfo.InvariantCulture));
                }
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.WriteStartElement("pPrDefault", WordprocessingNamespace);
            if (document.c_J4W != null)
            {
                _writer.WriteStartElement("pPr", WordprocessingNamespace);
                SaveParagraphProperties(document.c_J4W, null);
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            c_YBZ();
        }

        /// <summary>
        /// The watermark in a header's paragraph: a text or a picture watermark.
        /// </summary>
        private void SaveWatermark(Watermark watermark)
        {
            if (watermark is TextWatermark)
            {
                SaveTextWatermark(watermark as TextWatermark);
            }
            else if (watermark is PictureWatermark)
            {
                SavePictureWatermark(watermark as PictureWatermark);
            }
        }
    }
}
