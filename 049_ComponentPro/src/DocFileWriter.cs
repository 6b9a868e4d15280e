/*
 * Writes a Word binary document through a WordBinaryFile, keeping document-wide state in the c_PE8
 * TableLoadData created by c_NE8. c_GTW must be called first: it sets headerWritten and stores the
 * first section layout, and until then text, marks and c_JUW throw InvalidOperationException. The
 * main-story B mark is emitted once, either by the first c_JUW call or during saving.
 * c_JTW(string, bool) finishes the file: it copies the feature flags into FileInfo, writes section
 * data, the tables stream, the file info block at offset 0 and the two property-set streams, then
 * optionally runs DocRc4Encryption and saves.
 */
using CP.Word;
using System;
using ComponentPro.IO;
using System.IO;
using ComponentPro.Word;
using System.Collections;

/// <summary>
/// 负责将Word文档转换为Word格式，必须小心使用，因为印象FIB的偏移量，此类写入操作可能会破坏文档结构
/// </summary>
[System.CLSCompliant(false)]
internal class DocFileWriter : DocContentWriter, c_QBB, c_PBB, IDisposable
{
    /// <summary>
    /// Set only by c_GTW; c_CXW, c_BXW, c_EVW and c_JUW check it.
    /// </summary>
    private bool headerWritten;
    private ComponentPro.Word.BuiltinDocumentProperties builtinProperties = new ComponentPro.Word.BuiltinDocumentProperties();
    private ComponentPro.Word.CustomDocumentProperties customProperties = new ComponentPro.Word.CustomDocumentProperties();
    /// <summary>
    /// Ensures the B mark is emitted only once, whether c_JUW or WriteFileHeader reaches it first.
    /// </summary>
    private bool mainDocumentStarted;
    /// <summary>
    /// Section layout being built; SaveSectionLayout stores it at the current position and replaces
    /// it with a fresh c_T5A.
    /// </summary>
    private c_T5A currentLayout;
    /// <summary>
    /// Most recent writer returned by c_JUW; WriteFileHeader sends it a B mark, and WriteTables
    /// passes whether one was ever created.
    /// </summary>
    private c_RBB currentSubDocument;

    //文本框标记
    private bool hasTextBoxes;

    //页眉页脚标记
    private bool hasHeadersFooters;
    //脚注标记
    private bool hasFootnotes;

    public c_T5A c_T5A { get { return currentLayout; } }
    public ComponentPro.Word.BuiltinDocumentProperties c_F5W { get { return builtinProperties; } set { builtinProperties = value; } }
    public ComponentPro.Word.CustomDocumentProperties c_G5W { get { return customProperties; } set { customProperties = value; } }
    /// <summary>
    /// Properties from here forward to c_PE8.c_VGX, or to c_LE8 for the memory streams, so the
    /// c_PE8-backed ones throw NullReferenceException once c_ZNB has nulled c_PE8.
    /// </summary>
    public DocumentPropertiesRecord c_Q5W { get { return c_PE8.c_VGX.c_Q5W; } set { c_PE8.c_VGX.c_Q5W = value; } }
    public c_KBB c_P5W { get { return c_PE8.c_VGX.c_P5W; } set { c_PE8.c_VGX.c_P5W = value; } }
    public System.IO.MemoryStream c_M5W { get { return c_LE8.c_M5W; } set { c_LE8.c_M5W = value; } }
    public System.IO.MemoryStream c_O5W { get { return c_LE8.c_O5W; } set { c_LE8.c_O5W = value; } }
    public byte[] c_L5W { get { return c_PE8.c_VGX.c_L5W; } set { c_PE8.c_VGX.c_L5W = value; } }
    public byte[] c_B6W { get { return c_PE8.c_VGX.c_B6W; } set { c_PE8.c_VGX.c_B6W = value; } }
    public string c_U5W { get { return c_PE8.c_VGX.c_U5W; } set { c_PE8.c_VGX.c_U5W = value; } }
    public string c_V5W { get { return c_PE8.c_VGX.c_V5W; } set { c_PE8.c_VGX.c_V5W = value; } }
    public string c_X5W { get { return c_PE8.c_VGX.c_X5W; } set { c_PE8.c_VGX.c_X5W = value; } }
    public string c_W5W { get { return c_PE8.c_VGX.c_W5W; } set { c_PE8.c_VGX.c_W5W = value; } }
    /// <summary>
    /// Copied into FileInfo.c_WO8 when saving; c_H5W and c_J5W feed c_XGX and c_YGX the same way.
    /// </summary>
    internal bool c_U91 { get { return hasTextBoxes; } set { hasTextBoxes = value; } }
    public byte[] c_S5W { get { return c_PE8.c_VGX.DocumentOptions; } set { c_PE8.c_VGX.DocumentOptions = value; } }
    internal bool c_H5W { get { return hasHeadersFooters; } set { hasHeadersFooters = value; } }
    internal bool c_J5W { get { return hasFootnotes; } set { hasFootnotes = value; } }

