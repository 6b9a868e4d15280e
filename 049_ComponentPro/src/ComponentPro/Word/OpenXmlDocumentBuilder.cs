/*
 * Reads the WordprocessingML settings part into m_Document, and offers helpers used while building
 * the document from the package. FillSettings walks the settings children, maps known elements
 * onto document, section and view properties, and keeps unknown ones as raw XML streams. GetImage
 * resolves a relationship id to a media file name and reads its bytes. It chooses the
 * relationships map from the current part name in _name, and parsed maps are cached in XmlRels.
 * Other helpers turn attribute text into colors, points, toggle values and strings, and some of
 * them move the shared XmlReader.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Compression;
using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// Provides methods for converting OOXML (WordprocessingML) to the WordDocument.
	/// </summary>
	internal partial class OpenXmlDocumentBuilder
	{
		string _name = string.Empty;
		StringBuilder _sb = new StringBuilder();

		void FillSettings(Stream stream)
		{
			// The reader is rewound and already positioned on the first element, so the loop below
			// does not move it.
			XmlReader tr = GenericInfo.GetReaderFromStream(stream);
			if (tr == null)
				throw new Exception("reader");

			// move to the root node
			while (tr.NodeType != XmlNodeType.Element)
				tr.Read();
			if (tr.LocalName != "settings")
				throw new XmlException("Unexpected xml tag " + tr.LocalName);

			// An empty settings element has no end tag, so the loop, which stops on the closing
			// "settings" node, would never end.
			if (tr.IsEmptyElement)
				return;

			// Set when a case has already moved the reader past the element through Skip or
			// WriteNode. The extra Read would otherwise jump over the following sibling.
			bool skip = false;
			// The background is switched off after the loop unless displayBackgroundShape was
			// seen.
			bool backgroundDisplayed = false;
			tr.Read();
			while (tr.LocalName != "settings")
			{
				skip = false;
				if (tr.NodeType == XmlNodeType.Element)
				{
					string val;
					switch (tr.LocalName)
					{
						case "zoom":
							val = tr.GetAttribute("percent", OpenXmlNamespaces.WordProcessingML);
							if (val == null)
								break;
							// A non-integer percent throws a FormatException.
							m_Document.ViewSetup.ZoomPercent = Int32.Parse(val, System.Globalization.NumberStyles.Integer,
								System.Globalization.CultureInfo.InvariantCulture);
							break;
						case "defaultTabStop":
							// The value is in twentieths of a point, so 720 gives 36 points for
							// every section. A missing val gives Single.MaxValue, and with no
							// sections nothing is set.
							foreach (Section sec in m_Document.Sections)
							{
								sec.PageSetup.DefaultTabWidth = GetAttributeValue(tr, "val", OpenXmlNamespaces.WordProcessingML);
							}
							break;
						case "mirrorMargins":
							m_Document.m_docInternal.MirrorMargin = true;
							break;
						case "displayBackgroundShape":
							backgroundDisplayed = true;
							break;
						case "doNotDisplayPageBoundaries":
							m_Document.m_docInternal.IgnorePageBoundaries = true;
							break;
						case "trackRevisions":
							m_Document.TrackChanges = true;
							break;
						case "hdrShapeDefaults":
						case "footnotePr":
						case "endnotePr":
						case "rsids":
						case "mathPr":
						case "themeFontLang":
						case "clrSchemeMapping":
						case "shapeDefaults":
							tr.Skip();
							skip = true;
							break;
						// Only the first section gets the flag, and a document without sections
						// ignores it.
						case "evenAndOddHeaders":
							if (m_Document.Sections.Count == 0)
								break;
							m_Document.Sections[0].PageSetup.DifferentOddAndEvenPages = true;
							break;
						case "docVars":
							// Returns with the reader on the closing docVars tag, and the Read
							// below then moves past it.
							GetDocumentVariables(tr);
							break;
						case "view":
							GetViewSetup(tr);
							break;
						case "documentProtection":
							GetProtectingDocument(tr);
							break;
						case "uiCompat97To2003":
							break;
						default:
							// The whole unknown element is serialized and kept in
							// DocumentSettings. WriteNode has already advanced the reader past it,
							// hence skip.
							m_Document.DocumentSettings.Add(TransformToXmlStream(tr));
							skip = true;
							break;
					}

					if (!skip) 
						tr.Read();
				}
				else tr.Read();
			}

			if (!backgroundDisplayed)
				m_Document.Background.Type = BackgroundType.NoBackground;
		}

		/// <summary>
		/// Gets document of variables with their values.
		/// </summary>
		/// <param name="tr"></param>
		void GetDocumentVariables(XmlReader tr)
		{
			// Every node up to the closing docVars tag is visited; nodes without both attributes
			// add nothing. A repeated name makes Dictionary.Add throw. An empty docVars element
			// has no end tag, so it is left without reading.
			if (tr.IsEmptyElement)
				return;
			tr.Read();
			do
			{
				string name = tr.GetAttribute("name", OpenXmlNamespaces.WordProcessingML);
				string val = tr.GetAttribute("val", OpenXmlNamespaces.WordProcessingML);
				if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(val))
				{
					m_Document.Variables.m_dictVariable.Add(name, val);
				}
				tr.Read();
			} while (tr.LocalName != "docVars");
		}

		/// <summary>
		/// Gets the ProtectionType enumeration value form an XmlReader.
		/// </summary>
		/// <param name="tr"></param>
		void GetProtectingDocument(XmlReader tr)
		{
			// A missing or empty edit attribute, or a value other than the three below, leaves
			// ProtectionType as it was.
			string val = tr.GetAttribute("edit", OpenXmlNamespaces.WordProcessingML);
			if (val == null || val == string.Empty)
				return;
			else
				switch (val)
				{
					case "comments":
						m_Document.ProtectionType = ProtectionType.AllowOnlyComments;
						break;
					case "forms":
						m_Document.ProtectionType = ProtectionType.AllowOnlyFormFields;
						break;
					case "trackedChanges":
						m_Document.ProtectionType = ProtectionType.AllowOnlyRevisions;
						break;
				}
		}

		/// <summary>
		/// Gets the DocumentViewType from an XmlReader.
		/// </summary>
		/// <param name="tr"></param>
		void GetViewSetup(XmlReader tr)
		{
			// Only "web" and "outline" change the layout; any other value keeps the current
			// DocumentViewType.
			string val = tr.GetAttribute("val", OpenXmlNamespaces.WordProcessingML);
			if (val != null)
			{
				switch (val)
				{
					case "web":
						m_Document.ViewSetup.DocumentViewType = DocumentLayout.WebLayout;
						break;
					case "outline":
						m_Document.ViewSetup.DocumentViewType = DocumentLayout.OutlineLayout;
						break;
				}
			}
		}

		void AddToCurrentParagraph(ParagraphItem item, Paragraph pr)
		{
			// The item is already in the paragraph when InitializeHyperlink receives it.
			pr.Items.Add(item);
			InitializeHyperlink(item);
		}

		byte[] GetImage(string id, bool isBody, bool isNumbering)
		{
			string fileName = null;

			// Chooses the relationships map: the current part's own rels for body images,
			// numbering.xml.rels, comments.xml.rels for parts whose name starts with "comments",
			// or m_mapReference. An id that is absent from a Dictionary map makes its indexer
			// throw KeyNotFoundException.
			if (isBody)
			{
				Dictionary<string, DictionaryEntry> _currentRels = GetMapCollection(_name);
				DictionaryEntry de = _currentRels[id];
				fileName = (string)de.Value;
			}
			else if (isNumbering)
			{
				Dictionary<string, DictionaryEntry> _numberingRels = GetMapCollection("numbering.xml.rels");
				DictionaryEntry de = _numberingRels[id];
				fileName = de.Value.ToString();
			}
			else if (_name.StartsWith("comments"))
			{
				Dictionary<string, DictionaryEntry> _commentsRels = GetMapCollection("comments.xml.rels");
				DictionaryEntry de = _commentsRels[id];
				fileName = de.Value.ToString();
			}
			else
			{
				DictionaryEntry de = m_mapReference[id];
				fileName = de.Value.ToString();
			}

			// Removes every "media/" occurrence, so a target of "media/image1.png" becomes
			// "image1.png". That name is looked up under word/media/ first, then under media/, and
			// the result is null if neither folder holds it.
			fileName = fileName.Replace("media/", null);

			var entry = GetImageEntry("word/media/", fileName);
			if (entry == null)
				entry = GetImageEntry("media/", fileName);
			return GetBufferFromEntry(entry);
		}

		byte[] GetBufferFromEntry(StreamArchiveEntry entry)
		{
			if (entry != null)
			{
				// Reads the whole entry from its start with one Read call into a buffer sized to
				// the stream length. A null entry yields null.
				int bufferLength = (int)entry.Stream.Length;
				byte[] buffer = new byte[bufferLength];
				entry.Stream.Position = 0;
				entry.Stream.Read(buffer, 0, bufferLength);
				return buffer;
			}
			return null;
		}

		StreamArchiveEntry GetImageEntry(string subFolder, string fileName)
		{
			// Entries are keyed without the folder prefix, so the prefix is stripped before the
			// lookup.
			fileName = fileName.Replace(subFolder, string.Empty);
			var flow = m_Document.m_Pack.GetSubFolder(subFolder);
			if (flow.EntriesDictionary.ContainsKey(fileName))
				return flow.EntriesDictionary[fileName];
			return null;
		}

		Dictionary<string, DictionaryEntry> GetMapCollection(string pathToRels)
		{
			// Relationships files are parsed once and cached under the name passed in, such as
			// "numbering.xml.rels", and read from word/_rels/ plus that name. When there is no
			// such entry, or it has no stream, null is returned and nothing is cached, so a later
			// call looks again.
			if (!XmlRels.ContainsKey(pathToRels))
			{
				var flow = m_Document.m_Pack.GetSubFolder("word/");
				if (flow.EntryDictionaryForRelationship.ContainsKey("word/_rels/" + pathToRels) && flow.EntryDictionaryForRelationship["word/_rels/" + pathToRels].Stream != null)
				{
					var entry = flow.EntryDictionaryForRelationship["word/_rels/" + pathToRels];
					entry.Stream.Position = 0;
					XmlReader reader = GenericInfo.GetReaderFromStream(entry.Stream);
					Dictionary<string, DictionaryEntry> dict = new Dictionary<string, DictionaryEntry>();
					FillRels(reader, dict);
					XmlRels.Add(pathToRels, dict);
					return XmlRels[pathToRels];
				}
				else
					return null;
			}
			else return XmlRels[pathToRels];
		}

		float GetValueIn(string sval)
		{
			// A leading dot gets a zero, so ".5in" becomes "0.5in". That is parsed as 0.5 and
			// converted from inches to points, while strings without "in" are parsed as plain
			// numbers with invariant culture.
			if (sval.StartsWith("."))
				sval = "0" + sval;
			if (sval.EndsWith("in"))
			{
				float f = Single.Parse(sval.Replace("in", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
				return (float)UnitsConvertor.Instance.ConvertUnits(f, PrintUnits.Inch, PrintUnits.Point);
			}
			try
			{
				return Convert.ToSingle(sval, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return Single.Parse(sval, System.Globalization.CultureInfo.InvariantCulture);

		}

		bool GetVal(XmlReader tr)
		{
			// A toggle element with no attributes counts as on. Only a val of "0", "false" or
			// "off" turns it off, and any other value, or a missing val, leaves it true.
			bool value = true;
			if (tr.AttributeCount > 0)
			{
				string temp;
				temp = tr.GetAttribute("val", OpenXmlNamespaces.WordProcessingML);
				if ((temp == "0") || (temp == "false") || (temp == "off"))
					value = false;
			}
			return value;
		}

		string GetStringVal(XmlReader tr)
		{
			// Returns the text of a simple element and leaves the reader after its end tag. For an
			// empty element, one Read moves past it and the empty string is returned.
			if (tr.IsEmptyElement)
			{
				tr.Read();
				return string.Empty;
			}

			tr.Read();
			string strRet;

			// On a text child, its value is taken and Skip moves onto the end tag; for an element
			// with no content, the reader is already there. The final Skip then steps past the end
			// tag.
			if (tr.NodeType != XmlNodeType.EndElement)
			{
				strRet = tr.Value;
				tr.Skip();
			}
			else
			{
				strRet = string.Empty;
			}
			tr.Skip();
			return strRet;
        }

        /// <summary>
        /// Gets a Color structure from a string of color definition.
        /// </summary>
        /// <param name="attribute"> attribute except "#" (FF0000, 000000, FFFFFF).</param>
        /// <returns>Color structure.</returns>
        Color GetColor(string attribute)
        {
            if (attribute == null)
                return Color.Empty;

            if (attribute == "auto")
                return Color.Black;

            // Order matters: "auto" maps to black, darken and lighten fills are handled next, then
            // hex parsing is tried, and names are tried only when the hex parse gives Color.Empty.
            if (attribute.StartsWith("fill darken") || attribute.StartsWith("fill lighten"))
                return GetColorFillDarkenLighten(attribute);

            Color color = GetColorFromEnumStyle(attribute);
            if (color == Color.Empty)
                color = GetColorFromSpecificSymbols(attribute);
            return color;
        }

        private Color GetColorFillDarkenLighten(string attribute)
        {
            int firstIndex = attribute.IndexOf("(") + 1;
            int lastIndex = attribute.IndexOf(")");

            // For "fill darken(50)", pr is 50 and the fill type is 1, giving alpha 0xEF, red 0xF0,
            // green 1 and blue 50; lighten gives green 2. Formatting pr as X2 and parsing it back
            // as hex returns pr unchanged for values 0 to 255.
            if (firstIndex != -1 && lastIndex != -1)
            {
                int pr = int.Parse(attribute.Substring(firstIndex, lastIndex - firstIndex));
                string fillType = attribute.StartsWith("fill darken") ? "1" : "2";
                int tmp1 = int.Parse("ef", System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                int tmp2 = int.Parse("f0", System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                int tmp3 = int.Parse("0" + fillType, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                int tmp4 = int.Parse(pr.ToString("X2"), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);

                return Color.FromArgb(tmp1, tmp2, tmp3, tmp4);
            }
            return Color.White;
        }

        private Color GetColorFromEnumStyle(string attribute)
        {
            Color result = Color.Empty;

            attribute = attribute.Replace("#", string.Empty);
            // Normalizes to six hex digits: "#FF0000AA" is cut to "FF0000", "FF" is left-padded to
            // "0000FF", and three digits are doubled, so "F00" becomes "FF0000".
            if (attribute.Length > 6)
            {
                attribute = attribute.Substring(0, 6);
            }
            // if hex color is shorter than 6 characters we will add zeros
            else if (attribute.Length < 6 && attribute.Length != 3)
            {
                int number = 6 - attribute.Length;
                for (int i = 0; i < number; i++)
                {
                    attribute = attribute.Insert(0, "0");
                }
            }
            else if (attribute.Length == 3)
            {
                attribute = attribute.Insert(0, attribute[0].ToString());
                attribute = attribute.Insert(2, attribute[2].ToString());
                attribute = attribute.Insert(4, attribute[4].ToString());
            }
            try
            {
                string r = attribute.Substring(0, 2);
                string g = attribute.Substring(2, 2);
                string b = attribute.Substring(4, 2);
                int iR = int.Parse(r, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                int iG = int.Parse(g, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                int iB = int.Parse(b, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                result = Color.FromArgb(iR, iG, iB);
            }
            catch
            {
                return Color.Empty;
            }
            return result;
        }

        private Color GetColorFromSpecificSymbols(string attribute)
        {
            int squareBracketIndex = attribute.IndexOf("[");
            if (squareBracketIndex != -1)
            {
                // Drops everything from the first "[" onward, so "red [6]" becomes "red" before
                // the name lookup.
                attribute = attribute.Remove(squareBracketIndex, attribute.Length - squareBracketIndex);
                attribute = attribute.Trim();
            }
            try
            {
                return GetColorFromString(attribute);
            }
            catch
            {
            }
            return Color.Empty;
        }

        private Color GetColorFromString(string attribute)
        {
            Color result = Color.Empty;
            // Names map by fixed position into DocColorTable.Colors; an unknown name leaves
            // Color.Empty.
            switch (attribute)
            {
                case "empty":
                    result = DocColorTable.Colors[0];
                    break;
                case "black":
                    result = DocColorTable.Colors[1];
                    break;
                case "blue":
                    result = DocColorTable.Colors[2];
                    break;
                case "cyan":
                    result = DocColorTable.Colors[3];
                    break;
                case "green":
                    result = DocColorTable.Colors[4];
                    break;
                case "magenta":
                    result = DocColorTable.Colors[5];
                    break;
                case "red":
                    result = DocColorTable.Colors[6];
                    break;
                case "yellow":
                    result = DocColorTable.Colors[7];
                    break;
                case "white":
                    result = DocColorTable.Colors[8];
                    break;
                case "darkBlue":
                    result = DocColorTable.Colors[9];
                    break;
                case "darkCyan":
                    result = DocColorTable.Colors[10];
                    break;
                case "darkGreen":
                    result = DocColorTable.Colors[11];
                    break;
                case "darkMagenta":
                    result = DocColorTable.Colors[12];
                    break;
                case "darkRed":
                    result = DocColorTable.Colors[13];
                    break;
                case "darkYellow":
                    result = DocColorTable.Colors[14];
                    break;
                case "darkGray":
                    result = DocColorTable.Colors[15];
                    break;
                case "lightGray":
                    result = DocColorTable.Colors[16];
                    break;
            }
            return result;
        }

        float GetAttributeValue(XmlReader tr, string attributeName, string ns)
		{
			if (attributeName == null || attributeName.Length == 0)
				throw new ArgumentException("Attribute name must not be null or empty");
			string temp;
			// A null namespace looks the attribute up by local name only.
			if (ns == null)
				temp = tr.GetAttribute(attributeName);
			else
				temp = tr.GetAttribute(attributeName, ns);
			// Integer twentieths of a point become points, for example "720" gives 36.0.
			// Non-integer text throws, and a missing attribute returns Single.MaxValue, which
			// callers receive in place of a size.
			if (temp != null)
				return int.Parse(temp, System.Globalization.NumberStyles.Integer,
					System.Globalization.CultureInfo.InvariantCulture) / 20.0f;
			return Single.MaxValue;
		}

		MemoryStream TransformToXmlStream(XmlReader xmlReader)
		{
			MemoryStream stream = new MemoryStream();
			XmlWriter writer = GenericInfo.GetWriterFromStream(stream, Encoding.UTF8);
			// WriteNode copies the current element with its subtree and advances the reader past
			// it. The returned stream's position is left at the end of the written data.
			writer.WriteNode(xmlReader, false);
			writer.Flush();
			return stream;
		}

		/// <summary>
		/// Skips significant whitespace unless the reader is on an element.
		/// </summary>
		/// <param name="tr"></param>
		void MoveToRootNode(XmlReader tr)
		{
			// Stops on any node that is not significant whitespace, so the reader may end on a
			// node other than an element.
			if (tr.NodeType == XmlNodeType.Element)
				return;
			while (tr.NodeType == XmlNodeType.SignificantWhitespace)
				tr.Read();
		}
    }
}
