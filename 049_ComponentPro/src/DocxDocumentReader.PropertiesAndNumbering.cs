namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader {
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
	private ComponentPro.Word.TextRange ReadText (System.Xml.XmlReader reader, ComponentPro.Word.INode owner) {
		ComponentPro.Word.TextRange range = null;
		// Text inside a merge field or text form field is appended to that field's own range
		// instead of creating a new one, and null is returned so the caller adds no separate run.
		if (c_XSW is ComponentPro.Word.MergeField || c_XSW is ComponentPro.Word.TextFormField) {
			if (c_XSW is ComponentPro.Word.TextFormField) {
				range = (c_XSW as ComponentPro.Word.TextFormField).TextRange;
			} else {
				range = c_XSW;
			}
			string text = DecodeXmlEntities (reader.ReadInnerXml ());
			// Right-to-left text is reversed once and the flag is cleared, so only the first run
			// read after the flag is set gets reversed.
			if (c_URX != null && c_URX.Bidi && text != null) {
				text = ReverseText (text);
				c_URX.Bidi = false;
			}
			// The character format is applied only with the first chunk; later chunks are appended
			// and keep the format already set.
			if (range.Text == string.Empty) {
				range.Text = text;
				range.ApplyCharacterFormat (c_URX);
			} else {
				range.Text += text;
			}
			return null;
		} else if (c_YRX) {
			ReadInstructionText (reader, owner as ComponentPro.Word.Paragraph);
			c_YRX = false;
			return range;
		} else {
			range = new ComponentPro.Word.TextRange (c_U7Q);
			if (c_URX != null) {
				range.ApplyCharacterFormat (c_URX);
			}
			range.Text = DecodeXmlEntities (reader.ReadInnerXml ());
			return range;
		}
	}
#endif

	/// <summary>
	/// Builds the reversed string by repeated concatenation, so cost grows with the square of the
	/// length.
	/// </summary>
	private string ReverseText (string text) {
		char[] chars = text.ToCharArray ();
		string result = string.Empty;
		for (int index = chars.Length - 1; index >= 0; index--) {
			result += chars[index].ToString ();
		}
		return result;
	}

	/// <summary>
	/// Only the three entities named here are decoded; "&amp;amp;" is replaced first, so
	/// "&amp;amp;lt;" ends up as "&lt;" rather than "&amp;lt;".
	/// </summary>
	private string DecodeXmlEntities (string text) {
		text = text.Replace ("&amp;", "&");
		text = text.Replace ("&lt;", "<");
		text = text.Replace ("&gt;", ">");
		return text;
	}

	private void ReadBackground (System.Xml.XmlReader reader) {
		if (reader.LocalName != "background") {
			throw new System.Xml.XmlException ("background");
		}
		// The background element is read from its own stream; the color attribute from the
		// WordprocessingML namespace is applied first and then may be replaced by the fillcolor of
		// a nested background element.
		System.IO.Stream stream = ReadElementStream (reader);
		System.Xml.XmlReader backgroundReader = c_FXA.c_OTX (stream);
		System.Drawing.Color color = c_CWX (backgroundReader.GetAttribute ("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
		c_U7Q.Background.Color = color;
		c_U7Q.Background.Type = ComponentPro.Word.BackgroundType.Color;
		while (backgroundReader.Read ()) {
			if (backgroundReader.NodeType == System.Xml.XmlNodeType.Element) {
				string fillType, name;
				if ((name = backgroundReader.LocalName) != null) {
					if (name == "background") {
						color = c_CWX (backgroundReader.GetAttribute ("fillcolor"));
						c_U7Q.Background.Color = color;
					} else if (name == "fill") {
						fillType = backgroundReader.GetAttribute ("type");
						// Any fill type that starts with "gradient" goes to the gradient reader;
						// "frame" and "tile" load an image; other types keep the plain color.
						if (fillType != null && fillType.StartsWith ("gradient")) {
							c_K5X (backgroundReader, c_U7Q.Background);
						} else if (fillType == "frame" || fillType == "tile") {
							ReadBackgroundImage (backgroundReader, c_U7Q.Background);
						}
					}
				}
			}
		}
	}

	private void ReadBackgroundImage (System.Xml.XmlReader reader, ComponentPro.Word.Background background) {
		string type = reader.GetAttribute ("type");
		string relationId = reader.GetAttribute ("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		// Without both a type and a relationship id the background stays as already set.
		if (type == null || relationId == null) {
			return;
		}
		// "tile" gives a texture; every other accepted type, here only "frame", gives a loaded
		// picture.
		background.Type = ((type == "tile") ? ComponentPro.Word.BackgroundType.Texture : ComponentPro.Word.BackgroundType.Loaded);
		background.c_T0W = c_F2X (relationId, false, false);
	}

	private void ReadRelationships (System.IO.Stream stream) {
		System.Xml.XmlReader reader = c_FXA.c_OTX (stream);
		ReadRelationships (reader, c_TSX);
	}

	private void ReadRelationships (System.Xml.XmlReader reader, System.Collections.Generic.Dictionary<string,System.Collections.DictionaryEntry> relations) {
		reader.MoveToContent ();
		// A root other than Relationships is consumed whole and nothing is recorded.
		if (reader.LocalName != "Relationships") {
			reader.ReadInnerXml ();
			return;
		}
		System.Collections.DictionaryEntry entry;
		string id = null;
		string target = null;
		string type = null;
		string targetMode = null;
		// The loop reads until the reader is back on the Relationships element, that is, its end
		// tag; entries lacking Id, Target or Type are ignored.
		do {
			reader.Read ();
			id = reader.GetAttribute ("Id");
			target = reader.GetAttribute ("Target");
			type = reader.GetAttribute ("Type");
			if (id != null && target != null && type != null) {
				// A leading slash is removed so targets can be used as package-relative paths.
				if (target.StartsWith ("/")) {
					target = target.Remove (0, 1);
				}
				entry = new System.Collections.DictionaryEntry (type, target);
				// Dictionary.Add throws on a duplicate Id, so each relationship id must appear
				// once per part.
				relations.Add (id, entry);
				targetMode = reader.GetAttribute ("TargetMode");
				bool isExternal = (targetMode == "External") ? true : false;
				// Only External targets are recorded here, and each id once.
				if (isExternal && ! c_USX.ContainsKey (id)) {
					c_USX.Add (id, isExternal);
				}
			}
		} while (reader.LocalName != "Relationships" && ! reader.EOF);
	}

	private void ReadCustomProperties (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		while (reader.NodeType != System.Xml.XmlNodeType.Element) {
			reader.Read ();
		}
		if (reader.LocalName != "Properties") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		ComponentPro.Word.CustomDocumentProperties properties = c_U7Q.CustomDocumentProperties;
		reader.Read ();
		// Property elements are handled by the called method, which must leave the reader past
		// them; other nodes are skipped.
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				if (reader.LocalName == "property") {
					ReadCustomProperty (reader, properties);
				}
			} else {
				reader.Skip ();
			}
		}
	}

	private void ReadCustomProperty (System.Xml.XmlReader reader, ComponentPro.Word.CustomDocumentProperties customProperties) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		if (customProperties == null) {
			throw new System.ArgumentNullException ("customProperties");
		}
		if (reader.LocalName != "property") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		reader.GetAttribute ("name");
		reader.MoveToElement ();
		ComponentPro.Word.DocumentProperty property = null;
		string name = null;
		if (!reader.IsEmptyElement) {
			// Walks the property element and its children until the property end tag; the first
			// text node met after the name is read becomes the value, stored as a string.
			while (! (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == "property")) {
				if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.LocalName == "property") {
					if (reader.MoveToAttribute ("name")) {
						name = reader.Value;
					}
					if (reader.MoveToAttribute ("pid")) {
						int.Parse (reader.Value, System.Globalization.CultureInfo.InvariantCulture);
					}
				} else if (reader.NodeType == System.Xml.XmlNodeType.Text && name != null) {
					property = new ComponentPro.Word.DocumentProperty (name, (object)reader.Value);
					// Adding a second property with the same name throws.
					c_U7Q.CustomDocumentProperties.c_F9X.Add (property.Name, property);
				}
				reader.Read ();
			}
		}
		// The reader leaves the property, so the caller goes on with the next one.
		reader.Read ();
	}

	private void ReadCoreProperties (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		while (reader.NodeType != System.Xml.XmlNodeType.Element) {
			reader.Read ();
		}
		if (reader.LocalName != "coreProperties") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		ComponentPro.Word.BuiltinDocumentProperties properties = c_U7Q.BuiltinDocumentProperties;
		reader.Read ();
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				switch (reader.LocalName) {
				case "category" :
					properties.Category = ReadElementText (reader);
					break;
				case "created" :
					// Dates are parsed with the current culture rules, so a value the culture
					// cannot read throws.
					properties.CreateDate = System.DateTime.Parse (ReadElementText (reader));
					break;
				case "creator" :
					properties.Author = ReadElementText (reader);
					break;
				case "description" :
					properties.Comments = ReadElementText (reader);
					break;
				case "keywords" :
					properties.Keywords = ReadElementText (reader);
					break;
				case "lastModifiedBy" :
					properties.LastAuthor = ReadElementText (reader);
					break;
				case "lastPrinted" :
					properties.LastPrinted = System.DateTime.Parse (ReadElementText (reader));
					break;
				case "modified" :
					properties.LastSaveDate = System.DateTime.Parse (ReadElementText (reader));
					break;
				case "subject" :
					properties.Subject = ReadElementText (reader);
					break;
				case "title" :
					properties.Title = ReadElementText (reader);
					break;
				case "revision" :
					properties.RevisionNumber = ReadElementText (reader);
					break;
				default :
					reader.Skip ();
					break;
				}
			} else {
				reader.Skip ();
			}
		}
	}

	private void ReadExtendedProperties (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		while (reader.NodeType != System.Xml.XmlNodeType.Element) {
			reader.Read ();
		}
		if (reader.LocalName != "Properties") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		ComponentPro.Word.BuiltinDocumentProperties properties = c_U7Q.BuiltinDocumentProperties;
		reader.Read ();
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				string value = null;
				switch (reader.LocalName) {
				case "Template" :
					properties.Template = ReadElementText (reader);
					break;
				case "TotalTime" :
					// Commas are removed before parsing, so "1,234" is read as 1234 minutes; the
					// minutes are rounded to a whole number.
					value = ReadElementText (reader).Replace (",", string.Empty);
					properties.TotalEditingTime = System.TimeSpan.FromMinutes (System.Math.Round ((double)System.Xml.XmlConvert.ToSingle (value)));
					break;
				case "Pages" :
					value = ReadElementText (reader);
					// Counts are parsed with the invariant culture and plain integer style; a
					// non-numeric value throws.
					properties.SetSummaryProperty (SummaryInformationPropertyId.N, int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "Words" :
					value = ReadElementText (reader);
					properties.SetSummaryProperty (SummaryInformationPropertyId.O, int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "Characters" :
					value = ReadElementText (reader);
					properties.SetSummaryProperty (SummaryInformationPropertyId.P, int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "Application" :
					properties.ApplicationName = ReadElementText (reader);
					break;
				case "DocSecurity" :
					value = ReadElementText (reader);
					properties.DocSecurity = int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "Lines" :
					value = ReadElementText (reader);
					properties.SetSummaryProperty (DocumentSummaryPropertyIds.D, int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "Paragraphs" :
					value = ReadElementText (reader);
					properties.SetSummaryProperty (DocumentSummaryPropertyIds.E, int.Parse (value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "Company" :
					properties.Company = ReadElementText (reader);
					break;
				case "Manager" :
					properties.Manager = ReadElementText (reader);
					break;
				default :
					reader.Skip ();
					break;
				}
			} else {
				reader.Skip ();
			}
		}
	}

	private void ReadNumberingProperties (System.Xml.XmlReader reader, ComponentPro.Word.FormatBase format) {
		ComponentPro.Word.ParagraphFormat paragraphFormat = format as ComponentPro.Word.ParagraphFormat;
		// Only formats attached to an owner are read; without one the element is left where it is.
		if (paragraphFormat.c_NLW == null) {
			return;
		}
		bool isStyle = false;
		c_Y5A property = new c_Y5A (9738);
		SprmList properties;
		if (paragraphFormat.PropertySprms == null) {
			properties = new SprmList ();
			paragraphFormat.PropertySprms = properties;
		}
		// Marks the format as carrying numbering before the list format is read.
		paragraphFormat.PropertySprms.c_JEC (property);
		ComponentPro.Word.ListFormat listFormat = null;
		if (paragraphFormat.c_NLW is ComponentPro.Word.Paragraph) {
			listFormat = (paragraphFormat.c_NLW as ComponentPro.Word.Paragraph).ListFormat;
		} else if (paragraphFormat.c_NLW is ComponentPro.Word.ParagraphStyle) {
			listFormat = (paragraphFormat.c_NLW as ComponentPro.Word.ParagraphStyle).ListFormat;
			isStyle = true;
		}
		ReadListFormat (reader, listFormat);
		// For a paragraph style, the current list level is linked to the style id that maps to
		// this style's name; if no level is set, a level of the nearest base list style is linked
		// instead, using the style name without spaces.
		if (isStyle) {
			string styleName = null;
			if (listFormat.CurrentListLevel != null) {
				foreach (System.Collections.Generic.KeyValuePair<string,string> pair in c_YSX) {
					if (pair.Value == (paragraphFormat.c_NLW as ComponentPro.Word.ParagraphStyle).Name) {
						styleName = pair.Key;
						break;
					}
				}
				listFormat.CurrentListLevel.c_UHX = styleName;
				return;
			}
			if (paragraphFormat.c_NLW is ComponentPro.Word.ParagraphStyle && listFormat.ListLevelNumber > 0) {
				ComponentPro.Word.ListStyle listStyle = FindBaseListStyle (paragraphFormat.c_NLW as ComponentPro.Word.ParagraphStyle);
				if (listStyle != null) {
					styleName = (paragraphFormat.c_NLW as ComponentPro.Word.ParagraphStyle).Name.Replace (" ", string.Empty);
					listStyle.Levels[listFormat.ListLevelNumber].c_UHX = styleName;
				}
			}
		}
	}

	private ComponentPro.Word.ListStyle FindBaseListStyle (ComponentPro.Word.ParagraphStyle style) {
		ComponentPro.Word.ParagraphStyle baseStyle = style.BaseStyle;
		while (baseStyle != null) {
			if (baseStyle.ListFormat.CurrentListStyle != null) {
				return baseStyle.ListFormat.CurrentListStyle;
			}
			baseStyle = baseStyle.BaseStyle;
		}
		return null;
	}

	private void ReadListFormat (System.Xml.XmlReader reader, ComponentPro.Word.ListFormat listFormat) {
		string elementName = reader.LocalName;
		reader.Read ();
		// Reads until the reader returns to an element with the starting name, which is expected
		// to be its end tag.
		while (reader.LocalName != elementName) {
			int levelNumber;
			string numId, styleName;
			ComponentPro.Word.ListStyle listStyle;
			string linkedNumId, name;
			if ((name = reader.LocalName) != null) {
				if (name == "ilvl") {
					levelNumber = int.Parse (reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
					// Level numbers above 8 are clamped to 8, the last of nine levels.
					if (levelNumber > 8) {
						levelNumber = 8;
					}
					listFormat.ListLevelNumber = levelNumber;
				} else if (name == "numId") {
					numId = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					// numId "0" marks that numbering is switched off for this paragraph.
					if (numId == "0") {
						listFormat.c_Y7W = true;
					} else if (c_QSX.ContainsKey (numId)) {
						styleName = c_QSX[numId];
						listStyle = c_U7Q.ListStyles.FindByName (styleName);
						// When the list links to a numbering style, the style of the linked num is
						// used in its place if that num is known.
						if (c_SRX != null && listStyle.c_S9X != null && listStyle.c_S9X != string.Empty && c_SRX.ContainsKey (listStyle.c_S9X)) {
							linkedNumId = c_SRX[listStyle.c_S9X];
							if (c_QSX.ContainsKey (linkedNumId)) {
								styleName = c_QSX[linkedNumId];
							}
						}
						if (styleName != null) {
							listFormat.ApplyStyle (styleName);
						}
						// Level overrides recorded for this num are attached by style name.
						if (c_PSX.ContainsKey (numId)) {
							listFormat.c_U9X = c_PSX[numId];
						}
					}
				}
			}
			reader.Read ();
		}
	}

	private void ReadNumbering (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		while (reader.NodeType != System.Xml.XmlNodeType.Element) {
			reader.Read ();
		}
		if (reader.LocalName != "numbering") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		// The isRead flags are never set to true here, so every branch advances one node after
		// handling.
		bool isRead = false;
		reader.Read ();
		SkipToContent (reader);
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != "numbering") {
			isRead = false;
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				string name;
				if ((name = reader.LocalName) != null) {
					if (name == "numPicBullet") {
						ReadPictureBullet (reader);
					} else if (name == "abstractNum") {
						ReadAbstractNum (reader);
					} else if (name == "num") {
						ReadNum (reader);
					}
				}
				if (! isRead) {
					reader.Read ();
				}
			} else {
				reader.Read ();
			}
			SkipToContent (reader);
		}
	}

	private void ReadNum (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentException ("reader");
		}
		if (reader.LocalName != "num") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		bool isRead = false;
		string numId = reader.GetAttribute ("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		reader.Read ();
		SkipToContent (reader);
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != "abstractNum") {
			isRead = false;
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				string abstractNumId, name;
				if ((name = reader.LocalName) != null) {
					if (name == "abstractNumId") {
						abstractNumId = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						if (c_RSX.ContainsKey (abstractNumId)) {
							// Maps the num id to the list style name of its abstract definition,
							// so abstractNum elements must be read before the num elements that
							// use them; a second num with the same id throws.
							c_QSX.Add (numId, c_RSX[abstractNumId]);
						}
					} else if (name == "lvlOverride") {
						ReadLevelOverride (reader, numId);
					}
				}
				if (! isRead) {
					reader.Read ();
				}
			} else {
				reader.Read ();
			}
		}
	}

	private void ReadLevelOverride (System.Xml.XmlReader reader, string numId) {
		if (reader == null) {
			throw new System.ArgumentException ("reader");
		}
		if (reader.LocalName != "lvlOverride") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		c_MZA overrideStyle = null;
		// All overrides of one num share a single override style with a unique generated name,
		// created on first use.
		if (! c_PSX.ContainsKey (numId)) {
			overrideStyle = new c_MZA (c_U7Q);
			overrideStyle.Name = "LfoStyle_" + System.Guid.NewGuid ();
			c_PSX.Add (numId, overrideStyle.Name);
			c_U7Q.ListOverrides.c_JEC (overrideStyle);
		} else {
			overrideStyle = c_U7Q.ListOverrides.FindOverrideStyle (c_PSX[numId]);
		}
		string levelText = reader.GetAttribute ("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		ComponentPro.Word.OverrideLevelFormat levelFormat = new ComponentPro.Word.OverrideLevelFormat (c_U7Q);
		if (levelText != null) {
			int level = int.Parse (levelText);
			// A level index below the current count is inserted at that position; any higher index
			// is appended at the end.
			if (level < overrideStyle.OverrideLevels.Count) {
				overrideStyle.OverrideLevels.c_ULW.Insert (level, levelFormat);
			} else {
				overrideStyle.OverrideLevels.c_JEC (levelFormat);
			}
			// Override content is read only when the ilvl attribute exists.
			if (reader.LocalName == "lvlOverride") {
				ReadLevelOverride (reader, levelFormat);
			}
		}
	}

	private void ReadLevelOverride (System.Xml.XmlReader reader, ComponentPro.Word.OverrideLevelFormat levelFormat) {
		bool isRead = false;
		reader.Read ();
		SkipToContent (reader);
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != "lvlOverride") {
			isRead = false;
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				string startValue, name;
				if ((name = reader.LocalName) != null) {
					if (name == "startOverride") {
						startValue = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						if (startValue != null) {
							// A startOverride without a value still marks the start as overridden,
							// keeping the previous start number.
							levelFormat.c_HAY = int.Parse (startValue);
						}
						levelFormat.IsStart = true;
					} else if (name == "lvl") {
						levelFormat.IsOverrideLevel = true;
						ReadListLevel (reader, levelFormat.OverridedFormat);
					}
				}
				if (! isRead) {
					reader.Read ();
				}
			} else {
				reader.Read ();
			}
			SkipToContent (reader);
		}
	}

	private void ReadAbstractNum (System.Xml.XmlReader reader) {
		if (reader == null) {
			throw new System.ArgumentNullException ("reader");
		}
		while (reader.NodeType != System.Xml.XmlNodeType.Element) {
			reader.Read ();
		}
		if (reader.LocalName != "abstractNum") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		string abstractNumId = reader.GetAttribute ("abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		ComponentPro.Word.ListStyle listStyle = new ComponentPro.Word.ListStyle (c_U7Q);
		// The style is added to the document after its levels are read; the type is then derived
		// from those levels.
		ReadAbstractNumContent (reader, listStyle);
		c_U7Q.ListStyles.Add (listStyle);
		DetectListType (listStyle);
		c_PAY (listStyle);
		// A style with exactly one level is flagged as single level.
		listStyle.c_V8W = (listStyle.Levels.Count == 1) ? true : false;
		// The abstract id maps to the style name for later num entries; a duplicate abstract id
		// throws.
		c_RSX.Add (abstractNumId, listStyle.Name);
	}

	private void ReadAbstractNumContent (System.Xml.XmlReader reader, ComponentPro.Word.ListStyle listStyle) {
		if (listStyle == null) {
			throw new System.ArgumentException ("list style");
		}
		if (reader.LocalName != "abstractNum") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		bool isRead = false;
		reader.Read ();
		SkipToContent (reader);
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != "abstractNum") {
			isRead = false;
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				ComponentPro.Word.ListLevel level;
				string name;
				if ((name = reader.LocalName) != null) {
					if (name == "multiLevelType") {
						if (reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") == "hybridMultilevel") {
							listStyle.c_U8W = true;
						}
					} else if (name == "numStyleLink") {
						listStyle.c_S9X = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					} else if (name == "lvl") {
						// Levels are appended in document order, so their position follows the
						// order of lvl elements rather than their ilvl attribute.
						level = new ComponentPro.Word.ListLevel (listStyle);
						listStyle.Levels.c_JEC (level);
						ReadListLevel (reader, level);
					}
				}
				if (! isRead) {
					reader.Read ();
				}
			} else {
				reader.Read ();
			}
			SkipToContent (reader);
		}
	}

	private void ReadListLevel (System.Xml.XmlReader reader, ComponentPro.Word.ListLevel level) {
		if (level == null) {
			throw new System.ArgumentException ("list level");
		}
		if (reader.LocalName != "lvl") {
			throw new System.Xml.XmlException ("Unexpected xml tag " + reader.LocalName);
		}
		if (reader.IsEmptyElement) {
			return;
		}
		bool isRead = false;
		reader.Read ();
		SkipToContent (reader);
		while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != "lvl") {
			isRead = false;
			if (reader.NodeType == System.Xml.XmlNodeType.Element) {
				switch (reader.LocalName) {
				case "start" :
					level.StartAt = int.Parse (reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
					break;
				case "pPr" :
					ReadParagraphProperties (reader, level.ParagraphFormat);
					break;
				case "rPr" :
					ReadRunProperties(reader, level.CharacterFormat);
					break;
				case "isLgl" :
					level.IsLegalStyleNumbering = true;
					break;
				case "lvlRestart" :
					string restart = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					if (restart == "0") {
						level.NoRestartByHigher = true;
					}
					break;
				case "pStyle" :
					string styleId = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					// An unknown paragraph style id leaves the level unlinked.
					if (! c_YSX.ContainsKey (styleId)) { break;
					}
					level.c_UHX = c_YSX[styleId];
					break;
				case "lvlPicBulletId" :
					string pictureId = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					// Unknown picture bullet ids are ignored.
					if (c_SSX.ContainsKey (pictureId)) {
						level.c_S2W = c_SSX[pictureId];
					}
					break;
				case "numFmt" :
					string numberFormat = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					level.PatternType = ParseNumberType (numberFormat);
					break;
				case "lvlText" :
					string levelText = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					ApplyLevelText (level, levelText);
					break;
				case "lvlJc" :
					string alignment = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					level.NumberAlignment = ParseNumberAlignment (alignment);
					break;
				case "suff" :
					string suffix = reader.GetAttribute ("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					level.FollowCharacter = ParseFollowCharacter (suffix);
					break;
				}
				if (! isRead) {
					reader.Read ();
				}
			} else {
				reader.Read ();
			}
			SkipToContent (reader);
		}
	}

	private ComponentPro.Word.FollowCharacterType ParseFollowCharacter (string value) {
		string text;
		if ((text = value) != null) {
			if (text == "tab") {
				return ComponentPro.Word.FollowCharacterType.Tab;
			} else if (text == "space") {
				return ComponentPro.Word.FollowCharacterType.Space;
			}
		}
		return ComponentPro.Word.FollowCharacterType.Nothing;
	}

	private ComponentPro.Word.ListNumberAlignment ParseNumberAlignment (string value) {
		string text;
		if ((text = value) != null) {
			if (text == "center") {
				return ComponentPro.Word.ListNumberAlignment.Center;
			} else if (text == "right") {
				return ComponentPro.Word.ListNumberAlignment.Right;
			}
		}
		return ComponentPro.Word.ListNumberAlignment.Left;
	}

	private void ApplyLevelText (ComponentPro.Word.ListLevel level, string levelText) {
		// Bullet levels keep the whole level text as the bullet character, so the pattern type
		// must already be set; this relies on numFmt coming before lvlText inside the level.
		if (level.PatternType == ComponentPro.Word.ListNumberType.Bullet) {
			level.BulletCharacter = levelText;
			return;
		}
		// The placeholder for this level is "%" followed by the one-based level number; for a
		// level whose index is 2 it is "%3", so "%1.%2.%3)" gives prefix "%1.%2." and suffix ")".
		int levelNumber = level.c_ZAY + 1;
		string placeholder = "%" + levelNumber.ToString ();
		int index = levelText.IndexOf (placeholder);
		if (index != -1) {
			level.NumberPrefix = levelText.Substring (0, index);
			// Placeholders for other levels left in the prefix are turned into control characters,
			// "%1" into U+0000 up to "%9" into U+0008, so later code can tell them from literal
			// text.
			level.NumberPrefix = EncodeLevelPlaceholders (level.NumberPrefix);
			// The placeholder is assumed to be two characters, so "%" plus a single digit; the
			// suffix starts right after it.
			int suffixStart = index + 2;
			level.NumberSufix = levelText.Substring (suffixStart, levelText.Length - suffixStart);
		}
	}

	private string EncodeLevelPlaceholders (string text) {
		if (text == null || text == string.Empty) {
			return text;
		}
		string result = text;
		result = result.Replace ("%1", "\u0000");
		result = result.Replace ("%2", "\u0001");
		result = result.Replace ("%3", "\u0002");
		result = result.Replace ("%4", "\u0003");
		result = result.Replace ("%5", "\u0004");
		result = result.Replace ("%6", "\u0005");
		result = result.Replace ("%7", "\u0006");
		result = result.Replace ("%8", "\u0007");
		result = result.Replace ("%9", "\u0008");
		return result;
	}

	private ComponentPro.Word.ListNumberType ParseNumberType (string value) {
		string text = value;
		switch (text) {
		case "none" :
			return ComponentPro.Word.ListNumberType.None;
		case "decimal" :
			return ComponentPro.Word.ListNumberType.Arabic;
		case "upperRoman" :
			return ComponentPro.Word.ListNumberType.UppercaseRoman;
		case "lowerRoman" :
			return ComponentPro.Word.ListNumberType.LowercaseRoman;
		case "upperLetter" :
			return ComponentPro.Word.ListNumberType.UppercaseLetter;
		case "lowerLetter" :
			return ComponentPro.Word.ListNumberType.LowercaseLetter;
		case "ordinal" :
			return ComponentPro.Word.ListNumberType.Ordinal;
		case "ordinalText" :
			return ComponentPro.Word.ListNumberType.OrdinalText;
		case "decimalZero" :
			return ComponentPro.Word.ListNumberType.LeadingZero;
		default :
			// Any unlisted format, including "bullet", counts as a bullet.
			return ComponentPro.Word.ListNumberType.Bullet;
		}
	}

	private void DetectListType (ComponentPro.Word.ListStyle listStyle) {
		// A list is bulleted only when every level is a bullet; an empty list also stays bulleted.
		listStyle.ListType = ComponentPro.Word.ListType.Bulleted;
		foreach (ComponentPro.Word.ListLevel level in listStyle.Levels) {
			if (level.PatternType != ComponentPro.Word.ListNumberType.Bullet) {
				listStyle.ListType = ComponentPro.Word.ListType.Numbered;
				break;
			}
		}
	}
}
}
