/*
 * Reads and writes the set of tables that describe a binary document's text, styles, fonts,
 * sections, bookmarks, lists and stories, using one shared Fib for the offset and length of each
 * table. Read moves the stream to each offset the Fib gives, parses that table and fills the
 * matching field; the properties then expose the results. For output, callers register section and
 * bin entries through the Add methods and styles through ApplyStyles, then Write rebuilds the
 * tables, writes them in a fixed order and stores each new offset and length back into the same
 * Fib. After reading, the piece table backs the conversions between character positions and file
 * offsets.
 */
using ComponentPro.Word;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
#pragma warning disable 0219, 1591
[System.CLSCompliantAttribute(false)] internal class TableStream {
	internal const string StreamName = "1Table";
	private const string NotReadMessage = "You can not get \"table\" object without calling the Read() method!";
	/// <summary>
	/// Used by WriteOfficeArt and created on first access through OfficeArt.
	/// </summary>
	internal c_D8A officeArt;
	private Fib fileInfo;
	private SectionTable sections;
	private PieceTable pieceTable;
	private SttbfFfn fonts;
	private c_B4A bookmarkNames;
	private BookmarkPositionTable bookmarkPositions;
	private BinTable characterBins;
	private BinTable paragraphBins;
	private c_KNA lists;
	private HeaderStoryTable headers;
	private StyleDefinition[] styles;
	private c_Z7A textBoxes;
	private AnnotationTables endnotes;
	private c_X9A footnotes;
	private c_Y7A comments;
	private FieldTables fields;
	private byte[] documentOptions;
	private byte[] extraBlock;
	private byte[] trailingBlock;
	private SprmList propertyModifiers;
	/// <summary>
	/// Handed to a new HeaderStoryTable in PrepareTables when stories are included, so it must be
	/// set before Write(stream, true).
	/// </summary>
	private int[] headerPositions;
	private string defaultAsciiFont;
	private string defaultEastAsianFont;
	private string defaultOtherFont;
	private string defaultComplexFont;
	private c_KBB headerStories;
	private StyleSheetInformation styleSheetInfo = new StyleSheetInformation((ushort)18);
	/// <summary>
	/// File offset of each piece's start, plus one trailing entry for the end of the last piece, so
	/// it holds one entry more than the piece count.
	/// </summary>
	private List<uint> pieceOffsets = new List<uint>();
	/// <summary>
	/// Runs parallel to pieceOffsets: Unicode for two-byte pieces and UTF8 for one-byte pieces, as
	/// decided by DecodeFileOffset.
	/// </summary>
	private List<Encoding> pieceEncodings = new List<Encoding>();
	private DocumentPropertiesRecord referenceData = new DocumentPropertiesRecord();
	/// <summary>
	/// sectionPositions and sectionPages are parallel lists filled by AddSection and turned into
	/// the section table by PrepareTables; the bin lists below work the same way for their bin
	/// tables.
	/// </summary>
	private List<int> sectionPositions = new List<int>();
	private List<int> sectionPages = new List<int>();
	private List<uint> paragraphBinOffsets = new List<uint>();
	private List<int> paragraphBinPages = new List<int>();
	private List<uint> characterBinOffsets = new List<uint>();
	private List<int> characterBinPages = new List<int>();
	internal TableStream(Fib fib) {
		fileInfo = fib;
	}
	/// <summary>
	/// Creates an empty table on first access, so reading this property makes ExistingTextBoxes
	/// non-null from then on.
	/// </summary>
	internal c_Z7A TextBoxes {
		get {
			if(textBoxes == null) {
				textBoxes = new c_Z7A();
			}
			return textBoxes;
		}
	}
	internal AnnotationTables Endnotes {
		get {
			if(endnotes == null) {
				endnotes = new AnnotationTables();
			}
			return endnotes;
		}
	}
	internal c_X9A Footnotes {
		get {
			if(footnotes == null) {
				footnotes = new c_X9A();
			}
			return footnotes;
		}
	}
	internal c_Y7A Comments {
		get {
			if(comments == null) {
				comments = new c_Y7A();
			}
			return comments;
		}
	}
	/// <summary>
	/// Unlike the lazy properties, this one throws until Read (or PrepareTables inside Write) has
	/// set the table.
	/// </summary>
	internal SectionTable Sections {
		get {
			if(sections == null) {
				throw new InvalidOperationException(NotReadMessage);
			}
			return sections;
		}
	}
	internal SttbfFfn Fonts {
		get {
			if(fonts == null) {
				throw new InvalidOperationException(NotReadMessage);
			}
			return fonts;
		} set {
			fonts = value;
		}
	}
	internal StyleSheetInformation StyleSheetInfo {
		get {
			return styleSheetInfo;
		} set {
			styleSheetInfo = value;
		}
	}
	internal StyleDefinition[] Styles {
		get {
			return styles;
		} set {
			styles = value;
		}
	}
	internal HeaderStoryTable Headers {
		get {
			return headers;
		}
	}
	internal BinTable CharacterBins {
		get {
			return characterBins;
		}
	}
	internal BinTable ParagraphBins {
		get {
			return paragraphBins;
		}
	}
	internal int[] HeaderPositions {
		get {
			return headerPositions;
		} set {
			headerPositions = value;
		}
	}
	/// <summary>
	/// One more than the registered section starts, so with no AddSection calls the count is 1.
	/// </summary>
	internal int SectionCount {
		get {
			return sectionPositions.Count + 1;
		}
	}
	internal c_B4A BookmarkNames {
		get {
			if(bookmarkNames == null) {
				bookmarkNames = new c_B4A();
			}
			return bookmarkNames;
		}
	}
	internal BookmarkPositionTable BookmarkPositions {
		get {
			if(bookmarkPositions == null) {
				bookmarkPositions = new BookmarkPositionTable();
			}
			return bookmarkPositions;
		}
	}
	internal DocumentPropertiesRecord ReferenceData {
		get {
			return referenceData;
		} set {
			referenceData = value;
		}
	}
	/// <summary>
	/// Reading this property creates an empty list table, which then makes HasLists true and makes
	/// WriteLists write it.
	/// </summary>
	internal c_KNA Lists {
		get {
			if(lists == null) {
				lists = new c_KNA();
			}
			return lists;
		} set {
			lists = value;
		}
	}
	internal List<uint> PieceOffsets {
		get {
			return pieceOffsets;
		}
	}
	/// <summary>
	/// Returns the field without creating it, so it is null when nothing was read or created
	/// through TextBoxes.
	/// </summary>
	internal c_Z7A ExistingTextBoxes {
		get {
			return textBoxes;
		}
	}
	internal c_D8A OfficeArt {
		get {
			if(officeArt == null) {
				officeArt = new c_D8A();
			}
			return officeArt;
		} set {
			officeArt = value;
		}
	}
	internal FieldTables Fields {
		get {
			if(fields == null) {
				fields = new FieldTables();
			}
			return fields;
		} set {
			fields = value;
		}
	}
	internal byte[] DocumentOptions {
		get {
			return documentOptions;
		} set {
			documentOptions = value;
		}
	}
	internal Fib FileInfo {
		get {
			return fileInfo;
		}
	}
	internal string DefaultAsciiFont {
		get {
			return defaultAsciiFont;
		} set {
			defaultAsciiFont = value;
		}
	}
	internal string DefaultEastAsianFont {
		get {
			return defaultEastAsianFont;
		} set {
			defaultEastAsianFont = value;
		}
	}
	internal string DefaultOtherFont {
		get {
			return defaultOtherFont;
		} set {
			defaultOtherFont = value;
		}
	}
	internal string DefaultComplexFont {
		get {
			return defaultComplexFont;
		} set {
			defaultComplexFont = value;
		}
	}
	internal c_KBB HeaderStories {
		get {
			return headerStories;
		} set {
			headerStories = value;
		}
	}
	internal byte[] ExtraBlock {
		get {
			return extraBlock;
		} set {
			extraBlock = value;
		}
	}
	internal byte[] TrailingBlock {
		get {
			return trailingBlock;
		} set {
			trailingBlock = value;
		}
	}
	/// <summary>
	/// The order matters: fonts are read before the style sheet because ReadStyleSheet looks
	/// default font indices up in the font table, and the piece table must be read before
	/// BuildPieceOffsets. Helpers that don't set the position themselves get it set just before the
	/// call.
	/// </summary>
	internal void Read(Stream stream) {
		if(stream == null) {
			throw new ArgumentNullException("stream");
		}
		Fib fib = fileInfo;
		stream.Position = fib.c_O95;
		sections = new SectionTable(stream,fib.c_P95);
		ReadFonts(stream,fib);
		ReadBookmarks(fib,stream);
		stream.Position = fib.c_HD6;
		ReadFields(fib,stream);
		stream.Position = fib.c_AA6;
		characterBins = new BinTable(stream,fib.c_BA6);
		stream.Position = fib.c_CA6;
		paragraphBins = new BinTable(stream,fib.c_DA6);
		ReadStyleSheet(stream);
		// The header story table is read only when its length is positive; otherwise headers stays
		// null and is passed as null to the header stories reader.
		if(fib.c_Z95 > 0) {
			stream.Position = fib.c_Y95;
			headers = new HeaderStoryTable(stream,fib.c_Z95);
		}
		ReadLists(fib,stream);
		ReadReferenceData(fib,stream);
		ReadPieceTable(stream);
		BuildPieceOffsets();
		ReadFootnotes(fib,stream);
		ReadEndnotes(fib,stream);
		ReadComments(fib,stream);
		ReadTextBoxes(fib,stream);
		ReadDocumentOptions(fib,stream);
		ReadHeaderStories(fib,stream);
		ReadExtraBlock(fib,stream);
		ReadTrailingBlock(fib,stream);
	}
	/// <summary>
	/// PrepareTables replaces the section, bin and piece tables with ones built from the registered
	/// entries, so earlier AddSection and Add...Bin calls must be complete. Each table is then
	/// written at the current position and its offset and size are recorded in the Fib.
	/// </summary>
	internal void Write(Stream stream,bool includeStories) {
		Fib fib = fileInfo;
		PrepareTables(includeStories);
		fib.c_GA6 = (int)stream.Position;
		WriteFonts(stream);
		// The font table length is the distance the stream moved since its recorded start.
		fib.c_HA6 = (int)(stream.Position - fib.c_GA6);
		WriteStyleSheet(stream);
		// WriteStyleSheet recorded the start in c_D95, so this difference is the full style sheet
		// length, stored in both length fields.
		fib.c_C95 = fib.c_E95 = (int)(stream.Position - fib.c_D95);
		fib.c_O95 = (int)stream.Position;
		fib.c_P95 = sections.c_CBC(stream);
		fib.c_AA6 = (int)stream.Position;
		characterBins.c_CBC(stream);
		fib.c_BA6 = characterBins.c_QYB;
		// Moves the stream to exactly the start plus the reported size, so the paragraph bins
		// follow the character bins at the size the Fib records.
		stream.Position = fib.c_AA6 + fib.c_BA6;
		fib.c_CA6 = (int)stream.Position;
		paragraphBins.c_CBC(stream);
		fib.c_DA6 = paragraphBins.c_QYB;
		// With includeStories false, the header story fields in the Fib are left unchanged.
		if(includeStories) {
			fib.c_Y95 = (int)stream.Position;
			fib.c_Z95 = 0;
			if(headers != null && headers.c_EZ5 != null) {
				fib.c_Z95 = headers.c_CBC(stream);
			}
		}
		fib.c_LB6 = (int)stream.Position;
		pieceTable.c_CBC(stream);
		fib.c_NB6 = pieceTable.c_QYB;
		WriteLists(stream);
		WriteFields(stream,fib);
		WriteBookmarks(stream,fib);
		WriteReferenceData(stream,fib);
		if(includeStories) {
			WriteFootnotes(fib,stream);
			WriteEndnotes(fib,stream);
			WriteComments(fib,stream);
		}
		WriteOfficeArt(stream,fib);
		WriteDocumentOptions(fib,stream);
		WriteHeaderStories(fib,stream);
		WriteExtraBlock(fib,stream);
		WriteTrailingBlock(fib,stream);
	}
	/// <summary>
	/// Finds the piece whose character range holds cp and adds the distance into that piece: one
	/// byte per character for one-byte pieces, two for Unicode ones. Example: a piece starting at
	/// cp 10 with a stored value of 0x40001000 decodes to 2048, so cp 15 gives 2053; a stored 0x800
	/// decodes to 2048 as Unicode, so cp 15 gives 2058. As a side effect it sets the Fib's encoding
	/// to the piece's encoding.
	/// </summary>
	internal uint GetFileOffset(uint cp) {
		uint offset = uint.MaxValue;
		PieceTable pieces = pieceTable;
		for(int i = 0,count = pieces.c_EQ5;i < count;i++) {
			if(cp >= pieces.c_DQ5[i] && cp < pieces.c_DQ5[i + 1]) {
				bool isUnicode;
				offset = DecodeFileOffset(pieces.c_O7V[i].c_QR6,out isUnicode);
				if(!isUnicode) {
					offset += cp - pieces.c_DQ5[i];
					fileInfo.c_D3B = Encoding.UTF8;
					break;
				}
				offset += (cp - pieces.c_DQ5[i]) * 2;
				fileInfo.c_D3B = Encoding.Unicode;
				break;
			}
		}
		// No piece matched, as when cp equals the final boundary, so the last piece is extended
		// past its end.
		if(offset == uint.MaxValue) {
			int last = pieces.c_EQ5 - 1;
			bool lastIsUnicode;
			offset = DecodeFileOffset(pieces.c_O7V[last].c_QR6,out lastIsUnicode);
			if(!lastIsUnicode) {
				offset += cp - pieces.c_DQ5[last];
				fileInfo.c_D3B = Encoding.UTF8;
			} else {
				offset += (cp - pieces.c_DQ5[last]) * 2;
				fileInfo.c_D3B = Encoding.Unicode;
			}
		}
		return offset;
	}
	/// <summary>
	/// Returns null rather than an empty array when there are no bookmark names; otherwise it pairs
	/// each name with the position entry at the same index.
	/// </summary>
	internal BookmarkInfo[] GetBookmarks() {
		if(bookmarkNames == null || bookmarkNames.c_ZQ5 == 0) {
			return null;
		}
		int count = bookmarkNames.c_ZQ5;
		BookmarkInfo[] result = new BookmarkInfo[count];
		for(int i = 0;i < count;i++) {
			result[i] = new BookmarkInfo(bookmarkNames[i],
			bookmarkPositions.GetStart(i),bookmarkPositions.GetEnd(i),bookmarkPositions.IsColumnBookmark(i),
			bookmarkPositions.GetFirstColumn(i),bookmarkPositions.GetLastColumn(i));
			result[i].Index = i;
		}
		return result;
	}
	/// <summary>
	/// Each call adds one section start and its page; PrepareTables stores that page times 512 as
	/// the section's offset.
	/// </summary>
	internal void AddSection(int cp,int page) {
		sectionPositions.Add(cp);
		sectionPages.Add(page);
	}
	internal void AddParagraphBin(uint cp,int page) {
		paragraphBinOffsets.Add(cp);
		paragraphBinPages.Add(page);
	}
	internal void AddCharacterBin(uint fc,int page) {
		characterBinOffsets.Add(fc);
		characterBinPages.Add(page);
	}
	/// <summary>
	/// Turns the given style sheet into style definitions, then sets the default font indices and
	/// rebuilds the font table from the same source. Entries equal to StyleSheetStyle.c_WOE become
	/// null slots, which WriteStyleSheet writes as zero-length styles.
	/// </summary>
	internal void ApplyStyles(StyleSheet source) {
		int count = source.c_D4W;
		StyleSheetInfo.c_D4W = (ushort)count;
		StyleDefinition[] result = new StyleDefinition[count];
		// Used as the style id when the source style's c_PMF is negative.
		ushort defaultId = 4094;
		for(int i = 0;i < count;i++) {
			StyleSheetStyle sourceStyle = source.c_F4W(i);
			StyleDefinition style = null;
			if(sourceStyle != StyleSheetStyle.c_WOE) {
				ushort styleId = (ushort)(sourceStyle.c_PMF > - 1?sourceStyle.c_PMF:defaultId);
				style = new StyleDefinition(sourceStyle.c_OZ,styleId,StyleSheetInfo);
				// Ids 1 to 9 always get c_SZ6 set; other ids get it only when the source style's
				// c_M4W is true.
				if(styleId > 0 && styleId < 10) {
					style.c_SZ6 = true;
					style.c_N4W = true;
				} else if(sourceStyle.c_M4W) {
					style.c_SZ6 = true;
				}
				style.c_P4W = (ushort)sourceStyle.c_R4W;
				style.c_PZ6 = (ushort)sourceStyle.c_U4W;
				style.c_MZ6 = sourceStyle.c_MZ6;
				style.c_L4W = sourceStyle.c_L4W;
				style.c_N4W = sourceStyle.c_N4W;
				style.c_GYE = sourceStyle.c_GYE;
				// The c_RZ6 link is copied only when it is a valid index into this style list, so
				// -1 or an out-of-range value leaves the default.
				if(sourceStyle.c_X4W >= 0 && sourceStyle.c_X4W < count) {
					style.c_RZ6 = (ushort)sourceStyle.c_X4W;
				}
				// Three cases: c_CGX styles become kind B with character properties only; kind C
				// styles that carry c_O4W bytes get a copy of those bytes; all others become kind
				// A with both paragraph and character properties.
				if(sourceStyle.c_CGX) {
					style.c_GYE = StyleKind.B;
					style.c_A16 = sourceStyle.c_G4A.Chpx;
					style.c_B16 = null;
				} else if(style.c_GYE == StyleKind.C && sourceStyle.c_O4W != null) {
					style.c_OZ6 = 3;
					style.c_Y06 = new byte[sourceStyle.c_O4W.Length];
					Buffer.BlockCopy(sourceStyle.c_O4W,0,style.c_Y06,0,sourceStyle.c_O4W.Length);
				} else {
					style.c_GYE = StyleKind.A;
					style.c_B16 = sourceStyle.c_H5A.Papx;
					style.c_A16 = sourceStyle.c_G4A.Chpx;
				}
			}
			result[i] = style;
		}
		Styles = result;
		// A default font whose name is null keeps index 0.
		ushort[] defaultFonts = new ushort[3];
		if(defaultAsciiFont != null) {
			defaultFonts[0] = (ushort)source.GetFontIndex(defaultAsciiFont);
		}
		if(defaultEastAsianFont != null) {
			defaultFonts[1] = (ushort)source.GetFontIndex(defaultEastAsianFont);
		}
		if(defaultOtherFont != null) {
			defaultFonts[2] = (ushort)source.GetFontIndex(defaultOtherFont);
		}
		if(defaultComplexFont != null) {
			StyleSheetInfo.DefaultComplexFont = (ushort)source.GetFontIndex(defaultComplexFont);
		}
		StyleSheetInfo.DefaultFonts = defaultFonts;
		BuildFontTable(source);
	}
	/// <summary>
	/// Drops every table reference, including the Fib, so the instance can't be read or written
	/// again afterwards.
	/// </summary>
	internal void Clear() {
		fileInfo = null;
		sections = null;
		pieceTable = null;
		fonts = null;
		bookmarkNames = null;
		characterBins = null;
		paragraphBins = null;
		lists = null;
		headers = null;
		styleSheetInfo = null;
		pieceOffsets = null;
		pieceEncodings = null;
		referenceData = null;
		officeArt = null;
		textBoxes = null;
		endnotes = null;
		footnotes = null;
		comments = null;
		fields = null;
		documentOptions = null;
		extraBlock = null;
		propertyModifiers = null;
		sectionPositions = null;
		sectionPages = null;
		paragraphBinOffsets = null;
		paragraphBinPages = null;
		characterBinOffsets = null;
		characterBinPages = null;
		headerStories = null;
	}
	private void ReadFonts(Stream stream,Fib fib) {
		fonts = new SttbfFfn();
		stream.Position = fib.c_GA6;
		fonts.c_ZCC(stream,fib.c_HA6);
	}
	/// <summary>
	/// The bounds are inclusive on both sides, so a position on a boundary between two pieces gets
	/// the earlier piece's encoding. Positions outside every piece fall back to the Fib's encoding.
	/// </summary>
	internal Encoding GetEncoding(long position) {
		for(int i = 0;i < pieceTable.c_EQ5;i++) {
			if(pieceOffsets[i] <= position && position <= pieceOffsets[i + 1]) {
				return pieceEncodings[i];
			}
		}
		return fileInfo.c_D3B;
	}
	/// <summary>
	/// Reverse of GetFileOffset: finds the piece whose byte range holds fc and divides the distance
	/// into it by the character size. Example: pieces at offsets 2048 and 2068, the first Unicode
	/// and starting at cp 0, so fc 2058 gives (2058 - 2048) / 2 = cp 5. Returns 0 when fc lies in
	/// no piece.
	/// </summary>
	internal uint GetCharacterPosition(uint fc) {
		uint cp = 0;
		for(int i = 0,last = pieceOffsets.Count - 1;i < last;i++) {
			if(fc >= pieceOffsets[i] && fc <= pieceOffsets[i + 1]) {
				// The character size is taken from piece i before the boundary step below changes
				// i.
				uint charSize = (uint)(pieceEncodings[i] == Encoding.Unicode?2:1);
				// An fc on a piece's end boundary is treated as the start of the next piece, so
				// the delta becomes 0.
				if(fc == pieceOffsets[i + 1]) {
					i++;
				}
				uint delta = (fc - pieceOffsets[i]) / charSize;
				cp = pieceTable.c_DQ5[i] + delta;
				break;
			}
		}
		return cp;
	}
	/// <summary>
	/// Text box stories count as present only when their list has entries; every story type not
	/// listed here counts as present.
	/// </summary>
	internal bool HasStory(StoryType story) {
		StoryType kind = story;
		switch(kind) {
			case StoryType.E:
				return endnotes != null && endnotes.c_WLC > 0;
			case StoryType.D:
				return comments != null && comments.c_WLC > 0;
			case StoryType.B:
				return footnotes != null && footnotes.c_WLC > 0;
			case StoryType.F:
				return textBoxes != null && textBoxes.MainTextBoxes != null && textBoxes.MainTextBoxes.Count > 0;
			case StoryType.G:
				return textBoxes != null && textBoxes.HeaderTextBoxes != null && textBoxes.HeaderTextBoxes.Count > 0;
			default:
				return true;
		}
	}
	internal bool HasLists() {
		if(lists != null) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Builds one font entry per name in source.c_QCX, filling c_KJ6 from c_LTW only when that name
	/// is a key there, and giving every entry the same fixed values for the other fields.
	/// </summary>
	private void BuildFontTable(StyleSheet source) {
		SttbfFfn table = new SttbfFfn();
		table.FontCount = source.c_QCX.Count;
		for(int i = 0,count = table.Fonts.Length;i < count;i++) {
			Ffn font = new Ffn();
			if(source.c_LTW.ContainsKey(source.c_QCX[i])) {
				font.c_KJ6 = source.c_LTW[source.c_QCX[i]];
			}
			font.c_VUN = source.c_QCX[i];
			font.c_DJ6 = 2;
			font.c_XOO = true;
			font.c_EJ6 = 1;
			font.c_NCE = 400;
			table.Fonts[i] = font;
		}
		Fonts = table;
	}
	private void WriteFonts(Stream stream) {
		fonts.c_CBC(stream);
	}
	/// <summary>
	/// Records the start in both c_Z85 and c_D95; Write derives the style sheet length from c_D95
	/// afterwards.
	/// </summary>
	private void WriteStyleSheet(Stream stream) {
		fileInfo.c_Z85 = fileInfo.c_D95 = (int)stream.Position;
		// Writes a two-byte length, the header info, then each style as a two-byte length followed
		// by its bytes.
		ushort styleCount = (ushort)styles.Length;
		ushort infoLength = (ushort)styleSheetInfo.c_QYB;
		WriteUInt16(stream,infoLength);
		styleSheetInfo.c_D4W = styleCount;
		styleSheetInfo.c_CBC(stream);
		for(int i = 0,count = styles.Length;i < count;i++) {
			StyleDefinition style = styles[i];
			// A missing style, or one with no c_TWX, is written as a length of zero and no body.
			if(style == null || style.c_TWX == null) {
				stream.Write(new byte[] {0,0},0,2);
			} else {
				if(style.c_OQW == 0 || style.c_OQW == 0x41) {
					style.c_P4W = 0xfff;
				}
				WriteUInt16(stream,(ushort)style.c_QYB);
				style.c_CBC(stream);
			}
		}
	}
	/// <summary>
	/// BitConverter writes in machine byte order and returns two bytes for a ushort.
	/// </summary>
	private int WriteUInt16(Stream stream,ushort value) {
		byte[] bytes = BitConverter.GetBytes(value);
		stream.Write(bytes,0,bytes.Length);
		return bytes.Length;
	}
	/// <summary>
	/// Needs the font table already loaded. A default font index beyond the font table leaves that
	/// name unset, and any name still null or empty falls back to a fixed font name.
	/// </summary>
	private void ReadStyleSheet(Stream stream) {
		long end = ReadStyleSheetInfo(stream);
		ReadStyles(stream,end);
		if(StyleSheetInfo.DefaultFonts[0] < fonts.Fonts.Length) {
			defaultAsciiFont = fonts.Fonts[StyleSheetInfo.DefaultFonts[0]].c_VUN;
		}
		if(StyleSheetInfo.DefaultFonts[1] < fonts.Fonts.Length) {
			defaultEastAsianFont = fonts.Fonts[StyleSheetInfo.DefaultFonts[1]].c_VUN;
		}
		if(StyleSheetInfo.DefaultFonts[2] < fonts.Fonts.Length) {
			defaultOtherFont = fonts.Fonts[StyleSheetInfo.DefaultFonts[2]].c_VUN;
		}
		if(StyleSheetInfo.DefaultComplexFont < fonts.Fonts.Length) {
			defaultComplexFont = fonts.Fonts[StyleSheetInfo.DefaultComplexFont].c_VUN;
		}
		if(string.IsNullOrEmpty(defaultAsciiFont)) {
			defaultAsciiFont = "Times New Roman";
		}
		if(string.IsNullOrEmpty(defaultEastAsianFont)) {
			defaultEastAsianFont = "Times New Roman";
		}
		if(string.IsNullOrEmpty(defaultOtherFont)) {
			defaultOtherFont = "Times New Roman";
		}
		if(string.IsNullOrEmpty(defaultComplexFont)) {
			defaultComplexFont = "Times New Roman";
		}
	}
	/// <summary>
	/// Reads the header info at the Fib's style sheet offset and returns the offset one past the
	/// style sheet's end, which ReadStyles uses as its bound. A length of zero or less throws.
	/// </summary>
	private long ReadStyleSheetInfo(Stream stream) {
		int start = fileInfo.c_D95;
		int length = fileInfo.c_E95;
		if(length <= 0) {
			throw new Exception("Length of StyleSheetInfo record can not be less 0!");
		}
		stream.Position = start;
		ushort infoLength = BinaryRecord.ReadUInt16(stream);
		styleSheetInfo = new StyleSheetInformation(stream,infoLength);
		return start + length;
	}
	/// <summary>
	/// Reads as many length-prefixed styles as the header's count says. The position is checked
	/// after each style, so reading past the style sheet's end is caught right after the style that
	/// overran it.
	/// </summary>
	private void ReadStyles(Stream stream,long end) {
		int count = styleSheetInfo.c_D4W;
		ushort styleLength;
		StyleDefinition[] result = new StyleDefinition[count];
		for(int i = 0;i < count;i++) {
			styleLength = BinaryRecord.ReadUInt16(stream);
			StyleDefinition style = new StyleDefinition(stream,styleLength,styleSheetInfo);
			result[i] = style;
			if(stream.Position > end) {
				throw new Exception("Stream position is too big.");
			}
		}
		styles = result;
	}
	/// <summary>
	/// Rebuilds the section, bin and piece tables from the registered entries. Each table gets one
	/// more boundary than entries: the sections end at the sum of the Fib's seven text lengths and
	/// both bin tables end at c_H75. Example: section pages 0 and 3 give offsets 0 and 1536.
	/// </summary>
	private void PrepareTables(bool includeStories) {
		sections = new SectionTable();
		sections.c_EQ5 = sectionPositions.Count;
		int i, count;
		for(i = 0,count = sectionPositions.Count;i < count;i++) {
			sections.c_EZ5[i] = sectionPositions[i];
			sections.c_KZ3[i].c_BS6 = - 1;
			sections.c_KZ3[i].c_AS6 = (uint)(512 * sectionPages[i]);
		}
		int textLength = fileInfo.c_E85 + fileInfo.c_F85 + fileInfo.c_G85 + fileInfo.c_J85 + fileInfo.c_K85 + fileInfo.c_M85 + fileInfo.c_L85;
		sections.c_EZ5[sectionPositions.Count] = textLength;
		characterBins = new BinTable();
		characterBins.c_EQ5 = characterBinOffsets.Count;
		for(int j = 0,binCount = characterBinOffsets.Count;j < binCount;j++) {
			characterBins.c_DQ5[j] = characterBinOffsets[j];
			BinTableEntry characterEntry = new BinTableEntry();
			characterEntry.c_GBC = characterBinPages[j];
			characterBins.c_O7V[j] = characterEntry;
		}
		characterBins.c_DQ5[characterBins.c_EQ5] = (uint)fileInfo.c_H75;
		paragraphBins = new BinTable();
		paragraphBins.c_EQ5 = paragraphBinOffsets.Count;
		for(int k = 0,binCount = paragraphBinOffsets.Count;k < binCount;k++) {
			paragraphBins.c_DQ5[k] = paragraphBinOffsets[k];
			BinTableEntry paragraphEntry = new BinTableEntry();
			paragraphEntry.c_GBC = paragraphBinPages[k];
			paragraphBins.c_O7V[k] = paragraphEntry;
		}
		paragraphBins.c_DQ5[paragraphBins.c_EQ5] = (uint)fileInfo.c_H75;
		// Writes a single piece covering all the text. Both stored values decode to 2048 in
		// DecodeFileOffset: 0x800 as Unicode, and 0x40001000 as one-byte because bit 30 is set.
		pieceTable = new PieceTable();
		pieceTable.c_EQ5 = 1;
		pieceTable.c_DQ5[0] = 0;
		pieceTable.c_DQ5[1] = (uint)textLength;
		pieceTable.c_O7V[0].c_QR6 = (uint)(fileInfo.c_D3B == Encoding.Unicode?0x800:0x40001000);
		pieceTable.c_O7V[0].c_PR6 = true;
		if(includeStories) {
			headers = new HeaderStoryTable();
			headers.c_EZ5 = headerPositions;
		}
	}
	/// <summary>
	/// Bit 30 set means a one-byte piece: the bit is cleared and the rest halved, so 0x40001000
	/// becomes 0x1000 / 2 = 0x800. Without the bit the value is returned as is and marked Unicode.
	/// </summary>
	private uint DecodeFileOffset(uint value,out bool isUnicode) {
		isUnicode = true;
		if((value & 0x40000000) != 0) {
			value &= 0xbfffffff;
			value /= 2;
			isUnicode = false;
		}
		return value;
	}
	/// <summary>
	/// Reads blocks, each starting with a type byte, until the table's end. A blocks hold a
	/// two-byte length and a property modifier list; B blocks hold a four-byte length, checked
	/// against what is left of the stream, and the piece table itself. A later block of the same
	/// type replaces the earlier result, and an unknown type throws.
	/// </summary>
	private void ReadPieceTable(Stream stream) {
		int start = fileInfo.c_LB6;
		int length = fileInfo.c_NB6;
		long end = start + length;
		stream.Position = start;
		while(stream.Position < end) {
			c_O7A blockType = (c_O7A)stream.ReadByte();
			byte[] buffer;
			int size,read;
			switch(blockType) {
				case c_O7A.A:
					size = ReadUInt16(stream);
					buffer = new byte[size];
					read = stream.Read(buffer,0,size);
					if(read != size) {
						throw new Exception("Was unable to read specified number of bytes");
					}
					propertyModifiers = new SprmList();
					propertyModifiers.c_ZCC(buffer,0,size);
					break;
				case c_O7A.B:
					buffer = new byte[4];
					size = stream.Read(buffer,0,4);
					if(size != 4) {
						throw new Exception("Was unable to read bytes from the stream");
					}
					size = BitConverter.ToInt32(buffer,0);
					if(size < 0 || size > stream.Length - stream.Position) {
						throw new Exception("Was unable to read bytes from the stream");
					}
					buffer = new byte[size];
					if(size != stream.Read(buffer,0,size)) {
						throw new Exception("Was unable to read bytes from the stream");
					}
					pieceTable = new PieceTable(buffer);
					break;
				default:
					throw new ArgumentOutOfRangeException("Unknown block type.");
			}
		}
	}
	/// <summary>
	/// ReadUInt16 and ReadUInt32 throw on a null stream and when fewer bytes than needed could be
	/// read.
	/// </summary>
	private ushort ReadUInt16(Stream stream) {
		if(stream == null) {
			throw new ArgumentNullException("stream");
		}
		byte[] buffer = new byte[2];
		int read = stream.Read(buffer,0,2);
		if(read != 2) {
			throw new Exception("Unable to read enough data from the stream");
		}
		return BitConverter.ToUInt16(buffer,0);
	}
	private uint ReadUInt32(Stream stream) {
		if(stream == null) {
			throw new ArgumentNullException("stream");
		}
		byte[] buffer = new byte[4];
		int read = stream.Read(buffer,0,4);
		if(read != 4) {
			throw new Exception("Unable to read enough data from the stream");
		}
		return BitConverter.ToUInt32(buffer,0);
	}
	/// <summary>
	/// Writes three list sections back to back, recording each offset and size. The last size is
	/// added to c_BG6, together with two bytes, rather than replacing it.
	/// </summary>
	private void WriteLists(Stream stream) {
		if(lists == null) {
			return;
		}
		fileInfo.c_RE6 = (int)stream.Position;
		fileInfo.c_SE6 = lists.c_SM6(stream);
		fileInfo.c_TE6 = (int)stream.Position;
		fileInfo.c_UE6 = lists.c_FM6(stream);
		fileInfo.c_AG6 = (int)stream.Position;
		fileInfo.c_BG6 += 2 + lists.c_UM6(stream);
	}
	/// <summary>
	/// Both list lengths must be non-zero; otherwise lists stays null and nothing is written back.
	/// </summary>
	private void ReadLists(Fib fib,Stream stream) {
		if(fib.c_SE6 != 0 && fib.c_UE6 != 0) {
			lists = new c_KNA(fib,stream);
		}
	}
	private void WriteReferenceData(Stream stream,Fib fib) {
		fib.c_HB6 = (int)stream.Position;
		fib.c_JB6 = referenceData.c_FOB(stream);
	}
	private void ReadReferenceData(Fib fib,Stream stream) {
		stream.Position = fib.c_HB6;
		int length = fib.c_JB6;
		referenceData = new DocumentPropertiesRecord(stream,fib.c_HB6,length,fib.c_WO8);
	}
	/// <summary>
	/// The end value passed on is the piece table's last boundary plus one, meaning the total text
	/// length plus one after PrepareTables.
	/// </summary>
	private void WriteFields(Stream stream,Fib fib) {
		if(fields == null) {
			return;
		}
		int count = pieceTable.c_EQ5;
		int textEnd = (int)pieceTable.c_DQ5[count] + 1;
		fields.c_FOB(stream,fib,textEnd);
	}
	private void ReadFields(Fib fib,Stream stream) {
		fields = new FieldTables(fib,new BinaryReader(stream));
	}
	/// <summary>
	/// Skips writing when there are no names or c_PS5 is zero; the positions are written with the
	/// text end plus two.
	/// </summary>
	private void WriteBookmarks(Stream stream,Fib fib) {
		if(bookmarkNames == null) {
			return;
		}
		if(bookmarkNames.c_PS5 == 0) {
			return;
		}
		bookmarkNames.c_CBC(stream,fib);
		int count = pieceTable.c_EQ5;
		int textEnd = (int)pieceTable.c_DQ5[count] + 2;
		bookmarkPositions.c_CBC(stream,fib,textEnd);
	}
	/// <summary>
	/// Names and positions are read only when all three lengths are positive; otherwise both fields
	/// keep their previous values.
	/// </summary>
	private void ReadBookmarks(Fib fib,Stream stream) {
		stream.Position = fib.c_RS5;
		int namesLength = fib.c_SS5;
		int startsOffset = fib.c_YR5;
		int startsLength = fib.c_BS5;
		int endsOffset = fib.c_CS5;
		int endsLength = fib.c_DS5;
		if(namesLength > 0 && startsLength > 0 && endsLength > 0) {
			bookmarkNames = new c_B4A(stream,namesLength);
			bookmarkPositions = new BookmarkPositionTable(stream,bookmarkNames.c_ZQ5,startsOffset,startsLength,endsOffset,endsLength);
		}
	}
	/// <summary>
	/// Clears and refills both lists from the piece table, then adds the file offset of the text
	/// end, found through GetFileOffset, so every piece has a start and an end offset.
	/// </summary>
	private void BuildPieceOffsets() {
		pieceOffsets.Clear();
		pieceEncodings.Clear();
		for(int i = 0,count = pieceTable.c_EQ5;i < count;i++) {
			bool isUnicode;
			uint offset = DecodeFileOffset(pieceTable.c_O7V[i].c_QR6,out isUnicode);
			pieceOffsets.Add(offset);
			pieceEncodings.Add(isUnicode?Encoding.Unicode:Encoding.UTF8);
		}
		pieceOffsets.Add(GetFileOffset(pieceTable.c_DQ5[pieceTable.c_EQ5]));
	}
	/// <summary>
	/// Text boxes are read only when HasTextBoxes finds one of its six Fib counts positive.
	/// </summary>
	private void ReadTextBoxes(Fib fib,Stream stream) {
		if(HasTextBoxes(fib)) {
			textBoxes = new c_Z7A(fib,stream);
		}
	}
	private void ReadEndnotes(Fib fib,Stream stream) {
		if(fib.c_N95 > 0 || fib.c_M95 > 0) {
			endnotes = new AnnotationTables(stream,fib);
		}
	}
	private void ReadFootnotes(Fib fib,Stream stream) {
		if(fib.c_J95 > 0 || fib.c_G95 > 0) {
			footnotes = new c_X9A(stream,fib);
		}
	}
	private void ReadComments(Fib fib,Stream stream) {
		if(fib.c_QC6 > 0 || fib.c_OC6 > 0) {
			comments = new c_Y7A(stream,fib);
		}
	}
	/// <summary>
	/// Returns before writing text boxes or setting the drawing offsets when neither drawing part
	/// exists. Otherwise text boxes are written first with the text end and the header length plus
	/// two, and the drawing data follows.
	/// </summary>
	private void WriteOfficeArt(Stream stream,Fib fib) {
		DrawingContainerRecord mainDrawing = officeArt.c_L6W(DrawingPart.A);
		DrawingContainerRecord headerDrawing = officeArt.c_L6W(DrawingPart.B);
		if(mainDrawing == null && headerDrawing == null) {
			return;
		}
		if(textBoxes != null) {
			if(textBoxes.MainShapeAnchors != null) {
				EscherChildRecords mainShapes = mainDrawing.ShapeGroup.ChildRecords;
			}
			if(textBoxes.HeaderShapeAnchors != null) {
				EscherChildRecords headerShapes = headerDrawing.ShapeGroup.ChildRecords;
			}
			int count = pieceTable.c_EQ5;
			int headerLength = fib.c_G85 + 2;
			int textEnd = (int)pieceTable.c_DQ5[count];
			textBoxes.c_FOB(stream,fib,textEnd,headerLength);
		}
		fib.c_VC6 = (int)stream.Position;
		fib.c_WC6 = (int)officeArt.c_VC2(stream);
	}
	private void WriteEndnotes(Fib fib,Stream stream) {
		if(endnotes == null) {
			return;
		}
		endnotes.c_FOB(stream,fib);
	}
	/// <summary>
	/// The footnote and comment writers take their c_QS7 value from the matching reference data
	/// field before writing.
	/// </summary>
	private void WriteFootnotes(Fib fib,Stream stream) {
		if(footnotes == null) {
			return;
		}
		footnotes.c_QS7 = ReferenceData.c_P71;
		footnotes.c_FOB(stream,fib);
	}
	private void WriteComments(Fib fib,Stream stream) {
		if(comments == null) {
			return;
		}
		comments.c_QS7 = ReferenceData.c_Q71;
		comments.c_FOB(stream,fib);
	}
	/// <summary>
	/// For each shape container whose c_K0W.c_GXA is c_BAB.ZC, advances the enumerator and stores
	/// the shape's id in that entry. The enumerator needs at least one FileShapeAddress entry per
	/// matching shape.
	/// </summary>
	private static void CopyShapeReferences(DrawingContainerList shapes,System.Collections.IDictionaryEnumerator enumerator) {
		ShapeContainerRecord shape;
		foreach(EscherRecord item in shapes) {
			shape = item as ShapeContainerRecord;
			if(shape != null && shape.c_K0W.c_GXA == c_BAB.ZC) {
				enumerator.MoveNext();
				(enumerator.Value as FileShapeAddress).ShapeId = shape.c_K0W.c_SZW;
			}
		}
	}
	/// <summary>
	/// Always reads c_UA6 bytes, so a zero length yields an empty array, which the write side then
	/// writes back as a zero-length block.
	/// </summary>
	private void ReadDocumentOptions(Fib fib,Stream stream) {
		stream.Position = fib.c_TA6;
		documentOptions = new byte[fib.c_UA6];
		stream.Read(documentOptions,0,documentOptions.Length);
	}
	private void WriteDocumentOptions(Fib fib,Stream stream) {
		if(documentOptions != null) {
			fib.c_TA6 = (int)stream.Position;
			stream.Write(documentOptions,0,documentOptions.Length);
			fib.c_UA6 = documentOptions.Length;
		}
	}
	/// <summary>
	/// Always creates the header stories, passing headers, which is null when no header story table
	/// was read.
	/// </summary>
	private void ReadHeaderStories(Fib fib,Stream stream) {
		headerStories = new c_KBB(fib,stream,headers);
	}
	private void WriteHeaderStories(Fib fib,Stream stream) {
		if(headerStories != null) {
			headerStories.c_FOB(fib,stream);
		}
	}
	private bool HasTextBoxes(Fib fib) {
		bool result = false;
		if(fib.c_BC6 > 0 || fib.c_DC6 > 0 || fib.c_JD6 > 0 || fib.c_CD7 > 0 || fib.c_WE6 > 0 || fib.c_FD7 > 0) {
			result = true;
		}
		return result;
	}
	/// <summary>
	/// The extra and trailing blocks are kept as raw bytes, read only when their length is
	/// positive, and written back only when present, updating their offset and length in the Fib.
	/// </summary>
	private void ReadExtraBlock(Fib fib,Stream stream) {
		if(fib.c_RD6 > 0) {
			stream.Position = fib.c_QD6;
			extraBlock = new byte[fib.c_RD6];
			stream.Read(extraBlock,0,extraBlock.Length);
		}
	}
	private void WriteExtraBlock(Fib fib,Stream stream) {
		if(extraBlock != null) {
			fib.c_QD6 = (int)stream.Position;
			stream.Write(extraBlock,0,extraBlock.Length);
			fib.c_RD6 = extraBlock.Length;
		}
	}
	private void ReadTrailingBlock(Fib fib,Stream stream) {
		if(fib.c_MB6 > 0) {
			stream.Position = fib.c_KB6;
			trailingBlock = new byte[fib.c_MB6];
			stream.Read(trailingBlock,0,trailingBlock.Length);
		}
	}
	private void WriteTrailingBlock(Fib fib,Stream stream) {
		if(trailingBlock != null) {
			fib.c_KB6 = (int)stream.Position;
			stream.Write(trailingBlock,0,trailingBlock.Length);
			fib.c_MB6 = trailingBlock.Length;
		}
	}
#pragma warning restore 0219, 1591
}
