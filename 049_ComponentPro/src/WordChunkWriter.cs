/*
 * Builds a document-model tree of paragraphs, tables, fields, bookmarks, shapes and pictures from
 * the chunks a Word97ReaderBase reader produces. ConvertBody advances the reader with c_W9W until
 * IsEndOfBody. For each chunk, PrepareChunk first matches the writer's table nesting to the depth
 * the reader reports, opening or closing tables through tableStack and bodyStack. ProcessChunk
 * then switches on c_EBX to append content or to end paragraphs, cells, rows and fields. The
 * chunks share mutable state: currentBody, the lazily created currentItem paragraph, currentTable,
 * the cellEnded and rowEnded flags that the next chunk consumes, fieldStack, and deferred
 * bookmarks. Initialize must run before ConvertBody, and subclasses must supply IsEndOfBody and
 * AppendTextFrame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

internal class WordChunkWriter
{
    /// <summary>
    /// Target document, set by Initialize. It is used to construct tables, fields, shapes and
    /// pictures, and to look up styles and shapes by id.
    /// </summary>
    protected ComponentPro.Word.WordDocument document;
    /// <summary>
    /// Body that new paragraphs go into. This is the body passed to ConvertBody, or the current
    /// table cell while inside a table.
    /// </summary>
    protected ComponentPro.Word.Body currentBody;
    /// <summary>
    /// Created lazily by Pictures. It holds pictures loaded for hidden form-field shapes, which are
    /// not placed in any paragraph.
    /// </summary>
    protected List<ComponentPro.Word.Picture> pictures;
    /// <summary>
    /// Paragraph being filled. Null means the next CurrentParagraph access adds a fresh paragraph
    /// to currentBody, so paragraph, cell and row ends and table level changes reset it to null.
    /// </summary>
    protected ComponentPro.Word.BodyItem currentItem;
    /// <summary>
    /// Set by EndCell. On the next chunk, UpdateTableLevel opens a new cell in the current row,
    /// unless that chunk is K, and then clears the flag.
    /// </summary>
    private bool cellEnded = false;
    /// <summary>
    /// Set by EndRow. On the next chunk a new row is started, unless the depth is getting
    /// shallower; clearing the flag also drops currentItem.
    /// </summary>
    private bool rowEnded = false;
    /// <summary>
    /// Innermost table under construction; its enclosing tables wait on tableStack.
    /// </summary>
    private ComponentPro.Word.Table currentTable;
    private ComponentPro.Word.WordField currentField;
    /// <summary>
    /// Enclosing tables of currentTable, outermost at the bottom. While inside a table, the nesting
    /// depth is tableStack.Count + 1.
    /// </summary>
    Stack<ComponentPro.Word.Table> tableStack = new Stack<ComponentPro.Word.Table>();
    /// <summary>
    /// Holds the body that lies outside all tables. It is pushed when depth leaves 0 and popped
    /// when it returns to 0; a non-zero count is what marks the writer as inside a table.
    /// </summary>
    protected Stack<ComponentPro.Word.Body> bodyStack = new Stack<ComponentPro.Word.Body>();
    /// <summary>
    /// Snapshot comparing the writer's current nesting depth with the depth the reader reports for
    /// the coming chunk.
    /// </summary>
    internal struct TableLevelInfo
    {
        /// <summary>
        /// When c_FGX is false the target depth is 0, so any open tables will be closed. Example:
        /// current 1, c_FGX true, TableDepth 2 gives Change Deeper.
        /// </summary>
        public TableLevelInfo(Word97ReaderBase reader, int level)
        {
            InTable = reader.c_FGX;
            CurrentLevel = level;
            TargetLevel = InTable ? reader.c_H5A.TableDepth : 0;
            if (TargetLevel > CurrentLevel)
                Change = LevelChange.Deeper;
            else if (TargetLevel < CurrentLevel)
                Change = LevelChange.Shallower;
            else
                Change = LevelChange.Same;

        }
        internal bool InTable;
        internal int TargetLevel;
        internal int CurrentLevel;
        internal LevelChange Change;
    }
    /// <summary>
    /// Pairs a current table with the one before it. Promote shifts current into previous and
    /// leaves current empty.
    /// </summary>
    internal struct TablePair
    {
        internal TablePair(ComponentPro.Word.Table table)
        {
            PreviousTable = null;
            CurrentTable = table;
        }
        internal void Clear()
        {
            PreviousTable = null;
            CurrentTable = null;
        }
        internal void Promote()
        {
            PreviousTable = CurrentTable;
            CurrentTable = null;
        }
        /// <summary>
        /// Replaces CurrentTable with a new one-row, one-cell table whose borders are turned off.
        /// The old CurrentTable is kept only if Promote ran first.
        /// </summary>
        internal void CreateTable(ComponentPro.Word.WordDocument document)
        {
            CurrentTable = new ComponentPro.Word.Table(document);
            CurrentTable.ResetCells(1, 1);
            CurrentTable.TableFormat.Borders.BorderLineStyle = ComponentPro.Word.BorderStyle.None;

        }
        internal ComponentPro.Word.Table PreviousTable;
        internal ComponentPro.Word.Table CurrentTable;
    }
    /// <summary>
    /// Direction the table nesting depth must move before the coming chunk is written.
    /// </summary>
    internal enum LevelChange
    {
        Same,
        Deeper,
        Shallower,
    }
    /// <summary>
    /// c_EBX of the last chunk ProcessChunk handled. PrepareChunk uses it to decide whether to
    /// raise TableDepth, and EndCell and EndRow use it to pick formatting and cell removal.
    /// </summary>
    private ReaderElementType previousChunkType;
    /// <summary>
    /// While true, AppendText and AppendFieldSeparator do nothing, and the next EndField clears the
    /// flag instead of closing a field.
    /// </summary>
    private bool skipField = false;
    /// <summary>
    /// Innermost open field, or null when fieldStack is empty. Reading it also overwrites
    /// currentField with that value.
    /// </summary>
    protected WordField ActiveField
    {
        get
        {
            if (fieldStack.Count > 0)
                currentField = fieldStack.Peek();
            else
                currentField = null;

            return currentField;
        }
    }
    /// <summary>
    /// Open fields, innermost on top. BeginField, ReadMergeField, InsertLinkField and
    /// InsertTableOfContents push onto it; EndField and ReadMergeField pop.
    /// </summary>
    private Stack<WordField> fieldStack = new Stack<WordField>();
    /// <summary>
    /// Bookmark that ProcessBookmark defers. It is written by the next PrepareChunk, after table
    /// levels are updated, or by FinishBody, so it lands after the paragraph or cell end that
    /// carried it.
    /// </summary>
    private BookmarkInfo pendingBookmark;
    private bool pendingBookmarkIsStart = false;
    /// <summary>
    /// When true, ConvertBody calls FinishBody after its loop. Initialize sets it.
    /// </summary>
    protected bool finishAtEnd = false;
    public WordChunkWriter()
    {
    }
    internal static ComponentPro.Word.UnitsConvertor Units
    {
        get
        {
            return ComponentPro.Word.UnitsConvertor.Instance;
        }
    }
    /// <summary>
    /// Creates the list on first access, so callers never see null.
    /// </summary>
    internal List<ComponentPro.Word.Picture> Pictures
    {
        get
        {
            if (pictures == null)
                pictures = new List<ComponentPro.Word.Picture>();
            return pictures;
        }
    }
    /// <summary>
    /// Adds a paragraph to currentBody on first use after currentItem was reset. If currentItem
    /// holds something other than a Paragraph, the "as" cast yields null.
    /// </summary>
    protected ComponentPro.Word.Paragraph CurrentParagraph
    {
        get
        {
            if (currentItem == null)
                currentItem = currentBody.AddParagraph();
            return currentItem as ComponentPro.Word.Paragraph;
        }
    }
    // Methods
    internal void Initialize(ComponentPro.Word.WordDocument document)
    {
        // Clears currentBody so that ConvertBody supplies the body; must run before ConvertBody.
        this.document = document;
        currentBody = null;
        finishAtEnd = true;
    }
    /// <summary>
    /// The loop condition calls c_W9W, so each pass advances the reader once before IsEndOfBody
    /// tests the new chunk. The chunk that ends the body is never passed to ProcessChunk.
    /// FinishBody then closes any tables still open.
    /// </summary>
    protected void ConvertBody(Word97ReaderBase reader, ComponentPro.Word.Body body)
    {
        currentBody = body;
        currentItem = null;
        while (!IsEndOfBody(reader, reader.c_W9W()))
        {
            PrepareChunk(reader);
            ProcessChunk(reader);
        }
        if (finishAtEnd)
        {
            FinishBody(reader);
        }
    }
    /// <summary>
    /// Subclasses must override this; the base version throws.
    /// </summary>
    protected virtual bool IsEndOfBody(Word97ReaderBase reader, ReaderElementType chunkType)
    {
        throw new Exception("The method or operation is not implemented.");
    }
    /// <summary>
    /// Level is 0 outside tables, otherwise tableStack.Count + 1; with one table open and an empty
    /// tableStack it is 1. Raising TableDepth to the current level keeps a lower reported depth
    /// from closing tables, except right after a K chunk.
    /// </summary>
    protected virtual void PrepareChunk(Word97ReaderBase reader)
    {
        int level = bodyStack.Count == 0 ? 0 : tableStack.Count + 1;
        if (previousChunkType != ReaderElementType.K &&  level > reader.c_H5A.TableDepth)
            reader.c_H5A.TableDepth = level;

        TableLevelInfo levelInfo = new TableLevelInfo(reader, level);
        // BeforeTableLevelChange runs first, then UpdateTableLevel. The pending bookmark is
        // written last, so it goes into the paragraph of whatever cell, row or body the level
        // change selected.
        BeforeTableLevelChange(reader, ref levelInfo);
        UpdateTableLevel(reader, ref levelInfo);
        AppendPendingBookmark();
    }
    /// <summary>
    /// Dispatches one chunk on c_EBX. It can also be re-entered from BeginField and
    /// ProcessFieldByType for the chunk that stopped the field-code read.
    /// </summary>
    private void ProcessChunk(Word97ReaderBase reader)
    {
        // A bookmark that a paragraph-end chunk stored in c_HBX is written before this chunk's
        // content, into the next paragraph.
        FlushPendingBookmark(reader);
        switch (reader.c_EBX)
        {
            // When the reader is a c_LBB with c_HAX or c_JAX set, the text goes to
            // AppendTextFrame; otherwise AppendText handles it.
            case ReaderElementType.A:
                {
                    if (reader is c_LBB)
                    {
                        var sym = reader as c_LBB;
                        if (sym.c_HAX || sym.c_JAX)
                        {
                            AppendTextFrame(reader);
                            break;
                        }
                    }

                    AppendText(reader);
                    break;
                }
            case ReaderElementType.B:
                {
                    EndParagraph(reader);
                    break;
                }
            // D, E and S chunks become page, column and line breaks respectively.
            case ReaderElementType.D:
                {
                    AppendBreak(reader, ComponentPro.Word.BreakType.PageBreak);
                    break;
                }
            case ReaderElementType.E:
                {
                    AppendBreak(reader, ComponentPro.Word.BreakType.ColumnBreak);
                    break;
                }
            case ReaderElementType.S:
                {
                    AppendBreak(reader, ComponentPro.Word.BreakType.LineBreak);
                    break;
                }
            case ReaderElementType.F:
                {
                    ProcessSpecialChunk(reader);
                    break;
                }
            case ReaderElementType.G:
                {
                    ProcessFormFieldChunk(reader);
                    break;
                }
            case ReaderElementType.H:
                {
                    ProcessShapeChunk(reader);
                    break;
                }
            // J and K both end a row; EndTableRow just forwards to EndRow.
            case ReaderElementType.J:
                {
                    EndTableRow(reader);
                    break;
                }
            case ReaderElementType.K:
                {
                    EndRow(reader);
                    break;
                }
            case ReaderElementType.M:
                {
                    EndCell(reader);
                    break;
                }
            // Footnote and endnote readers append the text through AppendPlainText, which skips
            // the form-field and skipField checks. c_LBB readers send it to AppendTextFrame, and
            // any other reader ignores the chunk.
            case ReaderElementType.L:
                {
                    if (reader is FootnoteStoryReader || reader is EndnoteStoryReader)
                    {
                        AppendPlainText(reader);
                    }
                    else if (reader is c_LBB)
                    {
                            AppendTextFrame(reader);
                    }
                    break;
                }
            case ReaderElementType.N:
                {
                    // Writes the reader's bookmark before the field begins, so it precedes the
                    // field in the paragraph.
                    if (reader.c_UAX != null)
                    {
                        AppendBookmark(reader.c_UAX, reader.c_WAX);
                    }
                    BeginField(reader);
                    break;
                }
            case ReaderElementType.O:
                {
                    AppendFieldSeparator(reader);
                    break;
                }
            case ReaderElementType.P:
                {
                    EndField(reader);
                    break;
                }
            case ReaderElementType.Q:
                {
                    ProcessIgnoredChunk(reader);
                    break;
                }
            case ReaderElementType.R:
                {
                    ProcessCustomChunk(reader);
                    break;
                }
            // Same text-frame check as for A chunks; otherwise the symbol is appended.
            case ReaderElementType.T:
                {
                    if (reader is c_LBB)
                    {
                        var sym = reader as c_LBB;
                        if (sym.c_HAX || sym.c_JAX)
                        {
                            AppendTextFrame(reader);
                            break;
                        }
                    }
                    AppendSymbolChunk(reader);
                    break;
                }
            case ReaderElementType.U:
                {
                    AppendPageNumber(reader);
                    break;
                }
            default:
                {
                    // Any chunk type not listed above, C included, throws here.
                    throw new InvalidOperationException("Unsupported WordChunkType occured");
                }
        }

        // The hook receives null when this chunk ended the paragraph and reset currentItem.
        OnParagraphChunkProcessed(reader, currentItem as ComponentPro.Word.Paragraph);
        // Bookmarks are handled after the chunk's content is written, then the chunk type is
        // recorded for the next PrepareChunk, EndCell and EndRow.
        ProcessBookmark(reader);
        previousChunkType = reader.c_EBX;
    }
    /// <summary>
    /// c_HBX is filled only by ProcessBookmark for B chunks. IsTableCreated carries that bookmark's
    /// start-or-end flag, copied from c_WAX.
    /// </summary>
    private void FlushPendingBookmark(Word97ReaderBase reader)
    {
        if (reader.c_HBX != null)
        {
            AppendBookmark(reader.c_HBX, reader.IsTableCreated);
            reader.c_HBX = null;
        }
    }
    /// <summary>
    /// Appends the chunk text with its character format, without the form-field or skipField checks
    /// AppendText makes.
    /// </summary>
    private void AppendPlainText(Word97ReaderBase reader)
    {
        ComponentPro.Word.TextRange textRange = CurrentParagraph.AppendText(reader.c_KBX);
        ApplyCharacterFormat(reader, textRange.CharacterFormat);
    }
    private void BeforeTableLevelChange(Word97ReaderBase reader, ref TableLevelInfo levelInfo)
    {
    }
    /// <summary>
    /// First consumes the cell or row end left by the previous chunk, then opens or closes tables,
    /// then clears both flags. A new row is skipped when the depth is shrinking, so the table being
    /// closed gets no extra row.
    /// </summary>
    private void UpdateTableLevel(c_MBB reader, ref TableLevelInfo levelInfo)
    {
        if (levelInfo.InTable)
        {
            // A K chunk right after a cell end closes the row itself, so no new cell is opened for
            // it.
            if (cellEnded && reader.c_EBX != ReaderElementType.K)
            {
                StartNewCell(ref levelInfo);
            }
            else if (rowEnded)
            {
                if (levelInfo.Change != LevelChange.Shallower)
                    StartNewRow();
            }
        }
        switch (levelInfo.Change)
        {
            case LevelChange.Deeper:
                {
                    // Leaving the outermost body: remember it so CloseTables can return to it at
                    // level 0.
                    if (levelInfo.CurrentLevel == 0)
                    {
                        bodyStack.Push(currentBody);
                    }
                    OpenTables(levelInfo.TargetLevel, reader.c_EBX);
                    break;
                }
            case LevelChange.Shallower:
                {
                    CloseTables(levelInfo.TargetLevel, reader.c_EBX);
                    break;
                }
            default:
                {
                    break;
                }
        }
        if (cellEnded)
        {
            cellEnded = false;
        }
        if (rowEnded)
        {
            currentItem = null;
            rowEnded = false;
        }
    }
    /// <summary>
    /// Pops tables until tableStack.Count equals level, each time adding the inner table to its
    /// parent's last cell. Example: depth 3, target 1. The loop pops once, putting table 3 into
    /// table 2. The else branch then pops table 1, makes its last cell the body and adds table 2
    /// there, leaving depth 0 + 1 = 1.
    /// </summary>
    private void CloseTables(int level, ReaderElementType chunkType)
    {
        while (tableStack.Count > level)
        {
            ComponentPro.Word.Table parentTable = tableStack.Pop();
            parentTable.LastCell.c_FTD.Add(currentTable);
            currentTable = parentTable;
        }
        // At level 0 the outermost table joins the saved outer body, and the writer leaves table
        // mode.
        if (level == 0)
        {
            currentBody = bodyStack.Pop();
            currentBody.c_FTD.Add(currentTable);
            currentItem = null;
            currentTable = null;
        }
        else
        {
            ComponentPro.Word.Table nestedTable = currentTable;
            currentTable = tableStack.Pop();
            currentBody = currentTable.LastCell;
            currentBody.c_FTD.Add(nestedTable);
            currentItem = null;
        }
    }
    /// <summary>
    /// Always creates at least one table. It pushes any existing currentTable and repeats until
    /// tableStack.Count reaches level - 1. Example: from depth 0 to 2, T1 is created, then pushed
    /// when T2 is created, giving depth 1 + 1 = 2. New inner tables are attached to their parents
    /// only when CloseTables runs.
    /// </summary>
    private void OpenTables(int level, ReaderElementType chunkType)
    {
        do
        {
            if (currentTable != null)
            {
                tableStack.Push(currentTable);
            }
            currentTable = new ComponentPro.Word.Table(document);
            StartNewRow();
        }
        while (tableStack.Count < (level - 1));
    }
    /// <summary>
    /// Adds a row with one cell and makes that cell the body for the following paragraphs.
    /// </summary>
    private void StartNewRow()
    {
        currentBody = currentTable.AddRow(false, false).AddCell(false);
    }
    /// <summary>
    /// Adds a cell to the last row of currentTable and writes into it from now on.
    /// </summary>
    private void StartNewCell(ref TableLevelInfo levelInfo)
    {
        currentBody = currentTable.LastRow.AddCell();
    }
    /// <summary>
    /// Reconciles levels one last time with the reader's final state; if the reader is no longer in
    /// a table, this closes every table. Text box stories, or a final C chunk, call c_SBX and drop
    /// the pending bookmark; otherwise the bookmark is written.
    /// </summary>
    protected virtual void FinishBody(Word97ReaderBase reader)
    {
        int level = (bodyStack.Count == 0) ? 0 : (tableStack.Count + 1);
        TableLevelInfo levelInfo = new TableLevelInfo(reader, level);
        UpdateTableLevel(reader, ref levelInfo);
        if ((reader is TextBoxStoryReader) || (reader.c_EBX == ReaderElementType.C))
        {
            reader.c_SBX();

            pendingBookmark = null;
        }
        else
        {
            AppendPendingBookmark();

        }
    }
    /// <summary>
    /// Writes a deferred bookmark once and clears it, so it cannot be written twice.
    /// </summary>
    private void AppendPendingBookmark()
    {
        if (pendingBookmark != null)
        {
            AppendBookmark(pendingBookmark, pendingBookmarkIsStart);
            pendingBookmark = null;
        }
    }
    /// <summary>
    /// Bookmarks named "_PictureBullets" are left on the reader untouched. N chunks are skipped
    /// here because ProcessChunk already wrote their bookmark before the field.
    /// </summary>
    private void ProcessBookmark(Word97ReaderBase reader)
    {
        if ((reader.c_UAX != null) && reader.c_UAX.c_OZ != "_PictureBullets")
        {
            bool bulletStart = reader.c_UAX.HasColumns;
            // && binds tighter than ||, so M and K chunks enter regardless of
            // IsBookmarkOnParagraphMark. B chunks enter only when the bookmark sits on the
            // paragraph mark.
            if ((reader.c_EBX == ReaderElementType.B) && IsBookmarkOnParagraphMark(reader) ||
                    ((reader.c_EBX == ReaderElementType.M) || (reader.c_EBX == ReaderElementType.K)))
            {
                if (((reader is TextBoxStoryReader) && reader.c_EBX == ReaderElementType.B) || (reader.c_UAX.HasColumns && !reader.c_WAX && (reader.c_UAX.c_UPW > reader.c_WBX)))
                {

                    reader.c_SBX();
                }
                else
                {
                    // A column bookmark end arriving at a cell or row end goes straight into the
                    // cell at LastColumn, not into the deferred slot.
                    if (reader.c_UAX.HasColumns && !reader.c_WAX)
                        {
                            if (reader.c_EBX == ReaderElementType.M || reader.c_EBX == ReaderElementType.K)
                            {
                                ComponentPro.Word.TableRow lastRow = currentTable.LastRow;
                                ComponentPro.Word.TableCell cell = null;
                                // Clamps to the row's last cell. Example: LastColumn 3 in a row of
                                // 2 cells uses index 1.
                                if (lastRow.Cells.Count > reader.c_UAX.LastColumn)
                                    cell = lastRow.Cells[reader.c_UAX.LastColumn];
                                else
                                    cell = lastRow.Cells[lastRow.Cells.Count-1];
                                ComponentPro.Word.Paragraph paragraph = cell.LastParagraph == null ? cell.AddParagraph() : cell.LastParagraph;
                                ComponentPro.Word.BookmarkEnd bookmarkEnd = paragraph.AppendBookmarkEnd(reader.c_UAX.c_OZ);
                                bookmarkEnd.c_TVW = bulletStart;
                                reader.c_UAX = null;
                                // Returns early, so it clears c_UAX itself.
                                return;
                            }
                        }
                        // Deferred until the next chunk's PrepareChunk, after the new cell or row
                        // exists.
                        pendingBookmark = reader.c_UAX;
                        pendingBookmarkIsStart = reader.c_WAX;
                    }
            }
            else if (reader.c_EBX != ReaderElementType.N)
            {
                // For content chunks the bookmark is written now. For a paragraph end it is parked
                // in c_HBX and flushed into the next paragraph by FlushPendingBookmark.
                if (reader.c_EBX != ReaderElementType.B)
                {
                    AppendBookmark(reader.c_UAX, reader.c_WAX);
                    reader.c_HBX = null;
                }
                else
                {
                    reader.c_HBX = reader.c_UAX;
                    reader.IsTableCreated = reader.c_WAX;
                }
            }
            reader.c_UAX = null;
        }
    }
    /// <summary>
    /// Only bookmark starts are checked. n is the stream position where this chunk's text begins,
    /// so c_DCX - n is the bookmark's offset inside the text. Example: c_BCX 110 and text "\r" give
    /// n 109; c_DCX 110 gives offset 1 and the prefix "\r", so the result is true.
    /// </summary>
    private bool IsBookmarkOnParagraphMark(Word97ReaderBase reader)
    {
        if (reader.c_WAX)
        {
            string txt = reader.c_KBX;
            int n = reader.c_BCX - txt.Length;
            string str = txt.Substring(0, reader.c_UAX.c_DCX - n);
            if (str == "\r")
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Goes into CurrentParagraph, creating one if none is open. A start carries FirstColumn,
    /// LastColumn and HasColumns; an end carries only HasColumns.
    /// </summary>
    private void AppendBookmark(BookmarkInfo bookmark, bool isStart)
    {
        if (isStart)
        {
            ComponentPro.Word.BookmarkStart bookmarkStart = CurrentParagraph.AppendBookmarkStart(bookmark.c_OZ);
            bookmarkStart.c_LRW = bookmark.FirstColumn;
            bookmarkStart.c_NRW = bookmark.LastColumn;
            bookmarkStart.c_TVW = bookmark.HasColumns;
        }
        else 
        { 
            ComponentPro.Word.BookmarkEnd bookmarkEnd = CurrentParagraph.AppendBookmarkEnd(bookmark.c_OZ);
            bookmarkEnd.c_TVW = bookmark.HasColumns;
        }
    }
    /// <summary>
    /// Null or empty chunk text adds nothing. Inside a text form field, the text goes into the
    /// field's TextRange instead of the paragraph.
    /// </summary>
    private void AppendText(Word97ReaderBase reader)
    {
        if (skipField)
        {
            return;
        }

        if (reader.c_KBX != null && reader.c_KBX.Length != 0)
        {
            if (ActiveField is ComponentPro.Word.TextFormField)
            {
                AppendTextToFormField(reader);
                return;
            }

            ComponentPro.Word.TextRange textRange = CurrentParagraph.AppendText(reader.c_KBX);
            ApplyCharacterFormat(reader, textRange.CharacterFormat);
        }
    }
    /// <summary>
    /// The first piece sets the field text and its character format and calls c_K4W(2133) on the
    /// format's property sprms. Later pieces are only concatenated, keeping the first piece's
    /// formatting.
    /// </summary>
    private void AppendTextToFormField(Word97ReaderBase reader)
    {
        ComponentPro.Word.TextFormField formField = ActiveField as ComponentPro.Word.TextFormField;

        if (formField.TextRange.Text == string.Empty)
        {
            formField.TextRange.Text = reader.c_KBX;
            ApplyCharacterFormat(reader, formField.TextRange.CharacterFormat);            

            formField.TextRange.CharacterFormat.PropertySprms.c_K4W(2133);
            return;
        }

        formField.TextRange.Text += reader.c_KBX;    
    }
    /// <summary>
    /// Inside a text form field, the paragraph mark becomes "\r" in the field text and the
    /// paragraph stays open. Otherwise the paragraph gets its list, break-mark, paragraph and style
    /// formatting, and currentItem is cleared so later content starts a new paragraph.
    /// </summary>
    private void EndParagraph(Word97ReaderBase reader)
    {
        if (AppendParagraphMarkToFormField())
        {
            return;
        }           

        ApplyListFormat(reader, CurrentParagraph.ListFormat);
        ApplyCharacterFormat(reader, CurrentParagraph.ParagraphBreakFormat);
        ApplyParagraphFormat(reader, CurrentParagraph);
        ApplyParagraphStyle(CurrentParagraph, reader);
        currentItem = null;
    }
    private bool AppendParagraphMarkToFormField()
    {
        bool appended = false;
        if (ActiveField is ComponentPro.Word.TextFormField)
        {
            ComponentPro.Word.TextRange textRange = (ActiveField as ComponentPro.Word.TextFormField).TextRange;
            textRange.Text = textRange.Text + '\r';
            appended = true;
        }
        return appended;
    }
    /// <summary>
    /// The symbol's font name is looked up in reader.c_MTW.c_QCX, indexed by c_H1W.
    /// </summary>
    private void AppendSymbolChunk(Word97ReaderBase reader)
    {
        SymbolCharacter symbolInfo = reader.c_G4A.c_VAL;

        ComponentPro.Word.Symbol symbol = CurrentParagraph.AppendSymbol(symbolInfo.c_XKO);
        symbol.c_G1W = symbolInfo.c_G1W;
        symbol.FontName = reader.c_MTW.c_QCX[(int)symbolInfo.c_H1W];

        ApplyCharacterFormat(reader, symbol.CharacterFormat);
    }
    private void AppendPageNumber(Word97ReaderBase reader)
    {
        // Appends a page-number field with an empty field code.
        CurrentParagraph.AppendField("", ComponentPro.Word.FieldType.FieldPage);
    }
    private void ProcessIgnoredChunk(Word97ReaderBase reader)
    {
    }
    /// <summary>
    /// When the last cell's c_FTD is empty, an empty paragraph is added and becomes currentItem.
    /// That paragraph, or one created by CurrentParagraph after a B, K or M chunk, then gets list
    /// and paragraph formatting.
    /// </summary>
    private void EndCell(Word97ReaderBase reader)
    {

        cellEnded = true;            
        ComponentPro.Word.TableCell cell = currentTable.LastCell;
        if (cell.c_FTD.Count == 0)
            currentItem = cell.AddParagraph();

        if (currentItem != null || previousChunkType == ReaderElementType.B || previousChunkType == ReaderElementType.K || previousChunkType == ReaderElementType.M)
        {
            ApplyListFormat(reader, CurrentParagraph.ListFormat);
            ApplyParagraphFormat(reader, CurrentParagraph);
        }

        //Setting Cell format with respect to CharPropset
        ApplyCharacterFormat(reader, cell.c_FLW);

        // Clearing currentItem makes the next content go into the cell that UpdateTableLevel
        // opens.
        currentItem = null;
    }
    private void EndRow(Word97ReaderBase reader)
    {
        rowEnded = true;


        // When something came between the last M chunk and this row end, the next chunk's
        // UpdateTableLevel opened an extra cell; removing the row's last cell drops it. Directly
        // after M, no extra cell was opened.
        if ((previousChunkType != ReaderElementType.M) && currentTable != null)
        {

            currentTable.LastRow.Cells.RemoveAt(currentTable.LastRow.Cells.Count - 1);

        }
        

        if (currentTable != null)
        {
            ApplyRowFormat(reader, currentTable);
            currentTable.LastRow.c_SCX = true;

        }
        else
        {
            // Outside any table, the row end becomes symbol 7 in the current paragraph. Its font
            // is BidiFontName when c_S3W(19038) holds, and c_VUN otherwise.
            ComponentPro.Word.Symbol symbol = CurrentParagraph.AppendSymbol(7);

            ApplyCharacterFormat(reader, symbol.CharacterFormat);
            symbol.FontName = reader.c_G4A.PropertySprms.c_S3W(19038) ? reader.c_G4A.BidiFontName : reader.c_G4A.c_VUN;
            // With no table there is no next row to start, so the flag set above is withdrawn.
            rowEnded = false;
        }

    }
    private void EndTableRow(Word97ReaderBase reader)
    {
        EndRow(reader);
    }
    protected virtual void ProcessCustomChunk(Word97ReaderBase reader)
    {
    }
    /// <summary>
    /// Subclasses must override this; the base version throws.
    /// </summary>
    protected virtual void AppendTextFrame(Word97ReaderBase reader)
    {
        throw new Exception("The method or operation is not implemented.");
    }
    /// <summary>
    /// Line breaks keep the chunk text through AppendReadLineBreak; page and column breaks use
    /// AppendBreak. The character format goes onto wordBreak.c_C1W.
    /// </summary>
    private void AppendBreak(Word97ReaderBase reader, ComponentPro.Word.BreakType breakType)
    {
        ComponentPro.Word.Break wordBreak = null;

        if (breakType == ComponentPro.Word.BreakType.LineBreak)
            wordBreak = CurrentParagraph.AppendReadLineBreak(reader.c_KBX);
        else
            wordBreak = CurrentParagraph.AppendBreak(breakType);

        ApplyCharacterFormat(reader, wordBreak.c_C1W.CharacterFormat);
    }
    protected virtual void ProcessSpecialChunk(Word97ReaderBase reader)
    {
    }
    protected virtual void ProcessShapeChunk(Word97ReaderBase reader)
    {
        // When c_YCX(document) returns true, the only effect is setting c_MUW on a header or
        // footer body.
        if (reader.c_YCX(document))
        {
            if (currentBody is ComponentPro.Word.HeaderFooter)
            {
                (currentBody as ComponentPro.Word.HeaderFooter).c_MUW = true;
            }
        }
        else
        {
            // The shape is looked up by id in document.c_QWW.ShapesById. UE records go to
            // ProcessGroupShape. ZC records become pictures only when c_DDX returns a c_V9A, and
            // otherwise add nothing. Ids not found, or other kinds, go to AppendShapeObject.
            FileShapeAddress shapeInfo = reader.c_ADX();
            shapeInfo.IsHeader = reader is HeaderStoryReader;

            ShapeContainerRecord textBox = null;
            if (document.c_QWW.ShapesById.ContainsKey(shapeInfo.ShapeId))
                textBox = document.c_QWW.ShapesById[shapeInfo.ShapeId] as ShapeContainerRecord;

            if (textBox != null && textBox.c_K0W.c_GXA == c_BAB.UE)
            {
                ProcessGroupShape(reader, shapeInfo);
                return;
            }
            else if (textBox != null && textBox.c_K0W.c_GXA == c_BAB.ZC)
            {
                c_W9A shapeObject = reader.c_DDX();
                if (shapeObject is c_V9A)
                {
                    AppendPictureShape(reader, shapeObject, textBox);
                    return;
                }
            }
            else
            {
                AppendShapeObject(reader);
            }
        }
    }
    
    /// <summary>
    /// Hook for subclasses; the base reports no shape.
    /// </summary>
    protected virtual bool HasShape(Word97ReaderBase reader)
    {
        return false;
    }

    protected virtual void ProcessGroupShape(Word97ReaderBase reader, FileShapeAddress shapeInfo)
    {
    }
    /// <summary>
    /// Nothing is added when the shape carries no image data in c_T0W.
    /// </summary>
    private void AppendPictureShape(Word97ReaderBase reader, c_W9A shapeObject, ShapeContainerRecord shape)
    {
        c_V9A pictureShape = (shapeObject as c_V9A);

        if (pictureShape.c_T0W != null)
        {

            ComponentPro.Word.Picture picture = CurrentParagraph.AppendImagePicture(pictureShape.c_T0W, pictureShape.c_KDX, pictureShape.c_MDX);


            // Each stored dimension is divided by 20 when c_MDX is set, or 15 otherwise, then
            // converted from pixels to points. Example: c_PYL 1500 with divisor 15 gives 100
            // pixels.
            int divisor = pictureShape.c_MDX ? 20 : 15;

            float heightPixels = (float)pictureShape.c_NDX.c_PYL / divisor;
            float height = Units.ConvertFromPixels(heightPixels, ComponentPro.Word.PrintUnits.Point);

            float widthPixels = (float)pictureShape.c_NDX.c_VQH / divisor;
            float width = Units.ConvertFromPixels(widthPixels, ComponentPro.Word.PrintUnits.Point);

            float verticalPixels = (float)pictureShape.c_NDX.Top / divisor;
            float verticalPosition = Units.ConvertFromPixels(verticalPixels, ComponentPro.Word.PrintUnits.Point);

            float horizontalPixels = (float)pictureShape.c_NDX.Left / divisor;
            float horizontalPosition = Units.ConvertFromPixels(horizontalPixels, ComponentPro.Word.PrintUnits.Point);

            SizeF s = new SizeF(width, height);

            picture.c_RYL = s;
            // Scales are fixed at 100 because c_RYL already holds the final size.
            picture.HeightScale = 100;
            picture.WidthScale = 100;

            picture.VerticalOrigin = pictureShape.c_NDX.VerticalOrigin;
            picture.HorizontalOrigin = pictureShape.c_NDX.HorizontalOrigin;

            picture.VerticalPosition = verticalPosition;
            picture.HorizontalPosition = horizontalPosition;

            picture.TextWrappingStyle = pictureShape.c_NDX.WrappingStyle;
            picture.TextWrappingType = pictureShape.c_NDX.WrappingType;
            picture.IsBelowText = pictureShape.c_NDX.c_NZW;
            picture.HorizontalAlignment = pictureShape.c_NDX.c_PZW;
            picture.VerticalAlignment = pictureShape.c_NDX.c_QZW;
            picture.c_SZW = pictureShape.c_NDX.ShapeId;
            picture.c_AZW = pictureShape.c_NDX.IsHeader;
            picture.AlternativeText = pictureShape.c_QDX.c_UZW;

            if (shape.c_RDX != null)
                picture.c_SDX = shape.c_RDX.AllowOverlap;

            // A picture not marked below text cannot keep Behind wrapping, so it is placed in
            // front of the text.
            if (picture.IsBelowText == false && picture.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Behind)
                picture.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.InFrontOfText;

            OnPictureShapeAdded(shapeObject, picture);
        }

    }
    protected virtual void OnPictureShapeAdded(c_W9A shapeObject, ComponentPro.Word.Picture picture)
    {
    }
    /// <summary>
    /// The shape object is added to the paragraph only when its id exists in ShapesById; then its
    /// child shapes are walked.
    /// </summary>
    private void AppendShapeObject(Word97ReaderBase reader)
    {

        ComponentPro.Word.ShapeObject shapeObject = new ComponentPro.Word.ShapeObject(document);
        shapeObject.ShapeAddress = reader.c_ADX();
        ApplyCharacterFormat(reader, shapeObject.c_FLW);
        if (reader is HeaderStoryReader)
        {
            shapeObject.IsInHeaderFooter = true;
        }
        if (document.c_QWW.ShapesById.ContainsKey(shapeObject.ShapeAddress.ShapeId))
        {             
                CurrentParagraph.Items.Add(shapeObject);
                ProcessShapeChildren(document.c_QWW.ShapesById[shapeObject.ShapeAddress.ShapeId], shapeObject);
        }
      
    }
    private bool IsTextBoxContainer(EscherContainerRecord shape)
    {
        bool isContainer = false;
        if (shape is ShapeContainerRecord)
        {

            c_BAB shapeKind = (shape as ShapeContainerRecord).c_K0W.c_GXA;
            if (shapeKind == c_BAB.YC)
            {
                isContainer = true;
            }
        }
        return isContainer;
    }
    /// <summary>
    /// Walks depth first. OfficeArtShapeRecord children that are not ZC go to ProcessShapeChild by
    /// their c_SZW id, containers are walked recursively, and other records are ignored.
    /// </summary>
    private void ProcessShapeChildren(EscherContainerRecord shape, ComponentPro.Word.ShapeObject shapeObject)
    {
        EscherRecord child = null;
        for (int index = 0, count = shape.ChildRecords.Count; index < count; ++index)
        {
            child = shape.ChildRecords[index] as EscherRecord;
            if (child is OfficeArtShapeRecord)
            {
                OfficeArtShapeRecord childShape = child as OfficeArtShapeRecord;
                if (childShape.c_GXA != c_BAB.ZC)
                {
                    ProcessShapeChild(childShape.c_SZW, shapeObject);
                }

            }
            else if (child is EscherContainerRecord)
            { 
                ProcessShapeChildren(child as EscherContainerRecord, shapeObject);
            }
        }
    }

    /// <summary>
    /// Hook called once for each non-ZC child shape found under an appended shape object.
    /// </summary>
    protected virtual void ProcessShapeChild(int shapeId, ComponentPro.Word.ShapeObject shapeObject)
    { }

    /// <summary>
    /// Merge fields, and form fields with c_ZJV set, only receive their form data and return. Any
    /// other G chunk becomes an inline custom shape, or a picture when the shape has image data.
    /// </summary>
    private void ProcessFormFieldChunk(Word97ReaderBase reader)
    {
        c_V4A fieldProperties;

        //Check if its an internal merge field
        if (ActiveField is ComponentPro.Word.MergeField)
        {
            fieldProperties = reader.c_EEX(ActiveField.FieldType);
            FormFieldDataConverter.ReadFormFieldData((ActiveField as ComponentPro.Word.FormField), fieldProperties);
            return;
        }

        //Check if its a FormField where the cache should be used
        if (ActiveField is FormField && reader.c_G4A.c_ZJV == true)
        {
            fieldProperties = reader.c_EEX(ActiveField.FieldType);
            FormFieldDataConverter.ReadFormFieldData((ActiveField as ComponentPro.Word.FormField), fieldProperties);
            return;
        }

        //CustomField Shape
        c_LAB fieldShape = (c_LAB)reader.c_HEX();
        ComponentPro.Word.ShapeObject shape = new InlineShapeObject(document);
        (shape as InlineShapeObject).c_J0W = fieldShape.c_JEX;
        (shape as InlineShapeObject).c_R0W = fieldShape.c_R0W;

        if (fieldShape.c_KEX != null)
        {
            (shape as InlineShapeObject).c_KEX = fieldShape.c_KEX;
        }

        // c_YZA.c_MEX is the same call ApplyCharacterFormat makes; here it formats the shape.
        c_YZA.c_MEX((c_MBB)reader, shape.c_FLW);
        // custom shape with case fo custom shape with its text
        if (fieldShape.c_T0W == null)
        {
            if (reader.c_G4A.c_VXW)
            {
                (shape as InlineShapeObject).c_LEX = true;
                (shape as InlineShapeObject).c_NEX = reader.c_G4A.c_UXW;
            }
            // When Hidden is set, the shape is not added to the paragraph.
            if (reader.c_G4A.Hidden == false)
            {
                CurrentParagraph.Items.Add(shape as InlineShapeObject);
            }
        }
        else
        {
            ComponentPro.Word.Picture picture = null;
            // A hidden shape with non-empty image data is loaded only into Pictures and kept out
            // of the paragraph. A hidden shape with an empty image is still appended.
            if (reader.c_G4A.Hidden == true && fieldShape.c_T0W.Length > 0)
            {
                picture = new ComponentPro.Word.Picture(document);
                picture.LoadImage(fieldShape.c_T0W);
                Pictures.Add(picture);
            }
            else
            {
                picture = CurrentParagraph.AppendImagePicture(fieldShape.c_T0W, fieldShape.c_KDX, fieldShape.c_MDX);
            }
            // Size uses the same 20-or-15 divisor as AppendPictureShape. The scales are stored
            // values divided by 10, so a c_REX of 1000 gives a HeightScale of 100.
            int divisor = fieldShape.c_MDX ? 20 : 15;
            float heightPixels = (float)fieldShape.c_PYL / divisor;
            float height = Units.ConvertFromPixels(heightPixels, ComponentPro.Word.PrintUnits.Point);

            float heightScale = (float)fieldShape.c_REX / 10;

            float widthPixels = (float)fieldShape.c_VQH / divisor;
            float width = Units.ConvertFromPixels(widthPixels, ComponentPro.Word.PrintUnits.Point);

            float widthScale = (float)fieldShape.c_UEX / 10;

            c_YZA.c_MEX((c_MBB)reader, picture.c_BWW);

            SizeF s = new SizeF(width, height);

            picture.c_RYL = s;
            picture.HeightScale = heightScale;
            picture.WidthScale = widthScale;
            // Links the picture back to the shape, so the overlap setting below can be read from
            // the shape's c_J0W.
            picture.c_V9A = (shape as InlineShapeObject);
            picture.AlternativeText = fieldShape.c_UZW;

            //Making TF positon as per configuration
            if (picture.c_V9A != null && picture.c_V9A.c_J0W != null && picture.c_V9A.c_J0W.c_RDX != null)
                picture.c_SDX = picture.c_V9A.c_J0W.c_RDX.AllowOverlap;
        }
    }

    /// <summary>
    /// Reads the field character with c_WEX, then hands over to the overload that builds the field.
    /// </summary>
    private void BeginField(Word97ReaderBase reader)
    {
        FieldCharacter fieldInfo = reader.c_WEX();
        BeginField(reader, fieldInfo);
    }
    /// <summary>
    /// An OCX control field first takes c_UXW from the reader as its c_W1W. A separator mark is
    /// then appended to the current paragraph.
    /// </summary>
    private void AppendFieldSeparator(Word97ReaderBase reader)
    {
        if (skipField)
        {
            return;
        }
        if (ActiveField is ComponentPro.Word.ControlField)
        {
            (ActiveField as ComponentPro.Word.ControlField).c_W1W = reader.c_G4A.c_UXW;
        }
        ComponentPro.Word.FieldMark fieldMark = CurrentParagraph.AppendItemOfType(ComponentPro.Word.ParagraphItemType.FieldMark) as ComponentPro.Word.FieldMark;
        fieldMark.Type = ComponentPro.Word.FieldMarkType.FieldSeparator;
        c_YZA.c_MEX(reader, fieldMark.c_FLW);
    }
    /// <summary>
    /// An end with no open field adds nothing. A FillIn field that is still the paragraph's last
    /// item gets a separator before its end mark. TOC entry fields get no end mark, and date fields
    /// call c_BFX before the field is popped.
    /// </summary>
    private void EndField(Word97ReaderBase reader)
    {
        if (skipField)
        {
            skipField = false;
            return;
        }
        if (fieldStack.Count > 0)
        {

            if (ActiveField.FieldType == ComponentPro.Word.FieldType.FieldFillIn)
            {
                if (CurrentParagraph.Items.Count > 0)
                {
                    if (CurrentParagraph.LastItem == ActiveField)
                    {
                        AppendFieldSeparator(reader);
                    }
                }
            }

            if (ActiveField.FieldType != ComponentPro.Word.FieldType.FieldTOCEntry)
            {
                ComponentPro.Word.FieldMark fieldMark = CurrentParagraph.AppendItemOfType(ComponentPro.Word.ParagraphItemType.FieldMark) as ComponentPro.Word.FieldMark;
                fieldMark.Type = ComponentPro.Word.FieldMarkType.FieldEnd;
                c_YZA.c_MEX(reader, fieldMark.c_FLW);
            }
            if ((ActiveField != null) && (ActiveField.FieldType == ComponentPro.Word.FieldType.FieldDate))
            {
                ActiveField.c_BFX();
            }
            fieldStack.Pop();
        }
    }
    /// <summary>
    /// ReadFieldCode consumes chunks, so chunkType is the chunk that stopped it. Merge, next, TOC,
    /// link and embed fields are finished by ProcessFieldByType. A form field whose data leaves
    /// Name null is neither inserted nor pushed.
    /// </summary>
    private void BeginField(Word97ReaderBase reader, FieldCharacter fieldInfo)
    {
        c_V4A formFieldProperties = null;
        string fieldCode = ReadFieldCode(reader, fieldInfo, ref formFieldProperties);
        currentField = CreateField(fieldCode);
        if (currentField.FieldType == ComponentPro.Word.FieldType.FieldUnknown)
        {
            currentField.ResultNestingLevel = (int)fieldInfo.c_RJA;
        }

        ReaderElementType chunkType = reader.c_EBX;
        ProcessFieldByType(reader, fieldInfo, fieldCode);
        if (currentField.FieldType != ComponentPro.Word.FieldType.FieldMergeField && currentField.FieldType != ComponentPro.Word.FieldType.FieldNext
            && currentField.FieldType != ComponentPro.Word.FieldType.FieldTOC && currentField.FieldType != ComponentPro.Word.FieldType.FieldLink
            && currentField.FieldType != ComponentPro.Word.FieldType.FieldEmbed)
        {
            if (formFieldProperties != null)
            {
                FormFieldDataConverter.ReadFormFieldData((currentField as ComponentPro.Word.FormField), formFieldProperties);
                if ((currentField as ComponentPro.Word.FormField).Name == null)
                {
                    return;
                }
            }
            InsertField(reader);
            // The stopping chunk has not been processed yet. Example: " PAGE " followed by a P
            // chunk inserts the field, then EndField adds its end mark and pops it.
            if (chunkType == ReaderElementType.O || chunkType == ReaderElementType.N || chunkType == ReaderElementType.P)
            {
                ProcessChunk(reader);
            }
        }
  }
    /// <summary>
    /// Pulls chunks with c_W9W and joins their text. It stops, without processing the chunk, at O,
    /// N, P or F, or as soon as the code starts with " IF". Example: " HYPERLINK " then "\"x\" "
    /// then O gives " HYPERLINK \"x\" ".
    /// </summary>
    private string ReadFieldCode(Word97ReaderBase reader, FieldCharacter fieldInfo, ref c_V4A formFieldProperties)
    {
        bool isFormField = FieldCodes.c_HFX(fieldInfo);

        string fieldCode = string.Empty;
        ReaderElementType chunkType;
        do
        {
            chunkType = reader.c_W9W();
            if ((chunkType == ReaderElementType.O) || (chunkType == ReaderElementType.N) || (chunkType == ReaderElementType.P) || (chunkType == ReaderElementType.F))
            {
                break;
            }
            // For form fields, a G chunk with c_ZJV set supplies the field properties instead of
            // code text. G text is never added to the code.
            if (isFormField && chunkType == ReaderElementType.G && reader.c_G4A.c_ZJV)
            {
                formFieldProperties = reader.c_EEX(fieldInfo.c_RJA);
            }
            else
            {
                if (chunkType != ReaderElementType.G)
                {
                    fieldCode += reader.c_KBX;
                }
                if (fieldCode.StartsWith(" IF"))
                {
                    break;
                }
            }
            // Bookmarks on consumed chunks are written as they pass, since those chunks never
            // reach ProcessChunk.
            if (reader.c_UAX != null)
            {
                AppendBookmark(reader.c_UAX, reader.c_WAX);
            }
        }
        while (chunkType != ReaderElementType.P);

        return fieldCode;
    }
    /// <summary>
    /// Link, embed and TOC fields are inserted and their stopping chunk is processed at once. Merge
    /// and next fields read through to their end. Expression and formula fields adjust their type,
    /// and any other type is left as it is.
    /// </summary>
    private void ProcessFieldByType(Word97ReaderBase reader, FieldCharacter fieldInfo, string fieldCode)
    {

        switch (currentField.FieldType)
        {
            case ComponentPro.Word.FieldType.FieldLink:
            case ComponentPro.Word.FieldType.FieldEmbed:
                {
                    InsertLinkField(reader, currentField.FieldType);
                    ProcessChunk(reader);
                    return;
                }
            case ComponentPro.Word.FieldType.FieldTOC:
                {
                    InsertTableOfContents(reader);
                    ProcessChunk(reader);
                    return;
                }
            case ComponentPro.Word.FieldType.FieldNext:
            case ComponentPro.Word.FieldType.FieldMergeField:
                {
                    ReadMergeField(reader);
                    return;
                }
            case ComponentPro.Word.FieldType.FieldExpression:
            case ComponentPro.Word.FieldType.FieldFormula:
                {
                    ApplyExpressionField(fieldCode, fieldInfo);
                    return;
                }
            case ComponentPro.Word.FieldType.FieldSymbol:
                {
                    return;
                }
            default:
                {
                    {
                        return;
                    }
                }
        }
    }
    /// <summary>
    /// Pushes the field so later separators and end marks apply to it, then appends it at the end
    /// of the paragraph.
    /// </summary>
    private void InsertField(Word97ReaderBase reader)
    {
        fieldStack.Push(currentField);
            CurrentParagraph.Items.Insert(CurrentParagraph.Items.Count, currentField);

        c_YZA.c_MEX(reader, currentField.CharacterFormat);
    }
    /// <summary>
    /// The type from fieldInfo.c_RJA overrides the parsed one. Expression fields keep their raw
    /// code in c_P2W and have an empty FieldPattern.
    /// </summary>
    private void ApplyExpressionField(string fieldCode, FieldCharacter fieldInfo)
    {
        if ((fieldInfo.c_RJA == ComponentPro.Word.FieldType.FieldExpression) || (fieldInfo.c_RJA == ComponentPro.Word.FieldType.FieldFormula))
        {
            currentField.FieldType = fieldInfo.c_RJA;
        }
        if (fieldInfo.c_RJA == ComponentPro.Word.FieldType.FieldExpression)
        {
            currentField.c_P2W = fieldCode;
            currentField.FieldPattern = "";
            currentField.FieldType = ComponentPro.Word.FieldType.FieldExpression;
        }
    }
    /// <summary>
    /// Consumes chunks up to the next P, joining their text as the field text. Formatting comes
    /// from the first chunk, or again while the text so far is only the replacement character. The
    /// field is popped here, so the P chunk gets no end mark.
    /// </summary>
    private void ReadMergeField(Word97ReaderBase reader)
    {
        fieldStack.Push(currentField);
       
        CurrentParagraph.Items.Insert(CurrentParagraph.Items.Count, currentField);

        string fieldText = string.Empty;
        while ((reader.c_EBX != ReaderElementType.P) && (reader.c_W9W() != ReaderElementType.P))
        {
            if ((fieldText == string.Empty) || (fieldText == "�"))
            {
                c_YZA.c_MEX(reader, currentField.CharacterFormat);
            }
            fieldText += reader.c_KBX;

            // Merge fields also keep each A chunk as a separately formatted TextRange in
            // TextItems.
            if (reader.c_EBX == ReaderElementType.A && currentField is ComponentPro.Word.MergeField)
            {
                ComponentPro.Word.TextRange textRange = new ComponentPro.Word.TextRange(document);
                textRange.Text = reader.c_KBX;
                c_YZA.c_MEX(reader, textRange.CharacterFormat);
                (currentField as ComponentPro.Word.MergeField).TextItems.Add(textRange);
            }
        }
        
        currentField.Text = fieldText;
        fieldStack.Pop();
    }
    /// <summary>
    /// Pushes the field and appends it, so the separator and end chunks that follow attach to it.
    /// </summary>
    private void InsertLinkField(Word97ReaderBase reader, ComponentPro.Word.FieldType fieldType)
    {
        
        fieldStack.Push(currentField);
        CurrentParagraph.Items.Insert(CurrentParagraph.Items.Count, currentField);
        
    }
    /// <summary>
    /// Pushes the field but appends a TableOfContent object in its place. That object also replaces
    /// document.TableOfContents and is built from the field's FieldPattern.
    /// </summary>
    private void InsertTableOfContents(Word97ReaderBase reader)
    {
        fieldStack.Push(currentField);
        ComponentPro.Word.TableOfContent tableOfContent = new ComponentPro.Word.TableOfContent(document, currentField.FieldPattern);
        document.TableOfContents = tableOfContent;
        tableOfContent.c_QFX = currentField.FieldPattern;

        c_YZA.c_MEX(reader, tableOfContent.c_K2W.CharacterFormat);
        CurrentParagraph.Items.Insert(CurrentParagraph.Items.Count, tableOfContent);
    }
    /// <summary>
    /// The field type comes from the trimmed code through FieldCodes.GetFieldType, and the class is
    /// chosen to match. FieldType is set after ParseFieldCode, so parsing cannot change it.
    /// </summary>
    private ComponentPro.Word.WordField CreateField(string fieldCode)
    {
        ComponentPro.Word.WordField field;

        string originalFieldCode = fieldCode;
        fieldCode = fieldCode.Trim();

        ComponentPro.Word.FieldType fieldType = FieldCodes.GetFieldType(fieldCode);
        switch (fieldType)
        {
            case ComponentPro.Word.FieldType.FieldMergeField:
                {
                    field = new ComponentPro.Word.MergeField(document);
                    break;
                }
            case ComponentPro.Word.FieldType.FieldSequence:
                {
                    field = new ComponentPro.Word.SequenceField(document);
                    break;
                }
            case ComponentPro.Word.FieldType.FieldIf:
                {
                    field = new ComponentPro.Word.IfField(document);
                    break;
                }
            case ComponentPro.Word.FieldType.FieldFormCheckBox:
                {
                    field = new ComponentPro.Word.CheckBoxFormField(document);
                    break;
                }
            case ComponentPro.Word.FieldType.FieldFormTextInput:
                {
                    field = new ComponentPro.Word.TextFormField(document);

                    break;
                }

            case ComponentPro.Word.FieldType.FieldFormDropDown:
                {
                    field = new ComponentPro.Word.DropDownFormField(document);
                    break;
                }
            case ComponentPro.Word.FieldType.FieldOCX:
                {
                    field = new ComponentPro.Word.ControlField(document);
                    break;
                }
            default:
                {

                    field = new ComponentPro.Word.WordField(document);

                    break;
                }
        }
        field.ParseFieldCode(fieldCode);
        // parse the whole field first, to check which type
        field.FieldType = fieldType;
        field.FormattedResult = originalFieldCode;
        // this is the string that needs to be used as Original field text
        return field;
    }
    /// <summary>
    /// Does nothing unless c_SFX reports list data; c_D0A.c_TFX then fills the list format from the
    /// reader.
    /// </summary>
    protected void ApplyListFormat(Word97ReaderBase reader, ComponentPro.Word.ListFormat listFormat)
    {
        if (reader.c_SFX())
        {
            var listData = reader.c_KNA;
            c_D0A.c_TFX(listFormat, reader);
        }
    }
    protected void ApplyCharacterFormat(Word97ReaderBase reader, ComponentPro.Word.CharacterFormat characterFormat)
    {
        c_YZA.c_MEX(reader, characterFormat);
    }
    /// <summary>
    /// Copies paragraph properties from reader.c_H5A, then sets the style.
    /// </summary>
    protected void ApplyParagraphFormat(Word97ReaderBase reader, ComponentPro.Word.Paragraph paragraph)
    {
        c_ZZA.c_TFX(reader.c_H5A, paragraph.ParagraphFormat);
        ApplyParagraphStyle(paragraph, reader);
    }
    /// <summary>
    /// The style index c_DUW is resolved through reader.c_MTW.c_F4W. When no matching paragraph
    /// style exists, null is passed to c_DGX.
    /// </summary>
    protected void ApplyParagraphStyle(ComponentPro.Word.Paragraph paragraph, Word97ReaderBase reader)
    {
        int styleIndex = reader.c_DUW;

        StyleSheetStyle styleInfo = reader.c_MTW.c_F4W(styleIndex);

        ComponentPro.Word.ParagraphStyle style = null;
        //prestyle is indicated by a pl_ but from the conversion side we do not care what
        //it is, we just use whatever the prestyle's parent is
        if (styleInfo.c_CGX)
        {
            style = document.Styles.FindByName("Normal") as ComponentPro.Word.ParagraphStyle;

        }
        else
        { 
            string styleName = styleInfo.c_OZ;

            style = document.Styles.FindByName(styleName, ComponentPro.Word.StyleType.ParagraphStyle) as ComponentPro.Word.ParagraphStyle;
        }

        paragraph.c_DGX(style);
    }

    /// <summary>
    /// Row properties come from reader.c_H5A, and the character format goes onto the row's c_FLW.
    /// </summary>
    private void ApplyRowFormat(Word97ReaderBase reader, ComponentPro.Word.Table table)
    {
        c_B0A.c_TFX(reader.c_H5A, table.LastRow.RowFormat);
        ComponentPro.Word.TableRow lastRow = table.LastRow;
        ApplyCharacterFormat(reader, lastRow.c_FLW);
    }
    // End Methods

    protected virtual void OnParagraphChunkProcessed(Word97ReaderBase reader, ComponentPro.Word.Paragraph paragraph)
    {
    }
}