    public DocFileWriter(Stream stream)
    {
        // Both constructors open the file with true as the second argument and then call c_NE8,
        // which builds c_PE8 and seeks the main stream.
        c_LE8 = new WordBinaryFile(stream, true);
        c_NE8();
    }
    public DocFileWriter(string fileName)
    {
        c_LE8 = new WordBinaryFile(fileName, true);
        c_NE8();
    }

    internal void c_ZNB()
    {
        builtinProperties = null;
        customProperties = null;
        currentLayout = null;
        // c_PE8.c_ZNB must run before c_PE8 itself is set to null.
        c_PE8.c_ZNB();
        c_PE8 = null;
        c_NZ0 = null;
        c_PW2 = null;
        c_PL8 = null;
        c_SP8 = null;
        c_TP8 = null;
    }


    /// <summary>
    /// Copies c_KG1 and c_T5W from the layout in progress into c_Q5W, then saves that layout as the
    /// first section; layout edits made before this call therefore land in section one.
    /// </summary>
    public void c_GTW()
    {
        headerWritten = true;
        //写入布局属性
        c_Q5W.c_KG1 = c_T5A.c_KG1;
        c_Q5W.c_T5W = c_T5A.c_T5W;
        SaveSectionLayout();
    }


    /// <summary>
    /// Each call builds a fresh writer for the given type and remembers it as currentSubDocument;
    /// StoryType.A or any unlisted value returns null.
    /// </summary>
    public c_RBB c_JUW(StoryType documentType)
    {
        if (!headerWritten)
        {
            throw new InvalidOperationException("Call WriteDocumentHeader before this method");
        }
        //写完文档头后必须写入主体文档内容
        if (!mainDocumentStarted)
        {
            c_EVW(ReaderElementType.B);
            mainDocumentStarted = true;
        }

        switch (documentType)
        {
            case StoryType.B:
                return currentSubDocument = new FootnoteStoryWriter(this);
            case StoryType.C:
                return currentSubDocument = new HeaderStoryWriter(this);
            case StoryType.E:
                return currentSubDocument = new CommentStoryWriter(this);
            case StoryType.D:
                return currentSubDocument = new EndnoteStoryWriter(this);
            case StoryType.F:
                return currentSubDocument = new TextBoxStoryWriter(this);
            case StoryType.G:
                return currentSubDocument = new HeaderTextBoxStoryWriter(this);
        }
       
        return null;
    }


