/*
 * Writes an in-memory WordDocument out through a DocFileWriter and the story writers it hands out.
 * c_FOB is the entry point. Initialize places styles, picture bullets and the first section's
 * properties. ProcessBody then walks the background, the drawing group and every section's body,
 * and only afterwards writes the footnote, header/footer, comment, endnote and text-box stories
 * from lists gathered during that main pass. The Writer property points at whichever story writer
 * is active, while documentWriter keeps the main one. Field, bookmark, comment-range and list
 * state lives in members shared across items, plus a static list-id registry that is cleared for
 * each run.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using CP.Word;
namespace ComponentPro.Word
{
    /// <summary>
    /// 
    /// </summary>
    internal sealed class DocWriter
    {
        /// <summary>
        /// 
        /// </summary>
        internal DocWriter()
        {
            // DocListStyles.c_XBG.c_TSW is static and CreateList adds an entry for every list it
            // builds. Clearing it here, and again in ResetLists, keeps ids registered by an
            // earlier writer from being found by HasListId in this one.
            DocListStyles.c_XBG.c_TSW.Clear();
        }

        //Main method can be invoked by reader.
        /// <summary>
        /// 
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="wordDocument"></param>
        public void c_FOB(DocFileWriter writer, WordDocument wordDocument)
        {
            // The document is stored before Initialize because every later step reads it through
            // the document field. Initialize prepares writers and styles before c_GTW is called on
            // the main writer. c_JTW comes last, after ProcessBody has written every story, and
            // receives the document's c_HNL and c_YTD.
            document = wordDocument;
            
                Initialize(writer);
                documentWriter.c_GTW();
                ProcessBody();
                documentWriter.c_JTW(document.c_HNL, wordDocument.c_YTD);
        }
        private const string OleLinkPrefix = "OLE_LINK";
        /// <summary>
        /// Built-in style ids 105 and 107 are not placed at the slot equal to their id.
        /// ProcessStyles puts them at FixedHyperlinkIndex (11) and FixedFollowedHyperlinkIndex
        /// (12). Slots 13 and 14 get their own handling when the stylesheet's next free index
        /// reaches them.
        /// </summary>
        private const int HyperlinkStyleId = 105;
        private const int FollowedHyperlinkStyleId = 107;
        private const int FixedHyperlinkIndex = 11;
        private const int FixedFollowedHyperlinkIndex = 12;
        private const int FixedIndex13 = 13;
        private const int FixedIndex14 = 14;
        /// <summary>
        /// Counts sections started on the main writer. BeginSection uses zero to tell the first
        /// section, whose properties Initialize already applied, from later ones.
        /// </summary>
        private int sectionIndex;
        /// <summary>
        /// Depth of the table row being written. ProcessTable raises it for each row and lowers it
        /// afterwards, so a table inside a cell of an outer row sees 2 while the outer row sees 1.
        /// </summary>
        private int tableNestingLevel;
        private Paragraph lastParagraph;
        /// <summary>
        /// documentWriter stays the main DocFileWriter for the whole run, while currentWriter, read
        /// through Writer, is switched to each story writer in turn. Steps that must reach the main
        /// text, such as column breaks and bookmarks, use documentWriter directly.
        /// </summary>
        private DocFileWriter documentWriter;
        private c_PBB currentWriter;
        private WordDocument document;
        private Section currentSection;
        private TextBoxList mainTextBoxes;
        private TextBoxList headerTextBoxes;
        /// <summary>
        /// Comments, footnotes, endnotes and text boxes are gathered while the main text and
        /// headers are written, and are emitted later as their own stories. These fields stay null
        /// until the lazy properties below first create them, and the Process* methods test the
        /// fields, so a kind never met writes no story.
        /// </summary>
        private List<Comment> comments;
        private List<Footnote> footnotes;
        private List<Footnote> endnotes;
        /// <summary>
        /// Keyed by a comment mark's c_N2W. The entry's Key is the c_L2W position at the start
        /// mark, and its Value is the position at the end mark, or 0 until an end mark has been
        /// seen.
        /// </summary>
        private Dictionary<int, System.Collections.DictionaryEntry> commentRanges;
        private List<Picture> pictureBullets;
        /// <summary>
        /// Id given to the next ListDefinitionRecord built by CreateList, which then increments it,
        /// so lists in one run get consecutive ids counting up from this starting value.
        /// </summary>
        private int nextListId = 1720085641;
        /// <summary>
        /// Shared UnitsConvertor instance used to turn point sizes and positions into pixels for
        /// pictures.
        /// </summary>
        internal static UnitsConvertor c_VSW
        {
            get { return UnitsConvertor.Instance; }
        }
        private c_PBB Writer
        {
            get
            {
                return currentWriter;
            }
            set
            {
                currentWriter = value;
            }
        }
        /// <summary>
        /// Numeric suffix for renamed OLE_LINK bookmarks. A start takes the current value, and the
        /// matching end takes the same value and then increments it, so the first pair written
        /// becomes OLE_LINK1.
        /// </summary>
        private int oleLinkCounter = 1;
        /// <summary>
        /// CustomStyleName of the list last applied to a paragraph. ApplyList compares against it
        /// to choose between continuing and restarting a list.
        /// </summary>
        private string lastListStyleName = string.Empty;

        /// <summary>
        /// Maps a style name to the stylesheet index chosen by ProcessStyles, filled only for
        /// styles that are c_X0A. ApplyCharacterStyle reads it and ignores names it does not hold.
        /// </summary>
        private Dictionary<string, int> styleIndexes = new Dictionary<string, int>();
        /// <summary>
        /// Maps a list's CustomStyleName to the ListDefinitionRecord last created for it, so
        /// ContinueList can reuse that record. RestartList replaces the entry when a list is
        /// restarted.
        /// </summary>
        private Dictionary<string, ListDefinitionRecord> listStyleCache = new Dictionary<string, ListDefinitionRecord>();
        /// <summary>
        /// Names of bookmark ends to be written after the current cell's end mark. ProcessTable
        /// writes them and clears the list after each cell.
        /// </summary>
        private List<string> pendingBookmarkEnds = new List<string>();
        /// <summary>
        /// Open fields, with the innermost on top. ProcessField and ProcessFormField push.
        /// WriteFieldEnd, or the index-entry case in ProcessFieldMark, pops. CurrentField is
        /// therefore the field whose separator or end mark comes next.
        /// </summary>
        private Stack<Word.WordField> fieldStack = new Stack<Word.WordField>();
        private WordField CurrentField
        {
            get
            {
                if (fieldStack.Count <= 0)
                    return null;
                return fieldStack.Peek();
            }
        }
        private List<Picture> PictureBullets
        {
            get
            {
                if (pictureBullets == null)
                    pictureBullets = new List<Picture>();
                return pictureBullets;
            }
        }
        private Paragraph LastParagraph
        {
            get
            {
                return lastParagraph;
            }
        }
        private List<Comment> Comments
        {
            get
            {
                if (comments == null)
                    comments = new List<Comment>();
                return comments;
            }
        }
        private List<Footnote> Footnotes
        {
            get
            {
                if (footnotes == null)
                    footnotes = new List<Footnote>();
                return footnotes;
            }
        }
        private List<Footnote> Endnotes
        {
            get
            {
                if (endnotes == null)
                    endnotes = new List<Footnote>();
                return endnotes;
            }
        }
        private TextBoxList HeaderTextBoxes
        {
            get
            {
                if (headerTextBoxes == null)
                {
                    headerTextBoxes = new TextBoxList(document);
                }
                return headerTextBoxes;
            }
        }
        private TextBoxList MainTextBoxes
        {
            get
            {
                if (mainTextBoxes == null)
                {
                    mainTextBoxes = new TextBoxList(document);
                }
                return mainTextBoxes;
            }
        }
        private Dictionary<int, System.Collections.DictionaryEntry> CommentRanges
        {
            get
            {
                if (commentRanges == null)
                    commentRanges = new Dictionary<int, System.Collections.DictionaryEntry>();
                return commentRanges;
            }
        }

        /// <summary>
        /// ResetLists runs first so list state from an earlier call is not carried over. Styles are
        /// written before any paragraph, because paragraph and run styles are looked up in the
        /// stylesheet and in styleIndexes. CollectPictureBullets stamps bullet indexes into list
        /// levels before lists are built. The first section's properties are applied here because
        /// BeginSection skips them for section 0, so the document needs at least one section.
        /// </summary>
        private void Initialize(DocFileWriter writer)
        {
            ResetLists();
            sectionIndex = 0;
            Writer = writer;
            documentWriter = writer;
            writer.c_MTW.c_LTW = document.c_LTW;
            lastParagraph = document.LastParagraph;
            documentWriter.c_G4A.c_NTW = false;
            documentWriter.c_H5A.c_NTW = false;
            documentWriter.c_T5A.c_NTW = false;
            ProcessStyles(writer);
            CollectPictureBullets();
            c_A0A.c_QTW(writer.c_T5A, document.Sections[0]);
        }
        /// <summary>
        /// Order matters here. ProcessBackground may create the drawing group that
        /// ProcessDrawingGroup hands to the main writer. ProcessSections fills the footnote,
        /// comment, endnote and main text-box lists that the later story passes consume.
        /// ProcessHeadersFooters queues header text boxes, so ProcessAllTextBoxes comes after it.
        /// Document properties are copied last.
        /// </summary>
        private void ProcessBody()
        {
            sectionIndex = 0;
            ProcessBackground();
            ProcessDrawingGroup();
            ProcessSections();
            ProcessFootnotes();
            ProcessHeadersFooters();
            ProcessComments();
            ProcessEndnotes();
            ProcessAllTextBoxes();
            ProcessDocumentProperties();
        }
        /// <summary>
        /// Each section is started with BeginSection before its items. A section whose body has no
        /// items still clears the paragraph sprms and resets the paragraph style index to 0, so
        /// values from the previous section are not carried into it.
        /// </summary>
        private void ProcessSections()
        {
            Section section = null;
            for (int i = 0, loopTo = document.Sections.Count; i < loopTo; i++)
            {
                section = document.Sections[i];
                BeginSection(section);
                if (section.Body.c_FTD.Count > 0)
                    ProcessBodyItems(section.Body.c_FTD, false);
                else
                {
                    documentWriter.c_H5A.PropertySprms.c_KXB();
                    documentWriter.c_DUW = 0;
                }
            }
        }

        /// <summary>
        /// One header story serves all sections. Each section writes its header/footer slots in
        /// index order, with c_AUW called before every section after the first. When no section has
        /// header/footer content, no header story is requested at all. With a watermark,
        /// EnsureHeaderFooterParagraphs first gives every empty slot a paragraph, so
        /// InsertWatermark always has an item at index 0.
        /// </summary>
        private void ProcessHeadersFooters()
        {
            bool notFirstSection = false, allEmpty = true;
            if (document.Watermark.Type != Word.WatermarkType.None)
            {
                EnsureHeaderFooterParagraphs();
            }
            Section section = null;
            for (int i = 0, loopTo = document.Sections.Count; i < loopTo; i++)
            {
                section = document.Sections[i];
                if (!section.HeadersFooters.IsEmpty)
                {
                    allEmpty = false;
                    break;
                }
            }
            if (!allEmpty)
            {
                HeaderStoryWriter headerWriter = documentWriter.c_JUW(StoryType.C) as HeaderStoryWriter;
                headerWriter.c_G4A.c_NTW = false;

                Writer = headerWriter;
                headerWriter.c_H5A.c_NTW = false;
                for (int i = 0, loopTo = document.Sections.Count; i < loopTo; i++)
                {
                    section = document.Sections[i];
                    if (notFirstSection)
                    {
                        headerWriter.c_AUW();
                    }

                    // Six header/footer slots per section, indexed 0 to 5. j is cast to c_PDB so
                    // each slot is written under its own type, and the watermark goes only into
                    // slots whose c_MUW is set.
                    for (int j = 0; j < 6; j++)
                    {
                        Word.BodyItemCollection items = (BodyItemCollection)section.HeadersFooters[j].ChildNodes;
                        if (document.Watermark.Type != Word.WatermarkType.None)
                        {
                            if (section.HeadersFooters[j].c_MUW)
                            { InsertWatermark(items, (c_PDB)j); }
                        }
                        ProcessHeaderFooter(headerWriter, items, (c_PDB)j);
                    }

                    notFirstSection = true;
                }
                if (headerWriter != null)
                {
                    headerWriter.c_JTW();
                }
            }
        }
        /// <summary>
        /// Only slot types A, C and F receive the watermark, at index 0 of the first paragraph.
        /// When the slot begins with a table, the first paragraph found in its cells is used. If
        /// the table has rows but no paragraph, FindFirstParagraph adds one to the first cell. Only
        /// a table with no rows leads to a new paragraph inserted at the start of the slot.
        /// </summary>
        private void InsertWatermark(Word.BodyItemCollection items, c_PDB headerFooterType)
        {
            if (headerFooterType == c_PDB.A || headerFooterType == c_PDB.C || headerFooterType == c_PDB.F)
            {
                Paragraph paragraph = null;
                if (!(items[0] is Paragraph))
                {
                    Table table = items[0] as Table;
                    paragraph = FindFirstParagraph(table);
                    if (paragraph == null)
                    {

                        Section section = items.c_BDG.c_NLW as Section;
                        paragraph = new Paragraph(section.Document);
                        section.HeadersFooters[(int)headerFooterType].c_FTD.Insert(0, paragraph);
                    }
                }
                else
                {
                    paragraph = items[0] as Paragraph;
                }
                paragraph.Items.Insert(0, document.Watermark);
            }
        }
        /// <summary>
        /// Scans rows, then cells, in reading order and returns the first Paragraph among a cell's
        /// items. A nested table inside a cell is not searched. The result is null only when the
        /// table has no rows.
        /// </summary>
        private Paragraph FindFirstParagraph(Table table)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Rows[i].Cells.Count; j++)
                {
                    foreach (BodyItem item in table.Rows[i].Cells[j].c_FTD)
                    {
                        if (item is Paragraph)
                        {
                            return item as Paragraph;
                        }
                    }
                }
            }
            if (table.Rows.Count > 0)
            {
                return table.Rows[0].Cells[0].AddParagraph();
            }
            return null;
        }
        /// <summary>
        /// Nothing is written, and no story writer is requested, when the list is null or empty.
        /// Otherwise one story holds every box in the list. c_NTW is cleared on its c_G4A and
        /// c_H5A, and Writer is switched to it so ProcessBodyItems writes into that story. Writer
        /// is not switched back afterwards.
        /// </summary>
        private void ProcessTextBoxes(TextBoxList textBoxes, StoryType subDocumentType)
        {
            if (textBoxes != null && textBoxes.Count > 0)
            {
                c_RBB textBoxWriter = documentWriter.c_JUW(subDocumentType);
                textBoxWriter.c_G4A.c_NTW = false;
                textBoxWriter.c_H5A.c_NTW = false;
                Writer = textBoxWriter;
                for (int i = 0, loopTo = textBoxes.Count; i < loopTo; i++)
                {
                    ProcessTextBox(textBoxWriter, textBoxes[i]);
                }
                textBoxWriter.c_JTW();
            }
        }

        /// <summary>
        /// The box body is written first, then its ShapeId is recorded on the story writer. c_XUW
        /// is used for a HeaderTextBoxStoryWriter, and c_ZUW through a cast to TextBoxStoryWriter
        /// for any other writer.
        /// </summary>
        private void ProcessTextBox(c_RBB writer, TextBox textBox)
        {
            ProcessBodyItems((BodyItemCollection)textBox.Body.ChildNodes, false);
            if (writer is HeaderTextBoxStoryWriter)
            {
                (writer as HeaderTextBoxStoryWriter).c_XUW(textBox.ShapeId);
            }
            else
            {
                (writer as TextBoxStoryWriter).c_ZUW(textBox.ShapeId);
            }
        }
        /// <summary>
        /// Footnote bodies go into one story in the order ProcessFootnote queued them while walking
        /// the text. ProcessSubDocumentBody brackets each body so the story can hold many notes.
        /// </summary>
        private void ProcessFootnotes()
        {
            if (footnotes != null && footnotes.Count > 0)
            {
                int count = footnotes.Count;
                c_RBB footnoteWriter = documentWriter.c_JUW(StoryType.B);
                footnoteWriter.c_G4A.c_NTW = false;
                footnoteWriter.c_H5A.c_NTW = false;
                Writer = footnoteWriter;
                for (int i = 0; i < count; i++)
                {
                    Footnote footnote = footnotes[i];
                    ProcessSubDocumentBody(footnoteWriter, footnote.Body);
                }
                footnoteWriter.c_JTW();
            }
        }
        /// <summary>
        /// Comment bodies are written to their own story in the order ProcessComment queued them
        /// during the main pass.
        /// </summary>
        private void ProcessComments()
        {
            if (comments != null && comments.Count > 0)
            {
                int count = comments.Count;
                c_RBB commentWriter = documentWriter.c_JUW(StoryType.E);
                commentWriter.c_G4A.c_NTW = false;
                commentWriter.c_H5A.c_NTW = false;
                Writer = commentWriter;
                for (int i = 0; i < count; i++)
                {
                    Comment comment = comments[i];
                    ProcessSubDocumentBody(commentWriter, comment.Body);
                }
                commentWriter.c_JTW();
            }
        }
        /// <summary>
        /// Endnotes take the same path as footnotes, but into story type D and from the separate
        /// Endnotes list.
        /// </summary>
        private void ProcessEndnotes()
        {
            if (endnotes != null && endnotes.Count > 0)
            {
                int count = endnotes.Count;
                c_RBB endnoteWriter = documentWriter.c_JUW(StoryType.D);
                endnoteWriter.c_G4A.c_NTW = false;
                endnoteWriter.c_H5A.c_NTW = false;
                Writer = endnoteWriter;
                for (int i = 0; i < count; i++)
                {
                    Footnote endnote = endnotes[i];
                    ProcessSubDocumentBody(endnoteWriter, endnote.Body);
                }
                endnoteWriter.c_JTW();
            }
        }
        /// <summary>
        /// Main-text boxes and header boxes go to separate stories, F and G, each in the order its
        /// boxes were queued.
        /// </summary>
        private void ProcessAllTextBoxes()
        {
            ProcessTextBoxes(mainTextBoxes, StoryType.F);
            ProcessTextBoxes(headerTextBoxes, StoryType.G);
        }

        /// <summary>
        /// c_PDB on the header writer is set to the slot before its items are written.
        /// ProcessBodyItems writes paragraph marks only between items, so the closing mark of a
        /// final paragraph is written here. A slot that ends in a table gets no mark, and an empty
        /// slot writes nothing.
        /// </summary>
        private void ProcessHeaderFooter(HeaderStoryWriter headerWriter, Word.BodyItemCollection items, c_PDB headerFooterType)
        {
            headerWriter.c_PDB = headerFooterType;
            ProcessBodyItems(items, false);
            if (items.Count >= 1 && !(items[items.Count - 1] is Table))
            {
                headerWriter.c_EVW(ReaderElementType.B);
            }
        }

        /// <summary>
        /// c_FVW and c_GVW bracket each note or comment body, so one story writer can hold many
        /// bodies in sequence.
        /// </summary>
        private void ProcessSubDocumentBody(c_RBB writer, Body body)
        {
            writer.c_FVW();
            ProcessBodyItems((BodyItemCollection)body.ChildNodes, false);
            writer.c_GVW();
        }
        /// <summary>
        /// Paragraph marks are written one step late: an item's mark is emitted at the start of the
        /// next iteration. The last item of the collection therefore gets no mark here, and the
        /// caller supplies what follows it. Page and column breaks after a paragraph are inserted
        /// right after that mark, and only when the writer is a c_QBB. Items that are not
        /// paragraphs go to ProcessTable.
        /// </summary>
        private void ProcessBodyItems(Word.BodyItemCollection items, bool inTableCell)
        {
            Word.INode previous = null;
            c_PBB writer = Writer;
            for (int i = 0, loopTo = items.Count; i < loopTo; i++)
            {
                //if i is not the first item then add a break 
                if (i != 0)
                {
                    // Inside a cell the depth is set again before the mark, because a nested table
                    // processed as the previous item leaves c_H5A.TableDepth at its own, deeper
                    // level.
                    if (inTableCell)
                    {
                        Writer.c_H5A.TableDepth = tableNestingLevel;
                    }
                    if (previous is Paragraph)
                    {
                        Paragraph paragraph = previous as Paragraph;
                        // A paragraph flagged IsEmptiedByMerge with empty text is neither written nor
                        // followed by a paragraph mark. Every other paragraph gets its mark before
                        // the next item.
                        if (!paragraph.IsEmptiedByMerge || !(paragraph.Text == string.Empty))//if not Empty
                        {
                            writer.c_EVW(ReaderElementType.B);
                        }
                    }
                    // Handle PageBreakAfter
                    if (writer is c_QBB && previous is Paragraph)
                    {
                        if ((previous as Paragraph).ParagraphFormat.PageBreakAfter)
                        {
                            InsertBreakAfter(previous as Paragraph, Word.BreakType.PageBreak);
                        }

                        // Handle ColumnBreakAfter
                        if ((previous as Paragraph).ParagraphFormat.ColumnBreakAfter)
                            InsertBreakAfter(previous as Paragraph, Word.BreakType.ColumnBreak);
                    }
                }
                if (inTableCell)
                {
                    writer.c_H5A.InTable = true;
                    Writer.c_H5A.TableDepth = tableNestingLevel;
                }
                previous = items[i];
                if (previous is Paragraph)
                {
                    //if current item is Paragraph then process it
                    Paragraph paragraph = previous as Paragraph;
                    if (!paragraph.IsEmptiedByMerge || !(paragraph.Text == string.Empty))
                    {
                        ProcessParagraph(previous as Paragraph);
                        // Example: in three items whose third is a paragraph with PageBreakAfter,
                        // items.Count == i + 1 holds at i = 2. Its mark (element B) and the page
                        // break (element D on the main writer) are written now, since no later
                        // iteration would write them.
                        if (paragraph.ParagraphFormat.PageBreakAfter && items.Count == i + 1)
                        {
                            writer.c_EVW(ReaderElementType.B);
                            documentWriter.c_EVW(ReaderElementType.D);
                        }
                    }
                }
                else
                {
                    ProcessTable(previous as Table);
                }
            }
        }
        /// <summary>
        /// Returns true and queues the bookmark name when, inside a cell, the item at index is a
        /// paragraph holding exactly one BookmarkEnd whose c_TVW is set. ProcessTable writes queued
        /// names with c_HYW after the cell's end mark. Outside a cell, or for any other kind of
        /// item, nothing is queued and false is returned.
        /// </summary>
        private bool CollectCellBookmarkEnd(bool inTableCell, Word.BodyItemCollection items, int index)
        {
            bool collected = false;
            if (inTableCell)
            {
                Word.INode item = items[index];
                if (item is Paragraph && (item as Paragraph).Items.Count == 1)
                {
                    Paragraph paragraph = item as Paragraph;
                    if (paragraph.Items[0] is BookmarkEnd && (paragraph.Items[0] as Word.BookmarkEnd).c_TVW)
                    {
                        pendingBookmarkEnds.Add((paragraph.Items[0] as Word.BookmarkEnd).Name);
                        collected = true;
                    }
                }
            }
            return collected;
        }

        /// <summary>
        /// Paragraph format is applied before the items and again after them, so the last
        /// properties set before the caller writes the paragraph mark are this paragraph's,
        /// whatever the items changed in between. Picture bullets are appended only after the items
        /// of the paragraph that is document.LastParagraph, between a BookmarkStart and BookmarkEnd
        /// named _PictureBullets.
        /// </summary>
        private void ProcessParagraph(Paragraph paragraph)
        {
            bool isLast = (paragraph == LastParagraph) ? true : false;
            //Set paragraph attribute.
            ApplyParagraphFormat(paragraph);
            for (int i = 0, loopTo = paragraph.Items.Count; i < loopTo; i++)
            {
                //Set paragraph item attribute.
                Word.ParagraphItem item = paragraph[i];
                ProcessParagraphItem(item, paragraph);
            }
            //after the last paragraph write the picture bullets
            if (isLast && PictureBullets.Count > 0)
            {
                ProcessBookmarkStart(new BookmarkStart(document, "_PictureBullets"));
                WritePictureBullets();
                ProcessBookmarkEnd(new BookmarkEnd(document, "_PictureBullets"));
            }
            ApplyParagraphFormat(paragraph);
        }
        /// <summary>
        /// Bullet pictures are written in list order, the same order whose positions
        /// CollectPictureBullets stored in the list levels. Each is marked Hidden on its character
        /// format before being written like any other picture.
        /// </summary>
        private void WritePictureBullets()
        {
            for (int i = 0, loopTo = PictureBullets.Count; i < loopTo; i++)
            {
                Word.Picture picture = PictureBullets[i];
                picture.c_BWW.Hidden = true;
                ProcessPicture(picture);
            }
        }
        /// <summary>
        /// The tests run in order and the first match wins, so FormField is tested before
        /// WordField. A WordField whose c_EWW is set skips the field branch and falls through to
        /// the TextRange test. ProcessTextRange then writes a MergeField with c_EWW and non-empty
        /// text as its formatted result. Item types that match no test are skipped without output.
        /// </summary>
        private void ProcessParagraphItem(Word.ParagraphItem item, Word.Paragraph paragraph)
        {
            Word.TextRange textRange = item as TextRange;
            if (item is FormField)
            {
                ProcessFormField(item as FormField);
            }
            else if (item is WordField && !(item as Word.WordField).c_EWW)
            {
                ProcessField(item as WordField);
            }
            else if (textRange != null)
            {
                ProcessTextRange(textRange);
            }
            else if (item is Word.Picture)
            {
                ProcessPicture(item as Word.Picture);
            }
            else if (item is BookmarkStart)
            {
                ProcessBookmarkStart(item as Word.BookmarkStart);
            }
            else if (item is BookmarkEnd)
            {
                ProcessBookmarkEnd(item as Word.BookmarkEnd);
            }
            else if (item is Symbol)
            {
                ProcessSymbol(item as Word.Symbol);
            }
            else if (item is TextBox)
            {
                ProcessTextBoxItem(item as Word.TextBox);
            }
            else if (item is ShapeObject)
            {
                ProcessShape(item as Word.ShapeObject);
            }
            else if (item is FieldMark)
            {
                ProcessFieldMark(item as Word.FieldMark);
            }
            else if (item is Comment)
            {
                ProcessComment(item as Word.Comment);
            }
            else if (item is Footnote)
            {
                ProcessFootnote(item as Word.Footnote);
            }
            else if (item is Break)
            {
                ProcessBreak(item as Word.Break, paragraph);
            }
            else if (item is Watermark)
            {
                ProcessWatermark(item as Word.Watermark);
            }
            else if (item is TableOfContent)
            {
                ProcessTableOfContent(item as Word.TableOfContent);
            }
            else if (item is CommentMark)
            {
                ProcessCommentMark(item as Word.CommentMark);
            }
        }
        /// <summary>
        /// Runs while Writer is still the main writer set by Initialize, so the cast to
        /// DocContentWriter reaches the main writer. A document without a drawing group leaves
        /// c_QWW on the writer unset.
        /// </summary>
        private void ProcessDrawingGroup()
        {
            c_D8A drawingGroup = document.c_QWW;
            if (drawingGroup != null)
            {
                (currentWriter as DocContentWriter).c_QWW = drawingGroup;
            }
        }
        /// <summary>
        /// Adds a section if there is none, then gives each of the six slots of every section an
        /// empty paragraph when that slot has no child nodes. This lets watermark insertion always
        /// find an item at index 0.
        /// </summary>
        private void EnsureHeaderFooterParagraphs()
        {
            if (document.Sections.Count == 0)
            {
                document.AddSection();
            }
            foreach (Section item in document.Sections)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (item.HeadersFooters[i].ChildNodes.Count == 0)
                    {
                        Paragraph paragraph = new Paragraph(document);
                        item.HeadersFooters[i].ChildNodes.Add(paragraph);
                    }
                }
            }
        }
        /// <summary>
        /// The character style and then the direct character format are applied to c_G4A, and the
        /// text is written. c_G4A's sprms are cleared at the end so these properties do not carry
        /// over to the next run. A range equal to DocSpecialCharacters.c_WWW is written as element
        /// L instead of text. Inside an updatable field, WriteUpdatedField may replace or suppress
        /// the text.
        /// </summary>
        private void ProcessTextRange(TextRange textRange)
        {
            ApplyCharacterStyle(textRange.CharacterFormat.CharStyleName, false);
            c_YZA.c_TWW(textRange.CharacterFormat, Writer.c_G4A);
            if (textRange is Word.MergeField && (textRange as Word.MergeField).c_EWW && textRange.Text != "")
            {
                ProcessMergeFieldResult(textRange);
            }
            else
            {
                if (WriteUpdatedField(textRange))
                    return;
                if (textRange.Text != DocSpecialCharacters.c_WWW)
                {
                    WriteText(textRange.Text, textRange.c_YWW);
                }
                else
                    Writer.c_EVW(ReaderElementType.L);
            }
            Writer.c_G4A.PropertySprms.c_KXB();
        }

        /// <summary>
        /// With UpdateFields on and a DOCVARIABLE as the innermost open field, every text range
        /// inside that field is suppressed and true is returned. The range that directly follows a
        /// FieldMark is replaced by the variable's current value. In every other case false is
        /// returned and the caller writes the text as usual.
        /// </summary>
        private bool WriteUpdatedField(TextRange textRange)
        {
            if (document.UpdateFields && CurrentField != null && IsUpdatableField(CurrentField))
            {
                if (textRange.PreviousSibling is FieldMark)
                    WriteFieldVariable(CurrentField.FieldType);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only DOCVARIABLE fields yield a value. The current field's FieldValue with all double
        /// quotes removed is the variable name, so a value of "Client" in quotes looks up Client. A
        /// name with no variable gives null, and nothing is written.
        /// </summary>
        private void WriteFieldVariable(FieldType fieldType)
        {
            string value = null;
            if (fieldType == FieldType.FieldDocVariable)
                value = document.Variables[CurrentField.FieldValue.Replace("\"", string.Empty)];

            if (value != null)
                WriteText(value, false);
        }

        private bool IsUpdatableField(Word.WordField field)
        {
            if (field.FieldType == FieldType.FieldDocVariable)
                return true;
            else
                return false;
        }

        /// <summary>
        /// c_BXW is used for text flagged as field text, from the range's c_YWW, and c_CXW for
        /// ordinary text. Both write into the current Writer's story.
        /// </summary>
        private void WriteText(string text, bool isFieldText)
        {
            if (isFieldText)
                Writer.c_BXW(text);
            else
                Writer.c_CXW(text);
        }
        /// <summary>
        /// TOC entry fields are not pushed on fieldStack. ProcessField returns early for them and
        /// for index entries once their code is written. Other fields send their code with c_OXW.
        /// Hyperlink codes are always rebuilt from the field's parts, while other fields reuse
        /// FormattedResult when it is non-empty. Merge and NEXT fields are also given their result
        /// here and closed with c_QXW.
        /// </summary>
        private void ProcessField(Word.WordField field)
        {
            if (field.FieldType != FieldType.FieldTOCEntry)
            {
                fieldStack.Push(field);
            }
            if (field is IfField)
            {
                (field as IfField).UpdateFieldCode();
            }
            ApplyCharacterStyle(field.CharacterFormat.CharStyleName, false);
            c_YZA.c_TWW(field.CharacterFormat, Writer.c_G4A);
            string switches = field.ConvertSwitchesToString();
            string fieldName = GetFieldName(field);
            string result = GetFieldResult(field, fieldName);
            string fieldCode = string.Empty;
            if (field.FieldType == Word.FieldType.FieldHyperlink)
            {
                fieldCode = BuildFieldCode(field, fieldName, result, switches);
            }
            else
            {
                if (string.IsNullOrEmpty(field.FormattedResult))
                {
                    fieldCode = BuildFieldCode(field, fieldName, result, switches);
                }
                else
                {
                    fieldCode = field.FormattedResult;
                }
            }
            // Index entries were pushed above. Their code goes through c_MXW, and ProcessFieldMark
            // pops the field at its next field mark without writing a separator or an end.
            if (field.FieldType == Word.FieldType.FieldIndexEntry)
            {
                Writer.c_MXW(fieldCode);
                return;
            }
            if (field.FieldType == Word.FieldType.FieldTOCEntry)
            {
                WriteTocEntry(fieldCode);
                return;
            }
            bool needsfldmark = false;
            if (field.FieldType == Word.FieldType.FieldMergeField || field.FieldType == Word.FieldType.FieldNext)
            {
                needsfldmark = true;
            }

            Writer.c_OXW(fieldCode, field, needsfldmark);
            if (field.FieldType == Word.FieldType.FieldMergeField || field.FieldType == Word.FieldType.FieldNext)
            {
                // A merge field with TextItems writes each item's text in that item's own
                // character format. Otherwise the result from GetFieldResult is written in the
                // field's format, for instance «City» when the field text is empty and its name is
                // City.
                if (field is MergeField && (field as MergeField).TextItems.Count > 0)
                {
                    MergeField mergeField = field as MergeField;
                    TextRange textRange = null;
                    for (int i = 0, loopTo = mergeField.TextItems.Count; i < loopTo; i++)
                    {
                        textRange = mergeField.TextItems[i] as TextRange;
                        c_YZA.c_TWW(textRange.CharacterFormat, Writer.c_G4A);
                        Writer.c_CXW(textRange.Text);
                    }
                }
                else
                {
                    c_YZA.c_TWW(field.CharacterFormat, Writer.c_G4A);
                    Writer.c_BXW(result);
                }

                Writer.c_QXW();
            }
        }

        /// <summary>
        /// c_NTW on c_G4A is set for the duration of this method and restored from previousFlag at
        /// the end. The text is recased according to TextFormat and written back to
        /// mergeField.Text, so the field itself keeps the changed text. The caller passes only
        /// non-empty text, which FirstCapital relies on when it reads text[0]; for example "hello
        /// world" becomes "Hello world".
        /// </summary>
        private void ProcessMergeFieldResult(TextRange textRange)
        {
            bool previousFlag = Writer.c_G4A.c_NTW;
            Writer.c_G4A.c_NTW = true;
            Word.MergeField mergeField = textRange as Word.MergeField;
            //format MergeField
            if (mergeField.TextFormat == TextFormat.Uppercase)
                mergeField.Text = mergeField.Text.ToUpper();
            else if (mergeField.TextFormat == TextFormat.Lowercase)
                mergeField.Text = mergeField.Text.ToLower();
            else if (mergeField.TextFormat == TextFormat.FirstCapital)
            {
                string text = mergeField.Text;
                string first = text[0].ToString().ToUpper();
                mergeField.Text = first + text.Remove(0, 1);
            }
            else if (mergeField.TextFormat == TextFormat.Titlecase)
            {
                // Splitting on single spaces keeps empty entries, so runs of spaces survive the
                // rejoin. "new  york" splits into new, an empty word and york, and rejoins as "New
                // York".
                string[] words = mergeField.Text.Split(new char[] { ' ' });
                for (int i = 0, loopTo = words.Length; i < loopTo; i++)
                {
                    string word = words[i];
                    if (word != string.Empty)
                    {
                        string first = word[0].ToString().ToUpper();
                        word = word.Remove(0, 1);
                        words[i] = first + word;
                    }
                }
                mergeField.Text = "";
                for (int i = 0, loopTo = words.Length; i < loopTo; i++)
                {
                    mergeField.Text += words[i];
                    if (i < loopTo - 1)
                    {
                        mergeField.Text += " ";
                    }
                }
            }
            //with format doc mail-merge has not bookmark this is why
            if (mergeField.TextBefore != null && mergeField.TextBefore != "")
                Writer.c_CXW(mergeField.TextBefore);
            // Any failure while parsing or formatting the number or date falls back to writing the
            // text unchanged. A NumberFormat on text such as n/a still outputs n/a.
            try
            {
                if (mergeField.NumberFormat != "")
                {
                    // Commas are turned into dots before parsing with the invariant culture, so
                    // "1,5" becomes 1.5; commas that group thousands in a number with no dot, as in
                    // "1,000", are read as thousands separators.
                    string numberText = mergeField.Text;
                    if (numberText.IndexOf('.') >= 0 || !System.Text.RegularExpressions.Regex.IsMatch(numberText, @"^[-+]?\d{1,3}(,\d{3})+$"))
                        numberText = numberText.Replace(",", ".");
                    double number = double.Parse(numberText, CultureInfo.InvariantCulture);
                    // .NET format strings containing % multiply the value by 100, so dividing
                    // first keeps the printed value. Text "25" with format "0%" becomes 0.25 and
                    // prints as 25%.
                    if (mergeField.NumberFormat.Contains("%"))
                    {
                        number /= 100;
                    }
                    string formattedNumber = number.ToString(mergeField.NumberFormat, CultureInfo.InvariantCulture);
                    Writer.c_CXW(formattedNumber);
                }
                else if (mergeField.DateFormat != "")
                {
                    // Dates are parsed with the current culture and formatted with its
                    // DateTimeFormatInfo, unlike numbers, which use the invariant culture.
                    DateTime date = DateTime.Parse(mergeField.Text);
                    string formattedDate = date.ToString(mergeField.DateFormat, DateTimeFormatInfo.CurrentInfo);
                    Writer.c_CXW(formattedDate);
                }
                else
                {
                    Writer.c_CXW(mergeField.Text);
                }
            }
            catch
            {
                Writer.c_CXW(mergeField.Text);
            }
            //after format doc mail-merge has not bookmark this is why
            if (mergeField.TextAfter != null && mergeField.TextAfter != "")
                Writer.c_CXW(mergeField.TextAfter);

            Writer.c_G4A.c_NTW = previousFlag;
        }
        /// <summary>
        /// The form field is pushed so its separator and end marks are matched to it. At its end
        /// mark, WriteTextFormFieldResult writes the result from its TextRange. The code is padded
        /// with one space on each side. FieldValue and switches are added only when FieldValue is
        /// non-empty, so code word K, value V and switches S give " K V S ", and an empty value
        /// gives " K ".
        /// </summary>
        private void ProcessFormField(FormField formField)
        {
            //记录FORMFIELD存在于field栈里
            fieldStack.Push(formField);
            c_V4A fieldData = new c_V4A(formField.FieldType);
            FormFieldDataConverter.WriteFormFieldData(fieldData, formField);
            string fieldCode = FieldCodes.GetCodeWord(formField.FieldType);
            c_YZA.c_TWW(formField.CharacterFormat, Writer.c_G4A);
            string switches = formField.ConvertSwitchesToString();

            if (formField.FieldValue != null && formField.FieldValue.Length != 0)
            {
                fieldCode = fieldCode + " " + formField.FieldValue + " " + switches;
            }
            fieldCode = " " + fieldCode + " ";
            Writer.c_BYW(fieldCode, fieldData);
            // An empty text form field, or one showing five en spaces (U+2002), takes
            // fieldData.ResultText when that is non-empty. The result written at the field end
            // then comes from fieldData.
            if (formField.FormFieldType == FormFieldType.TextFormField)
            {
                if ((formField as TextFormField).TextRange.Text.Length == 0 || (formField as TextFormField).TextRange.Text == "\u2002\u2002\u2002\u2002\u2002")
                {
                    if (fieldData.ResultText.Length > 0)
                    {
                        (formField as TextFormField).TextRange.Text = fieldData.ResultText;
                    }
                }
            }
        }
        /// <summary>
        /// Paragraph sprms on the writer are cleared before and after the table, so the table and
        /// the paragraphs around it do not share leftover properties. For each row,
        /// tableNestingLevel is raised. Each cell's items are written with inTableCell true, the
        /// cell format is applied, c_GYW ends the cell, and bookmark ends queued for that cell
        /// follow. The row then gets its end flags, row format and c_NYW before the level is
        /// lowered.
        /// </summary>
        private void ProcessTable(Table table)
        {
            Writer.c_H5A.PropertySprms.c_KXB();
            if (table != null)
            {
                for (int i = 0, loopTo = table.Rows.Count; i < loopTo; i++)
                {
                    tableNestingLevel++;
                    TableRow row = table.Rows[i];
                    int cellCount = row.Cells.Count;
                    for (int j = 0; j < cellCount; j++)
                    {
                        TableCell cell = row.Cells[j];
                        Writer.c_G4A.PropertySprms.c_KXB();
                        Writer.c_H5A.TableDepth = tableNestingLevel;
                        ProcessBodyItems((BodyItemCollection)cell.ChildNodes, true);
                        c_YZA.c_TWW(cell.c_FLW, Writer.c_G4A);
                        Writer.c_H5A.TableDepth = tableNestingLevel;
                        Writer.c_GYW(tableNestingLevel);
                        for (int k = 0, loopTo1 = pendingBookmarkEnds.Count; k < loopTo1; k++)
                        {
                            Writer.c_HYW(pendingBookmarkEnds[k]);
                        }
                        pendingBookmarkEnds.Clear();
                    }
                    // Outer rows and nested rows set different row-end flags. Only nesting level 1
                    // uses IsTableRowEnd, and deeper levels use InInnerTableCell and IsInnerTableRowEnd.
                    if (tableNestingLevel == 1)
                    {
                        Writer.c_H5A.InTable = true;
                        Writer.c_H5A.IsTableRowEnd = true;
                        Writer.c_H5A.TableDepth = tableNestingLevel;
                    }
                    else
                    {
                        Writer.c_H5A.InTable = true;
                        Writer.c_H5A.TableDepth = tableNestingLevel;
                        Writer.c_H5A.InInnerTableCell = true;
                        Writer.c_H5A.IsInnerTableRowEnd = true;
                    }
                    ProcessRowFormat(Writer, row, table);
                    Writer.c_NYW(tableNestingLevel, cellCount);
                    tableNestingLevel--;
                }
            }
            Writer.c_H5A.PropertySprms.c_KXB();
        }
        private void ProcessRowFormat(c_PBB writer, Word.TableRow row, Word.Table table)
        {
            // Rows without their own row property set, or flagged IsChanged, get table properties
            // built from the row. Otherwise the stored properties are applied directly.
            if (row.RowFormat.IsChanged || row.RowFormat.PropertySprms == null)
            {
                bool hasTableProperties = (row.RowFormat.TableProperties == null) ? false : true;
                ApplyTableRowFormat(Writer, row, table, hasTableProperties);
                writer.c_H5A.TableDepth = tableNestingLevel;
            }
            else
            {
                c_B0A.c_QTW(Writer.c_H5A, row.RowFormat);
                c_YZA.c_TWW(row.c_FLW, writer.c_G4A);
            }
        }
        /// <summary>
        /// The size is converted from points to pixels and multiplied by a scale of 15, or by 20
        /// for metafiles and c_XYW pictures unless c_YYW is set; c_VYW forces 15. A size that
        /// converts to 96 pixels is written as 1440 with scale 15, or as 1920 with scale 20. c_AZW
        /// records whether a header story is active, and the wrapping style chooses inline or
        /// floating output.
        /// </summary>
        private void ProcessPicture(Word.Picture picture)
        {
            Picture currentPicture = picture;
            int scale;
            if (currentPicture.c_VYW)
                scale = 15;
            else
                scale = (currentPicture.Image_isMetafile || currentPicture.c_XYW) && !currentPicture.c_YYW ? 20 : 15;
            currentPicture.c_AZW = (Writer is HeaderStoryWriter || Writer is HeaderTextBoxStoryWriter) ? true : false;
            // Round to avoid 5.9999999 becoming 5 instead of 6
            int height = (int)Math.Round(c_VSW.ConvertToPixels(picture.Height, PrintUnits.Point) * scale);
            int width = (int)Math.Round(c_VSW.ConvertToPixels(picture.Width, PrintUnits.Point) * scale);
            if (currentPicture.TextWrappingStyle == TextWrappingStyle.Inline)
                ProcessInlinePicture(currentPicture, height, width);
            else
                ProcessFloatingPicture(currentPicture, height, width, scale);
        }
        /// <summary>
        /// The position uses the same scale as the size. The layout size is the scaled size times
        /// the percentage scale, truncated, so width 1440 with WidthScale 50 gives 720. A Behind
        /// wrapping style always sets c_NZW, and other styles take IsBelowText. After the shape is
        /// written, a text box body inside it is queued as a separate text box under the same shape
        /// id.
        /// </summary>
        private void ProcessFloatingPicture(Word.Picture picture, int height, int width, int scale)
        {
            PrepareItem(picture);
            int top = (int)Math.Round(c_VSW.ConvertToPixels(picture.VerticalPosition, PrintUnits.Point) * scale);
            int left = (int)Math.Round(c_VSW.ConvertToPixels(picture.HorizontalPosition, PrintUnits.Point) * scale);
            PictureAnchorLayout layout = new PictureAnchorLayout();
            layout.HorizontalOrigin = picture.HorizontalOrigin;
            layout.VerticalOrigin = picture.VerticalOrigin;
            layout.Left = left;
            layout.Top = top;
            layout.c_VQH = (int)(width / 100.0f * picture.WidthScale);
            layout.c_PYL = (int)(height / 100.0f * picture.HeightScale);
            layout.WrappingType = picture.TextWrappingType;
            if (picture.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Behind)
                layout.c_NZW = true;
            else
                layout.c_NZW = picture.IsBelowText;
            layout.WrappingStyle = picture.TextWrappingStyle;
            layout.c_PZW = picture.HorizontalAlignment;
            layout.c_QZW = picture.VerticalAlignment;
            layout.ShapeId = picture.c_SZW;
            layout.TextBoxCount = 0;
            layout.c_UZW = picture.AlternativeText;
            Writer.c_VZW(picture, layout);
            // Add textbox that may be part of a shape.
            if (picture.TextBoxBody != null)
            {
                AddShapeTextBox(picture.TextBoxBody, layout.ShapeId);
            }
        }
        /// <summary>
        /// The body is wrapped in a new TextBox, and every bookmark start or end whose name lacks
        /// the OLE_LINK prefix is removed from its paragraphs, editing the body in place. j is
        /// stepped back after each removal, so the item that moves into its place is not skipped.
        /// The box takes the writer's c_D0W as c_C0W and is queued for a text-box story.
        /// </summary>
        private void AddShapeTextBox(Word.Body body, int shapeId)
        {
            TextBox textBox = new TextBox(document);
            textBox.SetBody(body);
            for (int i = 0, loopTo = body.c_FTD.Count; i < loopTo; i++)
            {
                BodyItem bodyItem = body.c_FTD[i];
                if (bodyItem is Paragraph)
                {
                    Paragraph paragraph = bodyItem as Paragraph;
                    for (int j = 0; j < paragraph.Items.Count; j++)
                    {
                        Word.ParagraphItem paragraphItem = paragraph.Items[j];
                        if ((paragraphItem is BookmarkStart && !(paragraphItem as BookmarkStart).Name.StartsWith(OleLinkPrefix))
                            || (paragraphItem is BookmarkEnd && !(paragraphItem as BookmarkEnd).Name.StartsWith(OleLinkPrefix)))
                        {
                            paragraph.Items.Remove(paragraphItem);
                            j--;
                        }
                    }
                }
            }
            textBox.ShapeId = shapeId;
            textBox.TextBoxFormat.c_C0W = (currentWriter as DocContentWriter).c_D0W;

            AddTextBox(textBox);
            //计算SHAPE ZORDER
            ShapeContainerRecord shapeContainer = (document.c_QWW.c_G0W(shapeId) as ShapeContainerRecord);
            if (shapeContainer == null) return;
            c_J8A zOrder = (shapeContainer.c_H0W.c_SMG[267] as c_J8A);
            if (zOrder != null)
                zOrder.c_GBC = (uint)textBox.TextBoxFormat.c_C0W;
            else
                shapeContainer.c_H0W.c_SMG.c_JEC(new c_J8A(267, false, (uint)textBox.TextBoxFormat.c_C0W));
        }
        /// <summary>
        /// The plain c_O0W path is taken when the picture has no c_J0W or c_K0W, when its blip has
        /// c_L0W set, when a metafile is held in a BitmapBlipRecord, or when the document's c_N0W
        /// is set. Otherwise the stored shape data is updated with a goal size from the scaled
        /// height and width and their percentage scales, and with the picture's current ImageBytes,
        /// and c_V9A is then written through currentWriter.
        /// </summary>
        private void ProcessInlinePicture(Word.Picture picture, int height, int width)
        {
            PrepareItem(picture);
            c_YZA.c_TWW(picture.c_BWW, Writer.c_G4A);
            if (picture.c_V9A.c_J0W == null
                || picture.c_V9A.c_J0W.c_K0W == null
                || (picture.c_V9A.c_J0W != null && picture.c_V9A.c_J0W.c_M0W.Blip.c_L0W)
                || (picture.Image_isMetafile && picture.c_V9A.c_J0W.c_M0W.Blip is BitmapBlipRecord)
                || picture.Document.c_N0W)
            {
                Writer.c_O0W(picture, height, width);
            }
            else
            {
                picture.c_V9A.c_J0W.c_P0W();
                PictureAnchorLayout layout = new PictureAnchorLayout();
                layout.c_UZW = picture.AlternativeText;
                picture.c_V9A.c_J0W.c_Q0W(layout);
                picture.c_V9A.c_R0W.SetGoalSize(height, width, picture.HeightScale, picture.WidthScale);
                picture.c_V9A.c_J0W.c_M0W.Blip.c_T0W = picture.ImageBytes;
                (currentWriter as DocContentWriter).c_V0W(picture.c_V9A);
            }
        }
        /// <summary>
        /// Inline shapes are written as inline objects. Other shapes are written as floating
        /// shapes, and their text boxes are queued for the header or main text-box story, depending
        /// on which story is active.
        /// </summary>
        private void ProcessShape(Word.ShapeObject shape)
        {
            PrepareItem(shape);
            c_YZA.c_TWW(shape.c_FLW, Writer.c_G4A);
            if (shape is InlineShapeObject)
                (currentWriter as DocContentWriter).c_V0W(shape as InlineShapeObject);
            else
            {
                (currentWriter as DocContentWriter).c_X0W(shape);
                CollectShapeTextBoxes(shape);
            }
        }
        private void CollectShapeTextBoxes(Word.ShapeObject shape)
        {
            if (currentWriter is HeaderStoryWriter)
            {
                for (int i = 0, loopTo = shape.TextBoxes.Count; i < loopTo; i++)
                {
                    HeaderTextBoxes.c_JEC(shape.TextBoxes[i]);
                }
            }
            else
            {
                for (int i = 0, loopTo = shape.TextBoxes.Count; i < loopTo; i++)
                {
                    MainTextBoxes.c_JEC(shape.TextBoxes[i]);
                }
            }
        }
        /// <summary>
        /// Acts only on the main writer. The first section's properties were set in Initialize, so
        /// only later sections apply their properties and emit element C before their content.
        /// currentSection is kept for ApplyTableRowFormat, which needs the section when it builds
        /// table properties for a row.
        /// </summary>
        private void BeginSection(Word.Section section)
        {
            if (Writer is DocFileWriter)
            {
                if (sectionIndex != 0)
                {
                    c_A0A.c_QTW(documentWriter.c_T5A, section);
                    documentWriter.c_EVW(ReaderElementType.C);
                }
                currentSection = section;
                sectionIndex++;
            }
        }
        /// <summary>
        /// An OLE_LINK bookmark is renamed with the current counter, but the counter advances only
        /// at an end. A start followed by its end therefore share one number, and two starts
        /// written before any end both receive the same number. Bookmarks go to documentWriter
        /// whichever story is active.
        /// </summary>
        private void ProcessBookmarkStart(Word.BookmarkStart bookmark)
        {
            if (bookmark.Name.StartsWith(OleLinkPrefix))
            {
                bookmark.c_YYM(OleLinkPrefix + oleLinkCounter);
            }
            documentWriter.c_A1W(bookmark.Name, bookmark);
        }
        private void ProcessBookmarkEnd(Word.BookmarkEnd bookmark)
        {
            if (bookmark.Name.StartsWith(OleLinkPrefix))
            {
                bookmark.c_YYM(OleLinkPrefix + oleLinkCounter);
                oleLinkCounter++;
            }
            documentWriter.c_HYW(bookmark.Name);
        }
        /// <summary>
        /// Column breaks always go to the main writer as element E. Page breaks are written only in
        /// the main story: the paragraph's format is applied to c_H5A first, then c_D1W writes the
        /// break. In any other story a page break produces nothing. Every other break type is
        /// written as element S in the current story.
        /// </summary>
        private void ProcessBreak(Word.Break breakItem, Word.Paragraph paragraph)
        {
            c_YZA.c_TWW(breakItem.c_C1W.CharacterFormat, Writer.c_G4A);
            if (breakItem.BreakType == BreakType.ColumnBreak)
            {
                documentWriter.c_EVW(ReaderElementType.E);
            }
            else if (breakItem.BreakType == BreakType.PageBreak)
            {
                if (Writer is DocFileWriter)
                {
                    c_ZZA.c_QTW(Writer.c_H5A, paragraph.ParagraphFormat, paragraph);
                    (Writer as DocFileWriter).c_D1W();
                }
            }
            else
                Writer.c_EVW(ReaderElementType.S);
        }
        /// <summary>
        /// The symbol's font is set on c_G4A before the character style and format are applied. The
        /// character code, c_G1W and the stylesheet's index for the font are then packed into a
        /// SymbolCharacter and written as element T.
        /// </summary>
        private void ProcessSymbol(Word.Symbol symbol)
        {
            Writer.c_G4A.c_E1W = symbol.FontName;
            ApplyCharacterStyle(symbol.CharacterFormat.CharStyleName, false);
            c_YZA.c_TWW(symbol.CharacterFormat, Writer.c_G4A);
            SymbolCharacter symbolData = new SymbolCharacter();
            symbolData.c_XKO = symbol.CharacterCode;
            symbolData.c_G1W = symbol.c_G1W;
            symbolData.c_H1W = (short)Writer.c_MTW.GetFontIndex(symbol.FontName);
            Writer.c_G4A.c_VAL = symbolData;
            Writer.c_EVW(ReaderElementType.T);
        }
        /// <summary>
        /// The box is flagged as in a header or footer when the header story is active. Its shape
        /// is written through c_N1W, which supplies the ShapeId, and the box is queued so
        /// ProcessTextBox later writes its body into the matching text-box story under that id.
        /// </summary>
        private void ProcessTextBoxItem(Word.TextBox textBox)
        {
            textBox.TextBoxFormat.IsInHeaderFooter = Writer is HeaderStoryWriter ? true : false;
            PrepareItem(textBox);
            new c_BBB();
            textBox.ShapeId = Writer.c_N1W(textBox.TextBoxFormat);
            AddTextBox(textBox);
        }
        private void AddTextBox(Word.TextBox textBox)
        {
            if (currentWriter is HeaderStoryWriter)
            {
                HeaderTextBoxes.c_JEC(textBox);
            }
            else
            {
                MainTextBoxes.c_JEC(textBox);
            }
        }
        /// <summary>
        /// Items with c_P1W set are passed to document.c_Q1W before being written. All other items
        /// are left unchanged.
        /// </summary>
        private void PrepareItem(Word.ParagraphItem item)
        {
            if (item.c_P1W)
            {
                document.c_Q1W(document, item);
            }
        }
        /// <summary>
        /// At a field end, a text form field writes its result text first. A DOCVARIABLE whose end
        /// mark directly follows the field, so it has no result, gets a separator and the variable
        /// value when fields are being updated. The mark is then written in the form field's own
        /// format or in the mark's c_FLW. A separator leaves the field open, while an end mark pops
        /// it.
        /// </summary>
        private void ProcessFieldMark(Word.FieldMark fieldMark)
        {
            // 当碰到index entry的时候，要把它的fieldmark剔除掉。
            if (CurrentField != null && CurrentField.FieldType == FieldType.FieldIndexEntry)
            {
                fieldStack.Pop();
                return;
            }

            if (fieldMark.Type == FieldMarkType.FieldEnd)
            {
                if (CurrentField is TextFormField)
                {
                    WriteTextFormFieldResult();
                }
                else if (CurrentField != null && CurrentField.FieldType == FieldType.FieldDocVariable &&
                    fieldMark.PreviousSibling is WordField && document.UpdateFields)
                {
                    bool previousFlag = Writer.c_G4A.c_NTW;
                    Writer.c_G4A.c_NTW = true;
                    WriteFieldSeparator();
                    WriteFieldVariable(FieldType.FieldDocVariable);
                    Writer.c_G4A.c_NTW = previousFlag;
                }
            }

            Word.CharacterFormat format = (CurrentField is FormField) ? CurrentField.CharacterFormat : fieldMark.c_FLW;
            c_YZA.c_TWW(format, Writer.c_G4A);
            if (fieldMark.Type == FieldMarkType.FieldSeparator)
            {
                WriteFieldSeparator();
                return;
            }
            WriteFieldEnd();
        }

        /// <summary>
        /// c_UXW on c_G4A is taken from the ControlField's c_W1W only when the innermost field is
        /// an OCX field. c_X1W then writes the separator.
        /// </summary>
        private void WriteFieldSeparator()
        {
            if (CurrentField != null
                && CurrentField.FieldType != FieldType.FieldEmbed
                && CurrentField.FieldType != FieldType.FieldLink
                && CurrentField.FieldType == FieldType.FieldOCX)
                Writer.c_G4A.c_UXW = (CurrentField as ControlField).c_W1W;

            Writer.c_X1W();
        }

        /// <summary>
        /// Writes the end mark and pops the innermost field. An empty stack is tolerated: the end
        /// mark is still written, and nothing is popped.
        /// </summary>
        private void WriteFieldEnd()
        {
            Writer.c_QXW();
            if (fieldStack.Count > 0)
            {
                fieldStack.Pop();
            }
        }
        private void WriteTextFormFieldResult()
        {
            TextFormField textFormField = CurrentField as TextFormField;
            c_YZA.c_TWW(textFormField.TextRange.CharacterFormat, Writer.c_G4A);
            WriteText(textFormField.TextRange.Text, textFormField.TextRange.c_YWW);
        }
        /// <summary>
        /// The commented length is settled first, by writing the commented content for a markup
        /// comment or by reading the recorded range otherwise. The comment is then queued for the
        /// comments story, and its reference is written with the updated format through the main
        /// DocFileWriter.
        /// </summary>
        private void ProcessComment(Word.Comment comment)
        {
            if (comment.IsMarkupComment)
                ProcessInlineComment(comment);
            else
                ProcessRangeComment(comment);
            Comments.Add(comment);
            Word.CommentFormat format = comment.Format;
            (Writer as DocFileWriter).c_C2W(format);
        }
        private void ProcessFootnote(Word.Footnote footnote)
        {
            // EnsureParagraph gives the note a paragraph before it is queued, so its body can be
            // written in the note story. The reference mark uses the marker's character style and
            // format.
            footnote.EnsureParagraph();
            //Normal footnotes and endnotes are collected separately.
            if (footnote.FootnoteType == FootnoteType.Normal)
            {
                Footnotes.Add(footnote);
            }
            else
            {
                Endnotes.Add(footnote);
            }
            ApplyCharacterStyle(footnote.MarkerCharacterFormat.CharStyleName, false);
            c_YZA.c_TWW(footnote.MarkerCharacterFormat, Writer.c_G4A);
            (Writer as DocFileWriter).c_E2W(footnote);
        }
        /// <summary>
        /// The width for the watermark is the last section's page width less both side margins. For
        /// example, a width of 612 with margins of 72 on each side gives 468.
        /// </summary>
        private void ProcessWatermark(Word.Watermark watermark)
        {
            System.Drawing.SizeF pageSize = document.LastSection.PageSetup.PageSize;
            MarginsF margins = document.LastSection.PageSetup.Margins;
            float clientWidth = pageSize.Width - margins.Left - margins.Right;
            Writer.c_LUW(watermark, c_VSW, clientWidth);
        }
        /// <summary>
        /// c_J2W runs first, then the inner field c_K2W takes the same path through ProcessField as
        /// any other field.
        /// </summary>
        private void ProcessTableOfContent(Word.TableOfContent tableOfContent)
        {
            tableOfContent.c_J2W();
            ProcessField(tableOfContent.c_K2W);
        }
        /// <summary>
        /// The entry is written between elements N and P, with c_NTW on c_G4A set while the text is
        /// written. Afterwards c_NTW is set to false rather than back to its earlier value.
        /// </summary>
        private void WriteTocEntry(string entry)
        {
            Writer.c_G4A.c_NTW = true;
            Writer.c_EVW(ReaderElementType.N);
            Writer.c_BXW(entry);
            Writer.c_G4A.c_NTW = false;
            Writer.c_EVW(ReaderElementType.P);
        }
        /// <summary>
        /// A start mark records the current c_L2W position as Key, with 0 as Value. A second start
        /// with the same id is ignored, so the first one is kept. An end mark with a known id
        /// stores the current position as Value, and an end without a start is ignored.
        /// DictionaryEntry is a struct, so the changed copy has to be written back into the
        /// dictionary.
        /// </summary>
        private void ProcessCommentMark(Word.CommentMark commentMark)
        {
            if (commentMark.Type == CommentMarkType.CommentStart)
            {
                System.Collections.DictionaryEntry range = new System.Collections.DictionaryEntry((Writer as DocFileWriter).c_L2W(), 0);
                if (!CommentRanges.ContainsKey(commentMark.c_N2W))
                    CommentRanges.Add(commentMark.c_N2W, range);
            }
            else if (commentMark.Type == CommentMarkType.CommentEnd)
            {
                if (CommentRanges.ContainsKey(commentMark.c_N2W))
                {
                    System.Collections.DictionaryEntry range = CommentRanges[commentMark.c_N2W];
                    range.Value = (Writer as DocFileWriter).c_L2W();
                    CommentRanges[commentMark.c_N2W] = range;
                }
            }
        }
        /// <summary>
        /// Each list level that carries a bullet picture in c_S2W adds it to PictureBullets and
        /// stores its zero-based position in c_T2W, with c_U2W set, so two picture levels get 0 and
        /// 1. A null list style, or one with null Levels, stops the scan, and later styles are not
        /// visited.
        /// </summary>
        private void CollectPictureBullets()
        {
            foreach (Word.ListStyle listStyle in document.ListStyles)
            {
                if (listStyle == null || listStyle.Levels == null)
                {
                    return;
                }
                for (int i = 0, loopTo = listStyle.Levels.Count; i < loopTo; i++)
                {
                    Word.ListLevel levelInfo = listStyle.Levels[i];
                    if (levelInfo != null && levelInfo.c_S2W != null)
                    {
                        PictureBullets.Add(levelInfo.c_S2W);
                        int bulletIndex = PictureBullets.Count - 1;
                        levelInfo.CharacterFormat.c_T2W = bulletIndex;
                        levelInfo.CharacterFormat.c_U2W = true;
                    }
                }
            }
        }
        private void ProcessListFormat(ListFormat listFormat)
        {
        }
        //Set paragraph attribute.
        private void ApplyParagraphFormat(Word.Paragraph paragraph)
        {
            // List numbering is applied before the paragraph format, and c_ZZA.c_QTW writes into
            // the same c_H5A. The paragraph mark's properties in c_Y2W are reset and rebuilt from
            // ParagraphBreakFormat, and the paragraph style index is set last.
            ApplyListFormat(paragraph.ListFormat, Writer as DocContentWriter);
            c_ZZA.c_QTW(Writer.c_H5A, paragraph.ParagraphFormat, paragraph);
            Writer.c_Y2W.PropertySprms.c_KXB();
            ApplyCharacterStyle(paragraph.ParagraphBreakFormat.CharStyleName, true);
            c_YZA.c_TWW(paragraph.ParagraphBreakFormat, Writer.c_Y2W);
            ApplyParagraphStyle(Writer, paragraph);
        }

        /// <summary>
        /// A null style name selects index 0. A name not found in the stylesheet leaves c_DUW at
        /// whatever the previous paragraph set.
        /// </summary>
        private void ApplyParagraphStyle(c_PBB writer, ComponentPro.Word.Paragraph paragraph)
        {
            string styleName = paragraph.StyleName;
            if (styleName != null)
            {
                int styleIndex = writer.c_MTW.FindStyleIndex(styleName, false);
                if (styleIndex > -1)
                {
                    writer.c_DUW = styleIndex;//set paragraph style
                }
            }
            else
            {
                // no style
                writer.c_DUW = 0;
            }
        }
        /// <summary>
        /// The row's own TableProperties are used when present. Otherwise the grid is filled from
        /// cell widths, and fresh properties sized to the cell count are built from the row and
        /// currentSection. Borders from c_K3W are filled from RowFormat and stored as both
        /// BorderSet and c_L3W, the table properties go to c_N3W, and the row's c_O3W and c_P3W
        /// flags reach its character format before that format is applied.
        /// </summary>
        private void ApplyTableRowFormat(c_PBB writer, Word.TableRow row, Word.Table table, bool hasTableProperties)
        {
            TableRowProperties tableProperties = null;
            if (hasTableProperties)
            {
                tableProperties = row.RowFormat.TableProperties;
            }
            else
            {
                //取TableGrid Of Table
                row.RowFormat.FillGridFromCellWidths();
                tableProperties = (writer as DocContentWriter).CreateTableRowProperties(row.Cells.Count);
                c_B0A.c_QTW(tableProperties, row);
                c_B0A.c_H3W(tableProperties, row, currentSection);
            }
            BorderSet rowProperties = (writer as DocContentWriter).c_K3W();
            CopyRowProperty(writer.c_H5A, row.RowFormat);
            c_B0A.c_QTW(rowProperties, row.RowFormat);
            writer.c_H5A.BorderSet = rowProperties;
            writer.c_H5A.c_L3W = rowProperties;
            writer.c_H5A.c_N3W = tableProperties;
            if (row.c_O3W)
            {
                row.c_FLW.c_O3W = true;
            }
            if (row.c_P3W)
            {
                row.c_FLW.c_P3W = true;
            }
            c_ZZA.c_QTW(writer.c_H5A, row);
            c_YZA.c_TWW(row.c_FLW, writer.c_G4A);
        }
        private void CopyRowProperty(ParagraphFormatCache paragraphProperties, ComponentPro.Word.RowFormat rowFormat)
        {
            if (rowFormat.PropertySprms != null && rowFormat.PropertySprms.c_S3W(29801))
            {
                paragraphProperties.PropertySprms.c_JEC(rowFormat.PropertySprms[29801]);
            }
        }
        /// <summary>
        /// Runs in two passes. The first pass gives every style a stylesheet slot and copies its
        /// formats. Built-in ids 1 to 9 go to the slot equal to their id, and ids 105 and 107 to
        /// slots 11 and 12, with the first style of each such id taking the slot. Other styles
        /// reuse an index from FindStyleIndex or take the next free index c_D4W. The second pass
        /// resolves links between styles by name once every slot exists.
        /// </summary>
        void ProcessStyles(c_QBB writer)
        {
            StyleSheet styleTable = writer.c_MTW;
            MergeDefaultFormatsIntoNormal();
            List<string> styleName = new List<string>();
            List<int> fixedId = new List<int>();
            Word.Style style = null;
            for (int i = 0, loopTo = document.Styles.Count; i < loopTo; i++)
            {
                style = document.Styles[i] as Word.Style;
                Word.ParagraphStyle paragraphStyle = style as Word.ParagraphStyle;
                c_X0A namedStyle = style as c_X0A;
                bool isCharacterStyle = style.StyleType == StyleType.CharacterStyle ? true : false;

                int styleIndex = 0;
                // A repeated name skips the lookup and starts at -1, which sends the style to a
                // new slot instead of sharing the first occurrence's slot.
                if (styleName.Contains(style.Name) == false)
                {
                    styleIndex = styleTable.FindStyleIndex(style.Name, isCharacterStyle);
                }
                else
                {
                    // duplicate style name so just create new style index
                    styleIndex = -1;
                }
                styleName.Add(style.Name);

                StyleSheetStyle targetStyle;
                // normal char style is stored in other place.
                if (((style.c_OQW > 0 && style.c_OQW < 10) ||
                    (style.c_OQW == HyperlinkStyleId) ||
                    (style.c_OQW == FollowedHyperlinkStyleId)) && !fixedId.Contains(style.c_OQW))
                {
                    targetStyle = new StyleSheetStyle(styleTable, style.Name);
                    targetStyle.c_PMF = style.c_OQW;
                    if (style.c_OQW > 0 && style.c_OQW < 10 && !fixedId.Contains(style.c_OQW))
                    {
                        styleTable.EnsureSlot((int) style.c_OQW);
                        styleTable.SetStyleAt((int) style.c_OQW, targetStyle);
                    }
                    else if ((int) style.c_OQW == HyperlinkStyleId && !fixedId.Contains(style.c_OQW))
                    {
                        styleTable.EnsureSlot(FixedHyperlinkIndex);
                        styleTable.SetStyleAt(FixedHyperlinkIndex, targetStyle);
                    }
                    else if ((int) style.c_OQW == FollowedHyperlinkStyleId && !fixedId.Contains(style.c_OQW))
                    {
                        styleTable.EnsureSlot(FixedFollowedHyperlinkIndex);
                        styleTable.SetStyleAt(FixedFollowedHyperlinkIndex, targetStyle);
                    }
                    fixedId.Add(style.c_OQW);
                }
                // Create dummy style for fixed index.
                else if (styleIndex < 0)
                {
                    // When the next free index is 13 or 14, the slot gets the document's recorded
                    // style for that index if there is one, or the placeholder
                    // StyleSheetStyle.c_WOE. In the placeholder case the current style is added
                    // after it.
                    styleIndex = styleTable.c_D4W;
                    if (styleIndex == FixedIndex13)
                    {
                        // if the fixed index has style as it was add, use it
                        if (document.Styles.FixedIndex13HasStyle && !String.IsNullOrEmpty(document.Styles.FixedIndex13StyleName))
                        {
                            // The recorded style takes slot 13 and receives the current style's
                            // formats below. No retry happens in this branch, unlike the index 14
                            // case.
                            targetStyle = styleTable.AddStyle(document.Styles.FixedIndex13StyleName, isCharacterStyle);
                            targetStyle.c_PMF = style.c_OQW;
                        }
                        else // hasn't then use index 13 as the Normal style
                        {
                            targetStyle = StyleSheetStyle.c_WOE;
                            styleTable.SetStyleAt(FixedIndex13, targetStyle);
                            styleIndex = styleTable.c_D4W;
                            if (document.Styles.FixedIndex14HasStyle && !String.IsNullOrEmpty(document.Styles.FixedIndex14StyleName))
                            {
                                // When a named style already owns index 14, the current style is
                                // retried, so index 14 is filled by its named style first.
                                i--;
                                continue; // back to get style id again
                            }
                            else
                            {
                                targetStyle = StyleSheetStyle.c_WOE;
                                styleTable.SetStyleAt(FixedIndex14, targetStyle);
                                styleIndex = styleTable.c_D4W;
                                // Must update with the right style
                                targetStyle = styleTable.AddStyle(style.Name, isCharacterStyle);
                                targetStyle.c_PMF = style.c_OQW;
                            }
                        }
                    }
                    else if (styleIndex == FixedIndex14)
                    {
                        if (document.Styles.FixedIndex14HasStyle && !String.IsNullOrEmpty(document.Styles.FixedIndex14StyleName))
                        {
                            // When the recorded name differs from the current style, i-- makes the
                            // next iteration handle the current style again. Its name is already
                            // in styleName by then, so it starts at -1 and takes a new slot.
                            targetStyle = styleTable.AddStyle(document.Styles.FixedIndex14StyleName, isCharacterStyle);
                            targetStyle.c_PMF = style.c_OQW;
                            // move back to Index 14 (because index 14 is used for normal style)
                            if (document.Styles.FixedIndex14StyleName != style.Name)
                                i--;
                        }
                        else // hasn't then use index 14 as the Normal style
                        {
                            targetStyle = StyleSheetStyle.c_WOE;
                            styleTable.SetStyleAt(FixedIndex14, targetStyle);
                            styleIndex = styleTable.c_D4W;
                            // Must update with the right style
                            targetStyle = styleTable.AddStyle(style.Name, isCharacterStyle);
                            targetStyle.c_PMF = style.c_OQW;
                        }
                    }
                    else
                    {
                        styleIndex = styleTable.c_D4W;
                        targetStyle = styleTable.AddStyle(style.Name, isCharacterStyle);
                        targetStyle.c_PMF = style.c_OQW;
                    }
                }
                else
                {
                    // An existing index reuses the stylesheet entry already there, and the
                    // document style's formats are written over it below.
                    targetStyle = styleTable.c_F4W(styleIndex);
                }
                //Initialize style.
                if (paragraphStyle != null)
                {
                    //Set start paragraph format.
                    ApplyStyleList(writer, paragraphStyle);
                    // The list is attached first because ApplyStyleList writes the list id into
                    // sprm 17931 of the style's ParagraphFormat, which this call then copies into
                    // the stylesheet entry.
                    c_ZZA.c_QTW(targetStyle.c_H5A, paragraphStyle.ParagraphFormat, null);

                }
                if (style.CharacterFormat.HasKey(68) || (style.CharacterFormat.PropertySprms != null) && style.CharacterFormat.PropertySprms[19023] != null)
                {
                    targetStyle.c_G4A.PropertySprms.c_K4W(19023);
                }
                c_YZA.c_TWW(style.CharacterFormat, targetStyle.c_G4A);
                targetStyle.c_M4W = style.c_M4W;
                targetStyle.c_L4W = style.c_L4W;
                targetStyle.c_N4W = style.c_N4W;
                targetStyle.c_GYE = style.c_GYE;
                // The byte payload is copied only when c_GYE is StyleKind.C. The target gets its own
                // array, so later edits to either side do not affect the other.
                if (style.c_O4W != null && style.c_GYE == StyleKind.C)
                {
                    targetStyle.c_O4W = new byte[style.c_O4W.Length];
                    System.Buffer.BlockCopy(style.c_O4W, 0, targetStyle.c_O4W, 0, style.c_O4W.Length);
                }
                if (namedStyle != null)
                {
                    // Add throws on a name already present, and the catch discards that exception.
                    // A repeated style name therefore keeps the index of its first occurrence in
                    // styleIndexes.
                    try
                    {
                        styleIndexes.Add(style.Name, styleIndex);
                    }
                    catch { }
                }
            }
            // Related styles are looked up by name and stored as stylesheet indexes: c_P4W by its
            // Name into c_R4W, c_S4W into c_U4W and c_V4W into c_X4W. Styles with an empty name
            // are skipped.
            for (int i = 0, loopTo = document.Styles.Count; i < loopTo; i++)
            {
                style = document.Styles[i] as Word.Style;
                if (!String.IsNullOrEmpty(style.Name))
                {
                    bool isCharacterStyle = style.StyleType == StyleType.CharacterStyle ? true : false;
                    int currentIndex = styleTable.FindStyleIndex(style.Name, isCharacterStyle);

                    if (style.c_P4W != null)
                    {
                        int relatedIndex = styleTable.FindStyleIndex(style.c_P4W.Name, isCharacterStyle);
                        styleTable.c_F4W(currentIndex).c_R4W = relatedIndex;
                    }

                    if (style.c_S4W != null)
                    {
                        int relatedIndex = styleTable.FindStyleIndex(style.c_S4W, isCharacterStyle);
                        styleTable.c_F4W(currentIndex).c_U4W = relatedIndex;
                    }

                    if (!String.IsNullOrEmpty(style.c_V4W))
                    {
                        int relatedIndex = styleTable.FindStyleIndex(style.c_V4W);
                        styleTable.c_F4W(currentIndex).c_X4W = relatedIndex;
                    }

                }
            }
        }

        void MergeDefaultFormatsIntoNormal()
        {
            // The document's c_Y4W paragraph format and c_Z4W character format are folded into the
            // paragraph style named Normal. When Normal has no sprms of that kind, everything is
            // copied with c_MMW. Otherwise only sprm keys Normal lacks are added, so Normal's own
            // values win. Nothing happens when no paragraph style is named Normal.
            Word.ParagraphStyle normalStyle = document.Styles.FindByName("Normal") as Word.ParagraphStyle;
            if (normalStyle == null)
                return;

            if (document.c_Y4W != null)
            {
                if (normalStyle.ParagraphFormat.PropertySprms == null || normalStyle.ParagraphFormat.PropertySprms.Count == 0)
                {
                    normalStyle.ParagraphFormat.c_MMW(document.c_Y4W);
                }
                else
                {
                    foreach (c_Y5A property in document.c_Y4W.PropertySprms)
                    {
                        if (normalStyle.ParagraphFormat.PropertySprms[property.c_XFB] == null)
                            normalStyle.ParagraphFormat.PropertySprms.c_JEC(property);
                    }
                }
            }
            if (document.c_Z4W != null && document.c_Z4W.PropertySprms != null)
            {
                if (normalStyle.CharacterFormat.PropertySprms == null || normalStyle.CharacterFormat.PropertySprms.Count == 0)
                {
                    normalStyle.CharacterFormat.c_MMW(document.c_Z4W);
                }
                else
                {
                    foreach (c_Y5A property in document.c_Z4W.PropertySprms)
                    {
                        if (normalStyle.CharacterFormat.PropertySprms[property.c_XFB] == null)
                            normalStyle.CharacterFormat.PropertySprms.c_JEC(property);
                    }
                    // In the merging case, the character style name and the font fields tied to
                    // keys 68, 61, 69 and 70 are also taken from c_Z4W, each only when Normal does
                    // not already have it.
                    if (normalStyle.CharacterFormat.CharStyleName == null)
                        normalStyle.CharacterFormat.CharStyleName = document.c_Z4W.CharStyleName;
                    if (!normalStyle.CharacterFormat.HasKey(68))
                    {
                        normalStyle.CharacterFormat.c_E1W = document.c_Z4W.c_E1W;
                    }
                    if (!normalStyle.CharacterFormat.HasKey(61))
                    {
                        normalStyle.CharacterFormat.FontNameBidi = document.c_Z4W.FontNameBidi;
                    }
                    if (!normalStyle.CharacterFormat.HasKey(69))
                    {
                        normalStyle.CharacterFormat.c_C5W = document.c_Z4W.c_C5W;
                    }
                    if (!normalStyle.CharacterFormat.HasKey(70))
                    {
                        normalStyle.CharacterFormat.c_E5W = document.c_Z4W.c_E5W;
                    }
                }
            }
        }


        private void ProcessDocumentProperties()
        {
            //Add DocumentProperties
            if (document.BuiltinDocumentProperties != null)
            {
                // The builtin and custom property sets are copied with Clone, while macros and the
                // object pool are wrapped in new MemoryStreams over the document's arrays.
                documentWriter.c_F5W = document.BuiltinDocumentProperties.Clone();
            }
            if (document.CustomDocumentProperties != null)
            {
                documentWriter.c_G5W = document.CustomDocumentProperties.Clone();
            }
            documentWriter.c_H5W = document.c_H5W;
            documentWriter.c_J5W = document.c_J5W;
            //Add Macro
            if (document.Macros != null)
            {
                documentWriter.c_M5W = new System.IO.MemoryStream(document.Macros);
            }
            if (document.c_L5W != null)
            {
                documentWriter.c_L5W = document.c_L5W;
            }
            if (document.ObjectPool != null)
            {
                documentWriter.c_O5W = new System.IO.MemoryStream(document.ObjectPool);
            }
            if (document.c_P5W != null)
            {
                documentWriter.c_P5W = document.c_P5W;
            }


            if (document.c_Q5W != null)
            {
                documentWriter.c_Q5W = document.c_Q5W;
                // The statistics are set from c_F5W, so the builtin properties must be copied
                // before this line.
                documentWriter.c_Q5W.SetStatistics(documentWriter.c_F5W);
            }
            if (document.c_S5W != null)
            {
                documentWriter.c_S5W = document.c_S5W;
            }

            documentWriter.c_Q5W.c_T5W = document.Sections[0].PageSetup.DifferentOddAndEvenPages;
            //Add Flags
            documentWriter.c_U5W = document.c_U5W;
            documentWriter.c_V5W = document.c_V5W;
            documentWriter.c_W5W = document.c_W5W;
            documentWriter.c_X5W = document.c_X5W;
            // The view type is always written, while the zoom type and percent are written only
            // when they differ from None and from 100, leaving the writer's values otherwise.
            documentWriter.c_Q5W.c_Y5W = (byte)document.ViewSetup.DocumentViewType;
            if (document.ViewSetup.ZoomType != ZoomType.None)
                documentWriter.c_Q5W.c_Z5W = (byte)document.ViewSetup.ZoomType;
            if (document.ViewSetup.ZoomPercent != 100)
                documentWriter.c_Q5W.c_A6W = (ushort)document.ViewSetup.ZoomPercent;

            //Set Word field variables
            if (document.Variables.Count > 0)
                documentWriter.c_B6W = document.Variables.GetStwUserBytes();
        }

        private void ProcessBackground()
        {
            // For any background other than None, a drawing group is ensured and the property data
            // is prepared by UpdateDocumentPropertyData. The shape returned by c_H6W is then
            // replaced by a new container built from the background. The new container keeps the
            // old shape id and takes its place both in the part-A drawing container's records and
            // in ShapesById.
            ComponentPro.Word.Background background = document.Background;
            if (background.Type != BackgroundType.None)
            {
                EnsureDrawingGroup();

                //计算ZORDER数值，方便背景的插入
                c_D8A drawingGroup = document.c_QWW;
                UpdateDocumentPropertyData(document.c_Q5W);
                //Create Temp ShapeContainer
                ShapeContainerRecord backgroundShape = new ShapeContainerRecord();
                backgroundShape.c_F6W();//just create
                ShapeContainerRecord oldShape = drawingGroup.c_H6W();
                int shapeId = oldShape.c_K0W.c_SZW;
                backgroundShape.c_K6W(document, background);
                DrawingContainerRecord container = drawingGroup.c_L6W(DrawingPart.A);
                container.ChildRecords.Remove(oldShape);
                drawingGroup.ShapesById.Remove(shapeId);
                container.ChildRecords.Add(backgroundShape);
                drawingGroup.ShapesById.Add(shapeId, backgroundShape);//add here
            }
        }
        //Process Background.
        void AddBackgroundImage(ShapeContainerRecord backgroundShape, ShapeContainerRecord shape, ComponentPro.Word.Background background, c_D8A drawingGroup)
        {
            //插Background Image
            BlipStoreEntryRecord image = new BlipStoreEntryRecord();

            // The image entry is filled from the background's c_XYA and c_T0W and attached to the
            // shape. When c_R6W(390) gives a position, the entry is placed there with c_S6W. When
            // it gives uint.MaxValue, the entry is appended to the blip store and the new count is
            // used, so with two entries already present the position becomes 3.
            image.c_DYB(background.c_XYA, background.c_T0W);

            backgroundShape.c_M0W = image;
            //process z_position
            uint position = backgroundShape.c_R6W(390);
            if (position != uint.MaxValue)
            {
                drawingGroup.c_S6W(((int)position), image);

            }
            else

            {
                drawingGroup.DrawingGroup.BlipStore.ChildRecords.Add(image);
                position = (uint)drawingGroup.DrawingGroup.BlipStore.ChildRecords.Count;
            }
            backgroundShape.c_U6W(background, (int)position);

        }
        private void EnsureDrawingGroup()
        {
            c_D8A drawingGroup = document.c_QWW;
            // A missing or empty drawing group is replaced by a new one. Otherwise an entry is
            // added only when BlipStore is null, because the background must come first.
            if ((drawingGroup != null && drawingGroup.Drawings.Count == 0) || drawingGroup == null)
            {
                drawingGroup = new c_D8A();
                drawingGroup.c_W6W();
                document.c_QWW = drawingGroup;
            }
            else
            {
                if (drawingGroup.DrawingGroup.BlipStore == null)
                    // Background must be the first.
                    drawingGroup.DrawingGroup.ChildRecords.Add(new BlipStoreContainerRecord());
            }
        }
        private void UpdateDocumentPropertyData(DocumentPropertiesRecord properties)
        {
            // A null c_Y6W is replaced by c_Z6W, and the flag is left unchanged. An array shorter
            // than 116 bytes is copied over the front of the array from c_Z6W, so a 100-byte array
            // keeps its 100 bytes and takes the remaining bytes from c_Z6W. Longer arrays are used
            // as they are. In both of these cases SetPropertyFlag then updates byte 98.
            if (properties.c_Y6W == null)
            {
                properties.c_Y6W = properties.c_Z6W;
            }
            else if (properties.c_Y6W.Length < 116)
            {
                byte[] data = properties.c_Z6W;
                for (int i = 0, loopTo = properties.c_Y6W.Length; i < loopTo; i++)
                {
                    data[i] = properties.c_Y6W[i];
                }
                properties.c_Y6W = data;
                SetPropertyFlag(properties);

            }
            else
            {
                SetPropertyFlag(properties);
            }
        }
        private void SetPropertyFlag(DocumentPropertiesRecord properties)
        {
            byte flags = properties.c_Y6W[98];
            // ReplaceBits is applied to byte 98 with the values 128, 7 and 1.
            flags = (byte)BinaryRecord.ReplaceBits(flags, 128, 7, 1);
            properties.c_Y6W[98] = flags;
        }
        #region Processing Comment methods

        /// <summary>
        /// The commented content is written in place and measured by c_L2W before and after. With a
        /// CommentedBody, the owner paragraph's format and a paragraph mark are written before the
        /// start is taken, then the body's items follow. Otherwise the CommentedItems are written
        /// as items of the owner paragraph. Positions 120 and 135 give c_H7W of 15, and c_J7W is
        /// always 0.
        /// </summary>
        private void ProcessInlineComment(Word.Comment comment)
        {
            int start = 0;
            if (comment.CommentedBody != null)
            {
                //Format paragraph
                ApplyParagraphFormat(comment.OwnerParagraph);
                Writer.c_EVW(ReaderElementType.B);
                start = (Writer as DocFileWriter).c_L2W();
                ProcessBodyItems(comment.CommentedBody.BodyItems, false);
            }
            else if (comment.CommentedItems.Count > 0)
            {
                start = (Writer as DocFileWriter).c_L2W();
                foreach (Word.ParagraphItem item in comment.CommentedItems)
                {
                    ProcessParagraphItem(item, comment.OwnerParagraph);
                }
            }
            int end = (Writer as DocFileWriter).c_L2W();
            comment.Format.c_H7W = end - start;
            comment.Format.c_J7W = 0;
        }
        /// <summary>
        /// Uses the range recorded by the comment marks whose c_N2W equals the format's c_K7W, so
        /// those marks must already have been written. An entry whose end is still 0 leaves the
        /// format untouched. Otherwise c_H7W is end minus start, and c_J7W flags an empty range:
        /// start 40 and end 40 give length 0 and flag 1, while 40 and 52 give 12 and 0.
        /// </summary>
        private void ProcessRangeComment(Word.Comment comment)
        {
            if (CommentRanges.ContainsKey(comment.Format.c_K7W))
            {
                System.Collections.DictionaryEntry range = CommentRanges[comment.Format.c_K7W];
                int start = (int)range.Key;
                int end = (int)range.Value;
                if (end != 0)
                {
                    comment.Format.c_H7W = end - start;
                    if (comment.Format.c_H7W == 0)
                    {
                        comment.Format.c_J7W = 1;
                    }
                    else
                    {
                        comment.Format.c_J7W = 0;
                    }
                }
            }
        }
        #endregion
        #region Destroy Objects
        internal void c_ZNB()
        {
            // Drops the document and every collection so they can be garbage collected. Initialize
            // does not recreate styleIndexes, listStyleCache, pendingBookmarkEnds or fieldStack,
            // so a later c_FOB on this instance would find them null.
            document = null;
            if (mainTextBoxes != null)
                mainTextBoxes = null;
            if (headerTextBoxes != null)
                headerTextBoxes = null;
            if (comments != null)
                comments = null;
            if (footnotes != null)
                footnotes = null;
            if (endnotes != null)
                endnotes = null;
            if (styleIndexes != null)
            {
                styleIndexes.Clear();
                styleIndexes = null;
            }
            if (listStyleCache != null)
            {
                listStyleCache.Clear();
                listStyleCache = null;
            }
            if (pendingBookmarkEnds != null)
            {
                pendingBookmarkEnds.Clear();
                pendingBookmarkEnds = null;
            }
            if (fieldStack != null)
            {
                fieldStack.Clear();
                fieldStack = null;
            }
            if (commentRanges != null)
            {
                commentRanges.Clear();
                commentRanges = null;
            }
            if (pictureBullets != null)
            {
                pictureBullets.Clear();
                pictureBullets = null;
            }
        }
        #endregion
        #region Public Function(Update or Copy object Attribute)
        private void ApplyCharacterStyle(string styleName, bool isParagraphMark)
        {
            // Sets the style index on the paragraph mark's properties (c_Y2W) or on the run's
            // (c_G4A). Only names recorded in styleIndexes by ProcessStyles are applied. A null or
            // unknown name leaves the current index in place.
            if (styleName != null && styleIndexes.ContainsKey(styleName))
            {
                c_G4A properties = null;
                if (isParagraphMark)
                {
                    properties = Writer.c_Y2W;
                }
                else
                {
                    properties = Writer.c_G4A;
                }
                properties.c_P7W = (ushort)styleIndexes[styleName];
            }
        }
        private string GetFieldName(Word.WordField field)
        {
            // Only merge fields have a name: FieldName, or Prefix:FieldName when a prefix is set,
            // so prefix P and name City give P:City. Other fields return an empty string.
            string name = string.Empty;
            if (field is Word.MergeField)
            {
                Word.MergeField mergeField = field as Word.MergeField;
                if (mergeField.FieldName != null)
                {
                    name = mergeField.FieldName;
                }
                if (mergeField.Prefix != null && mergeField.Prefix != "")
                    name = mergeField.Prefix + ":" + mergeField.FieldName;
            }
            return name;
        }
        private string GetFieldResult(Word.WordField field, string fieldName)
        {
            // Merge fields use their text, or their name in guillemets when the text is empty.
            // LINK and EMBED fields return an empty string, and every other field returns its
            // Text.
            string result = string.Empty;
            if (field is Word.MergeField)
            {
                char open = '«';
                char close = '»';
                result = (field.Text == string.Empty) ? open + fieldName + close : field.Text;
            }
            else if (field.FieldType != FieldType.FieldLink
                && field.FieldType != FieldType.FieldEmbed)
            {
                result = field.Text;
            }
            return result;
        }
        private string BuildFieldCode(Word.WordField field, string fieldName, string result, string switches)
        {
            // Starts from the code word with a space on each side, or from nothing for an
            // expression field, then appends parts separated by single spaces. A hyperlink with
            // switches and a HyperlinkBookmark gets value, switches and bookmark in that order.
            // With switches but no bookmark, the value comes after the switches. Example: code
            // word C, merge name City, FieldValue City and switch S give " C  City S", with the
            // value dropped because it equals the name.
            string code = " " + FieldCodes.GetCodeWord(field.FieldType) + " ";
            if (field.FieldType == Word.FieldType.FieldExpression)
            {
                code = "";
            }
            if (field.FieldType == Word.FieldType.FieldHyperlink)
            {
                if (switches.Length != 0)
                {
                    if (field.HyperlinkBookmark != null && field.HyperlinkBookmark != string.Empty)
                    {
                        code = code + " " + field.FieldValue;
                        code = code + " " + switches;
                        code = code + " " + field.HyperlinkBookmark;
                    }
                    else
                    {
                        code = code + " " + switches;
                    }
                }
            }
            if (fieldName.Length != 0)
            {
                code = code + " " + fieldName;
            }
            // The field value is added only when it differs from the merge name and a hyperlink
            // with switches and a target frame has not written it already, so it is not repeated.
            if (field.FieldValue != null && field.FieldValue.Length != 0 && fieldName != field.FieldValue
                && !(field.FieldType == Word.FieldType.FieldHyperlink && switches.Length != 0 && !string.IsNullOrEmpty(field.HyperlinkBookmark)))
            {
                code = code + " " + field.FieldValue;
            }
            if (field.FieldType != Word.FieldType.FieldHyperlink && switches.Length != 0)
            {
                code = code + " " + switches;
            }
            if (code == null)
            {
                code = " ";
            }
            return code;
        }
        private void InsertBreakAfter(Word.Paragraph paragraph, Word.BreakType breakType)
        {
            // When the next sibling is a paragraph, its format is applied to c_H5A first, keyed to
            // the current paragraph. Element D or E is then written to the main writer, and other
            // break types write nothing.
            Word.Paragraph next = paragraph.NextSibling as Word.Paragraph;
            if (next != null)
            {
                c_ZZA.c_QTW(Writer.c_H5A, next.ParagraphFormat, paragraph);
            }
            if (breakType == Word.BreakType.PageBreak)
            {
                documentWriter.c_EVW(ReaderElementType.D);
            }
            else if (breakType == Word.BreakType.ColumnBreak)
            {
                documentWriter.c_EVW(ReaderElementType.E);
            }
        }
        private void ApplyListFormat(Word.ListFormat listFormat, c_PBB writer)
        {
            // NoList paragraphs may clear or suppress numbering through ApplyNoList. List
            // paragraphs get numbering only when CustomStyleName is non-empty, and otherwise leave
            // c_H5A's list state unchanged.
            ListType listType = listFormat.ListType;
            if (listType == ListType.NoList)
            {
                ApplyNoList(listFormat, writer);
                return;
            }
            else if (listFormat.CustomStyleName != string.Empty)
            {
                ApplyList(listFormat, writer);
            }
        }

        private void ApplyNoList(Word.ListFormat listFormat, c_PBB writer)
        {
            // c_W7W is checked before c_Y7W. The first removes numbering, the second sets explicit
            // no-list numbering, and with neither set nothing changes.
            if (listFormat.c_W7W)
            {
                writer.c_H5A.RemoveListNumbering();
                return;
            }
            else if (listFormat.c_Y7W)
            {
                writer.c_H5A.SetNoListNumbering();
                return;
            }
        }

        private void ApplyList(Word.ListFormat listFormat, c_PBB writer)
        {
            // A list with c_B8W set only has numbering removed. A name different from the last
            // one, or RestartNumbering, continues an already registered list unless a restart is
            // asked for, and builds a new list otherwise. The same name as the last continues it.
            // Paragraphs in lists A, A, B, A therefore continue A, build B, then continue A again,
            // since CreateList registered A.
            bool isSpecialList = listFormat.CurrentListStyle.c_B8W;
            if (isSpecialList)
            {
                writer.c_H5A.RemoveListNumbering();
                return;
            }

            if (lastListStyleName != listFormat.CustomStyleName || listFormat.RestartNumbering) // restart even at same level
            {
                string listStyleName = listFormat.CurrentListStyle.Name;
                // HasListId checks the static registry of list ids filled by CreateList. Because it is
                // static, it is cleared in the constructor and in ResetLists so runs do not see
                // each other's lists.
                if (!listFormat.RestartNumbering && DocListStyles.c_XBG.HasListId(listStyleName))
                {
                    ContinueList(writer, listFormat);
                }
                else
                {
                    RestartList(writer, listFormat, isSpecialList);
                }
            }
            else    // same as last list
            {
                ContinueList(writer, listFormat);
                lastListStyleName = listFormat.CustomStyleName;
            }
        }

        private void ContinueList(c_PBB writer, Word.ListFormat listFormat)
        {
            // Requires an entry in listStyleCache under CustomStyleName, put there by RestartList
            // or ApplyStyleList. The Dictionary indexer throws KeyNotFoundException when there is
            // none.
            ListDefinitionRecord list = listStyleCache[listFormat.CustomStyleName];
            writer.ListTableBuilder.ContinueList(list, listFormat, writer.c_MTW);
            lastListStyleName = listFormat.CustomStyleName;
        }

        private void RestartList(c_PBB writer, Word.ListFormat listFormat, bool isSpecialList)
        {
            // Builds a fresh ListDefinitionRecord with a new id from the list style named by
            // CustomStyleName, replaces any cached record, and registers it through c_O8W with the
            // restart flag. RestartNumbering is then cleared on the format, so the next paragraph
            // of the list continues instead of restarting again. A name not found in
            // document.ListStyles writes no list at all.
            Word.ListStyle listStyle = document.ListStyles.FindByName(listFormat.CustomStyleName);
            if (listStyle != null)
            {
                ListDefinitionRecord list = CreateList(listStyle, writer.c_MTW, listFormat);
                if (!listStyleCache.ContainsKey(listFormat.CustomStyleName))
                {
                    listStyleCache.Add(listFormat.CustomStyleName, list);
                }
                else
                {
                    listStyleCache[listFormat.CustomStyleName] = list;
                }
                if (isSpecialList)
                {
                    int listIndex = 0;
                    short listId = writer.ListTableBuilder.c_M8W[listFormat.CustomStyleName];
                    listIndex = writer.ListTableBuilder.c_M8W[listFormat.CustomStyleName];
                    UpdateStyleListId(listIndex, writer);
                }
                writer.ListTableBuilder.c_O8W(list, listFormat, writer.c_MTW, true);
                lastListStyleName = listFormat.CustomStyleName;
                listFormat.RestartNumbering = false;
            }
        }

        private void UpdateStyleListId(int listId, c_PBB writer)
        {
            // The paragraph style's list override is changed to listId only when the style already
            // has one (not -1) and it differs. A style without an override keeps -1.
            int styleIndex = writer.c_DUW;
            StyleSheetStyle paragraphStyle = writer.c_MTW.c_F4W(styleIndex);
            short currentListId = -1;
            currentListId = paragraphStyle.c_H5A.ListOverrideIndex;
            if (currentListId != listId && currentListId != -1)
            {
                paragraphStyle.c_H5A.ListOverrideIndex = (short)listId;
            }
        }

        private ListDefinitionRecord CreateList(Word.ListStyle listStyle, StyleSheet styleTable, Word.ListFormat listFormat)
        {
            // Each call uses one id from nextListId and records the id with the style name in the
            // static registry. With the counter at N, the next two lists get N and N+1.
            ListDefinitionRecord list = new ListDefinitionRecord(nextListId, listStyle.c_U8W, listStyle.c_V8W);
            DocListStyles.c_XBG.c_TSW.Add(nextListId, listStyle.Name);
            c_D0A.c_QTW(listStyle, list, styleTable);
            nextListId++;
            return list;
        }

        //Process paragraph style after appending the list style
        void ApplyStyleList(c_PBB writer, Word.ParagraphStyle paragraphStyle)
        {
            // Styles without a list are skipped. A list already registered by name reuses the id
            // from ListTableBuilder.c_M8W. Otherwise a list is created, cached and added with
            // c_O8W, and the returned index is used. Either way the value is stored in sprm 17931
            // of the style's paragraph format, and the sprm is added first when absent.
            if (paragraphStyle.ListFormat.ListType == Word.ListType.NoList || paragraphStyle.ListFormat.CurrentListStyle == null)
            {
                return;
            }
            string listStyleName = paragraphStyle.ListFormat.CurrentListStyle.Name;
            if (DocListStyles.c_XBG.HasListId(listStyleName))
            {
                int existingIndex = 0;
                short listId = writer.ListTableBuilder.c_M8W[listStyleName];
                existingIndex = writer.ListTableBuilder.c_M8W[listStyleName];
                if (paragraphStyle.ParagraphFormat.PropertySprms[17931] == null)
                    paragraphStyle.ParagraphFormat.PropertySprms.c_JEC(new c_Y5A(17931));
                paragraphStyle.ParagraphFormat.PropertySprms[17931].ShortValue = listId;
                return;
            }
            Word.ListStyle listStyle = paragraphStyle.ListFormat.CurrentListStyle;
            Word.ListFormat listFormat = paragraphStyle.ListFormat;
            ListDefinitionRecord list = CreateList(listStyle, writer.c_MTW, listFormat);
            listStyleCache.Add(listFormat.CustomStyleName, list);
            int listIndex = writer.ListTableBuilder.c_O8W(list, listFormat, writer.c_MTW, false);
            if (paragraphStyle.ParagraphFormat.PropertySprms[17931] == null)
                paragraphStyle.ParagraphFormat.PropertySprms.c_JEC(new c_Y5A(17931));
            paragraphStyle.ParagraphFormat.PropertySprms[17931].ShortValue = (short)listIndex;
        }

        void ResetLists()
        {
            // List style name must be cleared first
            lastListStyleName = null;

            // With lastListStyleName null, the first ApplyList of a run sees a new name. Clearing
            // the static registry and the cache leaves no list from an earlier run to continue.
            DocListStyles.c_XBG.c_TSW.Clear();
            if (listStyleCache != null && listStyleCache.Count > 0)
            {
                listStyleCache.Clear();
            }
        }
        #endregion

    }//Class End
}//NameSpace End
