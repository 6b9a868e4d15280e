// Written from its callers (the DOCX writer's parts DocxPartWriter*.cs and the package writer DocxPackageWriter that creates it): the
// writer's state block, which no part of DocxPartWriter holds. The fields and their lazily made collections stand under the
// names of its twin DocxDocumentWriter (049's DocxDocumentWriter*.cs), whose callers use the same names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        // Prefixes of the namespace declarations and of the core properties' elements.
        private const string XmlnsPrefix = "xmlns";
        private const string DcPrefix = "dc";
        private const string CpPrefix = "cp";
        private const string DctermsPrefix = "dcterms";
        private const string XsiPrefix = "xsi";

        // The writer of the part being made (StartPart sets it over the part's stream) and the document written.
        private XmlWriter c_VGR;
        private WordDocument c_U7Q;

        private int c_LMY;
        private int c_OMY;
        private int c_QMY;
        private bool c_RMY;
        private bool c_SMY;
        private List<int> c_BLY = new List<int>();
        private List<int> c_CLY = new List<int>();
        private Dictionary<int, Dictionary<int, string>> c_UMY;
        private Dictionary<string, Picture> bulletPictures;
        private bool hasFootnotes;
        private bool hasEndnotes;
        private bool c_YMY;
        private bool c_ZMY;
        private bool c_ALY;
        private Dictionary<string, Picture> c_DLY;
        private Dictionary<string, Picture> c_ELY;
        private Dictionary<string, Picture> c_FLY;
        private Dictionary<string, Picture> c_GLY;
        private Dictionary<string, Dictionary<string, Picture>> c_HLY;
        private Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>> headerFooterParts;
        private List<string> c_MLY;
        private Stack<WordField> c_LLY;
        private Stack<WordField> c_QSW;
        private Dictionary<string, string> c_NLY;
        internal Dictionary<string, Stream> c_OLY;
        private List<string> c_QLY;
        private Dictionary<string, DictionaryEntry> c_RLY;
        private Dictionary<int, string> c_SLY;
        private Dictionary<string, Comment> c_TLY;
        private Dictionary<int, Footnote> c_ULY;
        private Dictionary<int, Footnote> c_VLY;
        private Dictionary<string, string> c_BNY;
        private Dictionary<string, string> c_CNY;
        private Dictionary<string, string> c_DNY;
        private Dictionary<string, Dictionary<string, string>> c_ENY;
        private Dictionary<string, string> c_FNY;
        private Dictionary<string, string> c_GNY;
        private Dictionary<string, string> c_HNY;
        private Dictionary<string, Dictionary<string, string>> c_JNY;
        private bool c_KNY;
        private Dictionary<string, Dictionary<string, DictionaryEntry>> c_PRX;
        private List<string> chartParts;
        private List<string> controlParts;
        private int c_NNY;
        private bool c_SNY;
        private HeaderFooterType c_VNY;
        private bool c_WNY;

        // The paragraph writer's state: the run whose text is split at carriageReturn (splitRun) and the paragraph that holds
        // its last piece (splitRunParagraph), whether more runs follow it (runsFollowSplit); a hyperlink was written (hyperlinkWritten); the section
        // takes endnote (endnotesWritten) and footnote (c_D8Z) properties; a cell had no conditional format (c_E8Z).
        private TextRange splitRun;
        private bool runsFollowSplit;
        private Paragraph splitRunParagraph;
        private bool hyperlinkWritten;
        private bool endnotesWritten;
        private bool c_D8Z;
        private bool c_E8Z;

        internal Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>> HeaderFooterParts
        {
            get
            {
                if (headerFooterParts == null)
                {
                    headerFooterParts = new Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>>();
                }
                return headerFooterParts;
            }
        }
        internal List<string> ControlParts
        {
            get
            {
                if (controlParts == null)
                {
                    controlParts = new List<string>();
                }
                return controlParts;
            }
        }
        internal List<string> ChartParts
        {
            get
            {
                if (chartParts == null)
                {
                    chartParts = new List<string>();
                }
                return chartParts;
            }
        }
        internal Dictionary<string, Dictionary<string, DictionaryEntry>> c_WSX
        {
            get
            {
                if (c_PRX == null)
                {
                    c_PRX = new Dictionary<string, Dictionary<string, DictionaryEntry>>();
                }
                return c_PRX;
            }
        }
        internal Dictionary<string, Dictionary<string, string>> c_BOY
        {
            get
            {
                if (c_JNY == null)
                {
                    c_JNY = new Dictionary<string, Dictionary<string, string>>();
                }
                return c_JNY;
            }
        }
        internal Dictionary<string, string> c_COY
        {
            get
            {
                if (c_HNY == null)
                {
                    c_HNY = new Dictionary<string, string>();
                }
                return c_HNY;
            }
        }
        internal Dictionary<string, string> c_EOY
        {
            get
            {
                if (c_FNY == null)
                {
                    c_FNY = new Dictionary<string, string>();
                }
                return c_FNY;
            }
        }
        internal Dictionary<string, string> c_FOY
        {
            get
            {
                if (c_BNY == null)
                {
                    c_BNY = new Dictionary<string, string>();
                }
                return c_BNY;
            }
        }
        internal Dictionary<string, string> c_GOY
        {
            get
            {
                if (c_CNY == null)
                {
                    c_CNY = new Dictionary<string, string>();
                }
                return c_CNY;
            }
        }
        internal Dictionary<string, string> c_HOY
        {
            get
            {
                if (c_DNY == null)
                {
                    c_DNY = new Dictionary<string, string>();
                }
                return c_DNY;
            }
        }
        internal Dictionary<string, Dictionary<string, string>> c_JOY
        {
            get
            {
                if (c_ENY == null)
                {
                    c_ENY = new Dictionary<string, Dictionary<string, string>>();
                }
                return c_ENY;
            }
        }
        internal Dictionary<string, Comment> c_ATW
        {
            get
            {
                if (c_TLY == null)
                {
                    c_TLY = new Dictionary<string, Comment>();
                }
                return c_TLY;
            }
        }
        private Dictionary<int, string> c_KOY
        {
            get
            {
                if (c_SLY == null)
                {
                    c_SLY = new Dictionary<int, string>();
                }
                return c_SLY;
            }
        }
        internal Dictionary<string, Stream> c_MOY
        {
            get
            {
                if (c_OLY == null)
                {
                    c_OLY = new Dictionary<string, Stream>();
                }
                return c_OLY;
            }
        }
        private Dictionary<string, string> c_NOY
        {
            get
            {
                if (c_NLY == null)
                {
                    c_NLY = new Dictionary<string, string>();
                }
                return c_NLY;
            }
        }
        internal List<string> c_OOY
        {
            get
            {
                if (c_QLY == null)
                {
                    c_QLY = new List<string>();
                }
                return c_QLY;
            }
        }
        internal Dictionary<string, DictionaryEntry> c_POY
        {
            get
            {
                if (c_RLY == null)
                {
                    c_RLY = new Dictionary<string, DictionaryEntry>();
                }
                return c_RLY;
            }
        }
        private Dictionary<int, Dictionary<int, string>> c_QOY
        {
            get
            {
                if (c_UMY == null)
                {
                    c_UMY = new Dictionary<int, Dictionary<int, string>>();
                }
                return c_UMY;
            }
        }
        // The pictures of the body (BodyPictures) and of the list levels' picture bullets (BulletPictures), by relationship id.
        internal Dictionary<string, Picture> BodyPictures
        {
            get
            {
                if (c_DLY == null)
                {
                    c_DLY = new Dictionary<string, Picture>();
                }
                return c_DLY;
            }
        }
        internal Dictionary<string, Picture> BulletPictures
        {
            get
            {
                if (bulletPictures == null)
                {
                    bulletPictures = new Dictionary<string, Picture>();
                }
                return bulletPictures;
            }
        }
        // The pictures of the footnotes (c_ZOY), endnotes (c_APY) and comments (c_BPY), by relationship id.
        internal Dictionary<string, Picture> c_ZOY
        {
            get
            {
                if (c_ELY == null)
                {
                    c_ELY = new Dictionary<string, Picture>();
                }
                return c_ELY;
            }
        }
        internal Dictionary<string, Picture> c_APY
        {
            get
            {
                if (c_FLY == null)
                {
                    c_FLY = new Dictionary<string, Picture>();
                }
                return c_FLY;
            }
        }
        internal Dictionary<string, Picture> c_BPY
        {
            get
            {
                if (c_GLY == null)
                {
                    c_GLY = new Dictionary<string, Picture>();
                }
                return c_GLY;
            }
        }
        internal Dictionary<string, Dictionary<string, Picture>> c_CPY
        {
            get
            {
                if (c_HLY == null)
                {
                    c_HLY = new Dictionary<string, Dictionary<string, Picture>>();
                }
                return c_HLY;
            }
        }
        // The footnotes (c_BTW) and endnotes (c_CTW) whose references the body wrote, by note id.
        private Dictionary<int, Footnote> c_BTW
        {
            get
            {
                if (c_ULY == null)
                {
                    c_ULY = new Dictionary<int, Footnote>();
                }
                return c_ULY;
            }
        }
        private Dictionary<int, Footnote> c_CTW
        {
            get
            {
                if (c_VLY == null)
                {
                    c_VLY = new Dictionary<int, Footnote>();
                }
                return c_VLY;
            }
        }
        private List<int> c_WOY
        {
            get
            {
                if (c_CLY == null)
                {
                    c_CLY = new List<int>();
                }
                return c_CLY;
            }
        }
        private List<int> c_XOY
        {
            get
            {
                if (c_BLY == null)
                {
                    c_BLY = new List<int>();
                }
                return c_BLY;
            }
        }
        // The fields whose code is held back from the output (c_DPY over c_LLY) and the fields open around the
        // item being written (c_MSX), the innermost of them c_XSW.
        private Stack<WordField> c_DPY
        {
            get
            {
                if (c_LLY == null)
                {
                    c_LLY = new Stack<WordField>();
                }
                return c_LLY;
            }
        }
        private Stack<WordField> c_MSX
        {
            get
            {
                if (c_QSW == null)
                {
                    c_QSW = new Stack<WordField>();
                }
                return c_QSW;
            }
        }
        private WordField c_XSW
        {
            get
            {
                if (c_QSW != null && c_QSW.Count > 0)
                {
                    return c_QSW.Peek();
                }
                return null;
            }
        }

        // What the package writer asks after the main document is written: which parts it needs.
        // A font table part: the body named fonts (its symbols' fonts, c_MLY), which CreateFontTableStream writes.
        public bool c_SOY
        {
            get { return c_MLY != null; }
        }
        public bool HasFootnotes
        {
            get { return hasFootnotes; }
            set { hasFootnotes = value; }
        }
        public bool HasEndnotes
        {
            get { return hasEndnotes; }
            set { hasEndnotes = value; }
        }
        public bool c_VOY
        {
            get { return c_SMY; }
            set { c_SMY = value; }
        }
        // Hyperlinks were written (c_UB0 sets hyperlinkWritten before a hyperlink field, where the twin DocxDocumentWriter sets its c_ANY).
        internal bool c_ANY
        {
            get { return hyperlinkWritten; }
        }
        // Comments were written (WriteCommentReference sets c_ALY).
        internal bool c_KWZ
        {
            get { return c_ALY; }
        }
        // Metafile pictures (c_YMY) and other pictures (c_RMY) were referenced: the wmf and jpeg defaults.
        internal bool c_SXZ
        {
            get { return c_YMY; }
        }
        internal bool c_TXZ
        {
            get { return c_RMY; }
        }
        // Embedded OLE objects or packages were copied (c_ZMY), other related parts (diagrams) were (c_KNY).
        internal bool c_UWZ
        {
            get { return c_ZMY; }
        }
        internal bool c_OWZ
        {
            get { return c_KNY; }
        }

        /// <summary>
        /// Starts a part: c_VGR becomes a UTF-8 writer over the stream, which gets the XML declaration first.
        /// </summary>
        private void StartPart(Stream stream)
        {
            c_VGR = c_FXA.c_CMY(stream, Encoding.UTF8);
            c_VGR.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
        }

        /// <summary>
        /// The next number of the writer's counter (comment, note and embedding ids); the first is 3, as ids 0 to 2
        /// are the separators' and the first note's.
        /// </summary>
        private int NextCounterId()
        {
            return ++c_SAR;
        }

        /// <summary>
        /// The next relationship id: "rId" and the writer's relationship counter, shared by every part the writer and
        /// DocxPackageWriter write, so no two ids clash.
        /// </summary>
        internal string NextRelationshipId()
        {
            c_LMY++;
            return "rId" + c_LMY.ToString();
        }
    }
}