    public override void c_CXW(string text)
    {
        if (!headerWritten)
        {
            throw new InvalidOperationException("Call WriteDocumentHeader before this method");
        }
        base.c_CXW(text);
    }
    public override void c_BXW(string text)
    {
        if (!headerWritten)
        {
            throw new InvalidOperationException("Call WriteDocumentHeader before this method");
        }
        base.c_BXW(text);
    }
    public override void c_EVW(ReaderElementType mark)
    {
        if (!headerWritten)
        {
            throw new InvalidOperationException("Call WriteDocumentHeader before this method");
        }
        base.c_EVW(mark);
        // After the base mark, C also writes a form feed and closes the current section layout at
        // the new position; E writes character 0x0E.
        switch (mark)
        {
            case ReaderElementType.C:
                c_YN8('\f');//分页
                SaveSectionLayout();
                break;
            case ReaderElementType.E:
                c_YN8('\u000E');
                break;
        }
    }

    /// <summary>
    /// Order matters: the flags must be in FileInfo before RewriteFileInfoBlock serializes it, and
    /// tables and properties are written before encryption swaps out the streams.
    /// </summary>
    public void c_JTW(string signatureInfo, bool sign)
    {
        c_PE8.FileInfo.c_WO8 = hasTextBoxes;
        c_PE8.FileInfo.c_XGX = c_H5W;
        c_PE8.FileInfo.c_YGX = c_J5W;

        WriteFileHeader();
        //写入签名
        if (!string.IsNullOrEmpty(signatureInfo))
        {
            if (sign)
            {
                // With signing, 52 zero bytes are written at the start of c_C57, leaving its
                // position at 52, and FileInfo.c_T57 is set before the tables are written.
                byte[] copiedData = new byte[52];
                c_LE8.c_C57.Position = 0;
                c_LE8.c_C57.Write(copiedData, 0, copiedData.Length); //写入等长度的0
                c_PE8.FileInfo.c_T57 = true;
            }
        }

        WriteTables();
        RewriteFileInfoBlock();
        WritePropertySets();

        if (!string.IsNullOrEmpty(signatureInfo))
        {
            if (sign)
            {
                // Runs only when signatureInfo is non-empty and sign is true; the encryptor's
                // output streams replace c_D57, c_C57 and c_ZCG before the file is saved.
                DocRc4Encryption signer = new DocRc4Encryption(c_LE8.c_C57, c_LE8.c_D57, c_LE8.c_ZCG, c_PE8.FileInfo);
                signer.Encrypt(signatureInfo);
                c_LE8.ReplaceStreams(signer.c_D57, signer.c_C57, signer.c_ZCG);
            }
        }

        c_LE8.SaveFile();
    }

    /// <summary>
    /// Looks up or adds the author's index, takes the current position and registers the range pos
    /// - c_H7W to pos + c_J7W; e.g. pos 100, c_H7W 20 and c_J7W 5 give 80 and 105. An R mark
    /// follows.
    /// </summary>
    public void c_C2W(ComponentPro.Word.CommentFormat comment)
    {
        AnnotationRecord annotation = new AnnotationRecord();
        int authorIndex = c_PE8.c_VGX.c_PFQ.GetOrAddName(comment.User);
        int pos = c_L2W();
        annotation.c_HMX = comment.UserInitials;
        annotation.c_XP5 = (short)authorIndex;

        //write extra properties
        annotation.c_K7W = comment.c_K7W;

        c_PE8.c_VGX.c_PFQ.c_HA7(annotation, pos, pos - comment.c_H7W, pos + comment.c_J7W);
        c_EVW(ReaderElementType.R);
    }

