/*
 * Parses an RTF stream into a WordDocument. Read pulls tokens one at a time and dispatches braces,
 * semicolons, control words and text: control words go through ParseControlWord and
 * ProcessControlWord to the font, color, list and style-sheet handlers or to
 * ProcessDocumentControl, and text goes through ProcessText. Nesting is tracked by several brace
 * stacks (groups, destinations, headers and footers, fields, list levels) that OnGroupStart pushes
 * and OnGroupEnd pops, and each region ends when its stack empties. Character formatting builds up
 * in a CharacterState that ApplyCharacterFormat copies onto every appended run, while paragraph,
 * cell and row settings collect until \par, \cell, \row or \sect commits them. PrepareBody and
 * AddParagraph decide which body receives each paragraph: a section body, a header or footer, or a
 * table cell, with nested tables held on stacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace ComponentPro.Word
{
    #region Main
    /// <summary>
    /// Klasa czyta plik Rtf i buduje model dokumentu
    /// </summary>
    internal class RtfReader
    {
        /// <summary>
        /// Read compares m_token against these strings as whole tokens. Any token that starts with
        /// Backslash is a control word. CarriageReturn and LineFeed tokens are never stored as
        /// m_previousToken, so checks on the previous token see the last meaningful one.
        /// </summary>
        private const string OpenBrace = "{";
        private const string CloseBrace = "}";
        private const string Backslash = @"\";
        private const string Space = " ";
        private const string CarriageReturn = "\r";
        private const string LineFeed = "\n";
        private const string Semicolon = ";";

        /// <summary>
        /// Obiekt odczytuje jeden znak z pliku Rtf
        /// </summary>
        private RtfTokenizer m_tokenizer;
        /// <summary>
        /// Klasa bufora
        /// </summary>
        private RtfCharacterBuffer m_buffer;

        /// <summary>
        /// Obecnie przeczytany ciąg,
        /// każda z podklas Reader przetwarza ten ciąg
        /// </summary>
        private string m_token;

        /// <summary>
        /// The last control token in the form ParseControlWord left it: backslash removed,
        /// parameter kept, for example "par" or "fs24". Read assigns it only after dispatch, so
        /// while a control word is being handled this field still names the one before it. \pntext,
        /// \listtext, \sectd and EndParagraph test it for a preceding word, and ProcessPicture uses
        /// it to find the image keyword before the hex text.
        /// </summary>
        private string m_lastControlWord;
        private string m_lastKeyword;
        private string m_lastParameter;
        /// <summary>
        /// String przechowujący znak czytany poprzednio
        /// </summary>
        private string m_previousToken;

        /// <summary>
        /// The header table the parser is inside. While it is not None, ProcessControlWord sends
        /// every control word to that table's handler, and ProcessText appends nothing to the body.
        /// ProcessControlWord sets it together with the tokenizer's c_P60, and OnGroupEnd resets
        /// both when m_groupStack empties.
        /// </summary>
        private ComponentPro.Word.RtfTableType m_currentTable = ComponentPro.Word.RtfTableType.None;
        /// <summary>
        /// Font table keyed by the whole control token, for example "f0". Body \f lookups compare
        /// full tokens, while the list-table handler compares only the digits. AddFont ignores a
        /// key that is already present, so the first definition wins.
        /// </summary>
        private System.Collections.Generic.Dictionary<String, RtfFont> m_fonts = new Dictionary<String, RtfFont>();
        /// <summary>
        /// Color table keyed 1, 2, 3… in the order AddColor stores entries. \cf0 is handled
        /// separately as black. A lookup whose index has no key leaves CurrentColor at the color
        /// last looked up.
        /// </summary>
        private Dictionary<int, RtfColor> m_colors = new Dictionary<int, RtfColor>();
        /// <summary>
        /// Running character formatting, applied to each appended run, field and paragraph mark.
        /// Closing a group does not restore it. It is replaced by a fresh CharacterState at \plain,
        /// at \rtlch, at a style-sheet \s, when a list level or list text starts, and when a list
        /// level ends.
        /// </summary>
        private RtfReader.CharacterState m_charFormat;
        /// <summary>
        /// Snapshot of an RTL run's formatting, taken by a \rtlch that opens a group so that a
        /// nested run can start from it. \plain clears it.
        /// </summary>
        private RtfReader.CharacterState m_savedCharFormat;
        /// <summary>
        /// Size, scale, wrapping and placement collected for the picture being read. A new instance
        /// starts when \pict, \shp, \shppict or \nonshppict opens a picture group.
        /// ApplyPictureFormat reads and adjusts it when the hex data arrives.
        /// </summary>
        private RtfReader.PictureInfo m_pictureFormat;

        /// <summary>
        /// Font-table entry being built. ProcessFontTable starts it at \f, text tokens extend its
        /// name, and the ';' that ends the entry calls AddFont.
        /// </summary>
        private RtfFont m_font;
        /// <summary>
        /// Kind of the token being handled, mirrored into the tokenizer's c_Q60. ProcessText
        /// changes it to D when it emits text. Because of that, Read's check for kind C does not
        /// record a hex-character token that produced text as the last control word.
        /// </summary>
        private ComponentPro.Word.RtfTokenKind m_tokenType;
        /// <summary>
        /// Color-table entry being built from \red, \green and \blue; AddColor stores it and starts
        /// a new one. Outside the table the same field holds the color last looked up by \cf,
        /// \highlight, \clcbpat or \brdrcf.
        /// </summary>
        private RtfColor m_color;

        /// <summary>
        /// Border sides that the next border style, width or color words apply to. \brdrt, \brdrb,
        /// \brdrl, \brdrr and their \clbrdr forms each select exactly one side and clear the
        /// others. \box selects all four. ResetParagraph and AddCellDefinition clear all of them.
        /// </summary>
        private bool m_borderTop;
        private bool m_borderBottom;
        private bool m_borderLeft;
        private bool m_borderRight;
        /// <summary>
        /// True inside a picture or shape group. ProcessDocumentControl then sends every control
        /// word to ProcessPictureProperty, and text that is not picture data is dropped. It is
        /// cleared when m_groupStack empties.
        /// </summary>
        private bool m_inPicture;

        /// <summary>
        /// Cell formats of the row being defined, keyed by the cell's 0-based position in \cellx
        /// order. EndRow copies entry N onto cell N of the table's last row.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat> m_cellFormats = new System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>();

        private ComponentPro.Word.Picture m_picture;
        /// <summary>
        /// Depth counter for the regions listed in IsCountingGroups. The keyword that opens a
        /// region pushes one entry for the brace before it, because that brace arrived before the
        /// region's flag was set. Each inner '{' pushes, each '}' pops, and the region's flags
        /// clear at zero. For example, {\fonttbl{\f0 Arial;}} takes the count 1, 2, 1, 0.
        /// </summary>
        private System.Collections.Generic.Stack<String> m_groupStack = new System.Collections.Generic.Stack<String>();
        /// <summary>
        /// Depth of the \* destination in progress. The first \* pushes for the brace that opened
        /// its group, inner braces push and pop, and m_inDestination clears when the stack empties.
        /// </summary>
        private System.Collections.Generic.Stack<String> m_destinationStack = new System.Collections.Generic.Stack<String>();
        /// <summary>
        /// Depth of a header or footer group. The \header or \footer word seeds it, and the
        /// matching '}' empties it, which also sends paragraphs back to the section body.
        /// </summary>
        private System.Collections.Generic.Stack<String> m_headerFooterStack = new System.Collections.Generic.Stack<String>();
        /// <summary>
        /// Cell-format dictionaries of the current row definition. StartRow seeds one; each \cellx
        /// pops it, adds the cell and pushes it back; EndRow pops it to format the row. The copy
        /// below is taken in EndRow and used to rebuild this stack afterwards.
        /// </summary>
        private System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>> m_cellFormatStack = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>>();
        private System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>> m_cellFormatStackCopy = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>>();
        /// <summary>
        /// Paragraph format of the paragraph most recently committed. EndParagraph and \cell copy
        /// it into the fresh paragraph so formatting carries forward, and StartListText reapplies
        /// it after a \par.
        /// </summary>
        private ComponentPro.Word.ParagraphFormat m_previousParagraphFormat;
        private ComponentPro.Word.TextRange m_textRange;

        /// <summary>
        /// True inside a \* destination. While it is set, body text is not appended, \par does not
        /// commit the paragraph, \ls is not applied, \ilvl is ignored and \'xx characters are not
        /// decoded.
        /// </summary>
        private Boolean m_inDestination = false;
        /// <summary>
        /// True inside the \info group; each text token there sets the built-in property named by
        /// the last control word.
        /// </summary>
        private Boolean m_inInfo = false;
        /// <summary>
        /// Must be set together with m_inPicture and the tokenizer's c_O60 before ProcessText
        /// treats text as image hex. \nonshppict and \shprslt clear it, so hex inside those groups
        /// is not loaded as a picture. ProcessPictureProperty records sizes only while it is set.
        /// </summary>
        private Boolean m_inShapePicture = false;
        /// <summary>
        /// Position of the list level being read in the current \list or \listoverride; -1 before
        /// the first \listlevel. In the list table it takes c_JEC's return value. In an override it
        /// selects the existing level to edit.
        /// </summary>
        private int m_levelIndex = -1;
        /// <summary>
        /// True from \listtext to the end of its group. While set, text is not appended, \pard,
        /// \plain and tab words are ignored, and the formatting read there is kept for the list
        /// level instead.
        /// </summary>
        private Boolean m_inListText = false;
        /// <summary>
        /// Set by \ls, even inside a destination, and cleared by \pard. When set, EndParagraph
        /// copies the list-text formatting into the paragraph's list level, and StartListText
        /// continues numbering after a \par.
        /// </summary>
        private Boolean m_hasListOverride = false;

        /// <summary>
        /// Page settings for the section being read, in points. ApplyPageSetup writes them to
        /// CurrentSection at \sect and after the last token. When \sectd follows \sect,
        /// StartSection replaces this with a copy of the default.
        /// </summary>
        private RtfReader.SectionInfo m_pageSetup = new RtfReader.SectionInfo();
        /// <summary>
        /// List-table styles keyed by the full "listid…" token; override entries are copied from
        /// them.
        /// </summary>
        private System.Collections.Generic.Dictionary<String, ComponentPro.Word.ListStyle> m_listStyles = new System.Collections.Generic.Dictionary<String, ComponentPro.Word.ListStyle>();
        /// <summary>
        /// Maps each override's full "ls…" token to the name of the style created for it; paragraph
        /// \ls words apply that name through ApplyListOverride. A repeated token makes
        /// Dictionary.Add throw.
        /// </summary>
        private System.Collections.Generic.Dictionary<String, String> m_listOverrides = new System.Collections.Generic.Dictionary<String, String>();
        /// <summary>
        /// Style-sheet styles keyed by the full "s…" token. A body \sN applies the style whose key
        /// equals the token.
        /// </summary>
        private System.Collections.Generic.Dictionary<String, ComponentPro.Word.ParagraphStyle> m_paragraphStyles = new System.Collections.Generic.Dictionary<String, ComponentPro.Word.ParagraphStyle>();

        private ComponentPro.Word.ListStyle m_listStyle;
        private ComponentPro.Word.ListLevel m_listLevel;

        private string m_listStyleName;

        private int m_rowIndex = -1;
        /// <summary>
        /// Index of the last \cellx in the row definition. It is -1 after \trowd and after \row, so
        /// the next \cellx gets 0.
        /// </summary>
        private int m_cellIndex = -1;
        /// <summary>
        /// Decides where border words go: to CurrentCellFormat while true, otherwise to the current
        /// paragraph. \trowd, \ltrrow and \intbl set it and \row clears it. While it is set, \sectd
        /// does not open a new section.
        /// </summary>
        private Boolean m_inTableRow = false; //czy start tabeli
        private Boolean m_isLastRow = false;

        private ComponentPro.Word.Table m_table;
        private ComponentPro.Word.TableRow m_row;
        private ComponentPro.Word.TableCell m_cell;
        private ComponentPro.Word.CellFormat m_cellFormat;
        /// <summary>
        /// Null until CurrentRowFormat creates one on first use. StartRow and EndRow replace it
        /// with a new RowFormat.
        /// </summary>
        private ComponentPro.Word.RowFormat m_rowFormat = null;
        /// <summary>
        /// Set by \bkmkstart. The next text token becomes the bookmark's name instead of body text,
        /// and the flag clears. m_bookmarkEnd works the same way for \bkmkend.
        /// </summary>
        private Boolean m_bookmarkStart = false;
        /// <summary>
        /// Tab stop being assembled. \tq…, \tl… and \tb set its kind and leader. \tx sets its
        /// position, stores it as the next numbered stop and starts a new one, so those words must
        /// come before their \tx.
        /// </summary>
        private RtfTabStop m_tabStop;
        /// <summary>
        /// Number of \tab words since the last \par or \pard. The Nth \tab adds the Nth stored stop
        /// to the paragraph.
        /// </summary>
        private int m_tabIndex;
        /// <summary>
        /// Number of tab stops defined since \pard; m_tabStops keys run from 1 to this value.
        /// </summary>
        private int m_tabCount;
        /// <summary>
        /// Set by \slmult and cleared by \pard. CopyParagraphFormat copies line spacing and its
        /// rule only while this is set, whatever the source format says.
        /// </summary>
        private bool m_lineSpacingSet;
        /// <summary>
        /// Set when a \'xx character is decoded and cleared by the next control word. If plain text
        /// follows while the last control word still starts with "'", ProcessText puts a space in
        /// front of it.
        /// </summary>
        private Boolean m_afterHexChar = false;
        private System.Collections.Generic.Dictionary<int, RtfTabStop> m_tabStops = new System.Collections.Generic.Dictionary<int, RtfTabStop>();
        private Boolean m_bookmarkEnd = false;
        /// <summary>
        /// True inside a header or footer group. m_body then points at that header or footer, so
        /// PrepareBody and AddParagraph place paragraphs there, and \sectd does not open a section.
        /// </summary>
        private Boolean m_inHeader = false;
        private Boolean m_inFooter = false;
        private ComponentPro.Word.HeaderFooterType m_headerFooterType;
        /// <summary>
        /// Set by \leveltext. It is cleared by ';' and by StartListLevel. While set,
        /// ProcessListTable reads the level-text tokens to build an Arabic level's NumberPrefix.
        /// </summary>
        private Boolean m_inLevelText = false;
        private Boolean m_facingPages = false;

        /// <summary>
        /// Body that receives paragraphs: a section body, a header or footer, or a table cell. If
        /// it is null, AddParagraph falls back to the current section's body. The end of a header
        /// or footer group and AddSection reset it.
        /// </summary>
        private ComponentPro.Word.Body m_body;
        public ComponentPro.Word.Body CurrentBody
        {
            get { return m_body; }
        }
        /// <summary>
        /// Body that was current when a top-level table started. CloseNestedTables(0) pops it and
        /// appends the finished table there.
        /// </summary>
        private System.Collections.Generic.Stack<ComponentPro.Word.Body> m_bodyStack = new System.Collections.Generic.Stack<Body>();
        /// <summary>
        /// Enclosing tables while a nested one is being filled. OpenNestedTables pushes onto it,
        /// and CloseNestedTables pops down to the target depth.
        /// </summary>
        private System.Collections.Generic.Stack<ComponentPro.Word.Table> m_tableStack = new System.Collections.Generic.Stack<ComponentPro.Word.Table>();

        /// <summary>
        /// Set by \intbl and cleared by \pard. Together with m_nestingLevel it tells PrepareBody to
        /// send paragraphs into cells.
        /// </summary>
        private Boolean m_inTable = false;
        /// <summary>
        /// Depth recorded by AddParagraph for the paragraph just added. PrepareBody compares the
        /// next paragraph's depth with it to open or close nested tables.
        /// </summary>
        private int m_tableLevel = 0;
        public int TableLevel
        {

            get { return m_tableLevel; }
        }
        /// <summary>
        /// Table depth of the paragraph being read. \intbl sets 1, \itapN sets N and \pard resets
        /// it to 0. PrepareBody raises 0 to 1 when \intbl is active.
        /// </summary>
        private int m_nestingLevel;
        public int NestingLevel
        {
            get { return m_nestingLevel; }
        }
        /// <summary>
        /// Set by \cell. The next PrepareBody adds a new cell to the last row before placing its
        /// paragraph, then clears the flag.
        /// </summary>
        private Boolean m_cellEnded = false;
        private Boolean m_inUserProps = false;
        private string m_propertyName;
        private object m_propertyValue;
        private VariantType m_propertyType;

        /// <summary>
        /// Section that receives content. CurrentSection creates one on first use. \sect and
        /// StartSection replace it with a new Section that AddSection attaches later.
        /// </summary>
        private ComponentPro.Word.Section m_section;
        private ComponentPro.Word.WordDocument m_document;
        private ComponentPro.Word.Column m_column;
        /// <summary>
        /// Column that \colsx, \colsr and \colw configure. Before any \colno, the getter creates a
        /// Column that has not been added to a section.
        /// </summary>
        protected ComponentPro.Word.Column CurrentColumn
        {
            get
            {
                if (m_column == null)
                    m_column = new ComponentPro.Word.Column(m_document);
                return m_column;
            }
            set { m_column = value; }
        }
        /// <summary>
        /// Adds a section to the document on first use and points m_body at its body. This way
        /// \pgn…, \titlepg and header words always have a section to write to, even before any
        /// text.
        /// </summary>
        protected ComponentPro.Word.Section CurrentSection {

            get
            {
                if (m_section == null)
                {
                    m_section = m_document.AddSection();
                    m_body = m_section.Body;
                }
                return m_section;
            }
        }
        /// <summary>
        /// Style-sheet entry begun by \s inside the style sheet. AddParagraphStyle commits it at
        /// ';' and sets it back to null.
        /// </summary>
        private ComponentPro.Word.ParagraphStyle m_paragraphStyle;
        /// <summary>
        /// Full "s…" token of that entry, used as its key in m_paragraphStyles.
        /// </summary>
        private string m_styleKey;
        private int m_sectionCount;
        /// <summary>
        /// Paragraph that receives text and paragraph properties. AddParagraph sets it to null, and
        /// CurrentParagraph creates a new, unattached paragraph the next time it is used.
        /// </summary>
        private ComponentPro.Word.Paragraph m_paragraph;
        /// <summary>
        /// Styl listy 
        /// </summary>
        protected ComponentPro.Word.ListStyle CurrentListStyle { get { return m_listStyle; } set { m_listStyle = value; } }
        /// <summary>
        /// Poziom listy
        /// </summary>
        protected ComponentPro.Word.ListLevel CurrentListLevel { get { return m_listLevel; } set { m_listLevel = value; } }
        /// <summary>
        /// Akapit
        /// </summary>
        protected ComponentPro.Word.Paragraph CurrentParagraph
        {
            get
            {
                if (m_paragraph == null)
                    m_paragraph = new ComponentPro.Word.Paragraph(m_document);
                return m_paragraph;
            }
            set { m_paragraph = value; }
        }

        /// <summary>
        /// Paragraph in progress when \listtext began; OnGroupEnd puts it back when the list text
        /// group closes.
        /// </summary>
        private ComponentPro.Word.Paragraph m_savedParagraph;

        /// <summary>
        /// Character state in effect when \listtext began, restored together with m_savedParagraph.
        /// </summary>
        private RtfReader.CharacterState m_savedListCharFormat;
        /// <summary>
        /// Right edges, in twips, of the current and the previous \cellx. Their difference gives a
        /// cell's width when \clwWidth is absent.
        /// </summary>
        private int m_cellRight;
        private int m_previousCellRight;
        /// <summary>
        /// Row left offset from \trleft or \trleft-, converted to points and stored without its
        /// sign. AddCellDefinition subtracts it from the first \cellx.
        /// </summary>
        private float m_rowLeft;
        /// <summary>
        /// Set by \clwWidth so that AddCellDefinition keeps that value instead of deriving one from
        /// \cellx. It is reset after each \cellx and at \trowd.
        /// </summary>
        private bool m_cellWidthSet;
        /// <summary>
        /// Set by a \rtlch that does not directly follow '{'. A later {\rtlch then starts from the
        /// run's saved formatting. \plain clears it.
        /// </summary>
        private Boolean m_inRtlRun = false;
        /// <summary>
        /// True from the outermost \field until OnGroupEnd brings its brace count back to zero.
        /// </summary>
        private Boolean m_inField = false;
 
        /// <summary>
        /// Instruction text collected while m_inFieldInstruction is set. \fldinst empties it, and
        /// \fldrslt reads its first word.
        /// </summary>
        private string m_fieldCode;
        private Boolean m_inFieldInstruction = false;
        private Boolean m_inFieldResult = false;
        /// <summary>
        /// Result text of a known field, collected from \fldrslt until the field closes.
        /// </summary>
        private string m_fieldResult;
        /// <summary>
        /// Brace depth of the outermost field, seeded by \field for its own brace.
        /// </summary>
        private System.Collections.Generic.Stack<String> m_fieldStack = new System.Collections.Generic.Stack<String>();

        /// <summary>
        /// Brace depth of a \listlevel group, seeded by StartListLevel. Only the count matters, not
        /// the pushed values.
        /// </summary>
        private System.Collections.Generic.Stack<string> m_listLevelStack = new System.Collections.Generic.Stack<string>();

        /// <summary>
        /// Picture found in a field result after a '}', kept so AppendHyperlink can use it as a web
        /// link's display.
        /// </summary>
        private byte[] m_fieldPictureData;
        private ComponentPro.Word.Picture m_fieldPicture;
        /// <summary>
        /// Row formats of the current row definition, handled in the same way as m_cellFormatStack.
        /// </summary>
        private System.Collections.Generic.Stack<ComponentPro.Word.RowFormat> m_rowFormatStack = new System.Collections.Generic.Stack<ComponentPro.Word.RowFormat>();
        private System.Collections.Generic.Stack<ComponentPro.Word.RowFormat> m_rowFormatStackCopy = new System.Collections.Generic.Stack<ComponentPro.Word.RowFormat>();

        /// <summary>
        /// Set when \wmetafile8 or \emfblip comes next while m_inShapePicture is set.
        /// ApplyPictureFormat then uses metafile sizing and ScaleMetafile, and clears the flag.
        /// </summary>
        private Boolean m_isMetafile = false;
        /// <summary>
        /// Set at \fldrslt when the instruction's first word is in m_supportedFields. While set,
        /// result text is collected instead of appended, and OnGroupEnd calls AppendField when the
        /// field closes.
        /// </summary>
        private Boolean m_isKnownField = false;
        /// <summary>
        /// Set by a \field inside another field. While set, neither instruction text nor result
        /// text is collected.
        /// </summary>
        private Boolean m_nestedField;
        // A form field's data in its \formfield group: the destination whose text comes next (ffname, ffl), the
        // name, a drop-down's items and its selected index (ffres).
        private string m_formFieldText;
        private string m_formFieldName = string.Empty;
        private List<string> m_formFieldItems = new List<string>();
        /// <summary>
        /// Selected index read from \ffres, given to a drop-down field as DropDownSelectedIndex.
        /// </summary>
        private int m_formFieldResult;

        /// <summary>
        /// Set by the first \sectd, which also copies m_pageSetup into m_defaultPageSetup. Sections
        /// that StartSection opens later start from that copy.
        /// </summary>
        private Boolean m_defaultSectionSaved;
        private RtfReader.SectionInfo m_defaultPageSetup;

        /// <summary>
        /// Set by \levelold; while set, \levelspace writes TabSpaceAfter. StartListLevel clears it
        /// for each new level.
        /// </summary>
        private Boolean m_levelOld = false;
        /// <summary>
        /// obecna nazwa stylu akapitu ParagraphStyle
        /// </summary>
        private string m_styleName;

        /// <summary>
        /// True from \listlevel until its brace depth returns to zero. Tab words are ignored
        /// meanwhile, and the level's formatting collects on a scratch paragraph.
        /// </summary>
        private Boolean m_inListLevel = false;
        /// <summary>
        /// Formats captured from the last list text group when it closed. EndParagraph copies them
        /// into the paragraph's list level when an override is present.
        /// </summary>
        private ComponentPro.Word.ParagraphFormat m_listTextParagraphFormat;
        private ComponentPro.Word.CharacterFormat m_listTextCharFormat;
        /// <summary>
        /// True inside \pntext. Read does not call ParseControlWord for control tokens there, and
        /// ProcessText ignores the text, so that group's number text is dropped. It clears with the
        /// other counted regions.
        /// </summary>
        private Boolean m_inPnText;

        /// <summary>
        /// Counter advanced by each \pn. It starts at -1, so the first \pn gives 0, and it wraps
        /// from 9 back to 0. \pnlvlblt and \pnlvlbody use it as the list level number.
        /// </summary>
        private int m_pnLevel = -1;

        /// <summary>
        /// First words of field instructions that \fldrslt accepts as known. Array.IndexOf compares
        /// exactly and case-sensitively, so "page" does not match "PAGE".
        /// </summary>
        private string[] m_supportedFields = {"PAGE","NUMPAGES","HYPERLINK", "MERGEFIELD", "NEXT", "NEXTIF", "PRINTDATE", "CREATEDATE",
                                 "AUTHOR", "COMMENTS", "KEYWORD", "AUTONUM", "NUMWORD", "INFO", "AUTOTEXT", "SAVEDATE", "IF",
                                 "DATE", "FORMTEXT", "FORMDROPDOWN" };

        public RtfFont CurrentFont { get { return m_font; } set { m_font = value; } }
        public RtfColor CurrentColor { get { return m_color; } set { m_color = value; } }
        public ComponentPro.Word.Table CurrentTable { get { return m_table; } set { m_table = value; } }
        public ComponentPro.Word.TableRow CurrentRow { get { return m_row; } set { m_row = value; } }
        public ComponentPro.Word.TableCell CurrentCell { get { return m_cell; } set { m_cell = value; } }
        public ComponentPro.Word.CellFormat CurrentCellFormat { get { return m_cellFormat; } set { m_cellFormat = value; } }
        public ComponentPro.Word.RowFormat CurrentRowFormat
        {
            get
            {
                if (m_rowFormat == null)
                    m_rowFormat = new ComponentPro.Word.RowFormat();
                return m_rowFormat;
            }
            set { m_rowFormat = value; }
        }

        /// <summary>
        /// Wczytuje plik Rtf ze strumienia
        /// Konstruktor klasy
        /// </summary>
        /// <param name="document">dokument docelowy</param>
        /// <param name="stream">strumień z danymi Rtf</param>
        public RtfReader( ComponentPro.Word.WordDocument document, System.IO.Stream stream)
        {
            // The tokenizer reads from this buffer, and Read tests the same buffer's c_FCC against
            // CharacterCount to end its loop.
            m_buffer = new RtfCharacterBuffer(stream);
           m_tokenizer = new RtfTokenizer(m_buffer);          
            m_document = document;
            // A starting state, so text that comes before any formatting word still has a
            // CharacterState (12-point size) to apply.
            m_charFormat = new RtfReader.CharacterState();
            CurrentTable=null;
            m_row=null;
            m_cell=null;
        }

        /// <summary>
        /// Rozpoczyna czytanie pliku Rtf
        /// </summary>      
        public void Read()
        {
            // The first token is fetched before the loop, and each pass fetches the next one at
            // the bottom. This lets the image-keyword checks below see a token before it is
            // dispatched.
            m_token = m_tokenizer.c_R60();

            // Each pass handles m_token and then calls c_R60 exactly once. The loop continues
            // while the buffer's c_FCC does not exceed CharacterCount.
            while (m_buffer.c_FCC <= m_buffer.CharacterCount)
            {
               
                if (m_token == OpenBrace)
                {
                    m_tokenType = ComponentPro.Word.RtfTokenKind.A;
                    OnGroupStart();
                }
                else if (m_token == CloseBrace)
                {
                    m_tokenType = ComponentPro.Word.RtfTokenKind.B;
                    OnGroupEnd();
                }
                else if (m_token == Semicolon)
                {
                    // A ';' ends the level text that \leveltext started.
                    if (m_inLevelText == true)
                        m_inLevelText = false;

                    m_tokenType = ComponentPro.Word.RtfTokenKind.F;
                    m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.F;
                    // In the color table, only a ';' whose last keyword was \blue stores a color.
                    // The ';' that closes the empty default entry right after \colortbl falls
                    // through to ProcessText, which appends nothing inside a table. So the first
                    // real color gets key 1, matching \cf1. An entry without \blue is not stored.
                    if (m_currentTable == ComponentPro.Word.RtfTableType.ColorTable &&
                        m_lastKeyword == "blue")
                    {
                        AddColor();
                    }

                    else if (m_currentTable == ComponentPro.Word.RtfTableType.FontTable)
                    {
                        // do tablicy fontów
                        //Dodaj znak do Dictionary z prefix 'f'
                        //fonttbl
                        AddFont();
                    }
                    else if (m_currentTable == ComponentPro.Word.RtfTableType.StyleSheet)
                    {
                        //styl akapitu
                        AddParagraphStyle();
                    }
                    else
                    {
                        // outside the tables a semicolon is text
                        ProcessText(m_token);
                    }
                }
                else if (m_token.StartsWith(Backslash))
                {
                    // After dispatch the kind may have changed to D if the word produced text,
                    // which affects the m_lastControlWord update below.
                    m_tokenType = ComponentPro.Word.RtfTokenKind.C;


                    // Inside \pntext, control words are skipped entirely, but braces are still
                    // counted so the end of the group is found.
                    if (m_inPnText != true)
                    {
                        ParseControlWord();
                    }


                }
                else if (m_token == CarriageReturn || m_token == LineFeed || m_token == String.Empty)
                {
                    m_tokenType = ComponentPro.Word.RtfTokenKind.F;
                    // A line break ends a control word: a space after it is text.
                    m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.F;
                }
                else
                {
                    //tekst nie jest zawarty między nawiasami klamrowymi
                    ProcessText(m_token);
                }

               // Line-break tokens never replace m_previousToken, so tests such as m_previousToken
               // == "}" see the last meaningful token.
               if (m_token != null && m_token != CarriageReturn && m_token != LineFeed)
                {
                    m_previousToken = m_token;
                }
                // The control word is recorded only if the kind is still C after dispatch. A \'xx
                // token that ProcessText turned into text has changed the kind to D and is not
                // recorded.
                if (m_token != null && m_tokenType == ComponentPro.Word.RtfTokenKind.C && m_token != Space)
                {
                    m_lastControlWord = m_token;
                }



                m_token = m_tokenizer.c_R60();

                //Pojedyncze sprawdzenia do znalezienia

                if (m_token == @"\jpegblip" || m_token == @"\wmetafile8" || m_token == @"\blipuid" ||
                  m_token == @"\pngblip" || m_token == @"\emfblip" || m_token == @"\macpict")
                {
                    // Set before the image keyword itself is dispatched. IsPictureData requires
                    // it, and HexToBytes and the end of a counted region reset it.
                    m_tokenizer.c_O60 = true;
                }

                // Inside a shape picture, these two keywords mark the coming data as a metafile
                // for ApplyPictureFormat.
                if (m_token == @"\wmetafile8" || m_token == @"\emfblip")
                {
                    if (m_inShapePicture == true)
                    {
                        m_isMetafile = true;
                    }
                }


            }
            // Sections are otherwise attached only at \sect, so the section in progress is
            // attached here and then receives its page setup.
            AddSection(CurrentSection); //Ostatnia sekcja z którą pracowaliśmy
            ApplyPageSetup();

        }

        /// <summary>
        /// Metoda dodaje kolor do tablicy kolorów
        /// </summary>
        private void AddColor()
        {
            // Keys follow the number already stored: with two colors stored, the next one becomes
            // key 3. A key therefore equals the entry's position among stored colors, and a fresh
            // RtfColor is started for the next entry.
            int count = 0;
            count = m_colors.Count;
            m_colors.Add(count + 1, m_color);
            m_color = new RtfColor();
        }

        /// <summary>
        /// Metoda dodaje Font do fonty_tbl
        /// </summary>
        private void AddFont()
        {
            //zapobiega duplikacji           
            bool exists = false;
            // A key already in the table makes the new entry be ignored, so the first font defined
            // under a key wins.
            foreach (KeyValuePair<System.String, RtfFont> entry in m_fonts)
                if (entry.Key == m_font.Key)
                    exists = true;

            if (exists == false)
            {
                // An entry without name text or without an \f key is dropped. The name is trimmed
                // because it is built by concatenating raw text tokens.
                if (m_font.Name != null
                    && m_font.Key != null)
                {
                    m_font.Name = m_font.Name.Trim();
                    m_fonts.Add(m_font.Key, m_font);
                }
            }
        }

        /// <summary>
        /// Metoda dodaje Styl 
        /// </summary>
        private void AddParagraphStyle()
        {
            // Commits the style-sheet entry begun at its \s. The collected name is passed to
            // c_SE0, the paragraph formatting gathered on the scratch m_paragraph is copied onto
            // the style, and the character state is applied to the style that AddParagraphStyle
            // creates in the document under the same name. The entry is stored under its "s…" key
            // so body \s words can apply it by name. A repeated key makes Dictionary.Add throw.
            if (m_paragraphStyle != null)
            {
                m_paragraphStyle.c_SE0(m_styleName);
                CopyParagraphFormat(m_paragraph.ParagraphFormat, m_paragraphStyle.ParagraphFormat);
                ComponentPro.Word.ParagraphStyle addedStyle = m_document.AddParagraphStyle(m_paragraphStyle.Name);
                ApplyCharacterFormat(addedStyle.CharacterFormat, m_charFormat);
                m_paragraphStyles.Add(m_styleKey, m_paragraphStyle);
            }
            // Cleared so that a stray ';' before the next \s commits nothing.
            m_paragraphStyle = null;
        }

        /// <summary>
        /// Odczytuje "znacznik" RTF, dzieli go na cyfry i słowa, dzięki czemu znacznik jest prosty do przetworzenia
        /// </summary>
        private void ParseControlWord()
        {
            // Any control word ends the pending space restoration after a \'xx character.
            m_afterHexChar = false;
            m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.C;
            // Trimming and removing the backslash turn "\fs24 " into "fs24". This stripped form
            // replaces m_token, so the handlers and Read's m_lastControlWord update both see it.
            m_token = m_token.Trim();
            m_token = m_token.Substring(1);

            // An escaped backslash or brace arrives here as "\", "{" or "}" and is emitted as
            // text. It then also continues through the split and dispatch below.
            if (m_token == @"\"||m_token=="{"||m_token=="}")
                 ProcessText(m_token);

            // \* opens a destination. The push stands for the '{' before it, which OnGroupStart
            // did not count because m_inDestination was still false. Only the first \* pushes;
            // braces inside are counted by OnGroupStart.
            if (m_token == "*")
            {
                if (m_inDestination == false)
                    m_destinationStack.Push(OpenBrace);
                m_inDestination = true;

            }

            //podział komendy Rtf na znak i dane
            string[] parts = SplitControlWord(m_token); //dzieli token na słowa i cyfry
            // Dispatch happens before m_lastKeyword and m_lastParameter are updated, so handlers
            // still see the previous word's values in them.
            ProcessControlWord(m_token, parts[0], parts[1]); //przetwórz komendy RTF

            m_lastKeyword = parts[0];
            m_lastParameter = parts[1];
        }

        /// <summary>
        /// Sprawdza, czy nawiasy klamrowe grupy mają być liczone
        /// </summary>
        private Boolean IsCountingGroups()
        {

            // Regions whose extent is measured with m_groupStack: any header table, a picture,
            // list text, the info group, user properties and \pntext.
            if ((m_currentTable != ComponentPro.Word.RtfTableType.None)
                || m_inPicture == true || m_inListText == true
                || m_inInfo == true || m_inUserProps == true || m_inPnText)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Przetwarza komendę '{' (klamrowy w lewo - otwierający)
        /// </summary>
        private void OnGroupStart()
        {
           
            // Each '{' is pushed on every stack whose region is active, so each stack's count
            // equals the braces opened inside its region. A region's own opening brace is counted
            // by its keyword handler, because that brace is read before the keyword sets the flag.
            m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.A;

            if (IsCountingGroups() == true)
                m_groupStack.Push(OpenBrace);

            if (m_inDestination == true)
                m_destinationStack.Push(OpenBrace);

            if (m_inHeader == true || m_inFooter == true)
                m_headerFooterStack.Push(OpenBrace);


            if (m_inField == true)
                m_fieldStack.Push(OpenBrace);

            if (m_inListLevel == true)
                m_listLevelStack.Push("\\");
        }

        /// <summary>
        /// Przetwarza komendę '}'(klamrowy w prawo - zamknięcie)
        /// </summary>
        private void OnGroupEnd()
        {
            m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.B;
            // Any '}' ends a pending \ffname or \ffl, so an empty group does not make later text
            // its value.
            m_formFieldText = null;
            //Czyścimy Wszystko 
            if (IsCountingGroups() == true)
            {
                //Jeśli liczba '{' = 0, to grupa zakończona
               if (m_groupStack.Count > 0)
               {
                   // Pops one level. When the count reaches zero, the region's closing brace has
                   // arrived.
                   m_groupStack.Pop();
               }
               // Leaving a counted region resets every region flag at once, along with
               // m_currentTable and the tokenizer's c_O60 and c_P60.
               if (m_groupStack.Count == 0)
                {
                    m_inPicture = false;
                    if (m_inListText == true)
                    {
                        m_inListText = false;
                        // The list text's paragraph formatting and character state are saved into
                        // the list-text formats that EndParagraph reads later. Then the paragraph
                        // and state that StartListText set aside are restored.
                        CopyParagraphFormat(CurrentParagraph.ParagraphFormat, m_listTextParagraphFormat);
                        ApplyCharacterFormat(m_listTextCharFormat, m_charFormat);
                        CurrentParagraph = m_savedParagraph;
                        m_charFormat = m_savedListCharFormat;
                       
                    }
                    m_inPnText = false;
                    m_inInfo = false;
                    m_inUserProps = false;
                    m_tokenizer.c_O60 = false;
                    m_currentTable = ComponentPro.Word.RtfTableType.None;
                    m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.None;
                
                }
            }

            if (m_inDestination == true)
            {
                //wyczyszczenie stosu [*] 
                if (m_destinationStack.Count > 0)
                {
                    m_destinationStack.Pop();
                }
                // The destination ends when its own closing brace empties the stack.
                if (m_destinationStack.Count == 0)
                {
                    m_inDestination = false;
                }
            }

            if (m_inHeader == true || m_inFooter == true)
            {
                //wyczyszczenie stosu header i footer
                if (m_headerFooterStack.Count > 0)
                {
                    m_headerFooterStack.Pop();
                }
                // When the header or footer group closes, m_body becomes null, so the next
                // AddParagraph targets the section body again.
                if (m_headerFooterStack.Count == 0)
                {
                    m_inHeader = false;
                    m_inFooter = false;
                    m_body = null;
                }
            }


            if (m_inField == true)
            {
                if (m_fieldStack.Count > 0)
                {
                    m_fieldStack.Pop();
                }
                // Unknown fields need no work here, because their result text was appended as
                // ordinary text while it was read. Known fields are built now from the collected
                // instruction and result.
                if (m_fieldStack.Count == 0)
                {
                    if (m_isKnownField)
                    {
                        AppendField();
                        m_isKnownField = false;
                    }
                    m_inField = false;
                    m_nestedField = false;
                    m_inFieldResult = false;
                }
            }

            if (m_inListLevel == true)
            {
                if (m_listLevelStack.Count > 0)
                {
                    m_listLevelStack.Pop();
                }
                // When the \listlevel group closes, the paragraph and character formatting
                // collected on the scratch paragraph become the level's own. A fresh state begins,
                // so body text does not inherit them.
                if (m_listLevelStack.Count == 0)
                {
                    CopyParagraphFormat(CurrentParagraph.ParagraphFormat, CurrentListLevel.ParagraphFormat);
                    ApplyCharacterFormat(CurrentListLevel.CharacterFormat, m_charFormat);
                    CurrentParagraph = null;
                    m_charFormat = new RtfReader.CharacterState();
                    m_inListLevel = false;
                }
            }
        }


        /// <summary>
        /// Przetwarza dane tekstowe oddzielone nawiasami klamrowymi
        /// </summary>
        /// <param name="text">text from RTF</param>
        /// <returns></returns>
        private string TrimLeadingSpace(string text)
        {
            // Drops the single space that separates a control word from the text after it. The
            // text is kept whole after a '}', or when the tokenizer's c_Q60 is not RtfTokenKind.C
            // (ProcessText sets D whenever it emits text). Otherwise the first character is
            // removed: " bold" after "\b" gives "bold". A token only one character long gives
            // null, which ProcessText then ignores.
            if (m_previousToken == "}" || m_tokenizer.c_Q60 != ComponentPro.Word.RtfTokenKind.C)
            {
                return text;
            }
            if (m_token.Length > 1)
            {
                text = text.Substring(1, (text.Length - 1));
                return text;
            }
            return null;
        }
        /// <summary>
        /// Metoda sprawdza, czy plik Rtf zawiera obraz
        /// </summary>
        /// <returns></returns>
        private Boolean IsPictureData()
        {
            // Text counts as image hex only inside a picture group, in a shape picture, after an
            // image keyword has set the tokenizer's c_O60. If any of these is missing, the text
            // continues down ProcessText's other branches.
            if (m_inPicture == true && m_inShapePicture == true && m_tokenizer.c_O60 == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Przekazuje dane tekstowe
        /// </summary>
        /// <param name="text">obecnie przeczytany ciąg</param>
        private void ProcessText(String text)
        {
            
            // Routes one piece of text to wherever the current parser state says it belongs. Only
            // text that starts with a space is passed through TrimLeadingSpace.
            if (text.StartsWith(" "))
            {
                text = TrimLeadingSpace(text);
            }
            // A \uN's fallback written as a plain '?' stands for the character as its \'3f form does.
            if (text != null && text.StartsWith("?") && m_previousToken == m_lastControlWord && (m_lastKeyword == "u" || m_lastKeyword == "u-"))
            {
                text = DecodeHexChar("'3f" + text.Substring(1));
            }

            // List text and \pntext produce no content here, and OnGroupEnd handles list text's
            // formatting instead. A null left by trimming is skipped.
            if (m_inListText == false && text != null && m_inPnText != true)
            {
                m_tokenType = ComponentPro.Word.RtfTokenKind.D;
                m_tokenizer.c_Q60 = ComponentPro.Word.RtfTokenKind.D;

                // The branches are tried in order and the first match takes the text: picture
                // data, bookmark name, user property, info, form-field text, field instruction,
                // known field result, body text, then font name in the font table or style name in
                // the style sheet. Text that matches none of them, such as text in a picture group
                // that is not image data, is dropped.
                if (IsPictureData() == true) //jest to obrazek Rtf
                {
                    ProcessPicture();
                }
                else if (m_bookmarkStart == true)
                {
                    // The text is used only as the bookmark's name; no run is appended.
                    CurrentParagraph.AppendBookmarkStart(text); //przechwyć zakładkę w ciągu
                    m_bookmarkStart = false;
                }
                else if (m_bookmarkEnd == true)
                {
                    CurrentParagraph.AppendBookmarkEnd(text); //dodaj zakończenie zakładki
                    m_bookmarkEnd = false;
                }
                else if (m_inUserProps == true)
                {
                    //Custom Doc properties
                    ProcessUserProperty();
                }
                else if (m_inInfo == true)
                {
                    //dane dokumentu
                    ProcessInfo();
                }
                else if (m_formFieldText != null)
                {
                    // Set by \ffname or \ffl. The text fills the name or adds one drop-down item,
                    // once per keyword.
                    if (m_formFieldText == "ffname")
                        m_formFieldName = text;
                    else
                        m_formFieldItems.Add(text);
                    m_formFieldText = null;
                }
                else if (m_inFieldInstruction == true && m_lastControlWord != "datafield" && IsPictureData() != true
                     && m_inField == true && m_nestedField != true)
                {
                    //nazwa Pola
                    m_fieldCode = m_fieldCode + text;
                }
                else if (m_inFieldResult == true && IsPictureData() != true && m_inField == true
                    && m_nestedField != true && m_isKnownField == true)
                {
                    // Result text of a known field is held until AppendField. Unknown fields fall
                    // through to the body branch and show up as plain text.
                    m_fieldResult = m_fieldResult + text;
                }
                else if (m_currentTable == ComponentPro.Word.RtfTableType.None && m_inDestination != true
                    && m_inInfo != true && m_inPicture != true && m_isKnownField != true)
                {
                    //przekaż tekst                   
                    if (m_lastControlWord.StartsWith("'") && m_afterHexChar == true)
                    {
                        // After a decoded \'xx character, the space in front of this text is put
                        // back.
                        text = Space + text;
                        m_afterHexChar = false;
                    }
                    // The run takes the current character state, including the font, size and
                    // colors set since the last \plain.
                    m_textRange = CurrentParagraph.AppendText(text);
                    ApplyCharacterFormat(m_textRange.CharacterFormat, m_charFormat);
                    m_bookmarkEnd = false;
                }
                else if (m_currentTable == ComponentPro.Word.RtfTableType.FontTable
                    && m_inDestination != true)
                {
                    //nazwa fontu
                    m_font.Name = m_font.Name + text;
                }
                else if (m_currentTable == ComponentPro.Word.RtfTableType.StyleSheet)
                {
                    //nazwa stylu
                    m_styleName = m_styleName + text;
                }
            }
        }

        /// <summary>
        /// Loads image hex text. Outside a field result every branch appends the picture to the
        /// current paragraph, except that after \blipuid only a token that follows '}' is taken, so
        /// the id text inside the \blipuid group is not loaded as an image. Inside a field result
        /// the picture is built unattached into m_fieldPicture for a following hyperlink, again
        /// only after a '}'.
        /// </summary>
        private void ProcessPicture()
        {
            if (m_inFieldResult == false)
            {
                if (m_lastControlWord == "blipuid")
                {
                    if (m_previousToken == "}")
                        AppendPicture(m_token);
                }
                else if (m_lastControlWord == "jpegblip" || m_lastControlWord == "wmetafile8" ||
                    m_lastControlWord == "pngblip" || m_lastControlWord == "emfblip"
                    || m_lastControlWord == "macpict")
                {
                    AppendPicture(m_token);
                }
                else
                {
                    AppendPicture(m_token);
                }
            }
            else if (m_previousToken == "}")
            {
                m_fieldPictureData = HexToBytes(m_token);
                m_fieldPicture = new Picture(m_document);
                m_fieldPicture.LoadImage(m_fieldPictureData);
                ApplyPictureFormat(m_fieldPicture, m_pictureFormat);
            }
        }

        private void ProcessUserProperty()
        {
            switch (m_lastControlWord)
            {
                case "propname":
                    m_propertyName = m_token;
                    break;
                case "staticval":
                    switch (m_propertyType)
                    {
                        case VariantType.D:
                        case VariantType.C:
                        case VariantType.B:
                            m_propertyValue = System.Convert.ToInt32(m_token);
                            break;
                        case VariantType.L:
                            m_propertyValue = System.Convert.ToDouble(m_token);
                            break;
                        case VariantType.H:
                            m_propertyValue = System.Convert.ToDateTime(m_token);
                            break;
                        case VariantType.A:
                            // A numeric string becomes true when it is non-zero; for example "1"
                            // gives true and "0" gives false.
                            m_propertyValue = System.Convert.ToBoolean(System.Convert.ToInt32(m_token));
                            break;

                        default:
                            m_propertyValue = m_token;
                            break;
                    }
                    if (m_propertyName != null && m_propertyValue != null)
                    {
                        m_document.CustomDocumentProperties.Add(m_propertyName, m_propertyValue);
                        // The property's c_LU receives the \proptype value read earlier.
                        m_document.CustomDocumentProperties[m_propertyName].c_LU = m_propertyType;
                    }
                    m_propertyName = null;
                    m_propertyValue = null;
                    break;
            }
        }

        private void ProcessInfo()
        {
            // Each text token replaces the property's value rather than adding to it. \operator is
            // mapped to Author.
            switch (m_lastControlWord)
            {
                case "title":
                    m_document.BuiltinDocumentProperties.Title = m_token;
                    break;
                case "category":
                    m_document.BuiltinDocumentProperties.Category = m_token;
                    break;
                case "doccomm":
                    m_document.BuiltinDocumentProperties.Comments = m_token;
                    break;
                case "operator":
                    m_document.BuiltinDocumentProperties.Author = m_token;
                    break;
                case "manager":
                    m_document.BuiltinDocumentProperties.Manager = m_token;
                    break;
                case "company":
                    m_document.BuiltinDocumentProperties.Company = m_token;
                    break;
                case "keywords":
                    m_document.BuiltinDocumentProperties.Keywords = m_token;
                    break;
                case "subject":
                    m_document.BuiltinDocumentProperties.Subject = m_token;
                    break;
            }
        }

        /// <summary>
        /// Returns the instruction up to its first space: "MERGEFIELD Name" gives "MERGEFIELD", and
        /// an instruction with no space is returned whole. Callers trim first, so leading spaces do
        /// not produce an empty name.
        /// </summary>
        private String GetFieldName(String fieldCode)
        {
            String name;
            if (fieldCode.Contains(Space))
            {

                int spaceIndex = fieldCode.IndexOf(Space);
               name = fieldCode.Substring(0, spaceIndex);
               
            }
            else
            {
                name = fieldCode;
            }
            return name;
        }

        /// <summary>
        /// Builds a field from the instruction and result collected since \field. The first word
        /// selects the FieldType. HYPERLINK and MERGEFIELD have their own helpers, and form fields
        /// also take the name, items and index read from \ffname, \ffl and \ffres. Each field
        /// created directly in the switch gets the trimmed instruction as FormattedResult and the
        /// current character formatting.
        /// </summary>
        private void AppendField()
        {
            string fieldCode = m_fieldCode.Trim();
            string fieldResult = m_fieldResult;
            WordField field = null;
            switch (GetFieldName(fieldCode))
            {
                case "PAGE":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldPage);
                    break;
                case "NUMPAGES":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldNumPages);
                    break;
                case "HYPERLINK":
                    AppendHyperlink(fieldCode, fieldResult);
                    break;
                case "MERGEFIELD":
                    AppendMergeField(fieldCode, fieldResult);
                    break;
                case "NEXT":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldNext);
                    break;
                case "NEXTIF":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldNextIf);
                    break;
                case "PRINTDATE":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldPrintDate);
                    break;
                case "CREATEDATE":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldCreateDate);
                    break;
                case "AUTHOR":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldAuthor);
                    break;
                case "COMMENTS":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldComments);
                    break;
                case "KEYWORD":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldKeyWord);
                    break;
                case "AUTONUM":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldAutoNum);
                    break;
                case "NUMWORD":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldNumWords);
                    break;
                case "INFO":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldInfo);
                    break;
                case "AUTOTEXT":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldAutoText);
                    break;
                case "SAVEDATE":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldSaveDate);
                    break;
                case "IF":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldIf);
                    break;
                case "DATE":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldData);
                    break;
                case "FORMTEXT":
                    field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldFormTextInput);
                    ((FormField)field).Name = m_formFieldName;
                    break;
                case "FORMDROPDOWN":
                    // Items are added in the order their \ffl groups appeared, and the selected
                    // index comes from \ffres.
                    DropDownFormField dropDown = (DropDownFormField)CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldFormDropDown);
                    dropDown.Name = m_formFieldName;
                    foreach (string item in m_formFieldItems)
                        dropDown.DropDownItems.Add(item);
                    dropDown.DropDownSelectedIndex = m_formFieldResult;
                    field = dropDown;
                    break;

                default:
                    ComponentPro.Word.TextRange textRange = CurrentParagraph.AppendText(fieldResult);
                    ApplyCharacterFormat(textRange.CharacterFormat, m_charFormat);
                    break;                
            }
            if (field != null)
            {
                field.FormattedResult = fieldCode;
                ApplyCharacterFormat(field.CharacterFormat, m_charFormat);
            }

        }
        /// <summary>
        /// The result text becomes the field's text. ParseFieldCode receives the whole instruction,
        /// for example "MERGEFIELD Name \* MERGEFORMAT".
        /// </summary>
        private void AppendMergeField(String fieldCode, String fieldResult)
        {
            MergeField mergeField = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldMergeField) as MergeField;
            mergeField.Text = fieldResult;
            mergeField.FormattedResult = fieldCode;
            mergeField.ParseFieldCode(fieldCode);
            ApplyCharacterFormat(mergeField.CharacterFormat, m_charFormat);
        }

        private void AppendHyperlink(string fieldCode, string fieldResult)
        {

            // The target is the text between the first and the last '"' of the instruction:
            // HYPERLINK \l "Intro" gives Intro. An instruction without quotes gives start 0 and
            // end -1, and Substring throws.
            int start = fieldCode.IndexOf('"') + 1;
            int end = fieldCode.LastIndexOf('"');
            string target = fieldCode.Substring(start, (end - start));
            WordField field = CurrentParagraph.AppendField(fieldResult, ComponentPro.Word.FieldType.FieldHyperlink);
            field.FormattedResult = fieldCode;
            ComponentPro.Word.Hyperlink hyperlink = new ComponentPro.Word.Hyperlink(field);

            // The link kind is decided in order. A target starting "mailto:" is an e-mail link;
            // targets starting "http", "www" or "ftp" are web links; an \l or \o switch before the
            // target makes a bookmark link; anything else is a file path.
            if (target.StartsWith("mailto:"))
            {
                hyperlink.Type = ComponentPro.Word.HyperlinkType.EMailLink;
                hyperlink.Uri = target;
            }
            else if (target.StartsWith("http") || target.StartsWith("www") || target.StartsWith("ftp") ||
                 target.StartsWith("https"))
            {
                hyperlink.Type = ComponentPro.Word.HyperlinkType.WebLink;
                hyperlink.Uri = target;
                // A picture read earlier in the field result becomes the displayed content of a
                // web link.
                if (m_fieldPicture != null)
                    hyperlink.PictureToDisplay = m_fieldPicture;
            }
            else if ((fieldCode.Substring(0, start + 1).Contains("\\l") || fieldCode.Substring(0, start + 1).Contains("\\o")))
            {
                hyperlink.Type = ComponentPro.Word.HyperlinkType.Bookmark;
                hyperlink.BookmarkName = target;
            }
            else
            {
                hyperlink.Type = ComponentPro.Word.HyperlinkType.FileLink;
                hyperlink.FilePath = target;
            }

            ApplyCharacterFormat(field.CharacterFormat, m_charFormat);

        }

        private void AppendPicture(String hexData)
        {
         
            // The hex becomes the image bytes, and the picture takes the settings gathered in
            // m_pictureFormat.
            byte[] imageData = HexToBytes(hexData);
            m_picture = CurrentParagraph.AppendPicture(imageData);
            ApplyPictureFormat(m_picture, m_pictureFormat);
        }

        private byte[] HexToBytes(String hexData)
        {
            // Line breaks and spaces are removed, then each pair of hex digits becomes one byte.
            // An odd last digit is ignored because the length is halved: "0A 1B2" gives 0x0A and
            // 0x1B. int.Parse throws on a non-hex character.
            hexData = hexData.Replace(CarriageReturn, "");
            hexData = hexData.Replace(LineFeed, "");
            hexData = hexData.Replace(Space, "");
            byte[] bytes = new byte[hexData.Length / 2];

            int i = 0;
            int z = 0;
            for (; i < hexData.Length / 2; i++)
            {
                String s = hexData.Substring(i * 2, 2);

                int value = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
                bytes[z++] = Convert.ToByte(value);
            }
            // Resetting c_O60 after one image means later text is not taken as image data until
            // another image keyword sets it again.
            m_tokenizer.c_O60 = false;
            return bytes;
        }

        /// <summary>
        /// Copies the collected picture settings onto a picture. PictureInfo is a class, so sizes
        /// filled in here are written back into the caller's instance.
        /// </summary>
        private void ApplyPictureFormat(ComponentPro.Word.Picture picture, RtfReader.PictureInfo info)
        {

            // When \picwgoal or \pichgoal gave no size, one is derived from \picw and \pich. For
            // metafiles the value is divided by 35.3. Otherwise it is scaled by 72/96 in integer
            // arithmetic, so picw 400 gives 300 and picw 401 also gives 300.
            if (m_isMetafile == true)
            {
                if (info.Width == 0)
                {
                    info.Width = info.PictureWidth / 35.3f;
                }
                if (info.Height == 0)
                {
                    info.Height = info.PictureHeight / 35.3f;
                }
            }
            else
            {
                if (info.Width == 0)
                {
                    info.Width = info.PictureWidth * 72 / 96;
                }
                if (info.Height == 0)
                {
                    info.Height = info.PictureHeight * 72 / 96;
                }
            }
            // Metafiles also have their scales recomputed from the size just settled.
            if (m_isMetafile)
            {
                info = ScaleMetafile(info);
            }
            // A zero or negative size, scale or position leaves the picture's own value. Origins,
            // alignment, wrapping and IsBelowText are always copied, defaults included.
            if (info.Height > 0)
            {
                picture.Height = info.Height;
            }
            if (info.Width > 0)
            {
                picture.Width = info.Width;
            }
            if (info.HeightScale > 0)
            {
                picture.HeightScale = info.HeightScale;
            }
            if (info.WidthScale > 0)
            {
                picture.WidthScale = info.WidthScale; 
            }
            picture.HorizontalOrigin = info.HorizontalOrigin;
            picture.VerticalOrigin = info.VerticalOrigin;
            picture.HorizontalAlignment = info.HorizontalAlignment;
            picture.TextWrappingStyle = info.TextWrappingStyle;
            picture.TextWrappingType = info.TextWrappingType;
            if (info.VerticalPosition > 0)
            {
                picture.VerticalPosition = info.VerticalPosition;
            }
            if (info.HorizontalPosition > 0)
            {
                picture.HorizontalPosition = info.HorizontalPosition;
            }

            picture.IsBelowText = info.IsBelowText;
            // Cleared so the next picture is treated as non-metafile unless its own keyword sets
            // the flag again.
            m_isMetafile = false;
        }

        /// <summary>
        /// Recomputes the scales from the displayed size. Trace with Width 100 and WidthScale 50:
        /// the scaled width is 50; times 914400 / 72 gives 635000; divided by 16910 gives about
        /// 37.55; times 100 / 100 leaves WidthScale at about 37.55. A zero scale gives 0 and a zero
        /// width gives NaN, and neither passes ApplyPictureFormat's "&gt; 0" checks.
        /// </summary>
        private RtfReader.PictureInfo ScaleMetafile(RtfReader.PictureInfo info)
        {
            int divisor = m_isMetafile ? 16910 : 12689;
            Single scaledWidth = info.Width * info.WidthScale / 100f;
            Single scaledHeight = info.Height * info.HeightScale / 100f;
            Single emuWidth = 914400f * scaledWidth / 72f;
            info.WidthScale = emuWidth / divisor * 100f / info.Width;

            Single emuHeight = 914400f * scaledHeight / 72f;
            info.HeightScale = emuHeight / divisor * 100f / info.Height;
            return info;
        }

        /// <summary>
        /// Copies the paragraph properties that the source reports through IsSet, each checked by
        /// its own index. Flags such as Keep, KeepFollow, PageBreakBefore and WidowControl are
        /// copied only when true, so they can turn on in the target but never turn off.
        /// </summary>
        private void CopyParagraphFormat(ComponentPro.Word.ParagraphFormat source, ComponentPro.Word.ParagraphFormat target)
        {
            if (source.IsSet(21))
            {
                target.BackColor = source.BackColor;
            }
            if (source.IsSet(8))
            {
                target.BeforeSpacing = source.BeforeSpacing;
            }
            if (source.IsSet(9))
            {
                target.AfterSpacing = source.AfterSpacing;
            }
            if (source.IsSet(31) && source.Bidi == true)
            {
                target.Bidi = true;
            }
            // Borders are passed to c_MMW on every call, with no IsSet check.
            target.Borders.c_MMW(source.Borders);
            if (source.IsSet(22) && source.ColumnBreakAfter == true)
            {
                target.ColumnBreakAfter = true;
            }
            if (source.IsSet(71) && source.c_YFY == true)
            {
                target.c_YFY = true;
            }
            if (source.IsSet(5))
            {
                target.FirstLineIndent = source.FirstLineIndent;
            }
            if (source.IsSet(70))
            {
                target.c_ZD1 = source.c_ZD1;
            }
            if (source.IsSet(32))
            {
                target.c_WUN = source.c_WUN;
            }            
            if (source.IsSet(0))
            {
                target.HorizontalAlignment = source.HorizontalAlignment;
            }
            if (source.IsSet(6) && source.Keep == true)
            {
                target.Keep = true;
            }
            if (source.IsSet(10) && source.KeepFollow == true)
            {
                target.KeepFollow = true;
            }
            if (source.IsSet(2))
            {
                target.LeftIndent = source.LeftIndent;
            }

            // FirstLineIndent is copied again unconditionally, so the target always takes the
            // source's value even when IsSet(5) was false.
            target.FirstLineIndent = source.FirstLineIndent;

            // Line spacing follows m_lineSpacingSet (set by \slmult since the last \pard), not
            // anything in the source.
            if (m_lineSpacingSet)
            {
                target.LineSpacing = source.LineSpacing;
                target.LineSpacingRule = source.LineSpacingRule;

            }
            if (source.IsSet(56) && source.OutlineLevel != ComponentPro.Word.OutlineLevel.BodyText)
            {
                target.OutlineLevel = source.OutlineLevel;
            }
            if (source.IsSet(13) && source.PageBreakAfter == true)
            {
                target.PageBreakAfter = true;
            }
            if (source.IsSet(12) && source.PageBreakBefore == true)
            {
                target.PageBreakBefore = true;
            }
            if (source.IsSet(3))
            {
                target.RightIndent = source.RightIndent;
            }
            // These two values are copied whenever the target is Bidi, including when Bidi was
            // only just copied across above.
            if (target.Bidi == true)
            {
                target.c_XS0 = source.c_XS0;
                target.c_BE1 = source.c_BE1;
            }
            if (source.IsSet(55) && source.SpaceAfterAuto == true)
            {
                target.SpaceAfterAuto = true;
            }
            if (source.IsSet(54) && source.SpaceBeforeAuto == true)
            {
                target.SpaceBeforeAuto = true;
            }
            if (source.IsSet(33))
            {
                target.c_AWX = source.c_AWX;
            }
            if (source.IsSet(11) && source.WidowControl == true)
            {
                target.WidowControl = true;
            }
            if (source.c_OGY == true)
            {
                target.c_OGY = true;
            }
            if (source.IsSet(33))
            {
                target.c_AWX = source.c_AWX;
            }
        }

        /// <summary>
        /// Routes a control word. Inside a header table it goes to that table's handler. The style
        /// sheet uses ProcessDocumentControl, so its formatting words build the style's paragraph
        /// and character state; list-table words that are not handled also fall through to it.
        /// </summary>
        private void ProcessControlWord(string token, string keyword, string parameter)
        {
            if (m_currentTable != ComponentPro.Word.RtfTableType.None)
            {
                switch (m_currentTable)
                {
                    case ComponentPro.Word.RtfTableType.FontTable:
                        ProcessFontTable(m_token, keyword, parameter);
                        break;
                    case ComponentPro.Word.RtfTableType.ColorTable:
                        ProcessColorTable(m_token, keyword, parameter);
                        break;
                    case ComponentPro.Word.RtfTableType.StyleSheet:
                        ProcessDocumentControl(token, keyword, parameter);
                        break;
                    case ComponentPro.Word.RtfTableType.ListTable:
                    case ComponentPro.Word.RtfTableType.ListOverrideTable:
                        ProcessListTable(m_token, keyword, parameter);
                        break;
                }
            }
            else
            {
                switch (keyword)
                {
                    case "fonttbl":
                        m_font = new RtfFont();
                        m_currentTable = ComponentPro.Word.RtfTableType.FontTable;
                        m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.FontTable;
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "stylesheet":
                        m_currentTable = ComponentPro.Word.RtfTableType.StyleSheet;
                        m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.StyleSheet;
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "listtable":
                        m_currentTable = ComponentPro.Word.RtfTableType.ListTable;
                        m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.ListTable;
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "listoverridetable":
                        m_currentTable = ComponentPro.Word.RtfTableType.ListOverrideTable;
                        m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.ListOverrideTable;
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "colortbl":
                        m_currentTable = ComponentPro.Word.RtfTableType.ColorTable;
                        m_tokenizer.c_P60 = ComponentPro.Word.RtfTableType.ColorTable;
                        m_color = new RtfColor();
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "info":
                        m_inInfo = true;
                        m_groupStack.Push(OpenBrace);
                        break;
                    case "userprops":
                        m_inUserProps = true;
                        m_groupStack.Push(OpenBrace);
                        break;
                    default:
                        ProcessDocumentControl(token, keyword, parameter);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles words in the list and list override tables. The level's paragraph and character
        /// words land on the scratch paragraph and state that StartListLevel begins.
        /// </summary>
        private void ProcessListTable(string token, string keyword, string parameter)
        {
            string styleName = null;
            // Inside the \leveltext of an Arabic level, a token '0N sets NumberPrefix to N
            // characters valued 0 to N-1, each followed by '.'; for example '02 gives char 0, ".",
            // char 1, ".". The token directly after \leveltext is skipped, '00 clears the prefix,
            // and a token ending in "." sets the suffix to ".".
            if (m_inLevelText && CurrentListLevel.PatternType == ComponentPro.Word.ListNumberType.Arabic && m_lastControlWord != "leveltext")
            {
                if (token.StartsWith("'01"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + ".";
                else if (token.StartsWith("'02"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + ".";
                else if (token.StartsWith("'03"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + "." +
                                     Convert.ToChar(2) + ".";
                else if (token.StartsWith("'04"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + "." +
                                     Convert.ToChar(2) + "." +
                                     Convert.ToChar(3) + ".";
                else if (token.StartsWith("'05"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + "." +
                                     Convert.ToChar(2) + "." +
                                     Convert.ToChar(3) + "." +
                                     Convert.ToChar(4) + ".";
                else if (token.StartsWith("'06"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + "." +
                                     Convert.ToChar(2) + "." +
                                     Convert.ToChar(3) + "." +
                                     Convert.ToChar(4) + "." +
                                     Convert.ToChar(5) + ".";
                else if (token.StartsWith("'07"))
                    CurrentListLevel.NumberPrefix = Convert.ToChar(0) + "." +
                                    Convert.ToChar(1) + "." +
                                    Convert.ToChar(2) + "." +
                                    Convert.ToChar(3) + "." +
                                    Convert.ToChar(4) + "." +
                                    Convert.ToChar(5) + "." +
                                    Convert.ToChar(6) + ".";
                else if (token.StartsWith("'00"))
                    CurrentListLevel.NumberPrefix = null;

                if (token.EndsWith("."))
                    CurrentListLevel.NumberSufix = ".";
                else
                    CurrentListLevel.NumberSufix = string.Empty;
            }
            switch (keyword)
            {
                // Each \list starts a new ListStyle named with a fresh GUID so names cannot
                // collide, and level numbering restarts at -1.
                case "list":
                   
                    CurrentListStyle = new ComponentPro.Word.ListStyle(m_document);
                    System.Guid listGuid = System.Guid.NewGuid();
                    string guidText = listGuid.ToString();
                    styleName = "ListStyle" + guidText;
                    m_listStyleName = styleName;
                    CurrentListStyle.Name=styleName;
                    m_levelIndex = -1;
                    break;
                case "ls":

                    // In the override table, \lsN maps its token to the style created at this
                    // override's \listid.
                    if (m_currentTable == ComponentPro.Word.RtfTableType.ListOverrideTable)
                    {
                        m_listOverrides.Add(token, CurrentListStyle.Name);
                    }
                    break;
                case "listlevel":
                    StartListLevel();
                    break;
                // 0 gives a tab, 1 a space and 3 nothing; 2 leaves the level's current follow
                // character.
                case "levelfollow":
                    switch (Convert.ToInt32(parameter))
                    {
                        case 0:
                            CurrentListLevel.FollowCharacter = ComponentPro.Word.FollowCharacterType.Tab;
                            break;
                        case 1:
                            CurrentListLevel.FollowCharacter = ComponentPro.Word.FollowCharacterType.Space;
                            break;
                        case 2:
                            break;
                        case 3:
                            CurrentListLevel.FollowCharacter = ComponentPro.Word.FollowCharacterType.Nothing;
                            break;
                    }
                    break;
                case "levelstartat":
                    CurrentListLevel.StartAt = Convert.ToInt32(parameter);
                    break;
                // 23 makes the list bulleted. Any other value makes it numbered: 0 to 4 choose
                // Arabic, upper or lower Roman and upper or lower letter, and other values fall
                // back to Arabic.
                case "levelnfcn":
                case "levelnfc":
                    int numberFormat = Convert.ToInt32(parameter);
                    switch (numberFormat)
                    {
                        case 23:
                            CurrentListStyle.ListType = ComponentPro.Word.ListType.Bulleted;
                            CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.Bullet;
                            break;
                        default:
                            CurrentListStyle.ListType = ComponentPro.Word.ListType.Numbered;
                            switch (numberFormat)
                            {
                                case 0:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.Arabic;
                                    break;
                                case 1:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.UppercaseRoman;
                                    break;
                                case 2:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.LowercaseRoman;
                                    break;
                                case 3:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.UppercaseLetter;
                                    break;
                                case 4:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.LowercaseLetter;
                                    break;
                                default:
                                    CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.Arabic;
                                    break;
                            }
                            break;
                    }
                    break;
                case "leveljc":
                    switch (Convert.ToInt32(parameter))
                    {
                        case 0:
                            CurrentListLevel.NumberAlignment = ComponentPro.Word.ListNumberAlignment.Left;
                            break;
                        case 1:
                            CurrentListLevel.NumberAlignment = ComponentPro.Word.ListNumberAlignment.Center;
                            break;
                        case 2:
                            CurrentListLevel.NumberAlignment = ComponentPro.Word.ListNumberAlignment.Right;
                            break;
                    }
                    break;
                case "levelnorestart":
                    int noRestart = Convert.ToInt32(parameter);
                    switch (noRestart)
                    {
                        case 1:
                            CurrentListLevel.NoRestartByHigher = true;
                            break;
                        case 0:
                            CurrentListLevel.NoRestartByHigher = false;
                            break;
                    }
                    break;

                // The left indent also becomes the text position; \li720 gives 36 points for both.
                case "lin":
                case "li":
                    float leftIndent = TwipsToPoints(parameter);
                    CurrentListLevel.ParagraphFormat.LeftIndent = leftIndent;
                    CurrentListLevel.TextPosition = leftIndent;
                    break;
                case "fi":
                    float firstIndent = TwipsToPoints(parameter);
                    CurrentListLevel.ParagraphFormat.FirstLineIndent = firstIndent;
                    break;
                // A negative \fi arrives as keyword "fi-" because SplitControlWord moves the '-'
                // into the keyword, and the sign is put back here: \fi-360 gives -18 points.
                case "fi-":
                    float negativeIndent = TwipsToPoints(parameter);
                    CurrentListLevel.ParagraphFormat.FirstLineIndent = negativeIndent * -1;
                    break;

                // In the list table, the finished style is stored under its full "listid…" token.
                // In the override table the same token finds it, and a copy is added to the
                // document under an "LfoStyle_" GUID name; that copy becomes CurrentListStyle for
                // the \ls that follows.
                case "listid-":
                case "listid":
                    if (m_currentTable == ComponentPro.Word.RtfTableType.ListTable)
                    {
                        m_listStyles.Add(token, CurrentListStyle);
                    }
                    else if (m_currentTable == ComponentPro.Word.RtfTableType.ListOverrideTable)
                    {
                        m_levelIndex = -1;
                        foreach (KeyValuePair<string, ComponentPro.Word.ListStyle> entry in m_listStyles)
                        {
                            if (entry.Key == token)
                            {
                                styleName = "LfoStyle_" + System.Guid.NewGuid().ToString();
                                CurrentListStyle = m_document.AddListStyle(entry.Value.ListType, styleName);
                                CopyListStyle(entry.Value, CurrentListStyle);
                                CurrentListStyle.Name = styleName;
                            }
                        }
                    }
                    break;
                case "levelold":
                    m_levelOld = true;
                    break;
                case "levelspace":
                    float levelSpace = TwipsToPoints(parameter);
                    if (m_levelOld)
                    {
                        CurrentListLevel.TabSpaceAfter = levelSpace;
                    }
                    break;

                case "tx":
                    float tabPosition = TwipsToPoints(parameter);
                    CurrentListLevel.TabSpaceAfter = tabPosition;
                    break;
                // Fonts are matched on the number alone here: \f2 matches key "f2" through its
                // digits "2".
                case "f":
                case "af":
                    foreach (var kv in m_fonts)
                    {
                        string fontKey = kv.Key;
                        string[] keyParts = SplitControlWord(fontKey);
                        if (keyParts[1] == parameter)
                        {
                            CurrentFont = kv.Value;
                            CurrentListLevel.CharacterFormat.FontName = CurrentFont.Name;
                        }
                    }
                    break;
                case "b":
                    // \b or \b1 turns bold on and \b0 turns it off.
                    if (parameter != null && Convert.ToInt32(parameter) == 0)
                    {
                        CurrentListLevel.CharacterFormat.Bold = false;
                    }
                    else CurrentListLevel.CharacterFormat.Bold = true;
                    break;
                case "u-":
                    int charCode = 65536 - Convert.ToInt32(parameter);
                    char bullet = (char)charCode;
                    CurrentListLevel.BulletCharacter = bullet.ToString();
                    break;

                case "leveltext":
                    m_inLevelText = true;
                    break;
                // Other words, such as \fs or \qc, go to ProcessDocumentControl and act on the
                // level's scratch paragraph and state.
                default:
                    ProcessDocumentControl(token, keyword, parameter);
                    break;
            }
        }

        /// <summary>
        /// Begins a \listlevel group. It pushes for the group's own brace, advances the level index
        /// and picks the level to fill. In the list table a new level is created and m_levelIndex
        /// takes c_JEC's return value. In an override the existing level at that index is reused,
        /// or a new one is made when the index is past the end. A scratch paragraph and character
        /// state then collect the level's formatting until OnGroupEnd commits it.
        /// </summary>
        private void StartListLevel()
        {
            m_listLevelStack.Push(OpenBrace);
            m_inListLevel = true;
            m_levelIndex = m_levelIndex + 1;
            if (m_currentTable == ComponentPro.Word.RtfTableType.ListTable)
            {
                CurrentListLevel = new ComponentPro.Word.ListLevel(CurrentListStyle);
                m_levelIndex = CurrentListStyle.Levels.c_JEC(CurrentListLevel);
            }
            else if (m_currentTable == ComponentPro.Word.RtfTableType.ListOverrideTable)
            {
                // poziom istniejącego stylu listy
                if (m_levelIndex >= 0 && m_levelIndex < CurrentListStyle.Levels.Count)
                {
                    CurrentListLevel = CurrentListStyle.Levels[m_levelIndex];
                }
                else
                {
                    CurrentListLevel = new ComponentPro.Word.ListLevel(CurrentListStyle);
                }
            }
            m_inLevelText = false;
            m_levelOld = false;
            CurrentParagraph = new ComponentPro.Word.Paragraph(m_document);
            m_charFormat = new RtfReader.CharacterState();
        }

        

        /// <summary>
        /// Copies the character properties that the source reports as set. A font name of "Times
        /// New Roman" and an underline of None are not copied. The bidi font name and size are
        /// copied only when the source is Bidi.
        /// </summary>
        private void CopyCharacterFormat(ComponentPro.Word.CharacterFormat source, ComponentPro.Word.CharacterFormat target)
        {

            if (source.IsSet(3))
            {
                target.FontSize = source.FontSize;
            }
            if (source.IsSet(1))
            {
                target.TextColor = source.TextColor;
            }
            if (source.IsSet(2) && source.FontName != "Times New Roman")
            {
                target.FontName = source.FontName;
            }

            if (source.IsSet(4))
            {
                target.Bold = source.Bold;
            }
            if (source.IsSet(5))
            {
                target.Italic = source.Italic;
            }
            if (source.IsSet(7) && source.UnderlineStyle != ComponentPro.Word.UnderlineStyle.None)
            {
                target.UnderlineStyle = source.UnderlineStyle;
            }
            if (source.IsSet(63))
            {
                target.HighlightColor = source.HighlightColor;
            }
            if (source.IsSet(50))
            {
                target.Shadow = source.Shadow;
            }
            if (source.IsSet(18))
            {
                target.CharacterSpacing = source.CharacterSpacing;
            }
            if (source.IsSet(14))
            {
                target.DoubleStrike = source.DoubleStrike;
            }
            if (source.IsSet(51))
            {
                target.Emboss = source.Emboss;
            }
            if (source.IsSet(52))
            {
                target.Engrave = source.Engrave;
            }
            if (source.IsSet(10))
            {
                target.SubSuperScript = source.SubSuperScript;
            }
            if (source.IsSet(9))
            {
                target.TextBackgroundColor = source.TextBackgroundColor;
            }
            if (source.IsSet(54))
            {
                target.AllCaps = source.AllCaps;
            }
            if (source.Bidi == true)
            {
                target.Bidi = true;
                target.FontNameBidi = source.FontNameBidi;
                target.FontSizeBidi = source.FontSizeBidi;
            }
            if (source.IsSet(59))
            {
                target.BoldBidi = source.BoldBidi;
            }
            if (source.IsSet(109))
            {
                target.c_VE1 = source.c_VE1;
            }
            if (source.IsSet(53))
            {
                target.Hidden = source.Hidden;
            }
            if (source.IsSet(55))
            {
                target.SmallCaps = source.SmallCaps;
            }
        }

        /// <summary>
        /// Copies the type, the name and each level's settings by index, so the target must already
        /// have at least as many levels as the source. Bullet, prefix and suffix are copied only
        /// when not null, and the two flags only when true; otherwise the target keeps its own
        /// values.
        /// </summary>
        private void CopyListStyle(ComponentPro.Word.ListStyle source, ComponentPro.Word.ListStyle target)
        {

            target.ListType = source.ListType;
            target.Name = source.Name;
            for (int i = 0; i < source.Levels.Count; i++)
            {

                target.Levels[i].ParagraphFormat.LeftIndent = source.Levels[i].ParagraphFormat.LeftIndent;
                target.Levels[i].ParagraphFormat.FirstLineIndent = source.Levels[i].ParagraphFormat.FirstLineIndent;
                target.Levels[i].CharacterFormat.FontName = source.Levels[i].CharacterFormat.FontName;
                if (source.Levels[i].BulletCharacter != null)
                {
                    target.Levels[i].BulletCharacter = source.Levels[i].BulletCharacter;
                }
                target.Levels[i].FollowCharacter = source.Levels[i].FollowCharacter;
                if (source.Levels[i].c_OAZ == true)
                    target.Levels[i].c_OAZ = source.Levels[i].c_OAZ;
                if (source.Levels[i].NoRestartByHigher == true)
                    target.Levels[i].NoRestartByHigher = source.Levels[i].NoRestartByHigher;
                target.Levels[i].NumberAlignment = source.Levels[i].NumberAlignment;
                target.Levels[i].NumberPosition = source.Levels[i].NumberPosition;
                if (source.Levels[i].NumberPrefix != null)
                    target.Levels[i].NumberPrefix = source.Levels[i].NumberPrefix;
                if (source.Levels[i].NumberSufix != null)
                    target.Levels[i].NumberSufix = source.Levels[i].NumberSufix;
                target.Levels[i].PatternType = source.Levels[i].PatternType;
                target.Levels[i].StartAt = source.Levels[i].StartAt;
                target.Levels[i].TabSpaceAfter = source.Levels[i].TabSpaceAfter;
                target.Levels[i].TextPosition = source.Levels[i].TextPosition;
            }
        }

        private void ProcessPageNumbering(string token, string keyword, string parameter)
        {
            // Reached for every token starting with "pgn". A word of that kind that is not listed
            // sets Arabic numbering.
            switch (keyword)
            {

                case "pgnstarts":
                    CurrentSection.PageSetup.PageStartingNumber = Convert.ToInt32(parameter);
                    break;
                // \pgnrestart sets the start to 1, and a later \pgnstarts overrides it.
                case "pgnrestart":
                    CurrentSection.PageSetup.RestartPageNumbering = true; //ustawiamy nową numerację
                    CurrentSection.PageSetup.PageStartingNumber = 1; //ustawiamy początkowy numer
                    break;
                case "pgndec":
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.Arabic;
                    break;
                case "pgnucrm":
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.UppercaseRoman;
                    break;
                case "pgnlcrm":
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.LowercaseRoman;
                    break;
                case "pgnucltr":
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.UppercaseLetter;
                    break;
                case "pgnlcltr":
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.LowercaseLetter;
                    break;
                default:
                    CurrentSection.PageSetup.PageNumberStyle = ComponentPro.Word.PageNumberStyle.Arabic;
                    break;
            }
        }

        private void ProcessLineNumbering(string token, string keyword, string parameter)
        {
            // Reached for every token starting with "line", so \line, a manual line break, is
            // handled here as well as the line-numbering settings.
            switch (keyword)
            {
                case "linex":
                    CurrentSection.PageSetup.LineNumberingDistanceFromText = Convert.ToSingle(parameter);
                    break;
                case "linestarts":
                    //początkowy numer linii
                    CurrentSection.PageSetup.LineNumberingStartValue = Convert.ToInt32(parameter);
                    break;
                case "lineppage":
                    //Start numerów linii od nowa na nowej stronie
                    CurrentSection.PageSetup.LineNumberingMode = ComponentPro.Word.LineNumberRestartMode.RestartPage;
                    break;
                case "linecont":
                    //Numeracja linii ciągła
                    CurrentSection.PageSetup.LineNumberingMode = ComponentPro.Word.LineNumberRestartMode.Continuous;
                    break;
                case "line":
                    CurrentParagraph.AppendBreak(ComponentPro.Word.BreakType.LineBreak);
                    break;
            }
        }
        private void ProcessFontTable(string token, string keyword, string parameter)
        {
            // Each \f or \af starts a new entry keyed by its full token, for example "f1", and its
            // number is stored as Charset. Other font-table words are ignored. An \f with no
            // digits gives Charset 0, since Convert.ToInt32 of null is 0.
            if (keyword == "f" || keyword == "af")
            {
                m_font = new RtfFont();
                m_font.Key = token;
                m_font.Charset = Convert.ToInt32(parameter);
            }
        }

        private void ProcessColorTable(string token, string keyword, string parameter)
        {
            // Sets one channel of the entry being built. AddColor stores the entry when ';'
            // follows \blue.
            switch (keyword)
            {
                case "red":
                    m_color.Red = Convert.ToInt32(parameter);
                    break;
                case "green":
                    m_color.Green = Convert.ToInt32(parameter);
                    break;
                case "blue":
                    m_color.Blue = Convert.ToInt32(parameter);
                    break;
            }
        }

        private void ProcessDocumentControl(string token, string keyword, string parameter)
        {
            // Prefix checks run before the keyword switch. Inside a picture, every word goes to
            // ProcessPictureProperty. Otherwise tokens starting with "line", "pgn", "brdr" and
            // "vert" go to their handlers, user properties accept only \proptype, and \'xx
            // characters outside destinations become text.
            if (m_inPicture == true)
            {
                ProcessPictureProperty(token, keyword, parameter);
            }
            else if (token.StartsWith("line"))
            {
                //Opcje numerów jak Wstaw numer, Wstaw numery wierszy itd.
                ProcessLineNumbering(token, keyword, parameter);
            }
            else if (token.StartsWith("pgn"))
            {
                ProcessPageNumbering(token, keyword, parameter);
            }
            else if (token.StartsWith("brdr"))
            {
                ProcessBorder(token, keyword, parameter);
            }
            else if (token.StartsWith("vert"))
            {
                ProcessVerticalAlignment(token, keyword, parameter);
            }
            else if (m_inUserProps == true)
            {
                if (m_token.StartsWith("proptype"))
                {
                    m_propertyType = (VariantType)System.Convert.ToInt64(parameter);
                }
            }
            else if (token.StartsWith("'") && m_inDestination != true)
            {
                //Przekaż znaków symbolu 'XX
                m_afterHexChar = true;
                // A decoded character goes back through ProcessText like ordinary text; tokens too
                // short to decode give null and are skipped.
                string decoded = DecodeHexChar(token);
                if (decoded != null)
                {
                    ProcessText(decoded);
                }
            }
            else
            {
                switch (keyword)
                {
                    // In the style sheet, \s starts a new entry with a fresh scratch paragraph and
                    // state. In the body it applies the style whose key equals the whole token,
                    // for example "s2".
                    case "s":
                        if (m_currentTable == ComponentPro.Word.RtfTableType.StyleSheet)
                        {
                            m_styleKey = m_token;
                            m_paragraphStyle = new ComponentPro.Word.ParagraphStyle(m_document);
                            m_paragraph = new ComponentPro.Word.Paragraph(m_document); //nowy paragraf
                            m_charFormat = new RtfReader.CharacterState();
                            m_styleName = string.Empty;
                        }
                        else
                        {
                            foreach (var styleEntry in m_paragraphStyles)
                            {
                                if (styleEntry.Key == m_token)
                                {
                                    CurrentParagraph.ApplyStyle(styleEntry.Value.Name);
                                }
                            }
                        }
                        break;
                    // Each \colno adds a column with width 1 and space 1, which later \colw and
                    // \colsr words adjust.
                    case "colno":
                        CurrentColumn = CurrentSection.AddColumn(1f, 1f);
                        break;
                    case "colsx":
                    case "colsr":
                        CurrentColumn.Space = TwipsToPoints(parameter);
                        break;
                    case "colw":
                        m_column.Width = TwipsToPoints(parameter);
                        break;
                    // Values 0 to 5 map to view types; 2 and 5 both give outline layout.
                    case "viewkind":
                        int viewKind = Convert.ToInt32(parameter);
                        switch (viewKind)
                        {
                            case 0:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.None;
                                break;
                            case 1:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.NormalLayout;
                                break;
                            case 2:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.OutlineLayout;
                                break;
                            case 3:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.PrintLayout;
                                break;
                            case 4:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.WebLayout;
                                break;
                            case 5:
                                m_document.ViewSetup.DocumentViewType = ComponentPro.Word.DocumentLayout.OutlineLayout;
                                break;
                        }
                        break;
                    case "viewscale":
                        m_document.ViewSetup.ZoomPercent = Convert.ToInt32(parameter);
                        break;
                    case "viewzk":
                        int zoomKind = Convert.ToInt32(parameter);
                        switch (zoomKind)
                        {
                            case 0:
                                m_document.ViewSetup.ZoomType = ComponentPro.Word.ZoomType.None;
                                break;
                            case 1:
                                m_document.ViewSetup.ZoomType = ComponentPro.Word.ZoomType.FullPage;
                                break;
                            case 2:
                                m_document.ViewSetup.ZoomType = ComponentPro.Word.ZoomType.PageWidth;
                                break;
                            case 3:
                                m_document.ViewSetup.ZoomType = ComponentPro.Word.ZoomType.TextFit;
                                break;

                        }
                        break;
                    case "facingp":
                        m_facingPages = true;
                        break;
                    case "lndscpsxn":
                        m_pageSetup.Orientation = ComponentPro.Word.PageOrientation.Landscape;
                        break;
                    // \titlepg marks a different first page and sets the section's LinkToPrevious.
                    case "titlepg":
                        CurrentSection.PageSetup.DifferentFirstPage = true;
                        CurrentSection.HeadersFooters.LinkToPrevious = true;
                        break;
                    // Header and footer words push for their own group's brace and point m_body at
                    // the matching header or footer of the current section, so the following
                    // paragraphs go there.
                    case "header":
                    case "headerr":
                        m_inHeader = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.OddHeader;
                        m_body = CurrentSection.HeadersFooters.OddHeader;
                        break;
                    case "headerl":
                        m_inHeader = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.EvenHeader;
                        m_body = CurrentSection.HeadersFooters.EvenHeader;
                        break;
                    case "headerf":
                        m_inHeader = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.FirstPageHeader;
                        m_body = CurrentSection.HeadersFooters.FirstPageHeader;
                        break;
                    case "footerl":
                        m_inFooter = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.EvenFooter;
                        m_body = CurrentSection.HeadersFooters.EvenFooter;
                        break;
                    case "footerf":
                        m_inFooter = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.FirstPageFooter;
                        m_body = CurrentSection.HeadersFooters.FirstPageFooter;
                        break;
                    case "footer":
                    case "footerr":
                        m_inFooter = true;
                        m_headerFooterStack.Push(OpenBrace);
                        m_headerFooterType = ComponentPro.Word.HeaderFooterType.OddFooter;
                        m_body = CurrentSection.HeadersFooters.OddFooter;
                        break;
                    // \pard and \plain are ignored inside list text, whose formatting is kept
                    // separate.
                    case "pard":
                        if (m_inListText == true)
                        {
                            break;
                        }
                        ResetParagraph();
                        break;
                    case "plain":
                        if (m_inListText == true)
                        {
                            break;
                        }
                        m_charFormat = new RtfReader.CharacterState();
                        m_savedCharFormat = null;
                        m_inRtlRun = false;
                        break;
                    case "par":
                        EndParagraph();
                        break;
                    // A \rtlch right after '{' starts a nested run. Inside an RTL run it first
                    // saves the run's state (once), then starts from that saved copy, so {\rtlch
                    // …} inside a run keeps the run's bold or size. Elsewhere \rtlch starts a new
                    // RTL run from a fresh state, which drops earlier character formatting.
                    case "rtlch":
                        if (m_previousToken == "{")
                        {
                            if (m_inRtlRun == true && m_savedCharFormat == null)
                            {
                                m_savedCharFormat = new RtfReader.CharacterState();
                                CopyCharFormat(m_charFormat, m_savedCharFormat);
                            }
                            m_charFormat = new RtfReader.CharacterState();
                            if (m_inRtlRun == true)
                            {
                                CopyCharFormat(m_savedCharFormat, m_charFormat);
                            }
                            m_charFormat.RightToLeft = RtfReader.Toggle.On;
                        }
                        else
                        {
                            m_inRtlRun = true;
                            m_charFormat = new RtfReader.CharacterState();
                            m_charFormat.RightToLeft = RtfReader.Toggle.On;
                        }
                        break;
                    case "ltrch":
                        m_charFormat.RightToLeft = RtfReader.Toggle.Off;
                        break;
                    case "shad":
                        m_charFormat.Shadow = true;
                        break;
                    // \sa with no number gives 0 points.
                    case "sa":
                        float afterSpacing = 0;
                        if (parameter != null)
                        {
                            afterSpacing = TwipsToPoints(parameter);
                        }
                        CurrentParagraph.ParagraphFormat.AfterSpacing = afterSpacing;
                        break;
                    case "saauto":
                        if (Convert.ToInt32(parameter) == 1)
                        {
                            CurrentParagraph.ParagraphFormat.SpaceAfterAuto = true;
                        }
                        break;
                    case "sb":
                        float beforeSpacing = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.BeforeSpacing = beforeSpacing;
                        break;
                    case "sbauto":
                        if (Convert.ToInt32(parameter) == 1)
                        {
                            CurrentParagraph.ParagraphFormat.SpaceBeforeAuto = true;
                        }
                        break;
                    // Font size is given in half-points: \fs24 gives 12. A bare \fs gives 0, which
                    // ApplyCharacterFormat ignores.
                    case "fs":
                        float fontSize = 0f;
                        if (parameter != null)
                        {
                            fontSize = (float.Parse(parameter) / 2);
                        }
                        m_charFormat.FontSize = fontSize;
                        break;
                    case "sl":
                        float lineSpacing = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.LineSpacing = lineSpacing;
                        break;
                    // \slmult0 gives AtLeast and \slmult1 gives Multiple. Either value marks line
                    // spacing for CopyParagraphFormat to carry.
                    case "slmult":
                        m_lineSpacingSet = true;
                        int lineRule = Convert.ToInt32(parameter);
                        switch (lineRule)
                        {
                            case 0:
                                CurrentParagraph.ParagraphFormat.LineSpacingRule = ComponentPro.Word.LineSpacingRule.AtLeast;
                                break;

                            case 1:
                                CurrentParagraph.ParagraphFormat.LineSpacingRule = ComponentPro.Word.LineSpacingRule.Multiple;
                                break;
                        }
                        break;
                    // Body \f compares full tokens, so "f2" matches key "f2".
                    case "f":
                        foreach (var fontEntry in m_fonts)
                        {
                            string fontKey = fontEntry.Key;
                            if (fontKey == token)
                            {
                                CurrentFont = fontEntry.Value;
                                m_charFormat.FontName = CurrentFont.Name;
                            }
                        }
                        break;
                    // \cf0 gives black without a lookup. Other indexes are looked up in the color
                    // table; an index that is not present keeps CurrentColor at the last color
                    // looked up anywhere.
                    case "cf":
                        if (Convert.ToInt32(parameter) == 0)
                        {
                            m_charFormat.TextColor = System.Drawing.Color.Black;
                        }
                        else
                        {
                            int colorIndex = Convert.ToInt32(parameter);
                            foreach (var colorEntry in m_colors)
                            {
                                if (colorEntry.Key == colorIndex)
                                {
                                    CurrentColor = colorEntry.Value;
                                }
                            }
                            SetTextColor(CurrentColor);
                        }
                        break;
                    case "qc":
                        CurrentParagraph.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Center;
                        break;

                    case "qj":
                        CurrentParagraph.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Justify;
                        break;

                    case "ql":
                        CurrentParagraph.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Left;
                        break;

                    case "qr":
                        CurrentParagraph.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Right;
                        break;

                    // Tab words take effect only outside the style sheet, list levels and list
                    // text.
                    case "tx":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListLevel != true && m_inListText != true)
                        {
                            // \tx completes the stop: its position is set, it is stored as stop
                            // number m_tabCount+1, and a new stop begins for the next definition.
                            m_tabStop.Position = TwipsToPoints(parameter);
                            m_tabStops.Add(m_tabCount = m_tabCount + 1, m_tabStop);
                            m_tabStop = new RtfTabStop();
                        }
                        break;
                    case "tqc":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Justification = ComponentPro.Word.TabJustification.Centered;
                        }
                        break;
                    case "tqr":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Justification = ComponentPro.Word.TabJustification.Right;
                        }
                        break;
                    case "tqdec":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Justification = ComponentPro.Word.TabJustification.Decimal;
                        }
                        break;
                    case "tb":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Justification = ComponentPro.Word.TabJustification.Bar;
                            m_tabStop.Position = TwipsToPoints(parameter);
                        }
                        break;
                    case "tlmdot":
                    case "tldot":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Leader = ComponentPro.Word.TabLeader.Dotted;
                        }
                        break;
                    case "tleq":
                    case "tlhyph":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Leader = ComponentPro.Word.TabLeader.Hyphenated;
                        }
                        break;
                    case "tlul":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Leader = ComponentPro.Word.TabLeader.Single;
                        }
                        break;
                    case "tlth":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabStop.Leader = ComponentPro.Word.TabLeader.Heavy;
                        }
                        break;
                    case "tab":
                        if (m_currentTable != ComponentPro.Word.RtfTableType.StyleSheet
                            && m_inListText != true && m_inListLevel != true)
                        {
                            m_tabIndex += 1;
                            // With no stops defined since \pard, each \tab adds a 36-point left
                            // stop and a tab character. Otherwise the Nth \tab adds the Nth stored
                            // stop: the second \tab after \tx720\tx1440 adds the 72-point stop.
                            if (m_tabStops.Count == 0)
                            {
                                CurrentParagraph.ParagraphFormat.Tabs.AddTab(36f, ComponentPro.Word.TabJustification.Left, ComponentPro.Word.TabLeader.NoLeader);
                                CurrentParagraph.AppendText("\t");
                            }
                            else
                            {
                                foreach (var tabEntry in m_tabStops)
                                {
                                    int tabNumber = tabEntry.Key;
                                    if (tabNumber == m_tabIndex)
                                    {
                                        CurrentParagraph.ParagraphFormat.Tabs.AddTab(tabEntry.Value.Position, tabEntry.Value.Justification, tabEntry.Value.Leader);
                                        CurrentParagraph.AppendText("\t");
                                    }
                                }
                            }
                        }
                        break;
                    // A negative first-line indent arrives as "fi-": \fi-360 gives -18 points.
                    case "fi-":
                        float hangingIndent = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.FirstLineIndent = hangingIndent * -1;
                        break;
                    case "fi":
                        float firstLineIndent = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.FirstLineIndent = firstLineIndent;
                        break;
                    case "li":
                        float leftIndent = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.LeftIndent = leftIndent;
                        break;
                    case "ri":
                        float rightIndent = TwipsToPoints(parameter);
                        CurrentParagraph.ParagraphFormat.RightIndent = rightIndent;
                        break;
                    case "keep":
                        CurrentParagraph.ParagraphFormat.Keep = true;
                        break;
                    case "keepn":
                        CurrentParagraph.ParagraphFormat.KeepFollow = true;
                        break;
                    case "outlinelevel":
                    case "level":
                        SetOutlineLevel(token, keyword, parameter);
                        break;
                    case "pagebb":
                        CurrentParagraph.ParagraphFormat.PageBreakBefore = true;
                        break;
                    case "contextualspace":
                        CurrentParagraph.ParagraphFormat.c_YFY = true;
                        break;
                    case "widctlpar":
                        CurrentParagraph.ParagraphFormat.WidowControl = true;
                        break;
                    case "page":
                        CurrentParagraph.AppendBreak(ComponentPro.Word.BreakType.PageBreak);
                        break;
                    case "wraparound":
                        CurrentParagraph.ParagraphFormat.c_OGY = true;
                        break;
                    // GetTexture reads the full token, for example "shading2500".
                    case "shading":
                        CurrentParagraph.ParagraphFormat.c_AWX = GetTexture(token);
                        break;
                    case "bgcross":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureCross;
                        break;
                    case "bgdkcross":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkCross;
                        break;
                    case "bgdkdcross":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkDiagonalCross;
                        break;
                    case "bgdkbdiag":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkDiagonalDown;
                        break;
                    case "bgdkfdiag":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkDiagonalUp;
                        break;
                    case "bgdkhoriz":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkHorizontal;
                        break;
                    case "bgdkvert":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDarkVertical;
                        break;
                    case "bgdcross":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDiagonalCross;
                        break;
                    case "bgbdiag":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDiagonalDown;
                        break;
                    case "bgfdiag":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureDiagonalUp;
                        break;
                    case "bghoriz":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureHorizontal;
                        break;
                    case "bgvert":
                        CurrentParagraph.ParagraphFormat.c_AWX = ComponentPro.Word.TextureStyle.TextureVertical;
                        break;
                    // \b and \b1 set On, \b0 sets Off. Unset, the default, leaves runs untouched
                    // in ApplyCharacterFormat.
                    case "b":
                        if (parameter != null && Convert.ToInt32(parameter) == 0)
                        {
                            m_charFormat.Bold = RtfReader.Toggle.Off;
                        }
                        else
                            m_charFormat.Bold = RtfReader.Toggle.On;
                        break;
                    case "i":
                        if (parameter != null && Convert.ToInt32(parameter) == 0)
                        {
                            m_charFormat.Italic = RtfReader.Toggle.Off;
                        }
                        else
                            m_charFormat.Italic = RtfReader.Toggle.On;
                        break;
                    case "ul":
                        m_charFormat.Underline = RtfReader.Toggle.On;
                        break;
                    case "ulnone":
                        m_charFormat.Underline = RtfReader.Toggle.Off;
                        break;
                    case "uldb":
                        m_charFormat.UnderlineKind = ComponentPro.Word.UnderlineStyle.Double;
                        break;
                    case "sectd":
                        StartSection();
                        break;
                    case "sbknone":
                        CurrentSection.BreakType = ComponentPro.Word.SectionBreakType.NoBreak;
                        break;
                    case "sbkcol":
                        CurrentSection.BreakType = ComponentPro.Word.SectionBreakType.NewColumn;
                        break;
                    case "sbkpage":
                        CurrentSection.BreakType = ComponentPro.Word.SectionBreakType.NewPage;
                        break;
                    case "sbkeven":
                        CurrentSection.BreakType = ComponentPro.Word.SectionBreakType.EvenPage;
                        break;
                    case "sbkodd":
                        CurrentSection.BreakType = ComponentPro.Word.SectionBreakType.Oddpage;
                        break;

                    // \sect moves the current paragraph into the body, attaches the section,
                    // applies its page setup and starts a new Section for what follows.
                    // m_pageSetup is kept unless a \sectd directly after this replaces it.
                    case "sect":
                        PrepareBody();
                        AddParagraph(CurrentParagraph);
                        AddSection(CurrentSection);
                        ApplyPageSetup();
                        m_section = new ComponentPro.Word.Section(m_document);
                        break;
                    // Margins and page size go into m_pageSetup in points and reach the section
                    // only through ApplyPageSetup.
                    case "marglsxn":
                    case "margl":
                        float marginLeft = TwipsToPoints(parameter);
                        m_pageSetup.Left = marginLeft;
                        break;
                    case "margtsxn":
                    case "margt":
                        float marginTop = TwipsToPoints(parameter);
                        m_pageSetup.Top = marginTop;
                        break;
                    case "margrsxn":
                    case "margr":
                        float marginRight = TwipsToPoints(parameter);
                        m_pageSetup.Right = marginRight;
                        break;
                    case "margbsxn":
                    case "margb":
                        float marginBottom = TwipsToPoints(parameter);
                        m_pageSetup.Bottom = marginBottom;
                        break;
                    case "pgwsxn":
                    case "paperw":
                        float pageWidth = TwipsToPoints(parameter);
                        m_pageSetup.PageSize.Width = pageWidth;
                        break;
                    case "pghsxn":
                    case "paperh":
                        float pageHeight = TwipsToPoints(parameter);
                        m_pageSetup.PageSize.Height = pageHeight;
                        break;
                    case "headery":
                        float headerDistance = TwipsToPoints(parameter);
                        m_pageSetup.HeaderDistance = headerDistance;
                        break;
                    case "footery":
                        float footerDistance = TwipsToPoints(parameter);
                        m_pageSetup.FooterDistance = footerDistance;
                        break;
                    case "deftab":
                        float defaultTab = TwipsToPoints(parameter);
                        m_pageSetup.DefaultTabWidth = defaultTab;
                        break;
                    // Curly quotes are appended as straight quotes with the current formatting;
                    // \endash becomes '-'.
                    case "rquote":
                    case "lquote":
                        m_textRange = CurrentParagraph.AppendText(@"'");
                        ApplyCharacterFormat(m_textRange.CharacterFormat, m_charFormat);
                        break;
                    case "rdblquote":
                    case "ldblquote":
                        m_textRange = CurrentParagraph.AppendText(@"""");
                        ApplyCharacterFormat(m_textRange.CharacterFormat, m_charFormat);
                        break;
                    case "endash":
                        m_textRange = CurrentParagraph.AppendText(@"-");
                        ApplyCharacterFormat(m_textRange.CharacterFormat, m_charFormat);
                        break;
                    case "highlight":
                        int highlightIndex = Convert.ToInt32(parameter);
                        foreach (var colorEntry in m_colors)
                        {
                            if (colorEntry.Key == highlightIndex)
                            {
                                CurrentColor = colorEntry.Value;
                                m_charFormat.HighlightColor = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                            }
                        }
                        break;
                    // Picture keywords open a counted picture group: they push for their own brace
                    // and start a fresh PictureInfo. \shppict and \pict mark the content as a
                    // shape picture, \nonshppict does not. Once m_inPicture is set, later control
                    // words go to ProcessPictureProperty instead of this switch.
                    case "nonshppict":
                        m_inShapePicture = false;
                        if (m_inPicture == true)
                        {
                            break;
                        }
                        m_groupStack.Push(OpenBrace);
                        m_inPicture = true;
                        m_pictureFormat = new RtfReader.PictureInfo();
                        break;
                    case "shppict":
                        m_inShapePicture = true;
                        if (m_inPicture == true)
                        {
                            break;
                        }
                        m_groupStack.Push(OpenBrace);
                        m_inPicture = true;
                        m_pictureFormat = new RtfReader.PictureInfo();
                        break;
                    case "shp":
                        m_groupStack.Push(OpenBrace);
                        m_inShapePicture = true;
                        m_inPicture = true;
                        m_pictureFormat = new RtfReader.PictureInfo();
                        break;
                    case "pict":
                        if (m_inPicture == true)
                        {
                            break;
                        }
                        m_inShapePicture = true;
                        m_groupStack.Push(OpenBrace);
                        m_inPicture = true;
                        m_pictureFormat = new RtfReader.PictureInfo();
                        break;
                    case "bkmkstart":
                        m_bookmarkStart = true;
                        break;
                    case "bkmkend":
                        m_bookmarkEnd = true;
                        break;
                    case "listtext":
                        StartListText();
                        break;
                    // \ls applies the override's list style only outside destinations, but marks
                    // the paragraph as listed in either case.
                    case "ls":
                        if (m_inDestination != true)
                        {
                            ApplyListOverride(token, keyword, parameter, CurrentParagraph.ListFormat);
                        }
                        m_hasListOverride = true;
                        break;
                    case "rtlpar":
                        CurrentParagraph.ParagraphFormat.Bidi = true;
                        break;
                    // In a right-to-left paragraph, the start and end indents map to right and
                    // left.
                    case "lin":
                        if (CurrentParagraph.ParagraphFormat.Bidi == true)
                        {
                            CurrentParagraph.ParagraphFormat.RightIndent = TwipsToPoints(parameter);
                        }
                        else CurrentParagraph.ParagraphFormat.LeftIndent = TwipsToPoints(parameter);
                        break;
                    case "rin":
                        if (CurrentParagraph.ParagraphFormat.Bidi == true)
                        {
                            CurrentParagraph.ParagraphFormat.LeftIndent = TwipsToPoints(parameter);
                        }
                        else CurrentParagraph.ParagraphFormat.RightIndent = TwipsToPoints(parameter);
                        break;
                    // Ignored inside destinations and for values 9 to 12; otherwise it sets the
                    // paragraph's list level number.
                    case "ilvl":
                        if (m_inDestination == true)
                        {
                            break;
                        }
                        if (Convert.ToInt32(parameter) >= 9 && Convert.ToInt32(parameter) <= 12)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.ListLevelNumber = Convert.ToInt32(parameter);
                        break;
                    // The first \pn gives level 0; the counter wraps from 9 back to 0.
                    case "pn":
                        m_pnLevel = m_pnLevel + 1;
                        if (m_pnLevel >= 9)
                            m_pnLevel = 0;

                        break;
                    case "pnlvlblt":
                        CurrentParagraph.ListFormat.ApplyDefBulletStyle();
                        CurrentParagraph.ListFormat.ListLevelNumber = m_pnLevel;

                        break;
                    case "pnf":
                        foreach (var fontEntry in m_fonts)
                        {
                            string pnFontKey = fontEntry.Key;
                            if (pnFontKey == token)
                            {
                                CurrentFont = fontEntry.Value;
                                CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.FontName = CurrentFont.Name;
                            }
                        }
                        break;
                    case "pnlvlbody":
                        CurrentParagraph.ListFormat.ApplyDefNumberedStyle();
                        CurrentParagraph.ListFormat.ListLevelNumber = m_pnLevel;
                        CurrentParagraph.ListFormat.CurrentListLevel.NumberSufix = null;
                        break;
                    // The \pn… formatting words act on the paragraph's current list level and do
                    // nothing when it has none.
                    case "pnlvl":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.ListLevelNumber = Convert.ToInt32(parameter);
                        break;
                    case "pnstart":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.StartAt = Convert.ToInt32(parameter);
                        break;
                    case "pndec":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.Arabic;
                        break;
                    case "pnlcrm":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.LowercaseRoman;
                        break;
                    case "pnucrm":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.UppercaseRoman;
                        break;
                    case "pnucltr":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.UppercaseLetter;
                        break;
                    case "pnlcltr":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.LowercaseLetter;
                        break;
                    case "pnord":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.Ordinal;
                        break;
                    case "pnordt":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.PatternType = ComponentPro.Word.ListNumberType.OrdinalText;
                        break;
                    // \pntext opens a counted region whose text and control words are skipped.
                    // When the previous control word was \par, list numbering continues.
                    case "pntext":
                        m_inPnText = true;
                        m_groupStack.Push(OpenBrace);
                        if (m_lastControlWord == "par")
                        {
                            CurrentParagraph.ListFormat.ContinueListNumbering();
                        }
                        break;
                    case "pntxta.":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.NumberSufix = ".";
                        break;
                    case "pnindent":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.ParagraphFormat.LeftIndent = TwipsToPoints(parameter);
                        CurrentParagraph.ListFormat.CurrentListLevel.TextPosition = TwipsToPoints(parameter);
                        break;
                    case "pnsp":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.TabSpaceAfter = TwipsToPoints(parameter);
                        break;
                    case "pnb*":
                    case "pnb":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.Bold = true;
                        break;
                    case "pni*":
                    case "pni":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.Italic = true;
                        break;
                    case "pncaps*":
                    case "pncaps":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.AllCaps = true;
                        break;
                    case "pnul*":
                    case "pnul":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Single;
                        break;
                    case "pnuld*":
                    case "pnuld":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Dotted;
                        break;
                    case "pnuldash*":
                    case "pnuldash":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Dash;
                        break;
                    case "pnulwave*":
                    case "pnulwave":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Wavy;
                        break;
                    case "pnuldb*":
                    case "pnuldb":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Double;
                        break;
                    case "pnulth*":
                    case "pnulth":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Thick;
                        break;
                    case "pnulnone*":
                    case "pnulnone":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.UnderlineStyle = ComponentPro.Word.UnderlineStyle.None;
                        break;
                    // Integer division: \pnfs21 gives 10.
                    case "pnfs":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.FontSize = Convert.ToInt32(parameter) / 2;
                        break;
                    case "pnqc":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Center;
                        break;
                    case "pnql":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Left;
                        break;
                    case "pnqr":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.CurrentListLevel.ParagraphFormat.HorizontalAlignment = ComponentPro.Word.HorizontalAlignment.Right;
                        break;
                    case "pnlvlcont":
                        if (CurrentParagraph.ListFormat == null || CurrentParagraph.ListFormat.CurrentListLevel == null)
                        {
                            break;
                        }
                        CurrentParagraph.ListFormat.ContinueListNumbering();
                        CurrentParagraph.ListFormat.CurrentListLevel.c_OAZ = true;
                        break;
                    // \trowd starts a row definition, and \row or \nestrow applies it to the row
                    // built so far.
                    case "trowd":
                        StartRow();
                        break;
                    case "ltrrow":
                        m_inTableRow = true;
                        break;
                    case "row":
                    case "nestrow":
                        EndRow();

                        break;
                    case "cellx":
                        AddCellDefinition(token, keyword, parameter);
                        break;
                    // \cell puts the current paragraph into the current cell and marks the cell
                    // ended, so the next paragraph opens a new cell. It then starts a paragraph
                    // with the same paragraph format.
                    case "cell":
                    case "nestcell":
                        PrepareBody();
                        AddParagraph(CurrentParagraph);
                        m_cellEnded = true;
                        m_paragraph = new ComponentPro.Word.Paragraph(m_document);
                        CopyParagraphFormat(m_previousParagraphFormat, m_paragraph.ParagraphFormat);
                        break;
                    // \intbl marks depth 1; an \itapN that follows overrides it.
                    case "intbl":
                        m_inTable = true;
                        m_inTableRow = true;
                        m_nestingLevel = 1;
                        break;
                    case "itap":
                        m_nestingLevel = Convert.ToInt32(parameter);
                        break;
                    case "lastrow":
                        m_isLastRow = true;
                        break;
                    case "taprtl":
                        CurrentRowFormat.Bidi= true;
                        break;

 // row
                    case "trhdr":
                        if (CurrentRow != null)
                        {
                            CurrentRow.IsHeader = true;
                        }
                        break;
                    case "trkeep":
                        CurrentRowFormat.IsBreakAcrossPages = true;
                        break;
                    case "trrh":
                        Single rowHeight = TwipsToPoints(parameter);
                        CurrentRowFormat.c_PYL = rowHeight;
                        break;
                    case "trpaddb":
                        Single paddingBottom = TwipsToPoints(parameter);
                        CurrentRowFormat.Paddings.Bottom = paddingBottom;
                        break;
                    case "trpaddl":
                        Single paddingLeft = TwipsToPoints(parameter);
                        CurrentRowFormat.Paddings.Left = paddingLeft;
                        break;
                    case "trpaddr":
                        Single paddingRight = TwipsToPoints(parameter);
                        CurrentRowFormat.Paddings.Right = paddingRight;
                        break;
                    case "trpaddt":
                        Single paddingTop = TwipsToPoints(parameter);
                        CurrentRowFormat.Paddings.Top = paddingTop;
                        break;
                    // A \trpaddf… value of 0 sets that padding to zero; other values leave it as
                    // it was.
                    case "trpaddfb":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.Paddings.Bottom = 0;
                            break;
                        }
                    case "trpaddft":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.Paddings.Top = 0;
                            break;
                        }
                    case "trpaddfr":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.Paddings.Right = 0;
                            break;
                        }
                    case "trpaddfl":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.Paddings.Left = 0;
                            break;
                        }
                    // All four spacing words write the same CellSpacing, so the last one read
                    // wins.
                    case "trspdb":
                        Single spacingBottom = TwipsToPoints(parameter);
                        CurrentRowFormat.CellSpacing = spacingBottom;
                        break;
                    case "trspdl":
                        Single spacingLeft = TwipsToPoints(parameter);
                        CurrentRowFormat.CellSpacing = spacingLeft;
                        break;
                    case "trspdr":
                        Single spacingRight = TwipsToPoints(parameter);
                        CurrentRowFormat.CellSpacing = spacingRight;
                        break;
                    case "trspdt":
                        Single spacingTop = TwipsToPoints(parameter);
                        CurrentRowFormat.CellSpacing = spacingTop;
                        break;
                    case "trspdfb":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.CellSpacing = 0;
                            break;
                        }
                    case "trspdft":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.CellSpacing = 0;
                            break;
                        }
                    case "trspdfl":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.CellSpacing = 0;
                            break;
                        }
                    case "trspdfr":
                        {
                            if (Convert.ToInt32(parameter) != 0)
                                break;
                            CurrentRowFormat.CellSpacing = 0;
                            break;
                        }
                    // \trleft stores the offset for cell widths and as the row indent. \trleft-
                    // negates only the indent: \trleft-108 gives m_rowLeft 5.4 and LeftIndent
                    // -5.4.
                    case "trleft":
                        Single rowLeft = TwipsToPoints(parameter);
                        m_rowLeft = rowLeft;
                        CurrentRowFormat.LeftIndent = rowLeft;
                        break;
                    case "trleft-":
                        Single negativeRowLeft = TwipsToPoints(parameter);
                        m_rowLeft = negativeRowLeft;
                        CurrentRowFormat.LeftIndent = negativeRowLeft * -1;
                        break;
// Cell Properties                     
                    case "clFitText":
                        CurrentCellFormat.FitText= true;
                        break;
                    case "clNoWrap":
                        CurrentCellFormat.TextWrap = false;
                        break;
                    case "clpadl":
                        CurrentCellFormat.Paddings.Left = TwipsToPoints(parameter);
                        break;
                    case "clpadt":
                        CurrentCellFormat.Paddings.Top = TwipsToPoints(parameter);
                        break;
                    case "clpadb":
                        CurrentCellFormat.Paddings.Bottom = TwipsToPoints(parameter);
                        break;
                    case "clpadr":
                        CurrentCellFormat.Paddings.Right = TwipsToPoints(parameter);
                        break;                    
                    case "clwWidth":
                        m_cellWidthSet = true;
                        CurrentCellFormat.c_Q8U= TwipsToPoints(parameter);
                        break;
                    case "clvertalt":                        
                        CurrentCellFormat.VerticalAlignment = ComponentPro.Word.VerticalAlignment.Top;
                        break;
                    case "clvertalc":                        
                        CurrentCellFormat.VerticalAlignment = ComponentPro.Word.VerticalAlignment.Middle;
                        break;
                    case "clvertalb":
                        CurrentCellFormat.VerticalAlignment = ComponentPro.Word.VerticalAlignment.Bottom;
                        break;
                    case "cltxlrtb":
                        CurrentCellFormat.TextDirection= ComponentPro.Word.TextDirection.Horizontal;
                        break;
                    case "cltxtbrl":
                        CurrentCellFormat.TextDirection= ComponentPro.Word.TextDirection.VerticalTopToBottom;
                        break;
                    case "cltxbtlr":
                        CurrentCellFormat.TextDirection= ComponentPro.Word.TextDirection.VerticalBottomToTop;
                        break;
                    case "cltxlrtbv":
                        CurrentCellFormat.TextDirection = ComponentPro.Word.TextDirection.VerticalTopToBottom;
                        break;
                    case "cltxtbrlv":
                        CurrentCellFormat.TextDirection = ComponentPro.Word.TextDirection.VerticalTopToBottom;
                        break;//Dodaje górny border 
                    // \clbrdr… words select one side of the cell for the border words that follow.
                    case "clbrdrt":
                        m_borderTop = true;
                        m_borderBottom = false;
                        m_borderLeft = false;
                        m_borderRight = false;
                        break;//Dodaje border na prawą stronę
                    case "clbrdrr":
                        m_borderRight = true;
                        m_borderTop = false;
                        m_borderBottom = false;
                        m_borderLeft = false;
                        break;
                    case "clbrdrl":
                        m_borderLeft = true;
                        m_borderRight = false;
                        m_borderTop = false;
                        m_borderBottom = false;
                      break;                        
                    case "clbrdrb":
                        m_borderBottom = true;
                        m_borderLeft = false;
                        m_borderRight = false;
                        m_borderTop = false;
                        break;
                    case "clcbpat":
                        int cellColorIndex = Convert.ToInt32(parameter);
                        foreach (var colorEntry in m_colors)
                        {
                            if (colorEntry.Key == cellColorIndex)
                            {
                                CurrentColor = colorEntry.Value;
                                CurrentCellFormat.BackColor = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                            }
                        }
                        break;
                    case "clvmgf":
                        CurrentCellFormat.VerticalMerge= ComponentPro.Word.CellMerge.Start;
                        break;                        
                    case "clvmrg":
                        CurrentCellFormat.VerticalMerge = ComponentPro.Word.CellMerge.Continue;
                        break;

                    // The outermost \field resets the form-field data and the field stack, then
                    // pushes for its own brace. A \field inside it only marks the field as nested.
                    case "field":
                        if (m_inField != true)
                        {
                            m_formFieldName = string.Empty;
                            m_formFieldItems.Clear();
                            m_formFieldResult = 0;
                            m_fieldStack.Clear();
                            m_inField = true;
                            m_fieldPictureData = null;
                            m_fieldStack.Push(OpenBrace);
                        }
                        else if (m_inField == true)
                        {
                            m_nestedField = true;
                        }
                        break;
                    case "ffname":
                    case "ffl":
                        m_formFieldText = keyword;
                        break;
                    case "ffres":
                        m_formFieldResult = Convert.ToInt32(parameter);
                        break;
                    case "fldinst":
                        m_inFieldInstruction = true;
                        m_fieldCode = string.Empty;
                        break;
                    // At \fldrslt the collected instruction decides whether the field is known; a
                    // nested field keeps the outer field's decision. The result buffer starts
                    // empty and instruction collection stops.
                    case "fldrslt":
                        if (m_nestedField != true)
                        {
                            String fieldName = GetFieldName(m_fieldCode.Trim());
                            if (Array.IndexOf(m_supportedFields, fieldName) >= 0)
                            {
                                m_isKnownField = true;
                            }
                        }
                        m_inFieldResult = true;
                        m_inFieldInstruction = false;
                        m_fieldResult = string.Empty;
                        break;
                    // \v hides text and \v0 clears the flag.
                    case "v":
                        if (parameter != null && Convert.ToInt32(parameter) == 0)
                        {
                            m_charFormat.Hidden = false;
                        }
                        else
                        {
                            m_charFormat.Hidden = true;
                        }
                        break;

                }
            }
        }

        private TextureStyle GetTexture(string token)
        {
            // Maps "shadingN", with N in hundredths of a percent, to a texture: "shading2500"
            // gives 25 percent. Any other token gives TextureNil.
            switch (token)
            {
                case "shading500":
                    return ComponentPro.Word.TextureStyle.Texture5Percent;
                case "shading250":
                    return ComponentPro.Word.TextureStyle.Texture2Pt5Percent;
                case "shading750":
                    return ComponentPro.Word.TextureStyle.Texture7Pt5Percent;
                case "shading1000":
                    return ComponentPro.Word.TextureStyle.Texture10Percent;
                case "shading1250":
                    return ComponentPro.Word.TextureStyle.Texture12Pt5Percent;
                case "shading1500":
                    return ComponentPro.Word.TextureStyle.Texture15Percent;
                case "shading1750":
                    return ComponentPro.Word.TextureStyle.Texture17Pt5Percent;
                case "shading2000":
                    return ComponentPro.Word.TextureStyle.Texture20Percent;
                case "shading2250":
                    return ComponentPro.Word.TextureStyle.Texture22Pt5Percent;
                case "shading2500":
                    return ComponentPro.Word.TextureStyle.Texture25Percent;
                case "shading2750":
                    return ComponentPro.Word.TextureStyle.Texture27Pt5Percent;
                case "shading3000":
                    return ComponentPro.Word.TextureStyle.Texture30Percent;
                case "shading3250":
                    return ComponentPro.Word.TextureStyle.Texture32Pt5Percent;
                case "shading3500":
                    return ComponentPro.Word.TextureStyle.Texture35Percent;
                case "shading3750":
                    return ComponentPro.Word.TextureStyle.Texture37Pt5Percent;
                case "shading4000":
                    return ComponentPro.Word.TextureStyle.Texture40Percent;
                case "shading4250":
                    return ComponentPro.Word.TextureStyle.Texture42Pt5Percent;
                case "shading4500":
                    return ComponentPro.Word.TextureStyle.Texture45Percent;
                case "shading4750":
                    return ComponentPro.Word.TextureStyle.Texture47Pt5Percent;
                case "shading5000":
                    return ComponentPro.Word.TextureStyle.Texture50Percent;
                case "shading5250":
                    return ComponentPro.Word.TextureStyle.Texture52Pt5Percent;
                case "shading5500":
                    return ComponentPro.Word.TextureStyle.Texture55Percent;
                case "shading5750":
                    return ComponentPro.Word.TextureStyle.Texture57Pt5Percent;
                case "shading6000":
                    return ComponentPro.Word.TextureStyle.Texture60Percent;
                case "shading6250":
                    return ComponentPro.Word.TextureStyle.Texture62Pt5Percent;
                case "shading6500":
                    return ComponentPro.Word.TextureStyle.Texture65Percent;
                case "shading6750":
                    return ComponentPro.Word.TextureStyle.Texture67Pt5Percent;
                case "shading7000":
                    return ComponentPro.Word.TextureStyle.Texture70Percent;
                case "shading7250":
                    return ComponentPro.Word.TextureStyle.Texture72Pt5Percent;
                case "shading7500":
                    return ComponentPro.Word.TextureStyle.Texture75Percent;
                case "shading7750":
                    return ComponentPro.Word.TextureStyle.Texture77Pt5Percent;
                case "shading8000":
                    return ComponentPro.Word.TextureStyle.Texture80Percent;
                case "shading8250":
                    return ComponentPro.Word.TextureStyle.Texture82Pt5Percent;
                case "shading8500":
                    return ComponentPro.Word.TextureStyle.Texture85Percent;
                case "shading8750":
                    return ComponentPro.Word.TextureStyle.Texture87Pt5Percent;
                case "shading9000":
                    return ComponentPro.Word.TextureStyle.Texture90Percent;
                case "shading9250":
                    return ComponentPro.Word.TextureStyle.Texture92Pt5Percent;
                case "shading9500":
                    return ComponentPro.Word.TextureStyle.Texture95Percent;
                case "shading9750":
                    return ComponentPro.Word.TextureStyle.Texture97Pt5Percent;
                default:
                    return ComponentPro.Word.TextureStyle.TextureNil;
            }
        }
        private void StartListText()
        {
            m_groupStack.Push(OpenBrace); //listtext jest jako document text '{'
            // After \par with an active override, numbering continues and the previous paragraph's
            // format is reapplied. The current paragraph and character state are then set aside,
            // and list text gets a scratch paragraph, a fresh state and empty formats that
            // OnGroupEnd fills.
            if (m_hasListOverride == true && m_lastControlWord == "par")
            {
                CurrentParagraph.ListFormat.ContinueListNumbering();
                CopyParagraphFormat(m_previousParagraphFormat, CurrentParagraph.ParagraphFormat);
            }
            m_savedParagraph = CurrentParagraph;
            m_savedListCharFormat = m_charFormat;
            CurrentParagraph = new ComponentPro.Word.Paragraph(m_document);
            m_charFormat = new RtfReader.CharacterState();
            m_listTextCharFormat = new ComponentPro.Word.CharacterFormat(m_document);
            m_listTextParagraphFormat = new ComponentPro.Word.ParagraphFormat(m_document);
            m_inListText = true;
        }

        private void EndParagraph()
        {
            // Ends a paragraph at \par. If the paragraph has a list style and an override, the
            // formatting captured from its list text becomes the list level's formatting.
            if (CurrentParagraph.ListFormat.CurrentListStyle != null && m_hasListOverride == true)
            {
                CopyParagraphFormat(m_listTextParagraphFormat, CurrentParagraph.ListFormat.CurrentListLevel.ParagraphFormat);
                CopyCharacterFormat(m_listTextCharFormat, CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat);
            }
            // The tab counter restarts so the next paragraph's first \tab uses stop 1.
            m_tabIndex = 0;
            m_previousParagraphFormat = CurrentParagraph.ParagraphFormat;
            ComponentPro.Word.Paragraph finishedParagraph = CurrentParagraph;

            // Inside a destination, or when the previous control word was \nonesttables, the
            // paragraph is not committed and keeps collecting content.
            if (m_inDestination != true && m_lastControlWord != "nonesttables")
            {
                // PrepareBody first chooses the body (section, header, footer or cell) and opens
                // or closes tables as needed.
                PrepareBody();
                AddParagraph(CurrentParagraph);
                m_paragraph = new ComponentPro.Word.Paragraph(m_document); //nowy paragraf
                // The next paragraph keeps the finished paragraph's style name and paragraph
                // format.
                if (finishedParagraph != null && finishedParagraph.StyleName != null)
                {
                    m_paragraph.ApplyStyle(finishedParagraph.StyleName);
                }
                CopyParagraphFormat(m_previousParagraphFormat, CurrentParagraph.ParagraphFormat);
                //clear tabs in new object
                m_paragraph.ParagraphFormat.Tabs.c_KXB();
            }
        }

        private void ResetParagraph()
        {
            // \pard clears the tab, line-spacing, list and border state, leaves table mode, and
            // replaces the paragraph with a new one whose format is cleared and then given
            // explicit zero defaults.
            m_lineSpacingSet = false;
            m_tabCount = 0;
            m_tabIndex = 0;
            m_tabStops.Clear();
            m_tabStop = new RtfTabStop();
            // Text in a table needs a fresh \intbl after every \pard.
            m_inTable = false;
            m_hasListOverride = false;
            //new paragraph so that inherit from current paragraph properties
            m_paragraph = new ComponentPro.Word.Paragraph(m_document);
            m_paragraph.ParagraphFormat.ClearFormatting();
            ResetParagraphFormat(m_paragraph.ParagraphFormat);
            m_borderTop = false;
            m_borderBottom = false;
            m_borderLeft = false;
            m_borderRight = false;
            m_nestingLevel = 0;
        }

        private void StartSection()
        {
            // \sectd. The first one saves m_pageSetup, as read so far, as the document default.
            if (m_defaultSectionSaved != true)
            {
                m_defaultSectionSaved = true;
                m_defaultPageSetup = new RtfReader.SectionInfo();
                CopyPageSetup(m_pageSetup, m_defaultPageSetup);
            }
            // A new section starts only when the previous control word was \sect and the parser is
            // outside headers, footers and table rows. It begins from the default page setup, not
            // the previous section's settings.
            if (!m_inHeader && !m_inFooter && !m_inTableRow && m_lastControlWord == "sect")
            {
                m_sectionCount++;
                m_section = new ComponentPro.Word.Section(m_document);
                m_body = m_section.Body;
                // Set on every section opened here.
                CurrentSection.PageSetup.DifferentOddAndEvenPages = true;
                m_pageSetup = new RtfReader.SectionInfo();
                if (m_defaultSectionSaved == true)
                {
                    CopyPageSetup(m_defaultPageSetup, m_pageSetup);
                }
            }
        }

        private void CopyPageSetup(RtfReader.SectionInfo source, RtfReader.SectionInfo target)
        {
            target.Bottom = source.Bottom;
            target.DefaultTabWidth = source.DefaultTabWidth;
            target.FlagA = source.FlagA;
            target.FlagB = source.FlagB;
            target.FooterDistance = source.FooterDistance;
            target.HeaderDistance = source.HeaderDistance;
            target.FlagC = source.FlagC;
            target.Left = source.Left;
            target.Orientation = source.Orientation;
            // PageSize is a SizeF struct, so source and target do not share it afterwards.
            target.PageSize = source.PageSize;
            target.Right = source.Right;
            target.Top = source.Top;
            target.VerticalAlignment = source.VerticalAlignment;
        }

        private void StartRow()
        {
            // \trowd begins a row definition: indices reset, a fresh cell format is created, and
            // both stacks are cleared and seeded with one empty dictionary and one new RowFormat.
            m_inTableRow = true; //Jest to tabela 
            m_rowIndex = -1;
            m_cellIndex = -1;
            CurrentCellFormat = new ComponentPro.Word.CellFormat();
            m_cellFormatStack.Clear(); //clear stack z poprzedniej
            m_rowFormatStack.Clear();
            m_cellFormats = new Dictionary<int, ComponentPro.Word.CellFormat>();
            m_cellFormatStack.Push(m_cellFormats);
            m_cellWidthSet = false;
            CurrentRowFormat = new ComponentPro.Word.RowFormat();
            m_rowFormatStack.Push(CurrentRowFormat);
        }
        
        private void EndRow()
        {
            // \row applies the definition to the table's last row, whose cells PrepareBody created
            // as paragraphs arrived. Cell format N goes to cell N as long as the row has that many
            // cells, and then the row format is applied.
            m_inTableRow = false; // assume an isolated table row is encountered
            int cellNumber = 0;
            // Copies are taken before popping, and the stacks are rebuilt from them at the end. A
            // following \row without a new \trowd therefore formats its row from the same
            // definitions.
            m_cellFormatStackCopy = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>>(m_cellFormatStack.ToArray());
            m_rowFormatStackCopy = new System.Collections.Generic.Stack<ComponentPro.Word.RowFormat>(m_rowFormatStack.ToArray());
            m_cellFormats = m_cellFormatStack.Count > 0 ? m_cellFormatStack.Pop() : new Dictionary<int, ComponentPro.Word.CellFormat>();

            foreach (KeyValuePair<int, ComponentPro.Word.CellFormat> entry in m_cellFormats)
            {
                if (m_table != null && m_table.LastRow != null && cellNumber < m_table.LastRow.Cells.Count)
                {
                    CopyCellFormat(m_table.LastRow.Cells[cellNumber], entry.Value);
                }
                cellNumber = cellNumber + 1;
            }
            if (m_rowFormatStack.Count > 0)
            {
                CurrentRowFormat = m_rowFormatStack.Pop();
            }
            if (m_table != null)
            {
                CopyRowFormat(m_table.LastRow, CurrentRowFormat);
            }
            CurrentRowFormat = new ComponentPro.Word.RowFormat();
            if (m_paragraph != null)
            {
                ResetParagraphFormat(m_paragraph.ParagraphFormat);
            }

            m_cellIndex = -1; //Reset do zwykłego dokumentu
            // With m_row null, the next paragraph in the table makes PrepareBody add a new row.
            m_row = null;
            m_cellFormatStack = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ComponentPro.Word.CellFormat>>(m_cellFormatStackCopy.ToArray());
            m_rowFormatStack = new System.Collections.Generic.Stack<ComponentPro.Word.RowFormat>(m_rowFormatStackCopy.ToArray());
          
        }
        private void AddCellDefinition(string token, string keyword, string parameter)
        {                
            // \cellxN closes one cell definition. Without \clwWidth, the value stored in c_Q8U is
            // the distance from the previous \cellx, or from the row's left offset for the first
            // cell, converted to points. With no \trleft, \cellx2880\cellx5760 gives 144 and 144.
            m_previousCellRight = m_cellRight;
            m_cellRight = Convert.ToInt32(parameter);
            m_cellIndex = m_cellIndex + 1;
            m_cellFormats = m_cellFormatStack.Count > 0 ? m_cellFormatStack.Pop() : new Dictionary<int, ComponentPro.Word.CellFormat>();
            if (m_cellWidthSet != true)
            {
                if (m_cellFormats.Count > 0)
                {
                    CurrentCellFormat.c_Q8U = TwipsToPoints((m_cellRight - m_previousCellRight).ToString());
                }
                else
                    CurrentCellFormat.c_Q8U = TwipsToPoints((m_cellRight - (int)m_rowLeft).ToString());

            }
            m_cellFormats.Add(m_cellIndex, CurrentCellFormat);
            m_cellFormatStack.Push(m_cellFormats);
            // The next cell's words collect on a new format, and the border side flags reset.
            CurrentCellFormat = new ComponentPro.Word.CellFormat();
            m_borderTop = false;
            m_borderRight = false;
            m_borderLeft = false;
            m_borderBottom = false;
            m_cellWidthSet = false;
        }

        private String DecodeHexChar(String token)
        {
            int code = 0;
            string result = "";
            int length = token.Length;
            if (length < 3)
            {
                return null;
            }
            string hex = token.Substring(1, 2);
            result = GetSpecialChar(hex.ToUpperInvariant());
            bool afterUnicodeWord = m_lastKeyword == "u" || m_lastKeyword == "u-";

            if (result == null && hex != "3f" && !afterUnicodeWord)  //to string format has '?' character as default
            {
                //jest to inny znak
                code = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                // int.Parse throws if the two characters are not hex digits.
                result = Char.ConvertFromUtf32(code);
            }
            else if (afterUnicodeWord)
            {
                //znak Unicode                         
                result = ((char)(m_lastKeyword == "u-" ? 65536 - Convert.ToInt32(m_lastParameter) : Convert.ToInt32(m_lastParameter))).ToString();
            }
            if (length > 3)
            {
                result = result + token.Substring(3, (length - 3));
            }
            return result;
        }

        string GetSpecialChar(string hex)
        {
            // Looks up upper-case hex codes in this fixed table; a code not listed gives null, so
            // DecodeHexChar falls back to the numeric value. 85 gives three periods rather than a
            // single character.
            switch (hex)
            {
                case "80":
                    return "€";
                case "83":
                    return "ƒ";
                case "84":
                    return "„";
                case "85":
                    return "...";
                case "86":
                    return "†";
                case "87":
                    return "‡";
                case "88":
                    return "ˆ";
                case "89":
                    return "‰";
                case "8A":
                    return "Š";
                case "8B":
                    return "‹";
                case "8C":
                    return "Œ";
                case "8E":
                    return "Ž";
                case "91":
                    return "‘";
                case "92":
                    return "'";
                case "93":
                    return "“";
                case "94":
                    return "”";
                case "95":
                    return "•";
                case "96":
                    return "–";
                case "97":
                    return "—";
                case "99":
                    return "™";
                case "9A":
                    return "š";
                case "9B":
                    return "›";
                case "9C":
                    return "œ";
                case "9E":
                    return "ž";
                case "9F":
                    return "Ÿ";
                default:
                    return null;
            }
        }

        private void CopyCharFormat(RtfReader.CharacterState source, RtfReader.CharacterState target)
        {
            // Field-by-field copy used for RTL runs; UnderlineKind is not among the fields copied.
            target.HighlightColor = source.HighlightColor;
            target.RightToLeft = source.RightToLeft;
            target.Bold = source.Bold;
            target.Bottom = source.Bottom;
            target.Outline = source.Outline;
            target.DoubleStrike = source.DoubleStrike;
            target.TextColor = source.TextColor;
            target.FontName = source.FontName;
            target.FontSize = source.FontSize;
            target.Italic = source.Italic;
            target.Left = source.Left;
            target.Spacing = source.Spacing;
            target.Strike = source.Strike;
            target.Right = source.Right;
            target.Caps = source.Caps;
            target.StyleId = source.StyleId;
            target.Alignment = source.Alignment;
            target.Indent = source.Indent;
            target.Top = source.Top;
            target.Underline = source.Underline;
            target.Shadow = source.Shadow;
            target.Hidden = source.Hidden;
        }

        private void ResetParagraphFormat(ComponentPro.Word.ParagraphFormat format)
        {
            // Explicit defaults for a paragraph: zero spacing and indents, left alignment, empty
            // colors, zero line spacing with AtLeast, and no texture.
            format.AfterSpacing = 0f;
            format.BeforeSpacing = 0f;
            format.HorizontalAlignment= ComponentPro.Word.HorizontalAlignment.Left;
            format.LeftIndent= 0f;
            format.RightIndent= 0f;
            format.c_BE1 = 0f;
            format.c_ZD1 = 0f;
            format.BackColor= System.Drawing.Color.Empty;
            format.c_WUN= System.Drawing.Color.Empty;
            format.LineSpacing = 0f;
            format.LineSpacingRule = ComponentPro.Word.LineSpacingRule.AtLeast;
            format.c_AWX = ComponentPro.Word.TextureStyle.TextureNil;

        }

        private void PrepareBody()
        {
            // Picks the body for the next paragraph and keeps tables in step. \intbl at depth 0
            // counts as depth 1. ValueComparison is built from table mode, the current depth and
            // the depth of the last added paragraph. When its Flag is set and Result is not C, a
            // table, row and cell are created as needed and m_body points at the cell. Result B
            // saves the outer body when Reference is 0 and opens nested tables up to Current;
            // Result C closes them down to Current.
            if (m_inTable == true && m_nestingLevel == 0)
            {
                m_nestingLevel = 1;
            }
            ValueComparison tableState = new ValueComparison(m_inTable, m_nestingLevel, m_tableLevel);
            // Captured before any cell is made, so the body saved for a new top-level table is the
            // one in use before the table.
            ComponentPro.Word.Body currentBody = (m_body != null) ? m_body : CurrentSection.Body;
            if (tableState.Flag && tableState.Result != c_RWA.CompareResult.C)
            {
                // No row yet: a row and its first cell are added, and the table is created first
                // if needed.
                if (m_row == null)
                {
                    if (m_table == null)
                    {
                        m_table = new ComponentPro.Word.Table(m_document);
                    }
                    m_row = m_table.AddRow(false, false);
                    m_cell = m_row.AddCell(false);
                    m_body = m_cell;
                }
                else if (m_cellEnded)
                {
                    // After \cell, a new cell is added to the last row.
                    m_cell = m_table.LastRow.AddCell();
                    m_body = m_cell;
                }
            }
            if (m_cellEnded)
            {
                m_cellEnded = false;
            }
            switch (tableState.Result)
            {
                case c_RWA.CompareResult.B:
                    if (tableState.Reference == 0)
                    {
                        m_bodyStack.Push(currentBody);
                    }
                    OpenNestedTables(tableState.Current);
                    break;
                case c_RWA.CompareResult.C:
                    CloseNestedTables(tableState.Current);
                    break;
            }
        }

        
        private void CloseNestedTables(int level)
        {
            // Pops enclosing tables until the stack holds exactly level entries. At level 0 the
            // finished table is appended to the body saved when it started, and the table state
            // resets. Otherwise the finished nested table is appended to the last cell of its
            // parent, which becomes current again.
            for (; m_tableStack.Count > level; )
            {
                m_tableStack.Pop();
            }
            if (level == 0)
            {
                m_body = m_bodyStack.Pop();
                m_body.c_FTD.Add(m_table);
                m_table = null;
                m_tableLevel = level;
                return;
            }
            ComponentPro.Word.Table nestedTable = m_table;
            m_table = m_tableStack.Pop();
            m_row = m_table.LastRow;
            m_body = m_table.LastCell;
            m_body.c_FTD.Add(nestedTable);
        }

        private void OpenNestedTables(int level)
        {
            // Pushes the current table and starts a new one, with one row and one cell as the
            // body, until level − 1 enclosing tables are stacked. Going to level 2 from an empty
            // stack pushes once and opens one inner table.
            for (; m_tableStack.Count < level - 1; )
            {
                if (m_table != null)
                {
                    m_tableStack.Push(m_table);
                }
                m_table = new ComponentPro.Word.Table(m_document);
                m_body = m_table.AddRow(false, false).AddCell(false);
            }
        }

        private void ApplyListOverride(string token, string keyword, string parameter, ComponentPro.Word.ListFormat listFormat)
        {
            String styleName = null;
            // Finds the override by its full token, for example "ls1", and applies its style. With
            // no match the list format is left unchanged.
            foreach (KeyValuePair<string, string> entry in m_listOverrides)
            {
                if (entry.Key == token)
                {
                    styleName = entry.Value;
                    listFormat.ApplyStyle(styleName);
                    break;
                }
            }
        }
        
        private void ApplyPageSetup()
        {
            // Writes m_pageSetup into CurrentSection. Margins are written only when positive and
            // the page size only when both sides are, so zero keeps the section's own values.
            // Header and footer distances, default tab width and vertical alignment are always
            // written, with 36 points as the SectionInfo default. Orientation is written only when
            // it is not Portrait.
            if (m_pageSetup.Bottom > 0)
            {
                CurrentSection.PageSetup.Margins.Bottom = m_pageSetup.Bottom;
            }
            if (m_pageSetup.Left > 0)
            {
                CurrentSection.PageSetup.Margins.Left = m_pageSetup.Left;
            }
            if (m_pageSetup.Right > 0)
            {
                CurrentSection.PageSetup.Margins.Right = m_pageSetup.Right;
            }
            if (m_pageSetup.Top > 0)
            {
                CurrentSection.PageSetup.Margins.Top = m_pageSetup.Top;
            }
            if (m_pageSetup.PageSize.Width > 0 && m_pageSetup.PageSize.Height > 0)
            {
                CurrentSection.PageSetup.PageSize = m_pageSetup.PageSize;
            }

            CurrentSection.PageSetup.HeaderDistance = m_pageSetup.HeaderDistance;
            CurrentSection.PageSetup.FooterDistance = m_pageSetup.FooterDistance;
            CurrentSection.PageSetup.DefaultTabWidth = m_pageSetup.DefaultTabWidth;
            CurrentSection.PageSetup.VerticalAlignment = m_pageSetup.VerticalAlignment;
            if (m_pageSetup.Orientation != ComponentPro.Word.PageOrientation.Portrait)
            {
                CurrentSection.PageSetup.Orientation = m_pageSetup.Orientation;
            }
        }


        private void ProcessPictureProperty(string token, string keyword, string parameter)
        {
            // Handles words inside a picture group, but records them only while m_inShapePicture
            // is set; words inside \nonshppict or after \shprslt are ignored.
            if (m_inShapePicture)
            {
                switch (keyword)
                {
                    case "shprslt":
                        m_inShapePicture = false;
                        break;
                    case "nonshppict":
                        m_inShapePicture = false;
                        break;
                    case "shppict":
                        m_inShapePicture = true;
                        break;
                    // Scales are stored as the percentages given. Goal sizes are twips converted
                    // to points: \picwgoal1440 gives 72.
                    case "picscalex":
                        m_pictureFormat.WidthScale = Convert.ToSingle(parameter);
                        break;
                    case "picscaley":
                        m_pictureFormat.HeightScale = Convert.ToSingle(parameter);
                        break;
                    case "picwgoal":
                        m_pictureFormat.Width = TwipsToPoints(parameter);
                        break;
                    case "pichgoal":
                        m_pictureFormat.Height = TwipsToPoints(parameter);
                        break;
                    // \picw and \pich stay as raw numbers; ApplyPictureFormat uses them only when
                    // no goal size was given.
                    case "picw":
                        m_pictureFormat.PictureWidth = Convert.ToInt32(parameter);
                        break;
                    case "pich":
                        m_pictureFormat.PictureHeight = Convert.ToInt32(parameter);
                        break;
                    // Values 1 to 5 map to wrapping styles; any other value leaves the style
                    // unchanged.
                    case "shpwr":
                        int wrapStyle = Convert.ToInt32(parameter);
                        switch (wrapStyle)
                        {
                            case 1:
                                m_pictureFormat.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.TopAndBottom;
                                break;
                            case 2:
                                m_pictureFormat.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.Square;
                                break;
                            case 3:
                                m_pictureFormat.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.InFrontOfText;
                                break;
                            case 4:
                                m_pictureFormat.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.Tight;
                                break;
                            case 5:
                                m_pictureFormat.TextWrappingStyle = ComponentPro.Word.TextWrappingStyle.Through;
                                break;
                        }
                        break;
                    case "shpwrk":
                        int wrapType = Convert.ToInt32(parameter);
                        switch (wrapType)
                        {
                            case 0:
                                m_pictureFormat.TextWrappingType = ComponentPro.Word.TextWrappingType.Both;
                                break;
                            case 1:
                                m_pictureFormat.TextWrappingType = ComponentPro.Word.TextWrappingType.Left;
                                break;
                            case 2:
                                m_pictureFormat.TextWrappingType = ComponentPro.Word.TextWrappingType.Right;
                                break;
                            case 3:
                                m_pictureFormat.TextWrappingType = ComponentPro.Word.TextWrappingType.Largest;
                                break;
                        }
                        break;
                    case "shpbypara":
                        m_pictureFormat.VerticalOrigin = ComponentPro.Word.VerticalOrigin.Paragraph;
                        break;
                    case "shpbymargin":
                        m_pictureFormat.VerticalOrigin = ComponentPro.Word.VerticalOrigin.Margin;
                        break;
                    case "shpbypage":
                        m_pictureFormat.VerticalOrigin = ComponentPro.Word.VerticalOrigin.Page;
                        break;
                    case "shpbxpage":
                        m_pictureFormat.HorizontalOrigin = ComponentPro.Word.HorizontalOrigin.Page;
                        break;
                    case "shpbxmargin":
                        m_pictureFormat.HorizontalOrigin = ComponentPro.Word.HorizontalOrigin.Margin;
                        break;
                    case "shpbxcolumn":
                        m_pictureFormat.HorizontalOrigin = ComponentPro.Word.HorizontalOrigin.Column;
                        break;
                    case "shpleft":
                        m_pictureFormat.HorizontalPosition = TwipsToPoints(parameter);
                        break;
                    case "shptop":
                        m_pictureFormat.VerticalPosition = TwipsToPoints(parameter);
                        break;
                    // 1 places the shape below the text; any other value places it above.
                    case "shpfblwtxt":
                        if (Convert.ToInt32(parameter) == 1)
                        {
                            m_pictureFormat.IsBelowText = true;
                        }
                        else
                        {
                            m_pictureFormat.IsBelowText = false;
                        }
                        break;
                }
            }
        }
        private void ProcessVerticalAlignment(string token, string keyword, string parameter)
        {
            // Reached for every token starting with "vert". \vertal and \vertalb both give bottom
            // alignment, and other "vert" words change nothing.
            switch (keyword)
            {
                case "vertal":
                case "vertalb":
                    m_pageSetup.VerticalAlignment = ComponentPro.Word.PageAlignment.Bottom;
                    break;
                case "vertalt":
                    m_pageSetup.VerticalAlignment = ComponentPro.Word.PageAlignment.Top;
                    break;
                case "vertalc":
                    m_pageSetup.VerticalAlignment = ComponentPro.Word.PageAlignment.Middle;
                    break;
                case "vertalj":
                    m_pageSetup.VerticalAlignment = ComponentPro.Word.PageAlignment.Justified;
                    break;
            }
        }

        private void SetOutlineLevel(string token, string keyword, string parameter)
        {
            switch (Convert.ToInt32(parameter))
            {
                case 1:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level1;
                    break;
                case 2:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level2;
                    break;
                case 3:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level3;
                    break;
                case 4:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level4;
                    break;
                case 5:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level5;
                    break;
                case 6:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level6;
                    break;
                case 7:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level7;
                    break;
                case 8:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level8;
                    break;
                case 9:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.Level9;
                    break;
                default:
                    CurrentParagraph.ParagraphFormat.OutlineLevel = ComponentPro.Word.OutlineLevel.BodyText;
                    break;
            }           
        }

        private void ProcessBorder(string token, string keyword, string parameter)
        {
            float lineWidth;
            int colorIndex;
            switch (keyword)
            {
                case "brdrtbl":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                    }
                    break;
                case "brdrt":
                    m_borderTop = true;
                    m_borderBottom = false;
                    m_borderLeft = false;
                    m_borderRight = false;
                    break;
                case "brdrb":
                    m_borderBottom = true;
                    m_borderLeft = false;
                    m_borderRight = false;
                    m_borderTop = false;
                    break;
                case "brdrl":
                    m_borderLeft = true;
                    m_borderRight = false;
                    m_borderTop = false;
                    m_borderBottom = false;
                    break;
                case "brdrr":
                    m_borderRight = true;
                    m_borderBottom = false;
                    m_borderLeft = false;
                    m_borderTop = false;
                    break;
                case "box":
                    m_borderTop = true;
                    m_borderBottom = true;
                    m_borderLeft = true;
                    m_borderRight = true;
                    break;
                case "brdrs":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Single;
                        }
                    }
                    break;
                case "brdrth":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Thick;
                        }
                    }
                    break;
                case "brdrdb":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Double;
                        }
                    }
                    break;
                case "brdrdot":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Dot;
                        }
                    }
                    break;
                case "brdrdashsm":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DashSmallGap;
                        }
                    }
                    break;
                case "brdrdash":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DashLargeGap;
                        }
                    }
                    break;
                case "brdrdashdd":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.DotDotDash;
                        }
                    }
                    break;
                case "brdrnone":
                case "brdrnil":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Cleared;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.None;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.None;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.None;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.None;
                        }
                    }
                    break;
                case "brdrw":
                    lineWidth = TwipsToPoints(parameter);
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.LineWidth = lineWidth;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.LineWidth = lineWidth;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.LineWidth = lineWidth;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.LineWidth = lineWidth;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.LineWidth = lineWidth;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.LineWidth = lineWidth;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.LineWidth = lineWidth;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.LineWidth = lineWidth;
                        }
                    }
                    break;
                case "brdrcf":
                    colorIndex = Convert.ToInt32(parameter);
                    foreach (var colorEntry in m_colors)
                    {
                        if (colorEntry.Key == colorIndex)
                        {
                            CurrentColor = colorEntry.Value;
                        }
                    }
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.Color = Color.FromArgb(CurrentColor.Red, CurrentColor.Green, CurrentColor.Blue);
                        }
                    }
                    break;
                case "brdrtnthlg":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThickThinLargeGap;
                        }
                    }
                    break;
                case "brdrthtnlg":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThinThickLargeGap;
                        }
                    }
                    break;
                case "brdrtnthsg":
                case "brdrtnthmg":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThickThinMediumGap;
                        }
                    }
                    break;
                case "brdrtnthtnsg":
                case "brdrthtnmg":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.ThinThickMediumGap;
                        }
                    }
                    break;
                case "brdremboss":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Emboss3D;
                        }
                    }
                    break;
                case "brdrengrave":
                    if (m_inTableRow == true)
                    {
                        if (m_borderBottom)
                        {
                            CurrentCellFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderLeft)
                        {
                            CurrentCellFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderTop)
                        {
                            CurrentCellFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderRight)
                        {
                            CurrentCellFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                    }
                    else
                    {
                        if (m_borderBottom)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Bottom.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderLeft)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Left.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderTop)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Top.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                        if (m_borderRight)
                        {
                            CurrentParagraph.ParagraphFormat.Borders.Right.BorderType = ComponentPro.Word.BorderStyle.Engrave3D;
                        }
                    }
                    break;

            }
        }
        private void CopyCellFormat(ComponentPro.Word.TableCell cell, ComponentPro.Word.CellFormat format)
        {
            cell.CellFormat.BackColor = format.BackColor;
            CopyBorder(cell.CellFormat.Borders.Left, format.Borders.Left);
            CopyBorder(cell.CellFormat.Borders.Right, format.Borders.Right);
            CopyBorder(cell.CellFormat.Borders.Top, format.Borders.Top);
            CopyBorder(cell.CellFormat.Borders.Bottom, format.Borders.Bottom);
            cell.CellFormat.c_Q8U = format.c_Q8U;
            cell.CellFormat.FitText = format.FitText;
            cell.CellFormat.c_WUN = format.c_WUN;
            cell.CellFormat.c_GWX = format.c_GWX;
            cell.CellFormat.Paddings.Bottom = format.Paddings.Bottom;
            cell.CellFormat.Paddings.Right = format.Paddings.Right;
            cell.CellFormat.Paddings.Left = format.Paddings.Left;
            cell.CellFormat.Paddings.Top = format.Paddings.Top;
            cell.CellFormat.TextDirection = format.TextDirection;
            cell.CellFormat.TextWrap = format.TextWrap;
            cell.CellFormat.VerticalAlignment = format.VerticalAlignment;
            cell.CellFormat.VerticalMerge = format.VerticalMerge;
            cell.CellFormat.HorizontalMerge = format.HorizontalMerge;       
        }

        private void CopyRowFormat(ComponentPro.Word.TableRow row, ComponentPro.Word.RowFormat format)
        {
            row.RowFormat.c_MMW(format);

        }
        private void CopyBorder(ComponentPro.Word.Border target, ComponentPro.Word.Border source)
        {
            if ((source.BorderType == ComponentPro.Word.BorderStyle.Cleared) || (source.BorderType == ComponentPro.Word.BorderStyle.None))
            {
                target.BorderType = source.BorderType;
                return;
            }
            target.BorderType = source.BorderType;
            target.Color = source.Color;
            target.LineWidth = source.LineWidth;
        }

        private void AddParagraph(ComponentPro.Word.Paragraph paragraph)
        {
            if (m_section == null)
            {
                m_section = m_document.AddSection();
                m_body = m_section.Body;
            }
            if (m_body == null)
            {
                m_body = m_section.Body;
            }
            m_body.c_FTD.Add(paragraph);
            m_tableLevel = m_nestingLevel;
            m_previousParagraphFormat = paragraph.ParagraphFormat;
            ApplyCharacterFormat(paragraph.ParagraphBreakFormat, m_charFormat);
            m_paragraph = null;
        }

        private void AddSection(ComponentPro.Word.Section section)
        {         
            m_document.ChildNodes.Add(section);
            m_body = m_document.LastSection.Body;
        }
        private Single TwipsToPoints(String twips)
        {
            int value = Convert.ToInt32(twips);           
            float points = Convert.ToSingle(value / 20.0);           
            return points;            
        }
        private String[] SplitControlWord(String token)
        {
            String[] parts = new String[2];           
            foreach (char c in token)
            {
                if (Char.IsDigit(c) == true)
                {
                    parts[1] = parts[1] + c;
                }
                else
                {
                    parts[0] = parts[0] + c;
                }
            }
            return parts;
        }

        private void ApplyCharacterFormat(ComponentPro.Word.CharacterFormat format, RtfReader.CharacterState state)
        {
            if (state.FontSize > 0)
            {
                format.FontSize = state.FontSize;
            }
            if (state.TextColor != Color.Empty)
            {
                format.TextColor = state.TextColor;
            }
            if (state.FontName.Length > 0)
            {
                format.FontName = state.FontName;
            }
            if (state.Bold != RtfReader.Toggle.Unset)
            {
                if (state.Bold == RtfReader.Toggle.On)
                {
                    format.Bold = true;
                }
                else
                {
                    format.Bold = false;
                }
            }
            if (state.Italic != RtfReader.Toggle.Unset)
            {
                if (state.Italic == RtfReader.Toggle.On)
                {
                    format.Italic = true;
                }
                else
                {
                    format.Italic = false;
                }
            }
            if (state.Underline == RtfReader.Toggle.On)
            {
                format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Single;
            }
            if (state.HighlightColor != Color.Empty)
            {
                format.HighlightColor = state.HighlightColor;
                format.TextBackgroundColor = state.HighlightColor;
            }
            if (state.UnderlineKind != ComponentPro.Word.UnderlineStyle.None)
            {
                format.UnderlineStyle = state.UnderlineKind;
            }
            if (state.Shadow == true)
            {
                format.Shadow = state.Shadow;
            }
            if (state.Hidden == true)
            {
                format.Hidden = true;
            }

        }
        private void SetFont(RtfFont font)
        {
            m_charFormat.FontName = font.Name;
        }

        private void SetTextColor(RtfColor color)
        {
            m_charFormat.TextColor = Color.FromArgb(color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// CharacterFormats overwritten by Characterformat of each paragraph
        /// </summary>
        internal class CharacterState
        {
            internal bool Strike;

            internal bool DoubleStrike;
            internal bool Outline;
            internal ComponentPro.Word.HorizontalAlignment Alignment;
            internal ComponentPro.Word.StyleIdentifier StyleId;
            internal float Left;
            internal float Indent;
            internal float Right;
            internal float Top;
            internal ComponentPro.Word.UnderlineStyle UnderlineKind;

            /// <summary>
            /// Set text shadow
            /// </summary>
            internal bool Shadow;

            /// <summary>
            /// Set text hidden
            /// </summary>
            internal bool Hidden;

            /// <summary>
            /// Set the characters bold
            /// </summary>
            internal RtfReader.Toggle Bold = RtfReader.Toggle.Unset;
            internal RtfReader.Toggle Italic = RtfReader.Toggle.Unset;
            internal RtfReader.Toggle Underline = RtfReader.Toggle.Unset;
            internal RtfReader.Toggle Caps = RtfReader.Toggle.Unset;
            internal Color TextColor = Color.Empty;

            /// <summary>
            /// background color of the characters
            /// </summary>
            internal Color HighlightColor = Color.Empty;
            internal string FontName = string.Empty;

            /// <summary>
            /// a font size of the characters
            /// </summary>
            internal float FontSize = -1f;
            internal float Spacing = -1f;
            internal float Bottom = -1f;

            /// <summary>
            /// Kierunek tekstu: z lewej do prawej lub z prawej do lewej
            /// </summary>
            internal RtfReader.Toggle RightToLeft = RtfReader.Toggle.Unset;

            /// <summary>
            /// Konstruktor klasy
            /// </summary>
            internal CharacterState()
            {
                
                this.FontSize = 12f;
                

            }

            public RtfReader.CharacterState Clone()
            {
                //zwraca zduplikowany obiekt              
                return ((RtfReader.CharacterState)this.MemberwiseClone());
            }
        }


        /// <summary>
        /// Ustawienia strony sekcji
        /// </summary>
        internal class SectionInfo
        {
            /// <summary>
            /// Zmienne private 
            /// </summary>
            private float m_left;
            private float m_right;
            private float m_top;
            private float m_bottom;

            internal bool FlagA;
            internal bool FlagB;
            internal bool FlagC;

            /// <summary>
            /// page alignment
            /// </summary>
            internal ComponentPro.Word.PageAlignment VerticalAlignment;

            /// <summary>
            /// Size of the sheet
            /// </summary>
            internal System.Drawing.SizeF PageSize;

            /// <summary>
            /// Orientacja strony
            /// </summary>
            internal ComponentPro.Word.PageOrientation Orientation;

            /// <summary>
            /// Lewy margines
            /// </summary>
            internal float Left { get { return m_left;} set { m_left= value; } }

            /// <summary>
            /// Prawy margines
            /// </summary>
            internal float Right { get { return m_right; } set { m_right = value; } }

            /// <summary>
            /// Górny margines
            /// </summary>
            internal float Top { get { return m_top; } set { m_top = value; } }
       
            /// <summary>
            /// Dolny margines
            /// </summary>
            internal float Bottom { get { return m_bottom; } set { m_bottom = value; } }

            /// <summary>
            /// Distance between header and edge of the sheet
            /// </summary>
            internal Single HeaderDistance = System.Convert.ToSingle(36);

            /// <summary>
            /// Distance between the footer and edge of the sheet
            /// </summary>
            internal Single FooterDistance = System.Convert.ToSingle(36);

            /// <summary>
            /// Odstęp pomiędzy tabami
            /// </summary>
            internal Single DefaultTabWidth = System.Convert.ToSingle(36);   

          /// <summary>
          /// Konstruktor klasy
          /// </summary>
            public SectionInfo()
            {
               
            }

         }

        internal class PictureInfo
        {
            /// <summary>
            /// Image height
            /// </summary>
            internal Single Height;

            /// <summary>
            /// Image width
            /// </summary>
            internal Single Width;

            /// <summary>
            /// Image height scale percentage
            /// </summary>
            internal Single HeightScale;

            /// <summary>
            /// Image width scale percentage
            /// </summary>
            internal Single WidthScale;

            /// <summary>
            /// Image horizontal alignment
            /// </summary>
            internal ComponentPro.Word.WordHorizontalAlignment HorizontalAlignment;

            /// <summary>
            /// Horizontal position
            /// </summary>
            internal Single HorizontalPosition;

            /// <summary>
            /// Vertical position
            /// </summary>
            internal Single VerticalPosition;

            /// <summary>
            /// position of the floating image either stays beneath the text or float
            /// </summary>
            internal Boolean IsBelowText;

            /// <summary>
            /// image wrapping related
            /// </summary>
            internal ComponentPro.Word.TextWrappingStyle TextWrappingStyle;

            /// <summary>
            /// image wrapping related
            /// </summary>
            internal ComponentPro.Word.TextWrappingType TextWrappingType;

            /// <summary>
            /// Vertical origin
            /// </summary>
            internal ComponentPro.Word.VerticalOrigin VerticalOrigin;

            /// <summary>
            /// Horizontal origin
            /// </summary>
            internal ComponentPro.Word.HorizontalOrigin HorizontalOrigin;

            /// <summary>
            /// Picture width (picw)
            /// </summary>
            internal Int32 PictureWidth;

            /// <summary>
            /// Picture height (pich)
            /// </summary>
            internal Int32 PictureHeight;

            public PictureInfo()
            {
            }

        }

        internal enum Toggle : int
        {
            Off = 0,
            On = 1,
            Unset = 2,
        }
    }
    #endregion
}
