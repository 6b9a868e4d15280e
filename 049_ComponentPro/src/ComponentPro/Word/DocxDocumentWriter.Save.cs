/*
 * Builds a WordprocessingML (.docx) package in memory from a WordDocument and writes it to a file
 * or stream in one pass. Save calls one method per package part in a fixed order, and each method
 * writes a part through the shared _writer and adds it to _package. The lazily created collections
 * are keyed mostly by relationship id and carry pictures, hyperlinks, embeddings and other
 * relation entries to the methods that write the matching .rels parts. Those relation parts are
 * written after the content parts, and the package relations and content types come last, just
 * before the archive is serialized.
 */
using ComponentPro.Word;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
namespace ComponentPro.Word
{
	internal partial class DocxDocumentWriter
	{
		internal const char c_XNY = '\r';
		/// <summary>
		/// Receives every part through AddEntry and is serialized once, at the end of Save.
		/// </summary>
		private MemoryZipArchive _package;
		private WordDocument _document;
		/// <summary>
		/// Shared by every part writer: each part method replaces it with a new writer over its own
		/// MemoryStream, so one part must be fully written and flushed before the next method
		/// starts.
		/// </summary>
		private XmlWriter _writer;
		private int c_LMY;
		private int c_OMY;
		private int c_QMY;
		private int c_SAR = 2;
		private bool c_RMY;
		private int c_NMY = 1;
		private int c_PMY = 1024;
		private bool c_SMY;
		private bool c_TMY;
		private List<int> c_BLY = new List<int>();
		private List<int> c_CLY = new List<int>();
		/// <summary>
		/// One-character strings for a backslash, a double quote and a NUL character.
		/// </summary>
		internal readonly string c_JMY = '\\'.ToString();
		internal readonly string c_KMY = '"'.ToString();
		internal readonly string c_MMY = '\0'.ToString();
		private Dictionary<int, Dictionary<int, string>> c_UMY;
		private Dictionary<string, Picture> _bulletPictures;
		private bool _hasFootnotes;
		private bool _hasEndnotes;
		private bool c_YMY;
		private bool c_ZMY;
		private bool _hasComments;
		private Dictionary<string, int> c_JLY = new Dictionary<string, int>();
		private Dictionary<string, Picture> c_DLY;
		private Dictionary<string, Picture> c_ELY;
		private Dictionary<string, Picture> c_FLY;
		private Dictionary<string, Picture> c_GLY;
		private Dictionary<string, Dictionary<string, Picture>> c_HLY;
		/// <summary>
		/// Keyed first by header/footer type, then by relationship id; the digits left after
		/// removing "rId" from an id become the part's file number.
		/// </summary>
		private Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>> _headerFooterParts;
		private List<string> _fontNames;
		private int c_ZLY = 2;
		private Stack<WordField> c_LLY;
		private Dictionary<string, string> c_NLY;
		internal Dictionary<string, Stream> c_OLY;
		internal Dictionary<string, Dictionary<string, Stream>> c_PLY;
		private List<string> c_QLY;
		private Dictionary<string, DictionaryEntry> c_RLY;
		private Dictionary<int, string> c_SLY;
		private Dictionary<string, Comment> c_TLY;
		private Dictionary<int, Footnote> c_ULY;
		private Dictionary<int, Footnote> c_VLY;
		private bool c_WLY;
		private bool c_XLY;
		private bool c_YLY;
		private bool c_ANY;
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
		private string c_ONY = string.Empty;
		private List<string> _chartParts;
		private List<string> _controlParts;
		private int c_NNY;
		private string[] c_PNY;
		private TextRange c_QNY;
		private bool c_RNY;
		private bool c_SNY;
		private bool c_TNY;
		private int c_UNY;
		private HeaderFooterType c_VNY;
		private bool c_WNY;
		/// <summary>
		/// Like the other collection properties below, this creates its collection on first read,
		/// so callers never get null and may add entries directly.
		/// </summary>
		internal Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>> HeaderFooterParts
		{
			get
			{
				if (_headerFooterParts == null)
				{
					_headerFooterParts = new Dictionary<HeaderFooterType, Dictionary<string, HeaderFooter>>();
				}
				return _headerFooterParts;
			}
		}
		internal List<string> ControlParts
		{
			get
			{
				if (_controlParts == null)
				{
					_controlParts = new List<string>();
				}
				return _controlParts;
			}
		}
		internal List<string> ChartParts
		{
			get
			{
				if (_chartParts == null)
				{
					_chartParts = new List<string>();
				}
				return _chartParts;
			}
		}
		/// <summary>
		/// Per owner relationship id, extra relationship entries (relationship id to a
		/// DictionaryEntry of two strings) that SaveHeaderFooterRelations passes to
		/// SaveRelationEntries.
		/// </summary>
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
		/// <summary>
		/// Per owner relationship id, entries handed to saveRelsIds when that owner's relation part
		/// is written.
		/// </summary>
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
		internal Dictionary<string, string> c_DOY
		{
			get
			{
				if (c_GNY == null)
				{
					c_GNY = new Dictionary<string, string>();
				}
				return c_GNY;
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
		/// <summary>
		/// Checked by Save, together with c_BPY, to decide whether the comments part needs a
		/// relation part.
		/// </summary>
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
		/// <summary>
		/// Checked by Save, together with c_ZOY, to decide whether the footnotes part needs a
		/// relation part.
		/// </summary>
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
		/// <summary>
		/// Checked by Save, together with c_APY, to decide whether the endnotes part needs a
		/// relation part.
		/// </summary>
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
		/// <summary>
		/// Per owner relationship id, hyperlink data; an entry here is one of the two triggers for
		/// writing a header or footer relation part.
		/// </summary>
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
		/// <summary>
		/// Exposes c_OLY, which is also internal, so code can use either the field or the lazily
		/// filled property.
		/// </summary>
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
		/// <summary>
		/// Per owner relationship id, streams passed to saveEmbeddings when that owner's relation
		/// part is written.
		/// </summary>
		internal Dictionary<string, Dictionary<string, Stream>> c_LOY
		{
			get
			{
				if (c_PLY == null)
				{
					c_PLY = new Dictionary<string, Dictionary<string, Stream>>();
				}
				return c_PLY;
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
		/// <summary>
		/// Save writes the numbering relation part only when this holds at least one picture.
		/// </summary>
		private Dictionary<string, Picture> BulletPictures
		{
			get
			{
				if (_bulletPictures == null)
				{
					_bulletPictures = new Dictionary<string, Picture>();
				}
				return _bulletPictures;
			}
		}
		/// <summary>
		/// Set to true by SaveFontTable once a font table part has been written.
		/// </summary>
		public bool c_SOY
		{
			get
			{
				return c_TMY;
			}
			set
			{
				c_TMY = value;
			}
		}
		/// <summary>
		/// When true, Save writes the footnotes part through SaveNotes(false).
		/// </summary>
		public bool HasFootnotes
		{
			get
			{
				return _hasFootnotes;
			}
			set
			{
				_hasFootnotes = value;
			}
		}
		/// <summary>
		/// When true, Save writes the endnotes part through SaveNotes(true).
		/// </summary>
		public bool HasEndnotes
		{
			get
			{
				return _hasEndnotes;
			}
			set
			{
				_hasEndnotes = value;
			}
		}
		public bool c_VOY
		{
			get
			{
				return c_SMY;
			}
			set
			{
				c_SMY = value;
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
		private Dictionary<string, Picture> c_YOY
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
		private Dictionary<string, Picture> c_ZOY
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
		private Dictionary<string, Picture> c_APY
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
		private Dictionary<string, Picture> c_BPY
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
		/// <summary>
		/// Per owner relationship id, the pictures to reference from that owner's relation part;
		/// the picture-watermark path in SaveHeader adds to it.
		/// </summary>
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
		/// <summary>
		/// The package is made once per writer, and each call to Save adds its entries to this same
		/// archive.
		/// </summary>
		public DocxDocumentWriter()
		{
			_package = new MemoryZipArchive();
			_package.c_YSB = DeflateLevel.D;
		}
		/// <summary>
		/// FileMode.Create replaces any existing file at the path; the stream is closed once the
		/// package has been written to it.
		/// </summary>
		internal void Save(string path, WordDocument document)
		{
			FileStream fileStream = new FileStream(path, FileMode.Create);
			Save(fileStream, document);
			fileStream.Close();
		}
		/// <summary>
		/// Order matters: content parts come first and their relation parts after them, because the
		/// checks on collections and flags such as BulletPictures, _hasComments, ChartParts and
		/// ControlParts only run after the steps that precede them.
		/// </summary>
		internal void Save(Stream stream, WordDocument document)
		{
			_document = document;
			SaveMainDocument();
			SaveStyles();
			SaveSettings();
			SaveSettingsRelations();
			SaveCoreProperties();
			SaveExtendedProperties();
			SaveFontTable();
			// The custom properties part is skipped when the collection is null or empty.
			if (_document.CustomDocumentProperties != null && _document.CustomDocumentProperties.Count > 0)
			{
				SaveCustomProperties();
			}
			SaveNumbering();
			if (BulletPictures.Count > 0)
			{
				saveNumberingRelations();
			}
			SaveHeadersFooters();
			// The comments part is written only when _hasComments is set; its relation part also
			// needs at least one entry in c_BPY or c_EOY.
			if (_hasComments)
			{
				SaveComments();
				if (c_BPY.Count > 0 || c_EOY.Count > 0)
				{
					saveCommentRelations();
				}
			}
			// SaveNotes(true) writes endnotes and SaveNotes(false) footnotes; each relation part
			// depends on its own pair of collections.
			if (HasEndnotes)
			{
				SaveNotes(true);
				if (c_APY.Count > 0 || c_HOY.Count > 0)
				{
					saveEndnoteRelations();
				}
			}
			if (HasFootnotes)
			{
				SaveNotes(false);
				if (c_ZOY.Count > 0 || c_GOY.Count > 0)
				{
					saveFootnoteRelations();
				}
			}
			// The document relations are written after every header, footer, comment and note part
			// has been added.
			saveDocumentRels();
			if (ChartParts.Count > 0)
			{
				// Chart and control parts are taken from the package held in the document's c_CTX
				// and are only copied when parts of that kind were recorded.
				SaveCharts(_document.c_CTX);
			}
			if (ControlParts.Count > 0)
			{
				SaveActiveXControls(_document.c_CTX);
			}
			// Package relations and content types go last, and only then is the whole archive
			// written to the caller's stream.
			SavePackageRelations();
			SaveContentTypes();
			_package.c_CBC(stream, false);
		}
		/// <summary>
		/// A null font list writes no part at all, while an empty list writes a fonts root with no
		/// children.
		/// </summary>
		private void SaveFontTable()
		{
			if (_fontNames == null)
			{
				return;
			}
			c_SOY = true;
			MemoryStream memoryStream = new MemoryStream();
			_writer = c_CMY(memoryStream);
			_writer.WriteStartElement("w", "fonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			_writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			_writer.WriteAttributeString("xmlns", "w14", null, "http://schemas.microsoft.com/office/word/2010/wordml");
			// mc:Ignorable names w14 so that readers without support for that prefix may skip its
			// markup.
			_writer.WriteAttributeString("mc", "Ignorable", null, "w14");
			// Every font gets the same fixed charset value and no other font properties.
			foreach (string current in _fontNames)
			{
				_writer.WriteStartElement("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", current);
				_writer.WriteStartElement("charset", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "02");
				_writer.WriteEndElement();
				_writer.WriteEndElement();
			}
			_writer.WriteEndElement();
			// Flushing moves the buffered XML into the memory stream before that stream is handed
			// to the package.
			_writer.Flush();
			_package.AddEntry("word\\fontTable.xml", memoryStream, false, FileAttributes.Archive);
		}
		/// <summary>
		/// Writes the root element with its namespace declarations, then the background and body,
		/// and stores the result as the main document part.
		/// </summary>
		private void SaveMainDocument()
		{
			MemoryStream memoryStream = new MemoryStream();
			_writer = c_CMY(memoryStream);
			_writer.WriteStartElement("w", "document", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "wpc", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas");
			_writer.WriteAttributeString("xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			_writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			_writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			_writer.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
			_writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			_writer.WriteAttributeString("xmlns", "wp14", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			_writer.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			_writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
			_writer.WriteAttributeString("xmlns", "w14", null, "http://schemas.microsoft.com/office/word/2010/wordml");
			_writer.WriteAttributeString("xmlns", "wpg", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup");
			_writer.WriteAttributeString("xmlns", "wpi", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingInk");
			_writer.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingInk");
			_writer.WriteAttributeString("xmlns", "wps", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
			_writer.WriteAttributeString("mc", "Ignorable", null, "w14 wp14");
			// The background has to precede the body inside the document element.
			saveBackground(_document.Background);
			saveBody();
			_writer.WriteEndElement();
			_writer.Flush();
			_package.AddEntry("word\\document.xml", memoryStream, false, FileAttributes.Archive);
		}
		/// <summary>
		/// Each type is handled in turn, and a type with no recorded parts writes nothing.
		/// </summary>
		private void SaveHeadersFooters()
		{
			SaveHeaderFooterParts(HeaderFooterType.EvenFooter, _document);
			SaveHeaderFooterParts(HeaderFooterType.EvenHeader, _document);
			SaveHeaderFooterParts(HeaderFooterType.FirstPageFooter, _document);
			SaveHeaderFooterParts(HeaderFooterType.FirstPageHeader, _document);
			SaveHeaderFooterParts(HeaderFooterType.OddFooter, _document);
			SaveHeaderFooterParts(HeaderFooterType.OddHeader, _document);
		}
		/// <summary>
		/// Returns early when no header or footer was recorded at all, or none of this type.
		/// </summary>
		private void SaveHeaderFooterParts(HeaderFooterType type, WordDocument document)
		{
			if (HeaderFooterParts.Count == 0)
			{
				return;
			}
			new MemoryStream();
			if (!HeaderFooterParts.ContainsKey(type))
			{
				return;
			}
			Dictionary<string, HeaderFooter> dictionary = HeaderFooterParts[type];
			HeaderFooter headerFooter = null;
			foreach (string key in dictionary.Keys)
			{
				headerFooter = dictionary[key];
				// Header types go to header parts and every other type to footer parts; for
				// example, key "rId9" under OddFooter gives word\footer9.xml and
				// word\_rels\footer9.xml.rels.
				switch (type)
				{
				case HeaderFooterType.EvenHeader:
				case HeaderFooterType.FirstPageHeader:
				case HeaderFooterType.OddHeader:
				{
					// Replace removes every "rId" occurrence, so the key's remaining text becomes
					// the file number.
					string partPath = "word\\header" + key.Replace("rId", "") + ".xml";
					string relsPath = "word\\_rels\\header" + key.Replace("rId", "") + ".xml.rels";
					SaveHeader(headerFooter, key, partPath, relsPath);
					break;
				}
				default:
				{
					string partPath = "word\\footer" + key.Replace("rId", "") + ".xml";
					string relsPath = "word\\_rels\\footer" + key.Replace("rId", "") + ".xml.rels";
					SaveFooter(headerFooter, key, partPath, relsPath);
					break;
				}
				}
			}
		}
		/// <summary>
		/// When a watermark exists and the part's c_MUW is set, content is written item by item and
		/// may gain a synthetic watermark paragraph; otherwise the whole content goes through body
		/// in one call.
		/// </summary>
		private void SaveHeader(HeaderFooter headerFooter, string relationId, string partPath, string relsPath)
		{
			MemoryStream memoryStream = new MemoryStream();
			_writer = c_CMY(memoryStream);
			_writer.WriteStartElement("w", "hdr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			_writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
			_writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			_writer.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			_writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			_writer.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
			_writer.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
			_writer.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
			_writer.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
			_writer.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			if (_document.Watermark.Type != WatermarkType.NoWatermark && headerFooter.c_MUW)
			{
				// Content counts as empty when there are no items or a single paragraph with no
				// items; in that case a paragraph is written to hold the watermark.
				if (headerFooter.c_FTD.Count == 0 || (headerFooter.c_FTD.Count == 1 && headerFooter.c_FTD[0] is Paragraph && (headerFooter.c_FTD[0] as Paragraph).Items.Count == 0))
				{
					_writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					_writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					// With no items at all, the paragraph takes the Header style; with one empty
					// paragraph, that paragraph's own properties are used instead.
					if (headerFooter.c_FTD.Count == 0)
					{
						_writer.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Header");
						_writer.WriteEndElement();
					}
					else
					{
						// The properties go into the pPr opened above (a pPr in a pPr is not markup).
						Paragraph paragraph = headerFooter.c_FTD[0] as Paragraph;
						SaveParagraphProperties(paragraph.ParagraphFormat, paragraph);
					}
					_writer.WriteEndElement();
					// The inner checks repeat the outer tests and add a test on c_RJA, so the
					// watermark is only written into a part whose own type is one of the three
					// header types.
					if (headerFooter.Document.Watermark.Type != WatermarkType.NoWatermark)
					{
						Watermark watermark = headerFooter.Document.Watermark;
						if (headerFooter.c_RJA == HeaderFooterType.FirstPageHeader || headerFooter.c_RJA == HeaderFooterType.OddHeader || headerFooter.c_RJA == HeaderFooterType.EvenHeader)
						{
							if (headerFooter.c_MUW)
							{
								SaveWatermark(headerFooter.Document.Watermark);
							}
						}
					}
					_writer.WriteEndElement();
				}
				// This is the complement of the condition above, so exactly one of the two blocks
				// runs for a given part.
				if (headerFooter.c_FTD.Count > 0 && (headerFooter.c_FTD.Count > 1 || !(headerFooter.c_FTD[0] is Paragraph) || (headerFooter.c_FTD[0] as Paragraph).Items.Count > 0))
				{
					foreach (BodyItem current in headerFooter.c_FTD)
					{
						// Items that c_PQY accepts (short paragraphs holding only a page field)
						// are skipped here.
						if (!c_PQY(current))
						{
							body(current, true);
						}
					}
				}
				// A picture watermark must be listed in this header's relation part, so the
				// picture is registered under the relationship id that owns this header.
				if (_document.Watermark.Type == WatermarkType.PictureWatermark)
				{
					c_RMY = true;
					string ownerId = string.Empty;
					// Scans every type and id for this exact object; if it appears more than once,
					// the last match wins.
					foreach (HeaderFooterType current2 in _headerFooterParts.Keys)
					{
						Dictionary<string, HeaderFooter> dictionary = _headerFooterParts[current2];
						foreach (string current3 in dictionary.Keys)
						{
							if (dictionary[current3] == headerFooter)
							{
								ownerId = current3;
							}
						}
					}
					c_TQY((_document.Watermark as PictureWatermark).c_O3X);
					// Adds to the owner's existing picture map when there is one; c_HLY can be
					// read directly because the c_CPY read just before has created it.
					if (c_CPY.ContainsKey(ownerId))
					{
						Dictionary<string, Picture> dictionary2 = c_HLY[ownerId];
						dictionary2.Add(c_ONY, (_document.Watermark as PictureWatermark).c_O3X);
					}
					else
					{
						Dictionary<string, Picture> dictionary2 = new Dictionary<string, Picture>();
						dictionary2.Add(c_ONY, (_document.Watermark as PictureWatermark).c_O3X);
						c_CPY.Add(ownerId, dictionary2);
					}
				}
			}
			else
			{
				body(headerFooter.c_FTD, true);
			}
			_writer.WriteEndElement();
			_writer.Flush();
			_package.AddEntry(partPath, memoryStream, false, FileAttributes.Archive);
			// The part is added before its relations, which are written only if the id has
			// pictures or hyperlinks.
			SaveHeaderFooterRelations(relationId, relsPath);
		}
		/// <summary>
		/// Footers get the same namespace set as headers but no watermark handling; all content is
		/// written with a single body call.
		/// </summary>
		private void SaveFooter(HeaderFooter footer, string relationId, string partPath, string relsPath)
		{
			MemoryStream memoryStream = new MemoryStream();
			_writer = c_CMY(memoryStream);
			_writer.WriteStartElement("w", "ftr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			_writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
			_writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			_writer.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			_writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			_writer.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
			_writer.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
			_writer.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
			_writer.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
			_writer.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			body(footer.c_FTD, true);
			_writer.WriteEndElement();
			_writer.Flush();
			_package.AddEntry(partPath, memoryStream, false, FileAttributes.Archive);
			SaveHeaderFooterRelations(relationId, relsPath);
		}
		/// <summary>
		/// A relation part is written only when the id has pictures or hyperlinks; entries in
		/// c_BOY, c_LOY or c_WSX alone do not produce one.
		/// </summary>
		private void SaveHeaderFooterRelations(string relationId, string relsPath)
		{
			bool flag = c_CPY.ContainsKey(relationId);
			bool flag2 = c_JOY.ContainsKey(relationId);
			bool flag3 = c_BOY.ContainsKey(relationId);
			if (flag || flag2)
			{
				MemoryStream stream = new MemoryStream();
				_writer = c_CMY(stream);
				_writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");
				// Within the part, image relations come first, then hyperlinks, relation ids,
				// embeddings and the extra entries.
				if (flag)
				{
					saveImageRelations(stream, c_CPY[relationId]);
				}
				if (flag2)
				{
					saveHyperlinkRelations(stream, c_JOY[relationId]);
				}
				if (flag3)
				{
					saveRelsIds(stream, c_BOY[relationId]);
				}
				if (c_LOY.ContainsKey(relationId))
				{
					// saveEmbeddings receives only the streams and not the relation stream being
					// written.
					saveEmbeddings(c_LOY[relationId]);
				}
				if (c_WSX.ContainsKey(relationId))
				{
					SaveRelationEntries(stream, c_WSX[relationId]);
				}
				_writer.WriteEndElement();
				_writer.Flush();
				_package.AddEntry(relsPath, stream, false, FileAttributes.Archive);
			}
		}
		/// <summary>
		/// The map key is the relationship id, and the DictionaryEntry's Key and Value must both be
		/// strings, since the casts below throw otherwise.
		/// </summary>
		private void SaveRelationEntries(MemoryStream stream, Dictionary<string, DictionaryEntry> entries)
		{
			string relationId;
			DictionaryEntry dictionaryEntry;
			foreach (KeyValuePair<string, DictionaryEntry> current in entries)
			{
				relationId = current.Key;
				dictionaryEntry = current.Value;
				string entryKey = (string)dictionaryEntry.Key;
				string entryValue = (string)dictionaryEntry.Value;
				saveRelationship(stream, relationId, entryKey, entryValue);
			}
		}
		/// <summary>
		/// Returns true only for a paragraph of one to four items whose first item is a page field
		/// and whose last is a field-end mark; for example, [page field, separator, "3", end] gives
		/// true, but five items give false. Tables always give false.
		/// </summary>
		private bool c_PQY(BodyItem item)
		{
			bool result = false;
			if (item is Table)
			{
				return result;
			}
			Paragraph paragraph = item as Paragraph;
			if (paragraph.Items.Count > 0)
			{
				if (paragraph.Items.Count <= 4)
				{
					WordField wordField = paragraph.Items[0] as WordField;
					FieldMark fieldMark = paragraph.Items[paragraph.Items.Count - 1] as FieldMark;
					if (wordField != null && fieldMark != null && wordField.FieldType == FieldType.FieldPage && fieldMark.Type == FieldMarkType.FieldEnd)
					{
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Copies every resource under the charts folder of the source package into the new one.
		/// </summary>
		private void SaveCharts(DocxPackage package)
		{
			saveResourceFromRel(package, "word/charts/");
		}
		/// <summary>
		/// Copies every resource under the activeX folder of the source package into the new one.
		/// </summary>
		private void SaveActiveXControls(DocxPackage package)
		{
			saveResourceFromRel(package, "word/activeX/");
		}
	}
}