    /// <summary>
    /// Records the position in Footnotes for FootnoteType.Footnote and in c_VGX.Comments otherwise,
    /// then writes the marker: an L mark if auto-numbered, a T mark carrying a SymbolCharacter
    /// (code plus font index) if IsSymbolMarker, else the custom marker text.
    /// </summary>
    public void c_E2W(ComponentPro.Word.Footnote footnote)
    {
        int pos = c_L2W();
        if (footnote.FootnoteType == ComponentPro.Word.FootnoteType.Footnote)
        {
            c_PE8.c_VGX.Footnotes.c_SS7(pos, footnote.IsAutoNumbered);
        }
        else
        {
            c_PE8.c_VGX.Comments.c_SS7(pos, footnote.IsAutoNumbered);
        }

        if (footnote.IsAutoNumbered)
        {
            c_EVW(ReaderElementType.L);
        }
        else if (footnote.IsSymbolMarker)
        {
            //使用符号作为脚注标记
            this.c_G4A.c_E1W = footnote.SymbolFontName;
            SymbolCharacter symbol = new SymbolCharacter();
            symbol.c_XKO = footnote.SymbolCode;
            symbol.c_H1W = (short)c_MTW.GetFontIndex(footnote.SymbolFontName);
            this.c_G4A.c_VAL = symbol;
            c_EVW(ReaderElementType.T);
        }
        else
        {
            c_QKW(footnote.CustomMarker);
        }
    }

    /// <summary>
    /// Encodes DocSpecialCharacters.c_CP8 with FileInfo's c_D3B straight into the main stream, then
    /// calls c_YC8(false) and counts it as one character in c_E85.
    /// </summary>
    public void c_D1W()
    {
        System.IO.Stream stream = c_LE8.c_D57;
        byte[] bytes = c_PE8.FileInfo.c_D3B.GetBytes(ComponentPro.Word.DocSpecialCharacters.c_CP8);
        stream.Write(bytes, 0, bytes.Length);
        c_YC8(false);
        c_ZN8(1);
    }


    //写入文件头信息
    private void WriteFileHeader()
    {
        // Sends the last sub-story writer a B mark, emits the main B mark if c_JUW never did, then
        // writes zero bytes through c_AB8 until c_D57 reaches FileInfo.c_H75; nothing is padded if
        // it is already there or beyond.
        if (currentSubDocument != null)
        {
            currentSubDocument.c_EVW(ReaderElementType.B);
        }
        //写sect
        if (!mainDocumentStarted)
        {
            c_EVW(ReaderElementType.B);
            mainDocumentStarted = true;
        }

        c_PE8.FileInfo.c_DP8();
        //写sepx
        //处理没有SEPX的段落块,至少写入一个空的节描述符
        while (c_LE8.c_D57.Position < c_PE8.FileInfo.c_H75)
        {
            c_LE8.c_AB8.Write((byte)0);
        }

        //写fib
        //由于此时已经写入SED、SEPX，所以可以获取文档总长度
        uint documentLength = (uint)(c_U77 + c_PE8.FileInfo.c_E85 * c_PE8.FileInfo.c_T77);
        c_PE8.Tables.c_JD8(documentLength);
        c_PE8.Tables.c_KD8(documentLength);
        c_PE8.Tables.c_FOB(c_LE8.c_D57);

        if (c_QWW != null)
        {
            c_QWW.c_SC2(c_LE8.c_D57);
        }

        //设置更新位置索引，用于修复文档所用，FIB结束的位置用于覆盖此属性
        c_PE8.FileInfo.c_B85 = (int)c_LE8.c_D57.Position;
    }


    private void WriteZeros(int count)
    {
        byte[] zeros = new byte[count];
        for (int i = 0; i < zeros.Length; i++)
        {
            zeros[i] = 0;
        }
        c_LE8.c_AB8.Write(zeros, 0, zeros.Length);
    }

    /// <summary>
    /// Applies styles using c_MTW, which c_E2W also uses for font indexes, before serializing c_VGX
    /// into c_C57.
    /// </summary>
    private void WriteTables()
    {
        c_PE8.c_VGX.ApplyStyles(c_MTW);
        c_PE8.c_VGX.c_FOB(c_LE8.c_C57, !(currentSubDocument == null));
    }


    /// <summary>
    /// Runs after WriteFileHeader and WriteTables have updated FileInfo, overwriting the block at
    /// the start of c_D57.
    /// </summary>
    private void RewriteFileInfoBlock()
    {
        c_LE8.c_D57.Position = 0;
        c_PE8.FileInfo.c_FOB(c_LE8.c_D57);
    }

