/*
 * Loads a DOCX package into a WordDocument. c_TYB loads the zip archive from a path or a stream,
 * and c_BTX wraps it in a DocxPackage. The document properties are read first, then the word/
 * parts in a fixed order: theme fonts, relationships, numbering, styles, document.xml and
 * settings. Document.xml is parsed top-down with one forward-only XmlReader that passes from body
 * to paragraphs, tables, rows and cells, with each reader returning on the end tag of the element
 * it started on. Reads share mutable state on the instance: pending bookmark and comment marks, a
 * stack of open comments, a revision state for del and ins, a flag that routes cell properties
 * into c_PVX inside tcPrChange, and a cell counter for the current row.
 */
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
{
    private const char c_GSX = '\x1E';
    private const char c_HSX = '\x1F';
    /// <summary>
    /// The zip archive every part is read from; it is set by c_TYB or by the three-argument c_BTX,
    /// and c_ZNB is called on it once all parts have been read.
    /// </summary>
    private MemoryZipArchive c_BRX;
    /// <summary>
    /// Reader for the part being parsed. Each use here opens it with c_FXA.c_OTX and closes it as
    /// soon as that part's Read method returns, so it holds nothing between parts.
    /// </summary>
    private System.Xml.XmlReader c_CLO;
    /// <summary>
    /// The document being filled; new sections, paragraphs, comments and marks are created against
    /// it.
    /// </summary>
    private WordDocument c_U7Q;
    /// <summary>
    /// Latin typeface of the theme's major font, or null when theme1.xml names none; c_DRX holds
    /// the minor font's typeface.
    /// </summary>
    private string c_CRX;
    private string c_DRX;
    private bool c_ERX;
    private bool c_FRX;
    private bool c_GRX;
    private float c_HRX;
    private System.Collections.Generic.Dictionary<string, string> c_KRX;
    private System.Collections.Generic.Dictionary<string, string> c_MRX;
    private System.Collections.Generic.Dictionary<string, System.Collections.DictionaryEntry>
        c_LRX;
    private System.Collections.Generic.Dictionary<string, bool> c_NRX;
    private System.Collections.Generic.Dictionary<string, string> c_ORX;
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.DictionaryEntry>>
        c_PRX;
    private System.Collections.Generic.Dictionary<string, Picture> c_QRX;
    private System.Collections.Generic.Dictionary<string, string> c_RRX;
    private System.Collections.Generic.Dictionary<string, string> c_SRX;
    private System.Collections.Generic.Dictionary<string, string> c_TRX;
    /// <summary>
    /// Character format for the run being read; it is set to null after every run and drawing, so
    /// it does not carry into the next item.
    /// </summary>
    private CharacterFormat c_URX;
    private bool c_VRX;
    private System.Collections.Generic.List<System.Collections.DictionaryEntry> c_WRX;
    private System.Collections.Generic.List<System.Collections.DictionaryEntry> c_XRX;
    private bool c_YRX;
    private FieldCharType c_ZRX;
    /// <summary>
    /// Stack of fields, created on first use through c_MSX.
    /// </summary>
    private System.Collections.Generic.Stack<WordField> c_QSW;
    /// <summary>
    /// Revision state for the content being read: c_HXA.B inside del, c_HXA.C inside ins, and
    /// c_HXA.A again when that element ends.
    /// </summary>
    private c_HXA c_BSX;
    /// <summary>
    /// Bookmark start with no paragraph to hold it, kept until PlacePendingMarks adds it to the
    /// next paragraph created.
    /// </summary>
    private BookmarkStart c_CSX;
    /// <summary>
    /// Comment range start or end met outside a paragraph, held the same way until the next
    /// paragraph is created.
    /// </summary>
    private CommentMark c_DSX;
    /// <summary>
    /// Comments read from comments.xml, keyed by their id attribute as a string.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Comment> c_ZKX;
    /// <summary>
    /// Comments whose range is open, with the innermost on top; c_VJX and c_AVX work on the top
    /// entry.
    /// </summary>
    private System.Collections.Generic.Stack<Comment> c_ESX;
    /// <summary>
    /// Index of the cell being read in the current row; ReadRow increments it before each tc and
    /// ReadTable sets it to -1 after each row.
    /// </summary>
    private int c_FSX;
    /// <summary>
    /// The first access runs c_JSX, which parses comments.xml and fills c_ZKX through c_NUX; later
    /// accesses reuse that dictionary.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Comment> c_B6G
    {
        get
        {
            if ((object)c_ZKX == (object)null)
            {
                c_JSX();
            }

            return c_ZKX;
        }
    }

    /// <summary>
    /// Created on demand so ReadCommentStart can always push.
    /// </summary>
    private System.Collections.Generic.Stack<Comment> c_KSX
    {
        get
        {
            if ((object)c_ESX == (object)null)
            {
                c_ESX = new System.Collections.Generic.Stack<Comment>();
            }

            return c_ESX;
        }
    }

    /// <summary>
    /// Reads the top of the stack without creating it, and returns null when no comment range is
    /// open.
    /// </summary>
    private Comment c_VJX
    {
        get
        {
            if ((object)c_ESX != (object)null && c_ESX.Count > 0)
            {
                return c_ESX.Peek();
            }

            return null;
        }
    }

    private System.Collections.Generic.Stack<WordField> c_MSX
    {
        get
        {
            if ((object)c_QSW == (object)null)
            {
                c_QSW = new System.Collections.Generic.Stack<WordField>();
            }

            return c_QSW;
        }
    }

    /// <summary>
    /// Top field on the stack, or null when the stack was never created or is empty; it never
    /// creates the stack.
    /// </summary>
    private WordField c_XSW
    {
        get
        {
            if ((object)c_QSW != (object)null && c_QSW.Count > 0)
            {
                return c_QSW.Peek();
            }

            return null;
        }
    }

    /// <summary>
    /// Rebuilt whenever the list is null or empty: a new list is filled by c_NSX(true). If that
    /// leaves it empty, every access rebuilds it again.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.DictionaryEntry> c_LSX
    {
        get
        {
            if ((object)c_WRX == (object)null || c_WRX.Count == 0)
            {
                c_WRX = new System.Collections.Generic.List<System.Collections.DictionaryEntry>();
                c_NSX(true);
            }

            return c_WRX;
        }
    }

    /// <summary>
    /// Built only while null, filled by c_NSX(false); an empty result is kept and not rebuilt.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.DictionaryEntry> c_OSX
    {
        get
        {
            if ((object)c_XRX == (object)null)
            {
                c_XRX = new System.Collections.Generic.List<System.Collections.DictionaryEntry>();
                c_NSX(false);
            }

            return c_XRX;
        }
    }

    /// <summary>
    /// Like the other lazy dictionaries that follow, this is created empty on first access and kept
    /// for the life of the reader.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> c_PSX
    {
        get
        {
            if ((object)c_TRX == (object)null)
            {
                c_TRX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_TRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, string> c_QSX
    {
        get
        {
            if ((object)c_SRX == (object)null)
            {
                c_SRX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_SRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, string> c_RSX
    {
        get
        {
            if ((object)c_RRX == (object)null)
            {
                c_RRX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_RRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, Picture> c_SSX
    {
        get
        {
            if ((object)c_QRX == (object)null)
            {
                c_QRX = new System.Collections.Generic.Dictionary<string, Picture>();
            }

            return c_QRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, System.Collections.DictionaryEntry>
        c_TSX
    {
        get
        {
            if ((object)c_LRX == (object)null)
            {
                c_LRX = new System.Collections.Generic.Dictionary
                    <string, System.Collections.DictionaryEntry>();
            }

            return c_LRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, bool> c_USX
    {
        get
        {
            if ((object)c_NRX == (object)null)
            {
                c_NRX = new System.Collections.Generic.Dictionary<string, bool>();
            }

            return c_NRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, string> c_VSX
    {
        get
        {
            if ((object)c_ORX == (object)null)
            {
                c_ORX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_ORX;
        }
    }

    private System.Collections.Generic.Dictionary
        <string, System.Collections.Generic.Dictionary<string, System.Collections.DictionaryEntry>>
        c_WSX
    {
        get
        {
            if ((object)c_PRX == (object)null)
            {
                c_PRX = 
                    new System.Collections.Generic.Dictionary
                    <string, System.Collections.Generic.Dictionary
                    <string, System.Collections.DictionaryEntry>>();
            }

            return c_PRX;
        }
    }

    private System.Collections.Generic.Dictionary<string, string> c_XSX
    {
        get
        {
            if ((object)c_MRX == (object)null)
            {
                c_MRX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_MRX;
        }
    }

    /// <summary>
    /// Not a cache: this returns the document's own NameMap, so any change made through it goes
    /// straight to the document.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> c_YSX
    {
        get { return c_U7Q.NameMap; }
    }

    private System.Collections.Generic.Dictionary<string, string> c_ATX
    {
        get
        {
            if ((object)c_KRX == (object)null)
            {
                c_KRX = new System.Collections.Generic.Dictionary<string, string>();
            }

            return c_KRX;
        }
    }

    /// <summary>
    /// Loads the file into a new in-memory archive, makes document the target and reads it into
    /// that same instance, which is then returned.
    /// </summary>
    internal WordDocument c_TYB(string path, WordDocument document)
    {
        c_BRX = new MemoryZipArchive();
        c_BRX.c_FBG(path);
        c_U7Q = document;
        c_BTX(document);
        return document;
    }

    /// <summary>
    /// Same flow as the path overload, but the archive is loaded from the stream with c_FBG(stream,
    /// false).
    /// </summary>
    internal WordDocument c_TYB(System.IO.Stream stream, WordDocument document)
    {
        c_BRX = new MemoryZipArchive();
        c_BRX.c_FBG(stream, false);
        c_U7Q = document;
        c_BTX(document);
        return document;
    }

    /// <summary>
    /// Builds the package from the archive and stores it on document.c_CTX. Document properties are
    /// read before the word/ parts, and c_ZNB runs last.
    /// </summary>
    private void c_BTX(WordDocument document)
    {
        DocxPackage zip = new DocxPackage();
        zip.Load(c_BRX);
        document.c_CTX = zip;
        c_DTX(zip);
        c_ETX(zip);
        c_BRX.c_ZNB();
    }

    /// <summary>
    /// For an archive and package already loaded by the caller. It runs the same two reads and
    /// c_ZNB, but does not store the package on the document.
    /// </summary>
    internal void c_BTX(MemoryZipArchive archive, DocxPackage package, WordDocument document)
    {
        c_BRX = archive;
        c_U7Q = document;
        c_DTX(package);
        c_ETX(package);
        c_BRX.c_ZNB();
    }

    /// <summary>
    /// Theme and content parts are looked up by file name in a folder's Files, while the
    /// relationship part is keyed by its full package path in c_WYA. Numbering and styles are read
    /// before document.xml, and settings after it.
    /// </summary>
    private void c_ETX(DocxPackage package)
    {
        PackageFolder folder = package.FindFolder("word/theme/");

        if (folder.Files.ContainsKey("theme1.xml"))
        {
            ReadThemeFonts(folder.Files["theme1.xml"].c_ZCG);
        }

        folder = package.FindFolder("word/");

        if (folder.c_WYA.ContainsKey("word/_rels/document.xml.rels"))
        {
            RelationshipPart relationships = folder.c_WYA["word/_rels/document.xml.rels"];
            ReadRelationships(relationships.c_ZCG);
        }

        folder = package.FindFolder("word/");

        if (folder.Files.ContainsKey("numbering.xml"))
        {
            PackageFile numbering = folder.Files["numbering.xml"];

            // Numbering is skipped when its part has a null or zero-length stream.
            if (numbering != null && (object)numbering.c_ZCG != null && numbering.c_ZCG.Length > 0)
            {
                c_CLO = c_FXA.c_OTX(numbering.c_ZCG);
                ReadNumbering(c_CLO);
                c_CLO.Close();
            }
        }

        if (folder.Files.ContainsKey("styles.xml"))
        {
            c_CLO = c_FXA.c_OTX(folder.Files["styles.xml"].c_ZCG);
            ReadStyles(c_CLO);
            c_CLO.Close();
        }

        // Only document.xml is handled in this loop; other files in word/ are ignored here.
        foreach (string name in folder.Files.Keys)
        {
            switch (name)
            {
                case "document.xml":
                    c_ETX(folder.Files["document.xml"].c_ZCG);
                    break;
            }
        }

        if (folder.Files.ContainsKey("settings.xml"))
        {
            ReadSettings(folder.Files["settings.xml"].c_ZCG);
        }
    }

    private void ReadThemeFonts(System.IO.Stream stream)
    {
        // Both calls read the same stream; ReadThemeFontName sets its position to 0 before
        // creating each reader.
        c_CRX = ReadThemeFontName(stream, true);
        c_DRX = ReadThemeFontName(stream, false);
    }

    /// <summary>
    /// Jumps to majorFont or minorFont in the DrawingML namespace, then reads forward node by node
    /// and returns the typeface of the first latin element that has one. If the font element is
    /// absent, ReadToFollowing leaves the reader at end of file and null is returned. For example,
    /// a majorFont holding a latin with typeface "A" gives "A".
    /// </summary>
    private string ReadThemeFontName(System.IO.Stream stream, bool major)
    {
        string fontElement;

        if (major)
        {
            fontElement = "majorFont";
        }
        else
        {
            fontElement = "minorFont";
        }

        stream.Position = 0;
        System.Xml.XmlReader reader =
            System.Xml.XmlReader.Create(stream);

        reader.ReadToFollowing(fontElement,
        "http://schemas.openxmlformats.org/drawingml/2006/main");

        while (!reader.EOF)
        {
            if (reader.LocalName == "latin")
            {
                string typeface = reader.GetAttribute("typeface");

                if (typeface != null)
                {
                    // Rewinds before returning, so the next reader over this shared stream starts
                    // at the beginning.
                    stream.Position = 0;
                    return typeface;
                }
            }

            reader.Read();
        }

        return null;
    }

    /// <summary>
    /// Reads app.xml, core.xml and custom.xml from docProps/ as extended, core and custom
    /// properties. Any other file name is ignored, and each reader is closed right after its part
    /// is read.
    /// </summary>
    private void c_DTX(DocxPackage package)
    {
        PackageFolder folder = package.FindFolder("docProps/");

        foreach (string name in folder.Files.Keys)
        {
            System.IO.Stream part = folder.Files[name].c_ZCG;

            switch (name)
            {
                case "app.xml":
                    c_CLO = c_FXA.c_OTX(part);
                    ReadExtendedProperties(c_CLO);
                    c_CLO.Close();
                    break;
                case "core.xml":
                    c_CLO = c_FXA.c_OTX(part);
                    ReadCoreProperties(c_CLO);
                    c_CLO.Close();
                    break;
                case "custom.xml":
                    c_CLO = c_FXA.c_OTX(part);
                    ReadCustomProperties(c_CLO);
                    c_CLO.Close();
                    break;
            }
        }
    }

    /// <summary>
    /// Parses document.xml. The first element must be document, or an XmlException is thrown; an
    /// empty root adds no section. The loop runs until the reader's local name is document again,
    /// which is its end tag.
    /// </summary>
    private void c_ETX(System.IO.Stream stream)
    {
        System.Xml.XmlReader reader = c_FXA.c_OTX(stream);

        if ((object)reader == (object)null)
        {
            throw new System.Exception("reader");
        }

        while (reader.NodeType != System.Xml.XmlNodeType.Element)
        {
            reader.Read();
        }

        if (reader.LocalName != "document")
        {
            throw new System.Xml.XmlException("Unexpected xml tag " + reader.LocalName);
        }

        if (reader.IsEmptyElement)
        {
            return;
        }

        bool handled = false;
        reader.Read();
        SkipToContent(reader);

        while (reader.LocalName != "document")
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "background":
                        // handled is set so that no extra Read follows ReadBackground.
                        ReadBackground(reader);
                        handled = true;
                        break;
                    case "body":
                        // Each body opens a new section, and the null parent makes ReadBody add
                        // paragraphs to that last section. When ReadBody returns on the body end
                        // tag, the Read below steps past it.
                        c_U7Q.AddSection();
                        ReadBody(reader, null);
                        break;
                }

                if (!handled)
                {
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
            }

            SkipToContent(reader);
        }
    }

    /// <summary>
    /// Read body element
    /// </summary>
    /// <param name="reader">Xml reader</param>
    /// <param name="parent">The parent node which may be the body of section, or the body of 
    /// foot note, or something else</param>
    private void ReadBody(System.Xml.XmlReader reader, INode parent)
    {
        if ((object)reader == null)
        {
            throw new System.ArgumentNullException("reader");
        }

        // The first element's local name becomes the end marker, and the loop stops when a node
        // with that name comes round again. This is how one method reads a section body, a comment
        // element and the comments root.
        while (reader.NodeType != System.Xml.XmlNodeType.Element)
        {
            reader.Read();
        }

        string elementName = reader.LocalName;

        if (reader.IsEmptyElement)
        {
            return;
        }

        bool handled = false;
        reader.Read();

        SkipToContent(reader);

        while (reader.LocalName != elementName)
        {
            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "p":
                        // Pending marks are placed before the content is read, so a bookmark or
                        // comment mark that came before this paragraph sits ahead of its runs. The
                        // style is applied again after the content when StyleName is set.
                        Paragraph paragraph = AddParagraphTo(parent);
                        PlacePendingMarks(paragraph);
                        ReadParagraphContent(reader, paragraph);

                        if (!string.IsNullOrEmpty(paragraph.StyleName))
                        {
                            paragraph.ApplyStyle(paragraph.StyleName);
                        }

                        break;
                    case "tbl":
                        Table table = CreateTableNode(parent);
                        ReadTable(reader, table);
                        break;
                    case "sectPr":
                        // Section properties go through c_J0Z with ReadSectionProperty as the
                        // callback and the last section as the target node.
                        c_J0Z(reader, new DocxDocumentReader.c_VXA(ReadSectionProperty), (INode)c_U7Q.LastSection);
                        break;
                    case "bookmarkStart":
                        // At body level there is no paragraph, so null is passed and the mark
                        // waits for the next paragraph.
                        ReadBookmarkStart(reader, null);
                        break;
                    case "bookmarkEnd":
                        ReadBookmarkEnd(reader, null);
                        break;
                    //Parse comments
                    case "comment":
                        // Met when this reads comments.xml; c_NUX turns the element into a Comment
                        // and reads its paragraphs into the comment's body.
                        c_NUX(reader);
                        break;
                    case "commentRangeStart":
                        ReadCommentStart(reader, null);
                        break;
                    case "commentRangeEnd":
                        ReadCommentEnd(reader, null);
                        break;
                }

                if (!handled)
                {
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
            }
        }
    }

    /// <summary>
    /// The kind of parent picks the container: a HeaderFooter adds directly, a Footnote or Comment
    /// adds to its Body, and null or any other node adds to the document's last section.
    /// </summary>
    private Paragraph AddParagraphTo(INode parent)
    {
        Paragraph paragraph = null;

        if ((object)parent is HeaderFooter)
        {
            paragraph = ((HeaderFooter)parent).AddParagraph();
        }
        else if ((object)parent is Footnote)
        {
            paragraph = ((Footnote)parent).Body.AddParagraph();
        }
        else if ((object)parent is Comment)
        {
            paragraph = ((Comment)parent).Body.AddParagraph();
        }
        else
        {
            paragraph = c_U7Q.LastSection.AddParagraph();
        }

        return paragraph;
    }

    /// <summary>
    /// Because the paragraph is new, both marks become its first items, the bookmark start ahead of
    /// the comment mark. Each pending slot is cleared once used.
    /// </summary>
    private void PlacePendingMarks(Paragraph paragraph)
    {
        if (c_CSX != null)
        {
            paragraph.Items.Add(c_CSX);
            c_CSX = null;
        }

        if (c_DSX != null)
        {
            paragraph.Items.Add(c_DSX);
            c_DSX = null;
        }
    }

    /// <summary>
    /// Reads children until an element with the starting local name recurs. That is why del and ins
    /// can call this again with the same paragraph: the inner call stops at their own end tag.
    /// </summary>
    private void ReadParagraphContent(System.Xml.XmlReader reader, Paragraph paragraph)
    {
        while (reader.NodeType != System.Xml.XmlNodeType.Element)
        {
            reader.Read();
        }

        if (reader.IsEmptyElement)
        {
            return;
        }

        bool handled = false;
        string elementName = reader.LocalName;
        reader.Read();
        SkipToContent(reader);

        while (reader.LocalName != elementName)
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "pPr":
                        // Normal is applied only when a pPr is present, leaves no style name and
                        // the document has a style named Normal; paragraphs without pPr get no
                        // style at this point.
                        ReadParagraphProperties(reader, paragraph.ParagraphFormat);

                        if ((paragraph.StyleName != null && paragraph.StyleName != string.Empty)
                        || c_U7Q.Styles.FindByName("Normal") == null)
                        {
                            break;
                        }

                        paragraph.ApplyStyle("Normal");
                        break;
                    case "r":
                        c_SUX(reader, paragraph);
                        c_URX = null;
                        break;
                    case "bookmarkStart":
                        ReadBookmarkStart(reader, paragraph);
                        break;
                    case "bookmarkEnd":
                        ReadBookmarkEnd(reader, paragraph);
                        break;
                    case "commentRangeStart":
                        ReadCommentStart(reader, paragraph);
                        break;
                    case "commentRangeEnd":
                        ReadCommentEnd(reader, paragraph);
                        break;
                    case "del":
                        // Runs inside del are read with c_HXA.B and runs inside ins with c_HXA.C.
                        // Afterwards the state is set to c_HXA.A, not to what it was before.
                        c_BSX = c_HXA.B;
                        ReadParagraphContent(reader, paragraph);
                        c_BSX = c_HXA.A;
                        break;
                    case "ins":
                        c_BSX = c_HXA.C;
                        ReadParagraphContent(reader, paragraph);
                        c_BSX = c_HXA.A;
                        break;
                    case "hyperlink":
                        c_TUX(reader, paragraph);
                        break;
                    case "fldSimple":
                        // The return value of ParseSimpleField decides whether the loop still
                        // calls Read after it.
                        handled = ParseSimpleField(reader, paragraph);
                        break;
                    case "drawing":
                        ParagraphItem item = ReadDrawing(reader);
                        paragraph.Items.Add(item);
                        c_URX = null;
                        handled = true;
                        break;
                }

                if (!handled)
                {
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
            }
        }
    }

    /// <summary>
    /// Parse comment
    /// </summary>
    /// <param name="reader">Xml reader positioned on the comment element</param>
    private void c_NUX(System.Xml.XmlReader reader)
    {
        // Created on the first comment, so parsing comments.xml fills the dictionary that c_B6G
        // hands out.
        if ((object)c_ZKX == null)
        {
            c_ZKX = new System.Collections.Generic.Dictionary<string, Comment>();
        }

        Comment comment = new Comment(c_U7Q);
        string id =
            reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The id must parse as an int or int.Parse throws; the same attribute, kept as a string,
        // is the dictionary key.
        comment.Format.c_K7W = int.Parse(reader.GetAttribute("id",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));

        string author = reader.GetAttribute("author",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (author != null)
        {
            comment.Format.User = author;
        }

        string initials = reader.GetAttribute("initials",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (initials != null)
        {
            comment.Format.UserInitials = initials;
        }

        // A duplicate id makes Add throw. ReadBody then reads the comment's children with the
        // comment as parent, so its paragraphs go into comment.Body.
        c_ZKX.Add(id, comment);
        ReadBody(reader, comment);
    }

    /// <summary>
    /// Loads word/comments.xml through c_ZUX and rewinds its stream before parsing. A missing, null
    /// or empty part returns without reading. c_JRX names the part while it is read and is set to
    /// empty after.
    /// </summary>
    private void c_JSX()
    {
        PackageFile part = c_ZUX("word/", "comments.xml");

        if (part == null || (object)part.c_ZCG == null || part.c_ZCG.Length == 0)
        {
            return;
        }

        part.c_ZCG.Position = 0;
        System.Xml.XmlReader reader = c_FXA.c_OTX(part.c_ZCG);
        c_JRX = "comments.xml";
        ReadBody(reader, null);
        c_JRX = string.Empty;
    }

    /// <summary>
    /// The mark gets the parsed id and goes into the paragraph, or waits in c_DSX when there is
    /// none. The first call loads comments.xml through c_B6G, and a known comment is pushed so that
    /// c_AVX links the items read until the range ends.
    /// </summary>
    private void ReadCommentStart(System.Xml.XmlReader reader, Paragraph paragraph)
    {
        string id = reader.GetAttribute("id",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        CommentMark mark = new CommentMark(c_U7Q, int.Parse(id));

        if (paragraph != null)
        {
            paragraph.Items.Add(mark);
        }
        else
        {
            c_DSX = mark;
        }

        if (c_B6G.ContainsKey(id))
        {
            c_KSX.Push(c_B6G[id]);
        }
    }

    /// <summary>
    /// Adds a CommentEnd mark in the same way. It then pops the top of the stack; the id read here
    /// is used only for the mark.
    /// </summary>
    private void ReadCommentEnd(System.Xml.XmlReader reader, Paragraph paragraph)
    {
        int id = int.Parse(reader.GetAttribute("id",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));

        CommentMark mark = new CommentMark(
        c_U7Q,
        id,
        CommentMarkType.CommentEnd);

        if (paragraph != null)
        {
            paragraph.Items.Add(mark);
        }
        else
        {
            c_DSX = mark;
        }

        if ((object)c_ESX != null && c_ESX.Count > 0)
        {
            c_ESX.Pop();
        }
    }

    /// <summary>
    /// Adds the item to the innermost open comment's CommentedItems, and does nothing when no range
    /// is open.
    /// </summary>
    private void c_AVX(ParagraphItem item)
    {
        if (c_VJX != null)
        {
            c_VJX.CommentedItems.Add(item);
        }
    }

    private void ReadTable(System.Xml.XmlReader reader, Table table)
    {
        // Checks run in this order: the element name, then empty (which returns even when table is
        // null), then a null table.
        if (reader.LocalName != "tbl")
        {
            throw new System.Xml.XmlException("table element");
        }

        if (reader.IsEmptyElement)
        {
            return;
        }

        if (table == null)
        {
            throw new System.ArgumentException("table");
        }

        bool handled = false;
        reader.Read();
        SkipToContent(reader);

        while (reader.LocalName != "tbl")
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "tblPr":
                        // The row format's c_Q1A is set to c_Q1A.C before the properties are read,
                        // and c_DVX is applied to XmlFormat once they are read.
                        table.XmlFormat.RowFormat.c_Q1A = c_Q1A.C;
                        ReadNodeTableProperties(reader, table);
                        c_DVX(table.XmlFormat);
                        break;
                    case "tblGrid":
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }

                        // A 0 is added before the grid columns, so Columns holds one more entry than
                        // there are gridCol elements.
                        table.Columns.Add(0);
                        ReadTableGrid(reader, table, false);
                        break;
                    case "tr":
                        // The row is created and passed to c_GVX with its table before ReadRow
                        // fills it.
                        TableRow row = table.AddRow(false, false);
                        c_GVX(row, table);
                        ReadRow(reader, row);
                        // Reset so the next row's first tc increments it to 0; a row with three
                        // cells sets it to 0, 1 and 2, then back to -1.
                        c_FSX = -1;
                        break;
                    case "bookmarkStart":
                        ReadBookmarkStart(reader, null);
                        break;
                    case "bookmarkEnd":
                        ReadBookmarkEnd(reader, null);
                        break;
                }
            }

            // A Read follows every node here, which also steps past the end tag that each child
            // reader stops on.
            if (!handled)
            {
                reader.Read();
            }
        }
    }

    private void ReadRow(System.Xml.XmlReader reader, TableRow row)
    {
        if (reader.LocalName != "tr")
        {
            throw new System.Xml.XmlException("table row element");
        }

        if (reader.IsEmptyElement)
        {
            return;
        }

        if (row == null)
        {
            throw new System.ArgumentException("table row");
        }

        bool handled = false;
        reader.Read();
        SkipToContent(reader);

        while (reader.LocalName != "tr")
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "trPr":
                        ReadTableRowProperties(reader, row);
                        break;
                    case "tblPrEx":
                        // A row with tblPrEx is flagged through c_SCX, and the table-level
                        // exceptions are read into the row itself.
                        row.c_SCX = true;
                        ReadNodeTableProperties(reader, row);
                        break;
                    case "tc":
                        TableCell cell = row.AddCell(false);
                        c_FSX++;
                        c_MVX(reader, cell);
                        break;
                    case "bookmarkStart":
                        ReadBookmarkStart(reader, null);
                        break;
                    case "bookmarkEnd":
                        ReadBookmarkEnd(reader, null);
                        break;
                }
            }

            if (!handled)
            {
                reader.Read();
            }

            SkipToContent(reader);
        }
    }

    private void c_MVX(System.Xml.XmlReader reader, TableCell cell)
    {
        if (reader.LocalName != "tc")
        {
            throw new System.Xml.XmlException("table cell element");
        }

        // Same order of checks as ReadTable; reads one tc, its properties, paragraphs and nested
        // tables.
        if (reader.IsEmptyElement)
        {
            return;
        }

        if (cell == null)
        {
            throw new System.ArgumentException("table cell");
        }

        bool handled = false;
        reader.Read();
        SkipToContent(reader);

        while (reader.LocalName != "tc")
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "tcPr":
                        // An empty tcPr changes nothing. Otherwise the borders' c_LVX is set to
                        // false before the properties are read.
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }

                        cell.CellFormat.Borders.c_LVX = false;
                        ReadCellProperties(reader, cell);
                        break;
                    case "p":
                        Paragraph paragraph = cell.AddParagraph();
                        // Cell paragraphs also take any pending bookmark or comment mark.
                        PlacePendingMarks(paragraph);
                        ReadParagraphContent(reader, paragraph);

                        if (!string.IsNullOrEmpty(paragraph.StyleName))
                        {
                            paragraph.ApplyStyle(paragraph.StyleName);
                        }

                        break;
                    case "tbl":
                        // A nested table recurses into ReadTable, which stops at the nested
                        // table's own end tag, before the enclosing cell ends.
                        Table table = cell.AddTable();
                        ReadTable(reader, table);
                        break;
                    case "bookmarkStart":
                        ReadBookmarkStart(reader, null);
                        break;
                    case "bookmarkEnd":
                        ReadBookmarkEnd(reader, null);
                        break;
                }
            }

            if (!handled)
            {
                reader.Read();
            }

            SkipToContent(reader);
        }
    }

    private void ReadCellProperties(System.Xml.XmlReader reader, TableCell cell)
    {
        if (reader.LocalName != "tcPr")
        {
            throw new System.Xml.XmlException("table cell properties element");
        }

        if (reader.IsEmptyElement)
        {
            return;
        }

        if (cell == null)
        {
            throw new System.ArgumentException("table cell");
        }

        bool handled = false;
        reader.Read();
        SkipToContent(reader);
        // While c_FRX is set (inside tcPrChange), properties go to c_PVX instead of CellFormat.
        // Width, margins, borders and shading are passed the cell rather than this format.
        CellFormat format = c_FRX ? cell.c_PVX : cell.CellFormat;

        while (reader.LocalName != "tcPr")
        {
            handled = false;

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "noWrap":
                        format.TextWrap = false;
                        break;
                    case "tcFitText":
                        format.FitText = true;
                        break;
                    case "tcW":
                        ReadCellWidth(reader, cell);
                        break;
                    case "textDirection":
                        ReadCellTextDirection(reader, format);
                        break;
                    case "vAlign":
                        format.VerticalAlignment = ReadCellVerticalAlignment(reader);
                        break;
                    case "vMerge":
                        c_TVX(reader, format);
                        break;
                    case "hMerge":
                        ReadHorizontalMerge(reader, format);
                        break;
                    case "tcMar":
                        // The cell is marked as having its own paddings before tcMar is read.
                        format.SamePaddingsAsTable = false;
                        ReadCellMargins(reader, cell);
                        break;
                    case "tcBorders":
                        ReadBorders(reader, cell);
                        break;
                    case "shd":
                        ReadCellShading(reader, cell);
                        break;
                    case "gridSpan":
                        // gridSpan must be an integer that fits in a short. The element is also
                        // stored raw through ReadElementStream, which consumes it, so handled stops the extra
                        // Read.
                        short span = short.Parse(
                        reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                        cell.GridSpan = span;
                        reader.MoveToContent();
                        format.DirectCharacterProps.Add(ReadElementStream(reader));
                        handled = true;
                        break;
                    case "tcPrChange":
                        // The flag is set, the reader steps into the change, and the recursive
                        // call must find a tcPr as the first content or it throws an XmlException.
                        // The flag is cleared afterwards so later siblings go to CellFormat again.
                        c_FRX = true;
                        reader.Read();
                        SkipToContent(reader);
                        ReadCellProperties(reader, cell);
                        c_FRX = false;
                        break;
                    case "cnfStyle":
                        // cnfStyle is ignored; the Read below moves past it.
                        break;
                    // Unknown elements are kept raw in DirectCharacterProps; ReadElementStream consumes them, so no extra
                    // Read follows.
                    default:
                        format.DirectCharacterProps.Add(ReadElementStream(reader));
                        handled = true;
                        break;
                }

                if (!handled)
                {
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
            }

            SkipToContent(reader);
        }
    }

    private void ReadCellShading(System.Xml.XmlReader reader, TableCell cell)
    {
        // The val pattern is parsed into c_AWX on the format chosen by c_FRX. A fill of "auto"
        // gives white; any other fill is converted with c_CWX. The colour is stored in BackColor
        // and in c_WUN of that chosen format.
        string pattern = reader.GetAttribute("val",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (c_FRX)
        {
            cell.c_PVX.c_AWX = ParseShadingPattern(pattern);
        }
        else
        {
            cell.CellFormat.c_AWX = ParseShadingPattern(pattern);
        }

        string fill = reader.GetAttribute("fill",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (fill == "auto")
        {
            cell.CellFormat.BackColor = System.Drawing.Color.White;
        }
        else
        {
            cell.CellFormat.BackColor = c_CWX(fill);
        }

        System.Drawing.Color color;

        if (fill == "auto")
        {
            color = System.Drawing.Color.White;
        }
        else
        {
            color = c_CWX(fill);
        }

        if (c_FRX)
        {
            cell.c_PVX.c_WUN = color;
        }
        else
        {
            cell.CellFormat.c_WUN = color;
        }
    }

    private void c_TVX(System.Xml.XmlReader reader, CellFormat format)
    {
        // Only "restart" starts a merge. Any other value, including a missing val (which
        // WordprocessingML treats as continue), gives Continue.
        string value = reader.GetAttribute("val",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (value == "restart")
        {
            format.VerticalMerge = CellMerge.Start;
        }
        else
        {
            format.VerticalMerge = CellMerge.Continue;
        }
    }

    private void ReadHorizontalMerge(System.Xml.XmlReader reader, CellFormat format)
    {
        // Same rule as vertical merge: "restart" gives Start and everything else, a missing val
        // included, gives Continue.
        string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (value == "restart")
        {
            format.HorizontalMerge = CellMerge.Start;
        }
        else
        {
            format.HorizontalMerge = CellMerge.Continue;
        }
    }

    private VerticalAlignment ReadCellVerticalAlignment(System.Xml.XmlReader reader)
    {
        // Starts at Top, so a missing or unlisted value such as "both" stays Top; "center" maps to
        // Middle.
        VerticalAlignment alignment = VerticalAlignment.Top;
        string value = reader.GetAttribute("val",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        switch (value)
        {
            case "top":
                alignment = VerticalAlignment.Top;
                break;
            case "bottom":
                alignment = VerticalAlignment.Bottom;
                break;
            case "center":
                alignment = VerticalAlignment.Middle;
                break;
        }

        return alignment;
    }

    private void ReadCellTextDirection(System.Xml.XmlReader reader, CellFormat format)
    {
        // Only tbRl and btLr are mapped; any other value leaves TextDirection as it was.
        string value = reader.GetAttribute("val",
        "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        switch (value)
        {
            case "tbRl":
                format.TextDirection = TextDirection.VerticalTopToBottom;
                break;
            case "btLr":
                format.TextDirection = TextDirection.VerticalBottomToTop;
                break;
        }
    }
}
}
