/*
 * Copies resource and relationship parts from a source package into the output package and builds
 * the relationship (.rels) parts for the main document, comments, footnotes, endnotes and
 * numbering. It also writes WordprocessingML for the page background, the body, sections, tables,
 * rows and cells. Each relationship writer creates a MemoryStream, points the shared _writer at a
 * writer over it from c_CMY, fills one Relationships element through saveRelationship, and adds
 * the stream to _package under a backslash-separated name. Content writers record pictures as they
 * go: saveBackground adds entries to c_YOY, which saveDocumentRels later writes out, so the
 * background must be saved before the document relationships.
 */
using System.IO;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Drawing;
using RevisionFormatCollection = SprmList;
using RevisionFormat = c_Y5A;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        /// <summary>
        /// Saves the resources of the folder found by the relationship name
        /// </summary>
        private void saveResourceFromRel(DocxPackage source, string relName)
        {
            // A null source package means there is nothing to copy, so the method returns without
            // touching _package.
            if (source == null)
            {
                return;
            }

            // The folder is looked up by relationship name; when none is found nothing is written.
            PackageFolder folder = source.FindFolder(relName);
            if (folder != null)
            {
                // The "word/" prefix is joined with the folder's own c_OZ inside saveResources, so
                // this folder's files land under word/ in the output.
                saveResources(folder, "word/");
                // Relationship parts are followed, and their targets copied, only when the folder
                // holds at least one of them.
                if (folder.c_WYA.Count > 0)
                {
                    saveRelatedParts(source, folder);
                }
            }
        }

        /// <summary>
        /// Each relationship part with non-empty content is parsed into id → (type, target)
        /// entries, and the targets are then copied from the source package.
        /// </summary>
        private void saveRelatedParts(DocxPackage source, PackageFolder folder)
        {
            XmlReader reader = null;
            Dictionary<string, DictionaryEntry> relations = null;
            RelationshipPart relation;
            foreach (string key in folder.c_WYA.Keys)
            {
                relation = folder.c_WYA[key];
                if (relation.c_ZCG != null && relation.c_ZCG.Length > 0)
                {
                    // The stream may already have been read, and XmlReader starts at the current
                    // position, so it is rewound first; otherwise the reader could see no content.
                    relation.c_ZCG.Position = 0;
                    reader = XmlReader.Create(relation.c_ZCG);
                    // A fresh dictionary is made for each relationship part, so the same id in two
                    // parts does not collide; a duplicate id within one part still makes
                    // Dictionary.Add throw.
                    relations = new Dictionary<string, DictionaryEntry>();
                    readRelationships(reader, relations);
                    if (relations.Count > 0)
                    {
                        saveRelationTargets(source, relations);
                    }
                }
            }
        }

        private void saveRelationTargets(DocxPackage source, Dictionary<string, DictionaryEntry> relations)
        {
            PackageFile part = null;
            string target;
            // Each entry's Value is the target path and its Key is the relationship type, as
            // filled in by readRelationships.
            foreach (DictionaryEntry entry in relations.Values)
            {
                target = (string)entry.Value;
                // Targets containing "file" anywhere in the text are skipped entirely and are
                // neither copied nor counted.
                if (target.IndexOf("file") == -1)
                {
                    // Every ".." becomes "word", so "../charts/chart1.xml" is looked up and stored
                    // as "word/charts/chart1.xml".
                    target = target.Replace("..", "word");
                    part = source.c_ZUX(target);
                    if (part != null)
                    {
                        _package.AddEntry(target, part.c_ZCG as MemoryStream, false, FileAttributes.Archive);
                    }
                    // Any kept target containing "drawing" sets c_TNY and increments c_UNY, even
                    // when c_ZUX found no part for it. c_UNY therefore counts such targets across
                    // every call.
                    if (target.IndexOf("drawing") != -1)
                    {
                        c_TNY = true;
                        c_UNY++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the relationships (type and target by id)
        /// </summary>
        private void readRelationships(XmlReader reader, Dictionary<string, DictionaryEntry> relations)
        {
            // MoveToContent skips the declaration and whitespace to reach the root. A root other
            // than Relationships is consumed whole, and nothing is added.
            reader.MoveToContent();
            if (reader.LocalName != "Relationships")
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
                // Each Read advances one node. Only nodes carrying all three of Id, Target and
                // Type become entries, keyed by Id with Type as Key and Target as Value. For
                // example, Id "rId3", Type t and Target "media/image1.png" adds "rId3" → (t,
                // "media/image1.png").
                reader.Read();
                id = reader.GetAttribute("Id");
                target = reader.GetAttribute("Target");
                type = reader.GetAttribute("Type");
                if (id != null && target != null && type != null)
                {
                    entry = new DictionaryEntry(type, target);
                    relations.Add(id, entry);
                }
            } while (!reader.EOF && reader.LocalName != "Relationships");
        }

        /// <summary>
        /// Copies the whole source tree from its root. The prefix starts as null, and in C# null
        /// plus a string yields just the string, so paths begin with the root folder's own name.
        /// </summary>
        private void saveAllResources(DocxPackage source)
        {
            if (source == null)
            {
                return;
            }
            saveResources(source, null);
        }

        private void saveResources(PackageFolder folder, string path)
        {
            // Paths accumulate down the tree. With prefix "word/", a folder named "charts/" and a
            // file named "chart1.xml", the entry name becomes "word/charts/chart1.xml".
            path += folder.c_OZ;
            string name;
            foreach (PackageFile part in folder.Files.Values)
            {
                name = path + part.c_OZ;
                // A file is added only when _package.c_UUD returns -1 for the full name and the
                // file has a stream.
                if (_package.c_UUD(name) == -1 && part.c_ZCG != null)
                {
                    _package.AddEntry(name, part.c_ZCG as MemoryStream, false, FileAttributes.Archive);
                }
            }

            foreach (RelationshipPart relation in folder.c_WYA.Values)
            {
                // Relationship parts are stored under their own c_OZ without the accumulated
                // prefix. The numbering relationships are filtered out here because
                // saveNumberingRelations writes that part itself.
                if (_package.c_UUD(relation.c_OZ) == -1 && relation.c_ZCG != null && isSavableRelation(relation.c_OZ))
                {
                    _package.AddEntry(relation.c_OZ, relation.c_ZCG as MemoryStream, false, FileAttributes.Archive);
                }
            }

            foreach (PackageFolder subFolder in folder.Folders.Values)
            {
                // Subfolders are visited only while ChartParts has entries, and then only the word,
                // charts and embeddings folders. The path accumulates, so a chart inside word is
                // written as word/charts/... relative to the starting prefix.
                if (ChartParts.Count > 0)
                {
                    if (subFolder.c_OZ == "word/" || subFolder.c_OZ == "charts/" || subFolder.c_OZ == "embeddings/")
                    {
                        saveResources(subFolder, path);
                    }
                }
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive on the forward-slash name. Any other name returns
        /// true, including one spelled with backslashes.
        /// </summary>
        private bool isSavableRelation(string name)
        {
            if (name == "word/_rels/numbering.xml.rels")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The endnote relationships hold pictures from c_APY, then hyperlinks from c_HOY, written
        /// into a fresh stream.
        /// </summary>
        private void saveEndnoteRelations()
        {
            MemoryStream ms = new MemoryStream();
            _writer = c_CMY(ms);
            _writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            saveImageRelations(ms, c_APY);
            saveHyperlinkRelations(ms, c_HOY);

            _writer.WriteEndElement();
            // The writer is flushed before the stream is handed to the package, so the stream
            // holds the complete Relationships element.
            _writer.Flush();

            // Each relationship writer replaces _writer with a new writer over its own stream. Any
            // writer in use before the call is left behind, so these calls must not run while
            // another part is still being written.
            _package.AddEntry("word\\_rels\\endnotes.xml.rels", ms, false, FileAttributes.Archive);
        }

        /// <summary>
        /// Same shape as the endnote part, built from the footnote pictures in c_ZOY and hyperlinks
        /// in c_GOY.
        /// </summary>
        private void saveFootnoteRelations()
        {
            MemoryStream ms = new MemoryStream();
            _writer = c_CMY(ms);
            _writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            saveImageRelations(ms, c_ZOY);
            saveHyperlinkRelations(ms, c_GOY);

            _writer.WriteEndElement();
            _writer.Flush();

            _package.AddEntry("word\\_rels\\footnotes.xml.rels", ms, false, FileAttributes.Archive);
        }

        /// <summary>
        /// Only pictures (c_BPY) are written for comments; no hyperlink relationships are added to
        /// this part.
        /// </summary>
        void saveCommentRelations()
        {
            MemoryStream ms = new MemoryStream();
            _writer = c_CMY(ms);
            _writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            saveImageRelations(ms, c_BPY);

            _writer.WriteEndElement();
            _writer.Flush();

            _package.AddEntry("word\\_rels\\comments.xml.rels", ms, false, FileAttributes.Archive);
        }

        /// <summary>
        /// Relationships are written in a fixed order: styles, settings, optional numbering,
        /// comments, endnotes and footnotes, then headers and footers. After those come the
        /// optional font table, images, hyperlinks and chart thumbnails. Embeddings are written as
        /// package parts here but add no relationship entries to this file.
        /// </summary>
        void saveDocumentRels()
        {
            MemoryStream ms = new MemoryStream();
            _writer = c_CMY(ms);
            _writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            string rel;
            // styles always should be present in word document
            rel = getNextRelationshipId(); ;
            saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", "styles.xml");
            rel = getNextRelationshipId(); ;
            saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", "settings.xml");

            // do we have numbering.xml?
            if (c_VOY)
            {
                rel = getNextRelationshipId();

                saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering", "numbering.xml");
            }

            if (_hasComments)
            {
                rel = getNextRelationshipId();

                saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", "comments.xml");
            }

            if (HasEndnotes)
            {
                rel = getNextRelationshipId();

                saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes", "endnotes.xml");
            }
            if (HasFootnotes)
            {
                rel = getNextRelationshipId();

                saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes", "footnotes.xml");
            }

            // Header and footer relationships use the ids already stored as keys of HeaderFooterParts. They do
            // not use ids from getNextRelationshipId, so the two sources must not collide.
            saveXmlHeaders(ms);

            // c_SOY gates the font table relationship, which is placed after the header and footer
            // entries.
            if (c_SOY)
            {
                rel = getNextRelationshipId();
                saveRelationship(ms, rel,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", "fontTable.xml");
            }

            // Saving images
            saveRelsIds(ms, c_COY);
            saveImageRelations(ms, c_YOY);

            // Hyperlinks are written only when c_ANY is set and c_FOY has entries.
            if (c_ANY && c_FOY.Count > 0)
            {
                saveHyperlinkRelations(ms, c_FOY);
            }

            // Saving Embeddings for charts and excel files
            saveEmbeddings(c_MOY);

            //Saving Thumbnails for charts
            saveThumbnails(ms, c_POY);

            _writer.WriteEndElement();
            _writer.Flush();

            _package.AddEntry("word\\_rels\\document.xml.rels", ms, false, FileAttributes.Archive);
        }

        /// <summary>
        /// Holds the relationships for bullet pictures only. saveResources excludes this part, so
        /// this is the only place it reaches the package.
        /// </summary>
        void saveNumberingRelations()
        {
            MemoryStream ms = new MemoryStream();
            _writer = c_CMY(ms);
            _writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            saveImageRelations(ms, BulletPictures);

            _writer.WriteEndElement();
            _writer.Flush();

            _package.AddEntry("word\\_rels\\numbering.xml.rels", ms, false, FileAttributes.Archive);
        }

        /// <summary>
        /// Each key is the relationship id and each value its target, which is written as is with
        /// the hyperlink type. A null dictionary writes nothing.
        /// </summary>
        void saveHyperlinkRelations(MemoryStream ms, Dictionary<string, string> relationIds)
        {
            if (relationIds != null)
            {
                string src = string.Empty;
                foreach (string relationId in relationIds.Keys)
                {
                    src = relationIds[relationId];
                    saveRelationship(ms, relationId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", src);
                }
            }
        }

        /// <summary>
        /// File names come from the id's digits. "rId7" with isWMF false gives
        /// "word\media\image7.jpeg"; any picture that is not WMF gets the .jpeg name. The
        /// relationship target drops the "word\" prefix, giving "media\image7.jpeg".
        /// </summary>
        void saveImageRelations(MemoryStream ms, Dictionary<string, Picture> relsIds)
        {
            if (relsIds != null)
            {
                String relSrc = string.Empty;
                
                foreach (string rId in relsIds.Keys)
                {
                    Picture dic = relsIds[rId];

                    if (dic.isWMF)
                    {
                        relSrc = "word\\media\\image" + rId.Replace("rId", "") + ".wmf";
                    }
                    else
                    {
                        relSrc = "word\\media\\image" + rId.Replace("rId", "") + ".jpeg";
                    }

                    Stream img;
                    if (dic != null)
                    {
                        saveRelationship(ms, rId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image",
                            relSrc.Replace("word\\", ""));

                        // The existence check uses the forward-slash form
                        // "word/media/image7.jpeg". A second dictionary using the same id
                        // therefore writes the relationship again but does not add the image bytes
                        // twice.
                        if (_package.c_UUD(relSrc.Replace("\\", "/")) == -1)
                        {
                            // A new MemoryStream is created over the picture's bytes and handed to
                            // the package.
                            img = new MemoryStream(dic.ImageBytes);
                            _package.AddEntry(relSrc, img, false, FileAttributes.Archive);
                        }
                    }
                }
            }
        }

        void saveXmlHeaders(MemoryStream ms)
        {
            // Each header and footer type appears only if HeaderFooterParts has an entry for it. The call
            // order only sets the order of the relationships within the file.
            saveHXmlHeadersByType(HeaderFooterType.EvenFooter, ms);
            saveHXmlHeadersByType(HeaderFooterType.EvenHeader, ms);

            saveHXmlHeadersByType(HeaderFooterType.FirstPageFooter, ms);
            saveHXmlHeadersByType(HeaderFooterType.FirstPageHeader, ms);

            saveHXmlHeadersByType(HeaderFooterType.OddFooter, ms);
            saveHXmlHeadersByType(HeaderFooterType.OddHeader, ms);
        }

        /// <summary>
        /// Types missing from HeaderFooterParts write nothing. For each stored id, the digits name
        /// the part: "rId4" under EvenHeader gives target "header4.xml" with the header type.
        /// </summary>
        void saveHXmlHeadersByType(HeaderFooterType type, MemoryStream ms)
        {
            string name = string.Empty;
            if (!HeaderFooterParts.ContainsKey(type))
                return;

            string rel;

            Dictionary<string, HeaderFooter> dic = HeaderFooterParts[type];
            foreach (string rId in dic.Keys)
            {
                switch (type)
                {
                    case HeaderFooterType.EvenHeader:
                    case HeaderFooterType.FirstPageHeader:
                    case HeaderFooterType.OddHeader:
                        name = "header" + rId.Replace("rId", "") + ".xml";
                        rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
                        break;
                    // Every footer type falls here, so "rId5" under OddFooter gives target
                    // "footer5.xml" with the footer type.
                    default:
                        name = "footer" + rId.Replace("rId", "") + ".xml";
                        rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer";
                        break;
                }
                saveRelationship(ms, rId, rel, name);
            }
        }

        /// <summary>
        /// Each key is the id and each value an image target path, written directly; no image data
        /// is added here. A null or empty dictionary writes nothing.
        /// </summary>
        void saveRelsIds(MemoryStream ms, Dictionary<string, string> imagesSrc)
        {
            if (imagesSrc != null && imagesSrc.Count > 0)
            {
                string relSrc;
                foreach (string rId in imagesSrc.Keys)
                {
                    relSrc = imagesSrc[rId];
                    saveRelationship(ms, rId,
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", relSrc);
                }
            }
        }

        /// <summary>
        /// Each entry's Key is the relationship type and its Value the target, so any relationship
        /// kind can be recorded here, not only images.
        /// </summary>
        void saveThumbnails(MemoryStream ms, Dictionary<string, DictionaryEntry> thumbnails)
        {
            if (thumbnails.Count == 0)
                return;

            DictionaryEntry entry;
            string target = string.Empty;
            string type = string.Empty;
            foreach (string rId in thumbnails.Keys)
            {
                entry = thumbnails[rId];
                type = (string)entry.Key;
                target = (string)entry.Value;
                saveRelationship(ms, rId, type, target);
            }
        }

        /// <summary>
        /// Each key is a file name under word\embeddings. A key of "oleObject1.bin", for example,
        /// becomes the entry "word\embeddings\oleObject1.bin" with its stream added as is.
        /// </summary>
        void saveEmbeddings(Dictionary<string, Stream> storages)
        {
            string relSrc = null;
            if (storages.Count > 0)
            {
                foreach (KeyValuePair<string, Stream> storage in storages)
                {
                    relSrc = "word\\embeddings\\" + storage.Key;

                    _package.AddEntry(relSrc, storage.Value, false, FileAttributes.Archive);
                }
            }
        }

        /// <summary>
        /// BackgroundType.None writes nothing. Every other type writes a w:background element,
        /// opened here and closed at the end.
        /// </summary>
        void saveBackground(Background background)
        {
            if (background.Type != BackgroundType.None)
            {
                _writer.WriteStartElement("background", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (background.Type)
                {
                    // A plain colour needs only w:color; no VML child is written.
                    case BackgroundType.Color:
                        _writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                            ColorHandler.ConvertFromColor(background.Color));
                        break;

                    // For a gradient, w:color carries Color1 and the VML v:background child
                    // carries the full fill description.
                    case BackgroundType.Gradient:
                        BackgroundGradient gradient = background.Gradient;
                        _writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                            ColorHandler.ConvertFromColor(gradient.Color1));
                        saveGradient(gradient);
                        break;

                    case BackgroundType.Picture:
                    case BackgroundType.Texture:
                        // When c_T0W is null, a Picture or Texture background produces a
                        // w:background element with no attributes or children.
                        if (background.c_T0W != null)
                        {
                            _writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                            ColorHandler.ConvertFromColor(background.Color));

                            _writer.WriteStartElement("background", "urn:schemas-microsoft-com:vml");

                            _writer.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
                            // A fresh relationship id links the v:fill to the image. The picture
                            // is recorded in c_YOY under that id so that saveDocumentRels writes
                            // both the relationship and the media part. Dictionary.Add throws if
                            // the id is already present.
                            string r = getNextRelationshipId();
                            _writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", r);

                            Picture image = new Picture(background.Document);
                            image.LoadImage(background.c_T0W);

                            // Marks the WMF or raster flag according to the loaded picture.
                            checkImageFormat(image);
                            c_YOY.Add(r, image);
                            _writer.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", "");
                            _writer.WriteAttributeString("color2", "#" + ColorHandler.ConvertFromColor(background.Color));
                            // Picture stretches the image ("frame") and Texture repeats it
                            // ("tile").
                            _writer.WriteAttributeString("type",
                                background.Type == BackgroundType.Picture ? "frame" : "tile");
                            _writer.WriteEndElement();

                            _writer.WriteEndElement();
                        }
                        break;
                    default:
                        break;

                }
                _writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The fillcolor attribute is omitted when Color1 is exactly Color.White. The v:fill child
        /// then receives color2, angle, method, focus and type in that order.
        /// </summary>
        void saveGradient(BackgroundGradient gradient)
        {
            _writer.WriteStartElement("background", "urn:schemas-microsoft-com:vml");
            if (gradient.Color1 != Color.White)
            {
                _writer.WriteAttributeString("fillcolor", "#" + ColorHandler.ConvertFromColor(gradient.Color1));
            }
            _writer.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
            saveColor2(gradient);
            saveTypeAndAngleFill(gradient);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        void saveTypeAndAngleFill(BackgroundGradient gradient)
        {
            // Horizontal writes no angle. Vertical writes -90 and DiagonalUp -135, while
            // DiagonalDown, FromCorner and FromCenter all write -45.
            if (gradient.ShadingStyle != GradientShadingStyle.Horizontal)
            {
                switch (gradient.ShadingStyle)
                {
                    case GradientShadingStyle.Vertical:
                        _writer.WriteAttributeString("angle", "-90");
                        break;
                    case GradientShadingStyle.DiagonalUp:
                        _writer.WriteAttributeString("angle", "-135");
                        break;
                    case GradientShadingStyle.DiagonalDown:
                        _writer.WriteAttributeString("angle", "-45");
                        break;
                    case GradientShadingStyle.FromCorner:
                        _writer.WriteAttributeString("angle", "-45");
                        break;
                    case GradientShadingStyle.FromCenter:
                        _writer.WriteAttributeString("angle", "-45");
                        break;
                    default: break;
                }
            }

            _writer.WriteAttributeString("method", "linear sigma");

            // FromCorner always gets focus 100%. Otherwise the variant decides: ShadingMiddle
            // gives 50%, ShadingOut -50% and ShadingDown 100%, and any other variant writes no
            // focus.
            if (gradient.ShadingStyle == GradientShadingStyle.FromCorner)
            {
                _writer.WriteAttributeString("focus", "100%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingMiddle)
            {
                _writer.WriteAttributeString("focus", "50%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingOut)
            {
                _writer.WriteAttributeString("focus", "-50%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingDown)
            {
                _writer.WriteAttributeString("focus", "100%");
            }
            if (gradient.ShadingStyle == GradientShadingStyle.FromCenter)
            {
                _writer.WriteAttributeString("type", "gradientRadial");
            }
            else
            {
                _writer.WriteAttributeString("type", "gradient");
            }

            // focusposition and an empty focussize are written for FromCorner with any variant
            // except ShadingDown, and for FromCenter with any variant. FromCorner with ShadingOut
            // gives ",1", with ShadingMiddle "1,1", and FromCenter always ".5,.5". For example,
            // FromCenter with ShadingMiddle yields angle -45, focus 50%, type gradientRadial and
            // focusposition ".5,.5".
            if ((gradient.ShadingStyle == GradientShadingStyle.FromCorner && gradient.ShadingVariant != GradientShadingVariant.ShadingDown) || 
                gradient.ShadingStyle == GradientShadingStyle.FromCenter)
            {
                if (gradient.ShadingStyle == GradientShadingStyle.FromCorner)
                {
                    if (gradient.ShadingVariant == GradientShadingVariant.ShadingDown)
                    {
                        _writer.WriteAttributeString("focusposition", "1");
                    }
                    else if (gradient.ShadingVariant == GradientShadingVariant.ShadingOut)
                    {
                        _writer.WriteAttributeString("focusposition", ",1");
                    }
                    else if (gradient.ShadingVariant == GradientShadingVariant.ShadingMiddle)
                    {
                        _writer.WriteAttributeString("focusposition", "1,1");
                    }
                }
                else
                {
                    _writer.WriteAttributeString("focusposition", ".5,.5");
                }
                _writer.WriteAttributeString("focussize", "");
            }

            if (gradient.ShadingStyle == GradientShadingStyle.FromCorner ||
                (gradient.ShadingStyle == GradientShadingStyle.FromCenter && 
                gradient.ShadingVariant == GradientShadingVariant.ShadingDown))
            {
                // XmlWriter cannot add attributes after a child element has started, so this
                // o:fill child must come after every v:fill attribute above.
                _writer.WriteStartElement("fill", "urn:schemas-microsoft-com:office:office");
                _writer.WriteAttributeString("ext", "view");
                _writer.WriteAttributeString("type", "gradientCenter");
                _writer.WriteEndElement();
            }
        }

        void saveColor2(BackgroundGradient gradient)
        {
            // Color.White writes no color2 at all.
            if (gradient.Color2 != Color.White)
            {
                int i;
                // Colorkey
                if (gradient.Color2.Name[0] == 'e')
                {
                    // The digits from index 6 onward are read as hex, and the character at index 5
                    // picks darken or lighten. A name whose index 5 is '1' and whose tail is "80"
                    // writes "fill darken(128)".
                    i = int.Parse(gradient.Color2.Name.Substring(6), NumberStyles.HexNumber);
                    if (gradient.Color2.Name[5] == '1')
                    {
                        _writer.WriteAttributeString("color2", "fill darken(" + i + ")");
                    }
                    else
                    {
                        _writer.WriteAttributeString("color2", "fill lighten(" + i + ")");
                    }
                }
                else
                {
                    _writer.WriteAttributeString("color2", "#" + ColorHandler.ConvertFromColor(gradient.Color2));
                }
            }
        }

        /// <summary>
        /// Only sets flags: c_YMY for WMF pictures and c_RMY for all others. Neither flag is
        /// cleared here.
        /// </summary>
        void checkImageFormat(Picture image)
        {
            if (image.isWMF)
            {
                this.c_YMY = true;
            }
            else
            {
                this.c_RMY = true;
            }
        }

        void saveBody()
        {
            // A document without sections cannot be saved; an exception is thrown before any body
            // element is written.
            if (_document.Sections.Count == 0)
                throw new Exception("There are no sections present in the document");

            _writer.WriteStartElement("body", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            foreach (Section sect in _document.Sections)
            {
                saveSection(sect);
            }
            _writer.WriteEndElement();
        }

        void saveSection(Section section)
        {
            bool isLastSection = false;

            // The last section is the one with no next sibling.
            if (section.NextSibling == null)
            {
                isLastSection = true;
            }

            // Sections other than the last that are empty, or that end with a table, receive an
            // extra paragraph. This changes the document model itself, not only the output.
            if (section.Body.ChildNodes.Count == 0 && !isLastSection)
            {
                section.AddParagraph();
            }

            if ((section.Body.ChildNodes.LastItem is Table) && !isLastSection)
            {
                section.AddParagraph();
            }

            // isLastSection is passed on as the hasSection flag to every paragraph of this
            // section.
            body(section.Body.BodyItems, isLastSection);

            if (isLastSection)
            {
                // Only the last section's properties are written here, directly after its items
                // inside w:body.
                saveSectionProperty(section);
            }
        }

        void body(BodyItemCollection children, bool hasSection)
        {
            // Items are visited by index in order, and each one is dispatched by its node type.
            for (int i = 0; i < children.Count; i++)
            {
                BodyItem item = children[i];

                body(item, hasSection);
            }
        }

        void body(BodyItem item, bool hasSection)
        {
            // A null item is rejected with ArgumentException rather than skipped.
            if (item == null)
            {
                throw new ArgumentException("BodyItem should not be null");
            }

            // Only paragraphs and tables produce output; any other node type is passed over
            // silently.
            switch (item.NodeType)
            {
                case NodeType.Paragraph:
                    save((Paragraph)item, hasSection);
                    break;
                case NodeType.Table:
                    save((Table)item);

                    break;
                default:
                    break;
            }
        }


        void save(Table table)
        {
            // The w:tbl element is always written; a table with no rows produces an empty w:tbl.
            _writer.WriteStartElement("tbl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            //table definition
            if (table.Rows.Count > 0)
            {
                if (table.Rows.Count != 0)
                {
                    RowFormat rowFormat;
                    // When c_LUX.c_CWX is set, the table-level row format c_LUX.c_WYE defines the
                    // table. Otherwise the first row's RowFormat is used.
                    if (table.c_LUX.c_CWX)
                    {
                        rowFormat = table.c_LUX.c_WYE;
                    }
                    else
                    {
                        rowFormat = (table.Rows[0]).RowFormat; 
                    }
                    
                    // The order is definition, then table properties, then rows.
                    saveTableDefinition(rowFormat, table);
                }
                else
                {
                    saveTableDefinition(table.c_LUX.c_WYE, table);
                }
                
                saveTableProperties(table);

                TableRowCollection rows = table.Rows;

                saveTableRows(rows);                
                
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Saves the table row collection
        /// </summary>
        /// <param name="rows"></param>
        private void saveTableRows(TableRowCollection rows)
        {
            if (rows.Count > 0)
            {
                // Both revision flags are read from the first row only and passed unchanged to
                // every row.
                bool hasInsertRevision = rows[0].c_APW != null && rows[0].c_APW.IsInsertRevision;
                bool hasDeleteRevision = rows[0].c_APW != null && rows[0].c_APW.IsDeleteRevision;

                foreach (TableRow row in rows)
                {
                   saveTableRow(row, hasInsertRevision, hasDeleteRevision);
                }
            }
        }

        void saveTableRow(TableRow tableRow, bool hasInsertRevision, bool hasDeleteRevision)
        {
            _writer.WriteStartElement("tr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            //row definition
            SaveRowProperties(tableRow);

            CellCollection cellCollection = tableRow.Cells;
            saveCellCollection(cellCollection);

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Method parse cells in TableCellCollection and call method for storing to xml
        /// file.
        /// </summary>
        /// <param name="cellCollection"></param>
        private void saveCellCollection(CellCollection cellCollection)
        {
            foreach(TableCell cell in cellCollection)
            {
                savec(cell);                
            }
        }

        private void savec(TableCell cell)
        {
            // w:tc holds the cell properties first, then the cell content.
            _writer.WriteStartElement("tc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                //cell format
            setCellFormat(cell.CellFormat);
                

            if (cell.BodyItems.Count > 0)
            {
                int j = 0;
                BodyItem ite = null;

                for (; j < cell.BodyItems.Count; j++)
                {
                    ite = cell.BodyItems[j];


                    // Only the cell's last item, and only when it is a paragraph, has the cell's
                    // original revisions merged into its paragraph mark. This happens when the
                    // mark already has a revision list.
                    if (((ite is Paragraph)) && j == cell.BodyItems.Count - 1)
                    {
                        Paragraph p = (Paragraph)ite;
                        if (p.ParagraphBreakFormat.RevisionsOriginalIds != null)
                        {
                            setRevisionNewAttributesFromOldParagraphMark(p.ParagraphBreakFormat, cell.c_FLW);
                        }
                    }

                    // Cell content is written with hasSection false, so no paragraph in a cell is
                    // treated as belonging to a last section.
                    body(ite, false);
                }

                // WordprocessingML requires a cell to end with a paragraph, so an empty w:p
                // follows a trailing nested table.
                if (cell.BodyItems.LastItem.NodeType == NodeType.Table)
                {
                    _writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    _writer.WriteEndElement();
                }
            }
            else
            {
                // A cell without content still gets one paragraph, styled "Normal", whose mark
                // format comes from cell.c_FLW.
                _writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    //paragraph properties
                _writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    //paragraph style                    
                _writer.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
                _writer.WriteEndElement();
                setParagraphBreakFormat(cell.c_FLW);
                _writer.WriteEndElement();
                    //paragraph definitions
                _writer.WriteEndElement();
            }

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Adds to the paragraph mark the original revisions of the cell
        /// that the paragraph mark does not have yet
        /// </summary>
        /// <param name="paraMarkFormat"></param>
        /// <param name="cellFormat"></param>
        private void setRevisionNewAttributesFromOldParagraphMark(CharacterFormat paraMarkFormat, CharacterFormat cellFormat)
        {
            // For each revision in the cell's list, RevisionId is looked up in the paragraph
            // mark's list, and the revision is added there when the lookup gives null. If the cell
            // has ids 1 and 2 and the mark has 2, only 1 is added. The paragraph mark's format is
            // changed in place.
            RevisionFormatCollection originalRevs = paraMarkFormat.RevisionsOriginalIds;
            RevisionFormatCollection originalCellRevs = cellFormat.RevisionsOriginalIds;
            RevisionFormat revFormat = null;
            // Nothing is merged when either side has no revision list.
            if (originalCellRevs == null || originalRevs == null)
            {
                return;
            }
            for (int i = 0, c = originalCellRevs.Count; i < c; i++)
            {//set the rev format from cell 
                revFormat = originalCellRevs.c_VTY(i);

                if (originalRevs[revFormat.RevisionId] == null)
                {
                    originalRevs.c_XTY.Add(revFormat);
                }
            }
        }

        /// <summary>
        /// Write cell formatting to xml
        /// </summary>
        /// <param name="format"></param>
        private void setCellFormat(CellFormat format)
        {
            // The cell is recovered from the format's owner. Its row's c_APW supplies the
            // table-level format used by the conditional format and the shading.
            TableCell c = (TableCell)format.Owner;
            RowFormat tableFormat = c.OwnerRow.c_APW.TableFormat;
            RowFormat rowFormat = c.OwnerRow.RowFormat;

            //start of cell property intialization
            _writer.WriteStartElement("tcPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // The conditional format, width, span and merges come first, then the borders and the
            // shading, in the schema's order of tcPr's children.
            setConditionalFormat(c, tableFormat, rowFormat);
            //borders
            _writer.WriteStartElement("tcBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            setBorders(format.Borders, 8);
            _writer.WriteEndElement();

            SaveCellShading(c, tableFormat, rowFormat);
            //write nowrap attribute
            if (!format.TextWrap)
            {
                // noWrap on (its val "false" would turn it off, letting the text wrap).
                _writer.WriteStartElement("noWrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                _writer.WriteEndElement();
            }
            //cell paddings
            if (!format.SamePaddingsAsTable)
            {
                _writer.WriteStartElement("tcMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                setTablePaddings(format.Paddings);
                _writer.WriteEndElement();
            }
            //cell textdirection
            setTextDirection(format);
            //configure if text should be fitted
            if (format.FitText)
            {
                _writer.WriteStartElement("tcFitText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "true");
                _writer.WriteEndElement();
            }
            //cell vertical alignment
            setVerticalAlignment(format.VerticalAlignment);

            if (format.OtherAttributes.Count > 0)
            {
                //Note: Colspan is handled in Cell level 
                for (int i = 0; i < format.OtherAttributes.Count; i++)
                {
                    // Each stored fragment is parsed into an XmlReader and copied unchanged into
                    // tcPr with WriteNode.
                    XmlReader reader = getXmlReader(format.OtherAttributes[i]);
                    if (reader.LocalName != "gridSpan")  
                    {
                        _writer.WriteNode(reader, false);
                    }
                }
            }
            // The revision elements follow the properties and precede the previous properties
            // (tcPrChange), as the schema orders tcPr's children.
            saveCellInsertRevision(c);
            saveCellDeleteRevision(c);
            saveCellMoveFromRevision(c);
            savePropertyChangeRevision(format);
            // c_FUY marks a cell with earlier properties. setCellFormat then calls itself on
            // PreviousPropertyFormat inside tcPrChange. c_SNY is set for the nested call so that
            // it does not start another tcPrChange of its own, and it is cleared afterwards.
            if (c.c_FUY != null && !c_SNY)
            {
                c_SNY = true;
                startRevision("tcPrChange");

                // The nested call writes a complete tcPr of the previous properties inside the
                // tcPrChange element.
                setCellFormat(c.PreviousPropertyFormat);

                _writer.WriteEndElement();
                c_SNY = false;
            }
            //end of cell properties
            _writer.WriteEndElement();
        }

        void setVerticalAlignment(VerticalAlignment alignment)
        {
            // None writes nothing. Top, Middle and Bottom map to "top", "center" and "bottom"; any
            // other value writes vAlign with no val.
            if (alignment != VerticalAlignment.None)
            {
                _writer.WriteStartElement("vAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (alignment)
                {
                    case VerticalAlignment.Top:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "top");
                        break;
                    case VerticalAlignment.Middle:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                        break;
                    case VerticalAlignment.Bottom:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "bottom");
                        break;
                    default: break;
                }
                _writer.WriteEndElement();
            }
        }

        void setTextDirection(CellFormat f)
        {
            // Horizontal writes nothing. VerticalBottomToTop maps to "btLr" and
            // VerticalTopToBottom to "tbRl"; any other value writes textDirection with no val.
            if (f.TextDirection != TextDirection.Horizontal)
            {
                _writer.WriteStartElement("textDirection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (f.TextDirection)
                {
                    case TextDirection.Horizontal:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTb");
                        break;
                    case TextDirection.VerticalBottomToTop:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "btLr");
                        break;
                    case TextDirection.VerticalTopToBottom:
                        _writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRl");
                        break;
                    default: break;
                }
                _writer.WriteEndElement();
            }
        }
    }
}