    private void WritePropertySets()
    {
        // Standard OLE format IDs for SummaryInformation, DocumentSummaryInformation and its
        // user-defined section.
        Guid summaryGuid = new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9");
        Guid documentSummaryGuid = new Guid("D5CDD502-2E9C-101B-9397-08002B2CF9AE");
        Guid userDefinedGuid = new Guid("D5CDD505-2E9C-101B-9397-08002B2CF9AE");

        PropertySetStream summaryStream = new PropertySetStream();
        PropertySection summarySection = new PropertySection(summaryGuid, -1);
        summaryStream.c_JDW.Add(summarySection);
        PropertySetStream documentSummaryStream = new PropertySetStream();
        PropertySection userDefinedSection = new PropertySection(userDefinedGuid, -1);
        PropertySection documentSummarySection = new PropertySection(documentSummaryGuid, -1);
        // The document-summary stream holds the built-in section first and the user-defined
        // section second.
        documentSummaryStream.c_JDW.Add(documentSummarySection);
        documentSummaryStream.c_JDW.Add(userDefinedSection);

        AddProperties(summarySection, builtinProperties.c_D11.Values);
        AddProperties(documentSummarySection, builtinProperties.c_YV1.Values);
        AddProperties(userDefinedSection, customProperties.c_F9X.Values);

        // Summary goes to c_UA8 and document summary to c_VA8 on the WordBinaryFile.
        summaryStream.c_HPC(this.WordBinaryFile.c_UA8);
        documentSummaryStream.c_HPC(this.WordBinaryFile.c_VA8);
    }

    /// <summary>
    /// An empty collection leaves the section without entries.
    /// </summary>
    private void AddProperties(PropertySection section, ICollection properties)
    {
        // The seed starts at 2 in every section and rises by one per property in collection
        // order; FillEntry gives it to custom properties, built-in ones keep their own IDs.
        int seed = 0x02; //从2开始编号
        foreach (ComponentPro.Word.DocumentProperty property in properties)
        {
            TypedPropertyValue entry = CreateProperty(property, seed);
            section.c_SMG.Add(entry);
            seed++;
        }
    }

    /// <summary>
    /// FillEntry fills the entry first; a non-null c_YX1 then overrides its c_OZ.
    /// </summary>
    private TypedPropertyValue CreateProperty(ComponentPro.Word.DocumentProperty property, int id)
    {
        TypedPropertyValue ret = new TypedPropertyValue();
        property.FillEntry(ret, id);

        if (property.c_YX1 != null)
        {
            ret.c_OZ = property.c_YX1;
        }

        return ret;
    }


    /// <summary>
    /// Converts the layout in progress to a SectionPropertiesRecord, stores it in Tables at the
    /// current position, then starts a fresh c_T5A so later edits go to the next section.
    /// </summary>
    private void SaveSectionLayout()
    {
        int position = c_L2W();
        SectionPropertiesRecord layout = c_T5A.c_NS6();
        c_PE8.Tables.c_CD8(position, layout);
        currentLayout = new c_T5A();
    }

    /// <summary>
    /// Sets the story type to A, builds TableLoadData over the file, seeks c_D57 to FileInfo.c_G75
    /// and keeps that offset in c_U77 as the text start used in the total length.
    /// </summary>
    protected override void c_NE8()
    {
        base.c_NE8();
        c_Z1M = StoryType.A;

        currentLayout = new c_T5A();
        c_PE8 = new TableLoadData(c_LE8);
        c_LE8.c_D57.Seek(c_PE8.FileInfo.c_G75, System.IO.SeekOrigin.Begin);
        c_U77 = (int)c_LE8.c_D57.Position;
    }

    /// <summary>
    /// Main-story characters accumulate in FileInfo.c_E85, which WriteFileHeader multiplies by
    /// c_T77.
    /// </summary>
    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_E85 += length;
    }

    public void Dispose()
    {
    }
}
