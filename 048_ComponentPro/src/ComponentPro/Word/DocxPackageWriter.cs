/*
 * Builds a Word .docx package in memory and writes it to a file or stream as a ZIP archive. The
 * part writer produces the XML for the body, styles, numbering, settings, properties, notes,
 * comments, headers and footers, and this class adds each one as an archive entry. It copies
 * diagrams, charts, ActiveX controls, embeddings and settings relationships from the DocxPackage
 * held by the document, then builds the relationship parts and [Content_Types].xml last. The part
 * writer's flags and id-keyed collections decide which parts exist, and the same tests are
 * repeated when relationships and content-type overrides are written, so part, relationship and
 * override stay in step. Each Create method opens a new stream and XmlTextWriter in the shared
 * partStream and xmlWriter fields, and every Write helper writes through xmlWriter, so only one
 * relationship or content-types part is built at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DocxPackageWriter : DocxXmlHelper
    {
        public DocxPackageWriter()
        {
        }

        /// <summary>
        /// Folder paths matched by FindFolder in the source package and used as prefixes for the
        /// entry names copied from it.
        /// </summary>
        const string ChartsFolder = "word/charts/";

        /// <summary>
        /// Read only by GetThemeFileNames.
        /// </summary>
        const string ThemeFolder = "word/theme/";

        const string DiagramsFolder = "word/diagrams/";

        const string ActiveXFolder = "word/activeX/";

        const string EmbeddingsFolder = "word/embeddings/";

        /// <summary>
        /// The ZIP package being written.
        /// </summary>
        MemoryZipArchive zipFile;

        /// <summary>
        /// The XmlWrite of current wpml file.
        /// </summary>
        XmlWriter xmlWriter;

        /// <summary>
        /// The MemoryStream of current wpml file.
        /// </summary>
        MemoryStream partStream;

        /// <summary>
        /// Set by CopyRelationshipTargets when a copied relationship target contains "drawing", and
        /// read by CreateContentTypes to decide whether to declare drawing parts. That is why the
        /// content-types part is built after the chart, ActiveX and embedding copies in c_FOB.
        /// </summary>
        bool hasDrawings;

        /// <summary>
        /// Incremented once for each relationship target containing "drawing" that
        /// CopyRelationshipTargets sees. CreateContentTypes then writes one override for each
        /// number from 1 to this count.
        /// </summary>
        int drawingCount;

        /// <summary>
        /// Produces the part XML and holds the flags and id-keyed collections that this class reads
        /// to decide which entries, relationships and overrides to write. The writer also supplies
        /// the relationship ids used for the root and document relationship parts.
        /// </summary>
        DocxPartWriter partWriter = new DocxPartWriter();

        /// <summary>
        /// Save the word document to the specified file.
        /// </summary>
        /// <param name="fileName">Specifies the document file name.</param>
        /// <param name="document">Specifies the document structure.</param>	
        internal void c_FOB(string fileName, WordDocument document)
        {
            // FileMode.Create creates the file, or truncates it if it already exists, before the
            // stream overload writes the whole package into it.
            FileStream fileStream = new FileStream(fileName,
                FileMode.Create);
            // The archive is built entirely in memory and reaches the file only at the end of the
            // stream overload.
            c_FOB(fileStream, document);
            fileStream.Close();
        }

        /// <summary>
        /// Save the word document to the specified stream.
        /// </summary>
        /// <param name="stream">Specifies the stream.</param>
        /// <param name="document">Specifies the document structure.</param>	
        internal void c_FOB(Stream stream, WordDocument document)
        {
            // A new archive is created for each save, so entries from an earlier call on the same
            // writer are not carried over.
            zipFile = new MemoryZipArchive();
            zipFile.c_YSB = DeflateLevel.D;
            WordDocument doc = document;
            // The body part is built before any other part, and before any of the part writer's
            // flags or collections are read below. It is added to the archive only after the
            // header and footer parts.
            MemoryStream documentStream = partWriter.CreateDocumentStream(doc);
            AddEntry(StylesPartName, partWriter.CreateStylesStream(doc));
            // AddEntry skips a null stream, so this entry appears only when c_EWZ returns a
            // stream. Its relationship and override depend on c_VOY instead.
            AddEntry(NumberingPartName, partWriter.c_EWZ(doc));
            AddEntry(SettingsPartName, partWriter.c_FWZ(doc));
            AddEntry(AppPropertiesPartName, partWriter.CreateExtendedPropertiesStream(doc.BuiltinDocumentProperties));
            AddEntry(CorePropertiesPartName, partWriter.c_HWZ(doc.BuiltinDocumentProperties));

            // The same test guards the custom-properties relationship in CreateRootRelationships
            // and its override in CreateContentTypes. An empty or null collection therefore yields
            // none of the three.
            if (doc.CustomDocumentProperties != null && doc.CustomDocumentProperties.Count > 0)
            {
                AddEntry(CustomPropertiesPartName, partWriter.c_JWZ(doc.CustomDocumentProperties));
            }
            // c_KWZ gates the comments part, its document relationship and its content-type
            // override alike.
            if (partWriter.c_KWZ)
            {
                AddEntry(CommentsPartName, partWriter.CreateCommentsStream());
                // The comments relationships part is written only when either of the two
                // collections that CreateNoteRelationships writes for comments has entries. This
                // avoids an empty relationships entry.
                if (partWriter.c_EOY.Count > 0
                    || partWriter.c_BPY.Count > 0)
                {
                    AddEntry(CommentsRelationshipsPartName, CreateNoteRelationships(NodeType.Comment, false));
                }
            }
            if (partWriter.HasFootnotes)
            {
                AddEntry(FootnotesPartName, partWriter.CreateNotesStream(false));
                // c_GOY and c_ZOY are the same two collections that CreateNoteRelationships writes
                // for footnotes.
                if (partWriter.c_GOY.Count > 0
                    || partWriter.c_ZOY.Count > 0)
                {
                    AddEntry(FootnotesRelationshipsPartName, CreateNoteRelationships(NodeType.Footnote, false));
                }
            }
            if (partWriter.HasEndnotes)
            {
                AddEntry(EndnotesPartName, partWriter.CreateNotesStream(true));
                if (partWriter.c_HOY.Count > 0
                    || partWriter.c_APY.Count > 0)
                {
                    // Endnotes pass NodeType.Footnote and rely on the isEndnote flag, which
                    // selects c_APY and c_HOY instead of the footnote collections.
                    AddEntry(EndnotesRelationshipsPartName, CreateNoteRelationships(NodeType.Footnote, true));
                }
            }
            if (partWriter.c_OWZ)
            {
                // Diagram files are copied from the document's package. WriteDiagramOverrides uses
                // the same c_OWZ test to declare their content types.
                CopyDiagrams(document.c_CTX);
            }
            if (partWriter.BulletPictures.Count > 0)
            {
                // Building this part also adds the bullet picture images as archive entries, as a
                // side effect of WritePictureRelationships.
                AddEntry(NumberingRelationshipsPartName, CreatePictureRelationships());
            }
            AddHeadersFooters(doc);
            if (partWriter.c_SOY)
            {
                // c_SOY gates the font table part, its document relationship and its override
                // together.
                AddEntry(FontTablePartName, partWriter.c_TWZ());
            }
            AddEntry(DocumentPartName, documentStream);
            if (partWriter.ChartParts.Count > 0)
            {
                // Copying charts can also pull in parts named by the charts' relationship parts
                // and count drawings for the content-types part.
                CopyCharts(document.c_CTX);
            }
            if (partWriter.ControlParts.Count > 0)
            {
                CopyActiveX(document.c_CTX);
            }
            if (partWriter.c_UWZ)
            {
                // c_UWZ gates both the copying of embeddings here and the extension Defaults
                // written by WriteEmbeddingDefaults.
                CopyEmbeddings(document.c_CTX);
            }
            // The relationship parts and content types come after all copies.
            // CreateDocumentRelationships adds picture images as it goes, and CreateContentTypes
            // reads hasDrawings and drawingCount, which the copies above set.
            AddEntry(PackageRelationshipsPartName, CreateRootRelationships(doc));
            AddEntry(DocumentRelationshipsPartName, CreateDocumentRelationships(doc));
            AddEntry(ContentTypesPartName, CreateContentTypes(doc));
            CopySettingsRelationships(document.c_CTX);
            // The caller's stream is handed to the archive only in this last call, after every
            // entry is in place.
            zipFile.c_CBC(stream, false);
        }

        /// <summary>
        /// Takes streams built by this class or the part writer, and streams copied from the source
        /// package.
        /// </summary>
        private void AddEntry(string entryName, Stream stream)
        {
            // A part the part writer did not produce (the numbering of a document without lists) is
            // not added as an empty entry.
            if (stream == null)
            {
                return;
            }
            // Unlike the byte[] overload, this overload has no duplicate check, so callers adding
            // streams must not add the same name twice. The streams copied from the source package stay
            // open: MemoryZipArchive copies the data at once, and the package is read again (related parts, later saves).
            zipFile.AddEntry(entryName, stream, false,
                FileAttributes.Archive);
        }

        /// <summary>
        /// The bytes are wrapped in a new MemoryStream. The name is looked up with backslashes
        /// turned into slashes but stored as given, so "word\media\image7.jpeg" is checked as
        /// "word/media/image7.jpeg". A second call with the same name adds nothing.
        /// </summary>
        private void AddEntry(string entryName, byte[] data)
        {
            System.IO.MemoryStream dataStream = new MemoryStream(data);
            if (zipFile.c_UUD(entryName.Replace("\\", "/")) == -1)
            {
                zipFile.AddEntry(entryName, dataStream, true,
                    FileAttributes.Archive);
            }
        }

        /// <summary>
        /// Writes the package-level relationships: the main document, app properties, core
        /// properties, and custom properties when any exist. Each id is drawn from the part
        /// writer's sequence rather than from a local counter.
        /// </summary>
        private MemoryStream CreateRootRelationships(WordDocument document)
        {
            // Replaces the shared partStream and xmlWriter. From here on, every Write helper
            // writes into this part until the next Create method runs.
            partStream = new MemoryStream();
            xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            xmlWriter.WriteProcessingInstruction("xml",
                "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
            xmlWriter.WriteStartElement(RelationshipsElement, PackageRelationshipsNamespace);
            WriteRelationship(partStream, OfficeDocumentRelationshipType,
                DocumentPartName, NextRelationshipId());
            WriteRelationship(partStream, ExtendedPropertiesRelationshipType,
                AppPropertiesPartName, NextRelationshipId());
            WriteRelationship(partStream, CorePropertiesRelationshipType,
                CorePropertiesPartName, NextRelationshipId());
            if (document.CustomDocumentProperties != null && document.CustomDocumentProperties.Count > 0)
            {
                WriteRelationship(partStream, CustomPropertiesRelationshipType,
                    CustomPropertiesPartName, NextRelationshipId());
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            // The stream is rewound so that the archive reads the part from its start.
            partStream.Position = 0;
            return partStream;
        }

        //word/_rels/document.xml.rels
        private MemoryStream CreateDocumentRelationships(WordDocument document)
        {
            partStream = new MemoryStream();
            xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            xmlWriter.WriteProcessingInstruction("xml",
                "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
            xmlWriter.WriteStartElement(RelationshipsElement, PackageRelationshipsNamespace);
            WriteRelationship(partStream, StylesRelationshipType,
                "styles.xml", NextRelationshipId());
            WriteRelationship(partStream, SettingsRelationshipType,
                "settings.xml", NextRelationshipId());
            if (partWriter.c_VOY)
            {
                WriteRelationship(partStream, NumberingRelationshipType,
                    "numbering.xml", NextRelationshipId());
            }
            if (partWriter.HasFootnotes)
            {
                WriteRelationship(partStream, FootnotesRelationshipType,
                    "footnotes.xml", NextRelationshipId());
            }
            if (partWriter.HasEndnotes)
            {
                WriteRelationship(partStream, EndnotesRelationshipType,
                    "endnotes.xml", NextRelationshipId());
            }
            if (partWriter.c_KWZ)
            {
                WriteRelationship(partStream, CommentsRelationshipType,
                    "comments.xml", NextRelationshipId());
            }
            if (partWriter.c_SOY)
            {
                WriteRelationship(partStream, FontTableRelationshipType,
                    "fontTable.xml", NextRelationshipId());
            }
            if (partWriter.c_ANY)
            {
                // c_FOY maps ids to targets. The hyperlink type makes WriteRelationship mark each
                // one as External.
                WriteExternalRelationships(partStream, partWriter.c_FOY);
            }
            WriteHeaderFooterRelationships(partStream);
            // Image relationships from c_COY keep their stored targets. Body pictures, by
            // contrast, also add their image bytes to the archive while their relationships are
            // written.
            WriteImageRelationships(partStream, partWriter.c_COY);
            WritePictureRelationships(partStream, partWriter.BodyPictures);
            // Each entry in c_POY carries its own relationship type as the key and its target as
            // the value.
            WriteTypedRelationships(partStream, partWriter.c_POY);
            if (document.c_CTX != null)
            {
                WriteExtraRelationships(partStream, document.c_CTX);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            partStream.Position = 0;
            return partStream;
        }

        /// <summary>
        /// The stream parameter is not written to; output goes to the xmlWriter field, so it lands
        /// in whichever part the last Create method opened.
        /// </summary>
        private void WriteRelationship(MemoryStream stream, string type, string target, string id)
        {
            xmlWriter.WriteStartElement(RelationshipElement);
            xmlWriter.WriteAttributeString(TypeAttribute, type);
            // Backslashes become slashes in the target, so "media\image3.jpeg" is written as
            // "media/image3.jpeg".
            xmlWriter.WriteAttributeString(TargetAttribute, target.Replace("\\", "/"));
            xmlWriter.WriteAttributeString(IdAttribute, id);
            if (type == HyperlinkRelationshipType
                || target.StartsWith("http://")
                || target.StartsWith("file:///"))
            {
                xmlWriter.WriteAttributeString(TargetModeAttribute, "External");
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Builds the relationships part for comments, footnotes or endnotes. Each covers the
        /// pictures in that part, whose image files are added to the archive, and its hyperlinks.
        /// Any other node type yields a part with no relationships.
        /// </summary>
        private MemoryStream CreateNoteRelationships(NodeType nodeType, bool isEndnote)
        {
            partStream = new MemoryStream();
            xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            xmlWriter.WriteProcessingInstruction("xml",
                "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
            xmlWriter.WriteStartElement(RelationshipsElement, PackageRelationshipsNamespace);

            switch (nodeType)
            {
                case NodeType.Footnote:
                    if (isEndnote)
                    {
                        WritePictureRelationships(partStream, partWriter.c_APY);
                        WriteExternalRelationships(partStream, partWriter.c_HOY);
                    }
                    else
                    {
                        WritePictureRelationships(partStream, partWriter.c_ZOY);
                        WriteExternalRelationships(partStream, partWriter.c_GOY);
                    }
                    break;
                case NodeType.Comment:
                    WritePictureRelationships(partStream, partWriter.c_BPY);
                    WriteExternalRelationships(partStream, partWriter.c_EOY);
                    break;
                default:
                    break;
            }

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            partStream.Position = 0;
            return partStream;
        }

        /// <summary>
        /// Relationships for the bullet pictures used by numbering. Writing them also adds each
        /// image file to the archive.
        /// </summary>
        private MemoryStream CreatePictureRelationships()
        {
            partStream = new MemoryStream();
            xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            xmlWriter.WriteProcessingInstruction("xml",
                "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
            xmlWriter.WriteStartElement(RelationshipsElement, PackageRelationshipsNamespace);

            WritePictureRelationships(partStream, partWriter.BulletPictures);

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            partStream.Position = 0;
            return partStream;
        }

        //[Content_Types].xml
        private MemoryStream CreateContentTypes(WordDocument document)
        {
            // Declares a content type for every part: by extension through Default elements, or by
            // exact part name through Override elements.
            partStream = new MemoryStream();
            xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            xmlWriter.WriteProcessingInstruction("xml",
                "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
            xmlWriter.WriteStartElement(TypesElement, ContentTypesNamespace);
            // The set of extensions already written is cleared, so each content-types part starts
            // without Defaults and WriteDefault's first-wins rule applies only within this part.
            defaultExtensions.Clear();
            WriteDefault(partStream, "xml", XmlContentType);
            WriteDefault(partStream, "rels", RelationshipsContentType);
            // The wmf and jpeg Defaults cover the two extensions that WritePictureRelationships
            // gives to picture files.
            WriteImageDefaults();
            WriteEmbeddingDefaults();
            WriteDiagramOverrides(document.c_CTX, partStream);
            WriteOverride(partStream, DocumentPartName, DocumentContentType);
            WriteOverride(partStream, StylesPartName, StylesContentType);
            WriteOverride(partStream, SettingsPartName, SettingsContentType);
            WriteOverride(partStream, AppPropertiesPartName, ExtendedPropertiesContentType);
            WriteOverride(partStream, CorePropertiesPartName, CorePropertiesContentType);
            if (partWriter.c_VOY)
            {
                WriteOverride(partStream, NumberingPartName, NumberingContentType);
            }
            if (partWriter.HasFootnotes)
            {
                WriteOverride(partStream, FootnotesPartName, FootnotesContentType);
            }
            if (partWriter.HasEndnotes)
            {
                WriteOverride(partStream, EndnotesPartName, EndnotesContentType);
            }
            if (partWriter.c_KWZ)
            {
                WriteOverride(partStream, CommentsPartName, CommentsContentType);
            }
            if (partWriter.c_SOY)
            {
                WriteOverride(partStream, FontTablePartName, FontTableContentType);
            }
            if (document.CustomDocumentProperties != null && document.CustomDocumentProperties.Count > 0)
            {
                WriteOverride(partStream, CustomPropertiesPartName, CustomPropertiesContentType);
            }
            if (hasDrawings && drawingCount > 0)
            {
                // WriteOverride turns backslashes into slashes and adds a leading "/". With
                // drawingCount 2, this loop writes "/word/drawings/drawing1.xml" and
                // "/word/drawings/drawing2.xml". It assumes the drawings are numbered from 1 up to
                // the count.
                char separator = '\\';
                string drawingPrefix = "word" + separator + "drawings" + separator + "drawing";
                for (int i = 1; i <= drawingCount; i++)
                {
                    WriteOverride(partStream, drawingPrefix + i.ToString() + ".xml", ChartShapesContentType);
                }
            }
            // The header and footer overrides use the same id-derived names as
            // AddHeaderFooterParts, so each declared part matches an archive entry.
            WriteHeaderFooterOverrides(partStream);
            WriteEmbeddingOverrides(partStream);
            if (document.c_CTX != null)
            {
                WriteExtraOverrides(partStream, document.c_CTX);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            partStream.Position = 0;
            return partStream;
        }

        /// <summary>
        /// Each flag independently adds its Default, so a package with both kinds of picture gets
        /// both.
        /// </summary>
        private void WriteImageDefaults()
        {
            if (partWriter.c_SXZ)
            {
                WriteDefault(partStream, "wmf", "image/x-wmf");
            }
            if (partWriter.c_TXZ)
            {
                WriteDefault(partStream, "jpeg", "image/jpeg");
            }
        }

        /// <summary>
        /// Each content type in c_OOY is mapped to an extension Default. Any type not listed falls
        /// back to "bin".
        /// </summary>
        private void WriteEmbeddingDefaults()
        {
            if (partWriter.c_UWZ)
            {
                // Since WriteDefault keeps the first Default for an extension, two unlisted
                // content types both ask for "bin", and only the first is written. An ActiveX
                // "bin" Default asked for later in WriteEmbeddingOverrides is dropped in the same
                // way.
                for (int i = 0, count = partWriter.c_OOY.Count; i < count; i++)
                {
                    string contentType = partWriter.c_OOY[i];
                    switch (contentType)
                    {
                        case "application/vnd.ms-excel":
                            WriteDefault(partStream, "xls", contentType);
                            break;
                        case SpreadsheetContentType:
                            WriteDefault(partStream, "xlsx", contentType);
                            break;
                        case "application/vnd.ms-powerpoint":
                            WriteDefault(partStream, "ppt", contentType);
                            break;
                        case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                            WriteDefault(partStream, "pptx", contentType);
                            break;
                        case "application/msword":
                            WriteDefault(partStream, "doc", contentType);
                            break;
                        case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                            WriteDefault(partStream, "docx", contentType);
                            break;
                        case "application/vnd.ms-word.document.macroEnabled.12":
                            WriteDefault(partStream, "docm", contentType);
                            break;
                        case "application/vnd.ms-excel.sheet.binary.macroEnabled.12":
                            WriteDefault(partStream, "xlsb", contentType);
                            break;
                        case "application/vnd.ms-excel.sheet.macroEnabled.12":
                            WriteDefault(partStream, "xlsm", contentType);
                            break;
                        case "application/vnd.ms-powerpoint.presentation.macroEnabled.12":
                            WriteDefault(partStream, "pptm", contentType);
                            break;
                        case "application/vnd.ms-powerpoint.slide.macroEnabled.12":
                            WriteDefault(partStream, "sldm", contentType);
                            break;
                        case "application/vnd.openxmlformats-officedocument.presentationml.slide":
                            WriteDefault(partStream, "sldx", contentType);
                            break;
                        default:
                            WriteDefault(partStream, "bin", contentType);
                            break;
                    }
                }
            }
        }

        private void WriteDefault(MemoryStream stream, string extension, string contentType)
        {
            // An extension has one Default in a package (a second one, as for "xlsx" with charts and an
            // embedded workbook, makes the package unreadable): the first written stands.
            if (!defaultExtensions.Add(extension))
            {
                return;
            }
            xmlWriter.WriteStartElement(DefaultElement);
            xmlWriter.WriteAttributeString(ExtensionAttribute, extension);
            xmlWriter.WriteAttributeString(ContentTypeAttribute, contentType);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// For example, "word\header3.xml" is written as the part name "/word/header3.xml". The
        /// leading slash makes it an absolute part name.
        /// </summary>
        private void WriteOverride(MemoryStream stream, string partName, string contentType)
        {
            xmlWriter.WriteStartElement(OverrideElement);
            xmlWriter.WriteAttributeString(PartNameAttribute, "/" + partName.Replace("\\", "/"));
            xmlWriter.WriteAttributeString(ContentTypeAttribute, contentType);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Every id for the root and document relationship parts comes from the part writer, so
        /// those ids share one sequence with the ids it hands out.
        /// </summary>
        private string NextRelationshipId()
        {
            return partWriter.NextRelationshipId();
        }

        /// <summary>
        /// A null dictionary writes nothing. Each key is a relationship id and each value is its
        /// target.
        /// </summary>
        private void WriteExternalRelationships(MemoryStream stream, Dictionary<string, string> targets)
        {
            if (targets != null)
            {
                string target = string.Empty;
                foreach (String id in targets.Keys)
                {
                    target = targets[id];
                    WriteRelationship(stream, HyperlinkRelationshipType,
                        target, id);
                }
            }
        }

        private void WriteImageRelationships(MemoryStream stream,
            Dictionary<string, string> targets)
        {
            if (targets != null && targets.Count > 0)
            {
                string target;
                foreach (String id in targets.Keys)
                {
                    target = targets[id];
                    WriteRelationship(stream, ImageRelationshipType,
                        target, id);
                }
            }
        }

        /// <summary>
        /// Writes one image relationship per picture and adds the picture's bytes as an archive
        /// entry. A null dictionary writes nothing.
        /// </summary>
        private void WritePictureRelationships(MemoryStream stream,
            Dictionary<string, Picture> pictures)
        {
            if (pictures != null)
            {
                string imagePath = string.Empty;
                foreach (String id in pictures.Keys)
                {
                    Picture picture = pictures[id];
                    // The image extension comes from the picture's format flag, and the file name
                    // comes from the relationship id with "rId" removed, so "rId7" maps to ImagePartPrefix +
                    // "7.jpeg". Because the id is unique within the dictionary, the names do not
                    // collide within one relationship part.
                    if (picture.c_XYW)
                    {
                        imagePath = ImagePartPrefix + id.Replace("rId", "") + ".wmf";
                    }
                    else
                    {
                        imagePath = ImagePartPrefix + id.Replace("rId", "") + ".jpeg";
                    }
                    if (picture != null)
                    {
                        // Every "word\" segment is removed from the target, so it is relative to
                        // the part's folder. The archive entry keeps the full path.
                        WriteRelationship(stream, ImageRelationshipType,
                            imagePath.Replace("word\\", ""), id);
                        AddEntry(imagePath, picture.ImageBytes);
                    }
                }
            }
        }

        /// <summary>
        /// The dictionary is keyed by relationship id. Each value's Key is the relationship type
        /// and its Value is the target.
        /// </summary>
        private void WriteTypedRelationships(MemoryStream stream,
            Dictionary<string, DictionaryEntry> relationships)
        {
            if (relationships.Count == 0)
            {
                return;
            }

            DictionaryEntry entry;
            string target = string.Empty;
            string type = string.Empty;
            foreach (String id in relationships.Keys)
            {
                entry = relationships[id];
                type = (string)entry.Key;
                target = (string)entry.Value;
                WriteRelationship(stream, type,
                    target, id);
            }
        }

        /// <summary>
        /// Header and footer parts are added for all six types in a fixed order. A type with no
        /// entries in HeaderFooterParts adds nothing.
        /// </summary>
        private void AddHeadersFooters(WordDocument document)
        {
            AddHeaderFooterParts(HeaderFooterType.EvenFooter, document);
            AddHeaderFooterParts(HeaderFooterType.EvenHeader, document);
            AddHeaderFooterParts(HeaderFooterType.FirstPageFooter, document);
            AddHeaderFooterParts(HeaderFooterType.FirstPageHeader, document);
            AddHeaderFooterParts(HeaderFooterType.OddFooter, document);
            AddHeaderFooterParts(HeaderFooterType.OddHeader, document);
        }

        /// <summary>
        /// Each id maps to one header or footer part, whose name is the id with "rId" removed.
        /// "rId12" as a header becomes HeaderPartPrefix + "12.xml", with its relationships at
        /// HeaderRelationshipsPartPrefix + "12.xml.rels".
        /// </summary>
        private void AddHeaderFooterParts(HeaderFooterType type, WordDocument document)
        {
            if (partWriter.HeaderFooterParts.Count == 0)
            {
                return;
            }
            string partName, relsName;
            MemoryStream partData = new MemoryStream();
            if (!partWriter.HeaderFooterParts.ContainsKey(type))
            {
                return;
            }
            Dictionary<string, HeaderFooter> headerFooters = partWriter.HeaderFooterParts[type];
            HeaderFooter headerFooter = null;
            MemoryStream relsStream;
            foreach (String id in headerFooters.Keys)
            {
                headerFooter = headerFooters[id];
                // The three header types go to header parts. Every other type, meaning the three
                // footer types, goes to footer parts through the default branch.
                switch (type)
                {
                    case HeaderFooterType.EvenHeader:
                    case HeaderFooterType.FirstPageHeader:
                    case HeaderFooterType.OddHeader:
                        partName = HeaderPartPrefix + id.Replace("rId", "") + ".xml";
                        relsName = HeaderRelationshipsPartPrefix + id.Replace("rId", "") + ".xml.rels";
                        // Only header streams are given the document, while footer streams are
                        // built from the HeaderFooter alone.
                        partData = partWriter.CreateHeaderStream(headerFooter, document);
                        break;
                    default:
                        partName = FooterPartPrefix + id.Replace("rId", "") + ".xml";
                        relsName = FooterRelationshipsPartPrefix + id.Replace("rId", "") + ".xml.rels";
                        partData = partWriter.CreateFooterStream(headerFooter);
                        break;
                }
                // A null result means the part refers to nothing, and then no relationships entry
                // is added for it.
                relsStream = CreateHeaderFooterRelationships(id);
                if (relsStream != null)
                {
                    AddEntry(relsName, relsStream);
                }
                AddEntry(partName, partData);
            }
        }

        private void WriteHeaderFooterOverrides(MemoryStream stream)
        {
            WriteHeaderFooterOverrides(HeaderFooterType.EvenFooter, stream);
            WriteHeaderFooterOverrides(HeaderFooterType.EvenHeader, stream);
            WriteHeaderFooterOverrides(HeaderFooterType.FirstPageFooter, stream);
            WriteHeaderFooterOverrides(HeaderFooterType.FirstPageHeader, stream);
            WriteHeaderFooterOverrides(HeaderFooterType.OddFooter, stream);
            WriteHeaderFooterOverrides(HeaderFooterType.OddHeader, stream);
        }

        /// <summary>
        /// Uses the same naming as AddHeaderFooterParts, so each override matches an entry that was
        /// added there.
        /// </summary>
        private void WriteHeaderFooterOverrides(HeaderFooterType type, MemoryStream stream)
        {
            if (!partWriter.HeaderFooterParts.ContainsKey(type))
            {
                return;
            }
            string partName, contentType;
            Dictionary<string, HeaderFooter> headerFooters = partWriter.HeaderFooterParts[type];
            foreach (String id in headerFooters.Keys)
            {
                switch (type)
                {
                    case HeaderFooterType.EvenHeader:
                    case HeaderFooterType.FirstPageHeader:
                    case HeaderFooterType.OddHeader:
                        {
                            partName = HeaderPartPrefix + id.Replace("rId", "") + ".xml";
                            contentType = HeaderContentType;
                        }
                        break;
                    default:
                        {
                            partName = FooterPartPrefix + id.Replace("rId", "") + ".xml";
                            contentType = FooterContentType;
                        }
                        break;
                }
                WriteOverride(stream, partName, contentType);
            }
        }

        private void WriteHeaderFooterRelationships(MemoryStream stream)
        {
            WriteHeaderFooterRelationships(HeaderFooterType.EvenFooter, stream);
            WriteHeaderFooterRelationships(HeaderFooterType.EvenHeader, stream);
            WriteHeaderFooterRelationships(HeaderFooterType.FirstPageFooter, stream);
            WriteHeaderFooterRelationships(HeaderFooterType.FirstPageHeader, stream);
            WriteHeaderFooterRelationships(HeaderFooterType.OddFooter, stream);
            WriteHeaderFooterRelationships(HeaderFooterType.OddHeader, stream);
        }

        /// <summary>
        /// The target is relative to the word folder: key "rId12" gives "header12.xml" or
        /// "footer12.xml". The key itself becomes the relationship id, so the document part refers
        /// to the header or footer by the same id it was stored under.
        /// </summary>
        private void WriteHeaderFooterRelationships(HeaderFooterType type, MemoryStream stream)
        {
            string target = string.Empty;
            if (!partWriter.HeaderFooterParts.ContainsKey(type))
            {
                return;
            }
            string relationshipType, id;
            Dictionary<string, HeaderFooter> headerFooters = partWriter.HeaderFooterParts[type];
            foreach (String key in headerFooters.Keys)
            {
                switch (type)
                {
                    case HeaderFooterType.EvenHeader:
                    case HeaderFooterType.FirstPageHeader:
                    case HeaderFooterType.OddHeader:
                        {
                            target = "header" + key.Replace("rId", "") + ".xml";
                            relationshipType = HeaderRelationshipType;
                        }
                        break;
                    default:
                        {
                            target = "footer" + key.Replace("rId", "") + ".xml";
                            relationshipType = FooterRelationshipType;
                        }
                        break;
                }
                id = key;
                WriteRelationship(stream, relationshipType, target, id);
            }
        }

        // 构成header,foote的小xml结构, 
        private MemoryStream CreateHeaderFooterRelationships(string id)
        {
            bool hasPictures = partWriter.c_CPY.ContainsKey(id);
            bool hasExternal = partWriter.c_JOY.ContainsKey(id);
            bool hasImages = partWriter.c_BOY.ContainsKey(id);

            // A relationships part is produced when the part refers to anything: pictures, external
            // links, linked images or relationships copied with its content (a chart in a header).
            if (hasPictures || hasExternal || hasImages || partWriter.c_WSX.ContainsKey(id))
            {
                // Replaces the shared partStream and xmlWriter. The callers use the result before
                // another Create method runs.
                partStream = new MemoryStream();
                xmlWriter = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
                xmlWriter.WriteStartElement(RelationshipsElement, PackageRelationshipsNamespace);
                if (hasPictures)
                {
                    WritePictureRelationships(partStream, partWriter.c_CPY[id]);
                }
                else
                {
                    // Passing null writes nothing. The null branches here and below only keep the
                    // call order uniform.
                    WritePictureRelationships(partStream, null);
                }
                if (hasExternal)
                {
                    WriteExternalRelationships(partStream, partWriter.c_JOY[id]);
                }
                else
                {
                    WriteExternalRelationships(partStream, null);
                }

                if (hasImages)
                {
                    WriteImageRelationships(partStream, partWriter.c_BOY[id]);
                }
                else
                {
                    WriteImageRelationships(partStream, null);
                }

                if (partWriter.c_WSX.ContainsKey(id))
                {
                    // Relationships copied with the part's content keep their original ids, types
                    // and targets.
                    WriteEntryRelationships(partStream, partWriter.c_WSX[id]);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                partStream.Position = 0;
                return partStream;
            }
            return null;
        }

        private void WriteEntryRelationships(MemoryStream stream, Dictionary<string, DictionaryEntry> relationships)
        {
            string id;
            DictionaryEntry value;
            string type, target;
            foreach (KeyValuePair<string, DictionaryEntry> kv in relationships)
            {
                id = kv.Key;
                value = kv.Value;
                type = (string)value.Key;
                target = (string)value.Value;
                WriteRelationship(stream, type,
                    target, id);
            }
        }

        //word/diagrams/
        private void CopyDiagrams(DocxPackage package)
        {
            if (package == null)
            {
                return;
            }
            PackageFolder folder = package.FindFolder(DiagramsFolder);
            if (folder != null)
            {
                string entryName;
                foreach (PackageFile file in folder.Files.Values)
                {
                    entryName = DiagramsFolder + file.c_OZ;
                    if (zipFile.c_UUD(entryName) == -1 && file.c_ZCG != null)
                    {
                        // If the file's content is not a MemoryStream, the cast yields null and
                        // AddEntry adds nothing.
                        AddEntry(entryName, file.c_ZCG as MemoryStream);
                    }
                }
            }
        }

        /// <summary>
        /// Assumes the package is present whenever c_OWZ is set. Each diagram file gets an override
        /// whose type is chosen from its name.
        /// </summary>
        private void WriteDiagramOverrides(DocxPackage package, MemoryStream stream)
        {
            if (partWriter.c_OWZ)
            {
                PackageFolder folder = package.FindFolder(DiagramsFolder);
                if (folder != null)
                {
                    string partName, contentType;
                    foreach (PackageFile file in folder.Files.Values)
                    {
                        partName = DiagramsFolder + file.c_OZ;
                        contentType = GetDiagramContentType(file.c_OZ);
                        WriteOverride(stream, partName, contentType);
                    }
                }
            }
        }

        /// <summary>
        /// For example, "data1.xml" gets DiagramDataContentType, while "layout1.xml" falls through
        /// to DiagramLayoutContentType.
        /// </summary>
        private string GetDiagramContentType(string fileName)
        {
            // Checked by name prefix in order; anything that is not data, colors or quickStyle
            // gets the layout type DiagramLayoutContentType.
            if (fileName.StartsWith("data"))
            {
                return DiagramDataContentType;
            }
            if (fileName.StartsWith("colors"))
            {
                return DiagramColorsContentType;
            }
            if (fileName.StartsWith("quickStyle"))
            {
                return DiagramStyleContentType;
            }
            return DiagramLayoutContentType;
        }

        //word/charts/chart?.xml
        private void CopyCharts(DocxPackage package)
        {
            CopyPackageFolder(package, ChartsFolder);
        }

        //word/activeX/
        private void CopyActiveX(DocxPackage package)
        {
            CopyPackageFolder(package, ActiveXFolder);
        }

        //word/embeddings/
        private void CopyEmbeddings(DocxPackage package)
        {
            string entryName = null;
            if (partWriter.c_MOY.Count > 0)
            {
                foreach (KeyValuePair<string, Stream> kv in partWriter.c_MOY)
                {
                    entryName = EmbeddingPartPrefix + kv.Key;
                    AddEntry(entryName, kv.Value);
                }
            }
            CopyPackageFolder(package, EmbeddingsFolder);
        }

        /// <summary>
        /// A missing package or folder copies nothing. A folder with relationship parts also has
        /// the parts those relationships target copied.
        /// </summary>
        private void CopyPackageFolder(DocxPackage package, string folderName)
        {
            if (package == null)
            {
                return;
            }
            PackageFolder folder = package.FindFolder(folderName);
            if (folder != null)
            {
                // The entry names are "word/" + the folder's c_OZ + the file's c_OZ. For a folder
                // named "charts/", "chart1.xml" becomes "word/charts/chart1.xml".
                CopyFolder(folder, "word/");
                if (folder.c_WYA.Count > 0)
                {
                    CopyRelatedParts(package, folder);
                }
            }
        }

        // 相对地址处理
        private void CopyRelatedParts(DocxPackage package, PackageFolder folder)
        {
            XmlTextReader reader = null;
            Dictionary<string, DictionaryEntry> relationships = null;
            RelationshipPart relationshipPart;
            foreach (string key in folder.c_WYA.Keys)
            {
                relationshipPart = folder.c_WYA[key];
                if (relationshipPart.c_ZCG != null && relationshipPart.c_ZCG.Length > 0)
                {
                    // The stream is rewound before parsing, since it may already have been read.
                    relationshipPart.c_ZCG.Position = 0;
                    reader = new XmlTextReader(relationshipPart.c_ZCG);
                    // With no resolver, the reader fetches no external resources while parsing.
                    reader.XmlResolver = null;
                    // A new dictionary for each relationship part keeps the same id in two
                    // different parts from clashing in Dictionary.Add.
                    relationships = new Dictionary<string, DictionaryEntry>();
                    ReadRelationships(reader, relationships);
                    if (relationships.Count > 0)
                    {
                        CopyRelationshipTargets(package, relationships);
                    }
                }
            }
        }

        // 相对地址复制
        private void CopyRelationshipTargets(DocxPackage package, Dictionary<string, DictionaryEntry> relationships)
        {
            PackageFile file = null;
            string target;
            foreach (DictionaryEntry entry in relationships.Values)
            {
                target = (string)entry.Value;
                if (target.IndexOf("file") == -1)
                {
                    // Turns a relative target such as "../drawings/drawing1.xml" into the package
                    // path "word/drawings/drawing1.xml" before looking it up.
                    target = target.Replace("..", "word");
                    file = package.c_ZUX(target);
                    if (file != null)
                    {
                        AddEntry(target, file.c_ZCG as MemoryStream);
                    }
                    // The drawing is counted even when the lookup above found no file. The count
                    // feeds the drawing overrides in CreateContentTypes.
                    if (target.IndexOf("drawing") != -1)
                    {
                        hasDrawings = true;
                        drawingCount++;
                    }
                }
            }
        }

        /// <summary>
        /// A root element other than Relationships is consumed and nothing is read. Otherwise each
        /// node that has Id, Target and Type attributes is recorded as id to (type, target).
        /// </summary>
        private void ReadRelationships(XmlTextReader reader, Dictionary<string, DictionaryEntry> relationships)
        {
            reader.MoveToContent();
            if (reader.LocalName != RelationshipsElement)
            {
                reader.ReadInnerXml();
                return;
            }
            DictionaryEntry entry;
            string id = null;
            string target = null;
            string type = null;
            do
            {
                // Reading one node at a time, this reaches the Relationship elements. Nodes
                // without all three attributes, such as whitespace, are skipped.
                reader.Read();
                id = reader.GetAttribute(IdAttribute);
                target = reader.GetAttribute(TargetAttribute);
                type = reader.GetAttribute(TypeAttribute);
                if (id != null && target != null && type != null)
                {
                    entry = new DictionaryEntry(type, target);
                    // Dictionary.Add throws if one part lists the same Id twice.
                    relationships.Add(id, entry);
                }
            } while (!reader.EOF && reader.LocalName != RelationshipsElement);
        }

        /// <summary>
        /// Copies the whole package tree. With a null prefix, concatenation yields just the
        /// folder's own name.
        /// </summary>
        private void CopyPackage(DocxPackage package)
        {
            if (package == null)
            {
                return;
            }
            CopyFolder(package, null);
        }

        /// <summary>
        /// The prefix grows by each folder's c_OZ as the recursion descends. Files are named from
        /// that prefix, but relationship parts use their own c_OZ unchanged.
        /// </summary>
        private void CopyFolder(PackageFolder folder, string prefix)
        {
            prefix += folder.c_OZ;
            string entryName;
            foreach (PackageFile file in folder.Files.Values)
            {
                entryName = prefix + file.c_OZ;
                if (zipFile.c_UUD(entryName) == -1 && file.c_ZCG != null)
                {
                    AddEntry(entryName, file.c_ZCG as MemoryStream);
                }
            }
            foreach (RelationshipPart relationshipPart in folder.c_WYA.Values)
            {
                // A relationship part is copied only if no entry with its name exists, it has
                // content, and ShouldCopyPart allows it.
                if (zipFile.c_UUD(relationshipPart.c_OZ) == -1 && relationshipPart.c_ZCG != null && ShouldCopyPart(relationshipPart.c_OZ))
                {
                    AddEntry(relationshipPart.c_OZ, relationshipPart.c_ZCG as MemoryStream);
                }
            }
            foreach (PackageFolder subFolder in folder.Folders.Values)
            {
                // Subfolders are entered only when the document has chart parts, and then only
                // those named "word/", "charts/" or "embeddings/".
                if (partWriter.ChartParts.Count > 0)
                {
                    if (subFolder.c_OZ == "word/"
                        || subFolder.c_OZ == "charts/"
                        || subFolder.c_OZ == "embeddings/")
                    {
                        CopyFolder(subFolder, prefix);
                    }
                }
            }
        }

        //word/embeddings/?.(bin, xlsx), word/media/
        private void WriteEmbeddingOverrides(MemoryStream stream)
        {
            // The xlsx Default is asked for here as well as possibly in WriteEmbeddingDefaults;
            // WriteDefault writes it once.
            if (partWriter.ChartParts.Count > 0)
            {
                WriteDefault(stream, "xlsx", SpreadsheetContentType);
                for (int count = partWriter.ChartParts.Count, i = 0; i < count; i++)
                {
                    WriteOverride(stream, partWriter.ChartParts[i], ChartContentType);
                }
            }
            if (partWriter.ControlParts.Count > 0)
            {
                // If an embedding already claimed "bin" in WriteEmbeddingDefaults, this ActiveX
                // Default is dropped and the earlier content type applies.
                WriteDefault(stream, "bin", ActiveXBinaryContentType);
                for (int i = 0, count = partWriter.ControlParts.Count; i < count; i++)
                {
                    WriteOverride(stream, partWriter.ControlParts[i], ActiveXContentType);
                }
            }
        }

        private void WriteExtraRelationships(MemoryStream stream, DocxPackage package)
        {

        }

        private void WriteExtraOverrides(MemoryStream stream, DocxPackage package)
        {
        }

        /// <summary>
        /// Returns null when there is no theme folder or it is empty. Otherwise it returns the file
        /// keys in the dictionary's enumeration order.
        /// </summary>
        private string[] GetThemeFileNames(DocxPackage package)
        {
            string[] fileNames = null;
            PackageFolder folder = package.FindFolder(ThemeFolder);
            if (folder != null && folder.Files.Count > 0)
            {
                fileNames = new string[folder.Files.Count];
                folder.Files.Keys.CopyTo(fileNames, 0);
            }
            return fileNames;
        }

        /// <summary>
        /// Returns false only for the source's word/_rels/numbering.xml.rels, so CopyFolder never
        /// copies that part. c_FOB separately adds NumberingRelationshipsPartName from the bullet
        /// pictures.
        /// </summary>
        private bool ShouldCopyPart(string partName)
        {
            if (partName == "word/_rels/numbering.xml.rels")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The settings relationships are copied verbatim from the source package. Nothing in them
        /// is rewritten or checked against the new package.
        /// </summary>
        private void CopySettingsRelationships(DocxPackage package)
        {
            if (package == null)
            {
                return;
            }
            PackageFolder folder = package.FindFolder("word/");
            if (folder.c_WYA.ContainsKey("word/_rels/settings.xml.rels"))
            {
                RelationshipPart relationshipPart = folder.c_WYA["word/_rels/settings.xml.rels"];
                AddEntry(SettingsRelationshipsPartName, relationshipPart.c_ZCG);
            }
        }
    }
}
