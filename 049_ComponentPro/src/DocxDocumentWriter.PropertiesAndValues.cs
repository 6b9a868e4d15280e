/*
 * Writes the three document-property parts of a DOCX package and supplies the small converters
 * that the writer's other methods use to turn model values into WordprocessingML attribute
 * strings. Each Save method builds an XML writer over a fresh MemoryStream through c_CMY and
 * stores it in the shared _writer field. It then writes one root element, flushes, and hands the
 * stream to _package under a docProps path. The list-id methods share c_QMY and c_QOY to hand out
 * numbering ids for list formats that carry an override name. Relationship ids and part numbers
 * come from the counters c_LMY and c_SAR, which persist between calls; only c_LMY has a reset
 * here.
 */
namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentWriter
{
	/// <summary>
	/// Writes docProps/core.xml. Each string property is emitted only when it is non-null, so an
	/// empty string still produces an empty element. A null BuiltinDocumentProperties produces a
	/// root element carrying only namespace declarations.
	/// </summary>
	private void SaveCoreProperties()
	{
		System.IO.MemoryStream stream = new System.IO.MemoryStream();
		// Reassigning the shared _writer replaces the previous writer, which is neither flushed
		// nor closed here, so any part that writer served must already be finished.
		_writer = c_CMY(stream);
		ComponentPro.Word.BuiltinDocumentProperties props = _document.BuiltinDocumentProperties;
		_writer.WriteStartElement("cp", "coreProperties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		// Declaring every prefix on the root lets the dc, dcterms and xsi elements and attributes
		// below reuse these bindings instead of redeclaring namespaces on each child.
		_writer.WriteAttributeString("xmlns", "cp", null, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		_writer.WriteAttributeString("xmlns", "dc", null, "http://purl.org/dc/elements/1.1/");
		_writer.WriteAttributeString("xmlns", "dcterms", null, "http://purl.org/dc/terms/");
		_writer.WriteAttributeString("xmlns", "dcmitype", null, "http://purl.org/dc/dcmitype/");
		_writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
		if ((props != null))
		{
			if ((props.Title != null))
			{
				_writer.WriteStartElement("dc", "title", "http://purl.org/dc/elements/1.1/");
				_writer.WriteString(props.Title);
				_writer.WriteEndElement();
			}
			if ((props.Subject != null))
			{
				_writer.WriteStartElement("dc", "subject", "http://purl.org/dc/elements/1.1/");
				_writer.WriteString(props.Subject);
				_writer.WriteEndElement();
			}
			if ((props.Author != null))
			{
				_writer.WriteStartElement("dc", "creator", "http://purl.org/dc/elements/1.1/");
				_writer.WriteString(props.Author);
				_writer.WriteEndElement();
			}
			if ((props.Keywords != null))
			{
				// keywords, lastModifiedBy, revision and category are given only a namespace, not
				// a prefix; because cp is bound to that namespace on the root, XmlWriter looks it
				// up and reuses it.
				_writer.WriteStartElement("keywords", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
				_writer.WriteString(props.Keywords);
				_writer.WriteEndElement();
			}
			if ((props.Comments != null))
			{
				_writer.WriteStartElement("dc", "description", "http://purl.org/dc/elements/1.1/");
				_writer.WriteString(props.Comments);
				_writer.WriteEndElement();
			}
			if ((props.LastAuthor != null))
			{
				_writer.WriteStartElement("lastModifiedBy", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
				_writer.WriteString(props.LastAuthor);
				_writer.WriteEndElement();
			}
			if ((props.RevisionNumber != null))
			{
				_writer.WriteStartElement("revision", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
				// The revision defaults to 1. A value of "NaN" skips parsing, and text int.Parse
				// rejects, such as "3a", is swallowed by the empty catch, so both write 1, while
				// "7" writes 7.
				int revision = 1;
				if (props.RevisionNumber != "NaN")
				{
					try
					{
						revision = int.Parse(props.RevisionNumber);
					}
					catch
					{
					};
				}
				_writer.WriteString(revision.ToString());
				_writer.WriteEndElement();
			}
			string dateText = null;
			if (props.CreateDate != System.DateTime.Now)
			{
				// The created and modified dates are written with the W3CDTF type attribute and
				// converted by XmlConvert in Utc mode, so a Local value is shifted to UTC and the
				// text ends in Z.
				_writer.WriteStartElement("dcterms", "created", "http://purl.org/dc/terms/");
				_writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
				dateText = null;
				dateText = System.Xml.XmlConvert.ToString(props.CreateDate, System.Xml.XmlDateTimeSerializationMode.Utc);
				_writer.WriteString(dateText);
				_writer.WriteEndElement();
			}
			if (props.LastSaveDate != System.DateTime.Now)
			{
				_writer.WriteStartElement("dcterms", "modified", "http://purl.org/dc/terms/");
				_writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
				dateText = System.Xml.XmlConvert.ToString(props.LastSaveDate, System.Xml.XmlDateTimeSerializationMode.Utc);
				_writer.WriteString(dateText);
				_writer.WriteEndElement();
			}
			if ((props.Category != null))
			{
				_writer.WriteStartElement("category", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
				_writer.WriteString(props.Category);
				_writer.WriteEndElement();
			}
		}
		_writer.WriteEndElement();
		_writer.Flush();
		// core.xml is added with false as the third argument, where custom.xml and app.xml pass
		// true.
		_package.AddEntry("docProps\\core.xml", stream, false, System.IO.FileAttributes.Archive);
	}
	/// <summary>
	/// Writes docProps/custom.xml from the c_F9X dictionary, one property element per key, in the
	/// dictionary's enumeration order. The _PID_LINKBASE and _PID_HLINKS entries are skipped
	/// entirely.
	/// </summary>
	private void SaveCustomProperties()
	{
		System.IO.MemoryStream stream = new System.IO.MemoryStream();
		_writer = c_CMY(stream);
		ComponentPro.Word.CustomDocumentProperties props = _document.CustomDocumentProperties;
		_writer.WriteStartElement("Properties", "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties");
		_writer.WriteAttributeString("xmlns", "vt", null, "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
		// pid is pre-incremented before use, so the first written property gets pid 2 and the next
		// 3. Skipped keys consume no number: with keys A, _PID_HLINKS and B, the pids are 2 and 3.
		int pid = 1;
		string name = string.Empty;
		if ((props != null))
		{
			foreach (var key in props.c_F9X.Keys)
			{
				name = key;
				if (!(name == "_PID_LINKBASE" || name == "_PID_HLINKS"))
				{
					// No namespace is given, so the element takes the root's default namespace and
					// no xmlns is repeated on it.
					_writer.WriteStartElement("property");
					// Every property element gets this same fmtid value.
					_writer.WriteAttributeString("fmtid", "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}");
					string propertyName = string.Empty;
					propertyName = key;
					_writer.WriteAttributeString("name", propertyName);
					_writer.WriteAttributeString("pid", (++pid).ToString());
					ComponentPro.Word.DocumentProperty property = props.c_F9X[key];
					// Both VariantType.B and VariantType.C are written as i4, but from different fields. A kind
					// not listed here still gets an empty property element with no value child.
					switch (property.c_LU)
					{
						case VariantType.F:
							_writer.WriteStartElement("lpwstr", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(property.c_VSG);
							_writer.WriteEndElement();
							break;
						case VariantType.G:
							_writer.WriteStartElement("lpstr", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(property.c_VSG);
							_writer.WriteEndElement();
							break;
						case VariantType.B:
							_writer.WriteStartElement("i4", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(System.Xml.XmlConvert.ToString(property.c_ZAQ));
							_writer.WriteEndElement();
							break;
						case VariantType.A:
							_writer.WriteStartElement("bool", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(System.Xml.XmlConvert.ToString(property.c_BBQ));
							_writer.WriteEndElement();
							break;
						case VariantType.H:
							_writer.WriteStartElement("filetime", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							string dateText = string.Empty;
							// The filetime value comes from ToDateTime and is written in UTC form
							// by XmlConvert.
							dateText = System.Xml.XmlConvert.ToString(property.ToDateTime(), System.Xml.XmlDateTimeSerializationMode.Utc);
							_writer.WriteString(dateText);
							_writer.WriteEndElement();
							break;
						case VariantType.C:
							_writer.WriteStartElement("i4", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(System.Xml.XmlConvert.ToString(property.c_H5V));
							_writer.WriteEndElement();
							break;
						case VariantType.L:
							_writer.WriteStartElement("r8", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
							_writer.WriteString(System.Xml.XmlConvert.ToString(property.c_S5V));
							_writer.WriteEndElement();
							break;
					}
					// Closes the property element whether or not the switch wrote a value child.
					_writer.WriteEndElement();
				}
			}
		}
		_writer.WriteEndElement();
		_writer.Flush();
		_package.AddEntry("docProps\\custom.xml", stream, true, System.IO.FileAttributes.Archive);
	}
	/// <summary>
	/// Writes docProps/app.xml. The counts use int.MinValue, and the editing time uses
	/// TimeSpan.MinValue, as the marker for not set. Any other value, including zero or a negative
	/// number, is written.
	/// </summary>
	private void SaveExtendedProperties()
	{
		System.IO.MemoryStream stream = new System.IO.MemoryStream();
		ComponentPro.Word.BuiltinDocumentProperties props = _document.BuiltinDocumentProperties;
		_writer = c_CMY(stream);
		_writer.WriteStartElement("Properties", "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties");
		_writer.WriteAttributeString("xmlns", "vt", null, "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
		if ((props != null))
		{
			if ((props.Template != null))
			{
				// Unprefixed children such as Template carry no namespace argument and so fall
				// into the root's extended-properties default namespace.
				_writer.WriteStartElement("Template");
				_writer.WriteString(props.Template);
				_writer.WriteEndElement();
			}
			if (props.TotalEditingTime != System.TimeSpan.MinValue)
			{
				_writer.WriteStartElement("TotalTime");
				// TotalMinutes is truncated to whole minutes and written culture-invariantly.
				_writer.WriteString(System.Xml.XmlConvert.ToString((int)props.TotalEditingTime.TotalMinutes));
				_writer.WriteEndElement();
			}
			if (props.PageCount != int.MinValue)
			{
				_writer.WriteStartElement("Pages");
				_writer.WriteString(props.PageCount.ToString());
				_writer.WriteEndElement();
			}
			if (props.WordCount != int.MinValue)
			{
				_writer.WriteStartElement("Words");
				_writer.WriteString(props.WordCount.ToString());
				_writer.WriteEndElement();
			}
			if (props.CharCount != int.MinValue)
			{
				_writer.WriteStartElement("Characters");
				_writer.WriteString(props.CharCount.ToString());
				_writer.WriteEndElement();
			}
			if ((props.ApplicationName != null))
			{
				_writer.WriteStartElement("Application");
				_writer.WriteString(props.ApplicationName);
				_writer.WriteEndElement();
			}
			if (props.DocSecurity != int.MinValue)
			{
				_writer.WriteStartElement("DocSecurity");
				_writer.WriteString(props.DocSecurity.ToString());
				_writer.WriteEndElement();
			}
			if (props.LinesCount != int.MinValue)
			{
				_writer.WriteStartElement("Lines");
				_writer.WriteString(props.LinesCount.ToString());
				_writer.WriteEndElement();
			}
			if (props.ParagraphCount != int.MinValue)
			{
				_writer.WriteStartElement("Paragraphs");
				_writer.WriteString(props.ParagraphCount.ToString());
				_writer.WriteEndElement();
			}
			if ((props.Manager != null))
			{
				_writer.WriteStartElement("Manager");
				_writer.WriteString(props.Manager);
				_writer.WriteEndElement();
			}
			if ((props.Company != null))
			{
				_writer.WriteStartElement("Company");
				_writer.WriteString(props.Company);
				_writer.WriteEndElement();
			}
			// AppVersion is written with a fixed value whenever props is non-null. When props is
			// null, nothing at all is written inside the root.
			_writer.WriteStartElement("AppVersion");
			_writer.WriteString("14.0000");
			_writer.WriteEndElement();
		}
		_writer.WriteEndElement();
		_writer.Flush();
		_package.AddEntry("docProps\\app.xml", stream, true, System.IO.FileAttributes.Archive);
	}
	/// <summary>
	/// A style counts as default if its name and type match one of the pairs below, or if c_OQW is
	/// zero. Name comparison is exact and case-sensitive, so a paragraph style named "normal" does
	/// not match. Tables accept both "Table Normal" and "Normal Table", and "No List" is tested
	/// against c_GYE rather than StyleType.
	/// </summary>
	private bool IsDefaultStyle(ComponentPro.Word.Style style)
	{
		string name = style.Name;
		if ((name == "Normal" && style.StyleType == ComponentPro.Word.StyleType.ParagraphStyle) || (name == "Default Paragraph Font" && style.StyleType == ComponentPro.Word.StyleType.CharacterStyle) || ((name == "Table Normal" || name == "Normal Table") && style.StyleType == ComponentPro.Word.StyleType.TableStyle) || (name == "No List" && style.c_GYE == StyleKind.D))
		{
			return true;
		}
		if (style.c_OQW == 0)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Maps a tab leader to its attribute text. Single gives "underscore", and any leader not
	/// listed gives "none".
	/// </summary>
	private string GetTabLeaderValue(ComponentPro.Word.TabLeader leader)
	{
		switch (leader)
		{
			case ComponentPro.Word.TabLeader.Dotted:
				return "dot";
			case ComponentPro.Word.TabLeader.Hyphenated:
				return "hyphen";
			case ComponentPro.Word.TabLeader.Single:
				return "underscore";
			case ComponentPro.Word.TabLeader.Heavy:
				return "heavy";
			default:
				return "none";
		}
	}
	/// <summary>
	/// List justification gives "num", and any value not listed gives "clear".
	/// </summary>
	private string GetTabJustificationValue(ComponentPro.Word.TabJustification justification)
	{
		switch (justification)
		{
			case ComponentPro.Word.TabJustification.Left:
				return "left";
			case ComponentPro.Word.TabJustification.Centered:
				return "center";
			case ComponentPro.Word.TabJustification.Right:
				return "right";
			case ComponentPro.Word.TabJustification.Decimal:
				return "decimal";
			case ComponentPro.Word.TabJustification.Bar:
				return "bar";
			case ComponentPro.Word.TabJustification.List:
				return "num";
			default:
				return "clear";
		}
	}
	/// <summary>
	/// Computes the numId for a list format. First, listId becomes the zero-based position of the
	/// list style named CustomStyleName, or ListStyles.Count if none matches. That search runs only
	/// when c_U9X is empty or the current list style has a non-empty name; otherwise listId stays
	/// 0. Example: styles A, B, C, CustomStyleName B, a non-empty current style name and c_U9X null
	/// give 1, then 2 after the final increment.
	/// </summary>
	private int c_FBZ(ComponentPro.Word.ListFormat listFormat)
	{
		int listId = 0;
		if ((listFormat.c_U9X == string.Empty || listFormat.CurrentListStyle.Name != string.Empty))
		{
			foreach (ComponentPro.Word.ListStyle listStyle in listFormat.Document.ListStyles)
			{
				if (listStyle.Name == listFormat.CustomStyleName)
				{
					break;
				}
				listId++;
			}
		}
		if ((listFormat.c_U9X != null))
		{
			// c_QMY is zero until the first override is seen. It then starts at ListStyles.Count +
			// 1, for example 4 with three list styles, and is set only once.
			if (c_QMY == 0)
			{
				c_QMY = listFormat.Document.ListStyles.Count + 1;
			}
			// c_QOY maps a base position to the override ids already issued for it, each paired
			// with its override name. A name already seen under that base reuses its id; otherwise
			// c_DGZ issues a new one. Example: base 1 with name X gets 4, a second X under base 1
			// gets 4 again, and Y then gets 5.
			if (!(c_QOY.ContainsKey(listId)))
			{
				listId = c_DGZ(listId, listFormat.c_U9X);
			}
			else
			{
				System.Collections.Generic.Dictionary<int, string> overrides = c_QOY[listId];
				bool found = false;
				foreach (int id in overrides.Keys)
				{
					if (overrides[id] == listFormat.c_U9X)
					{
						listId = id;
						found = true;
						break;
					}
				}
				if (!found)
				{
					listId = c_DGZ(listId, listFormat.c_U9X);
				}
			}
		}
		else
		{
			// Without an override name, the zero-based position is shifted up by one, so the first
			// list style gets id 1.
			listId++;
		}
		return listId;
	}
	/// <summary>
	/// Records listName under listId, creating the inner dictionary on first use. It returns the
	/// current c_QMY and then advances it, so ids run consecutively across all bases, not per base.
	/// </summary>
	private int c_DGZ(int listId, string listName)
	{
		if (!(c_QOY.ContainsKey(listId)))
		{
			c_QOY.Add(listId, new System.Collections.Generic.Dictionary<int, string>());
		}
		c_QOY[listId].Add(c_QMY, listName);
		int result = c_QMY;
		c_QMY++;
		return result;
	}
	/// <summary>
	/// Writes a numPr element with ilvl before numId. Passing -1 for either argument omits that
	/// child, and passing -1 for both yields an empty numPr.
	/// </summary>
	private void c_O8W(int listId, int level)
	{
		_writer.WriteStartElement("numPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		if (level != -1)
		{
			_writer.WriteStartElement("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.ToString());
			_writer.WriteEndElement();
		}
		if (listId != -1)
		{
			_writer.WriteStartElement("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", listId.ToString());
			_writer.WriteEndElement();
		}
		_writer.WriteEndElement();
	}
	/// <summary>
	/// Returns true when IsSet reports any of keys 72, 73 or 74, checking them in that order; the
	/// values themselves are not read.
	/// </summary>
	private bool c_HDZ(ComponentPro.Word.ParagraphFormat paragraphFormat)
	{
		if (paragraphFormat.IsSet(72) || paragraphFormat.IsSet(73) || paragraphFormat.IsSet(74))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns true when key 2 is set, or when the format belongs to a document whose c_P5W is null
	/// and HasKey(0) holds. A null Document makes the second test false rather than throwing.
	/// </summary>
	private bool c_KCZ(ComponentPro.Word.CharacterFormat characterFormat)
	{
		if (characterFormat.IsSet(2))
		{
			return true;
		}
		if ((characterFormat.Document != null && characterFormat.Document.c_P5W == null && characterFormat.HasKey(0)))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Creates an XmlWriter with default settings and writes the declaration itself as an xml
	/// processing instruction so that it carries standalone="yes". That instruction must be the
	/// first node, so callers write their root element only after this returns.
	/// </summary>
	private System.Xml.XmlWriter c_CMY(System.IO.Stream stream)
	{
		System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
		System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, settings);
		writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"");
		return writer;
	}
	/// <summary>
	/// Rewinds the stream, so it must be seekable, and returns a reader positioned past any XML
	/// declaration. With default settings, the reader may be on whitespace or a comment rather than
	/// on the root.
	/// </summary>
	private System.Xml.XmlReader c_OTX(System.IO.Stream stream)
	{
		stream.Position = 0;
		System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
		reader.Read();
		while ((reader.NodeType == System.Xml.XmlNodeType.XmlDeclaration))
		{
			reader.Read();
		}
		return reader;
	}
	private void ResetRelationshipIds()
	{
		c_LMY = 0;
	}
	/// <summary>
	/// Relationship ids are numbered from 1 after each reset through ResetRelationshipIds, giving "rId1", "rId2"
	/// and so on. Calls that share one relationships part must not reset the counter in between.
	/// </summary>
	private string NextRelationshipId()
	{
		c_LMY++;
		return string.Format("rId{0}", c_LMY);
	}
	/// <summary>
	/// Returns the counter after incrementing it, so successive calls give consecutive numbers; no
	/// method shown here resets it.
	/// </summary>
	private int NextPartNumber()
	{
		++c_SAR;
		return c_SAR;
	}
	/// <summary>
	/// Maps a texture to a shading pattern name. Intermediate percentages share a neighbouring
	/// name: Texture2Pt5Percent and Texture7Pt5Percent both give pct5, and Texture27Pt5Percent
	/// gives pct25. TextureSolid gives "solid", and anything not listed gives "clear".
	/// </summary>
	private string GetShadingPatternValue(ComponentPro.Word.TextureStyle texture)
	{
		switch (texture)
		{
			case ComponentPro.Word.TextureStyle.Texture5Percent:
			case ComponentPro.Word.TextureStyle.Texture2Pt5Percent:
			case ComponentPro.Word.TextureStyle.Texture7Pt5Percent:
				return "pct5";
			case ComponentPro.Word.TextureStyle.Texture10Percent:
				return "pct10";
			case ComponentPro.Word.TextureStyle.Texture12Pt5Percent:
				return "pct12";
			case ComponentPro.Word.TextureStyle.Texture15Percent:
				return "pct15";
			case ComponentPro.Word.TextureStyle.Texture17Pt5Percent:
				return "pct15";
			case ComponentPro.Word.TextureStyle.Texture20Percent:
				return "pct20";
			case ComponentPro.Word.TextureStyle.Texture25Percent:
			case ComponentPro.Word.TextureStyle.Texture27Pt5Percent:
				return "pct25";
			case ComponentPro.Word.TextureStyle.Texture30Percent:
			case ComponentPro.Word.TextureStyle.Texture32Pt5Percent:
				return "pct30";
			case ComponentPro.Word.TextureStyle.Texture35Percent:
				return "pct35";
			case ComponentPro.Word.TextureStyle.Texture37Pt5Percent:
				return "pct37";
			case ComponentPro.Word.TextureStyle.Texture40Percent:
			case ComponentPro.Word.TextureStyle.Texture42Pt5Percent:
				return "pct40";
			case ComponentPro.Word.TextureStyle.Texture45Percent:
			case ComponentPro.Word.TextureStyle.Texture47Pt5Percent:
				return "pct45";
			case ComponentPro.Word.TextureStyle.Texture50Percent:
			case ComponentPro.Word.TextureStyle.Texture52Pt5Percent:
				return "pct50";
			case ComponentPro.Word.TextureStyle.Texture55Percent:
			case ComponentPro.Word.TextureStyle.Texture57Pt5Percent:
				return "pct55";
			case ComponentPro.Word.TextureStyle.Texture60Percent:
				return "pct60";
			case ComponentPro.Word.TextureStyle.Texture62Pt5Percent:
				return "pct62";
			case ComponentPro.Word.TextureStyle.Texture65Percent:
			case ComponentPro.Word.TextureStyle.Texture67Pt5Percent:
				return "pct65";
			case ComponentPro.Word.TextureStyle.Texture70Percent:
			case ComponentPro.Word.TextureStyle.Texture72Pt5Percent:
				return "pct70";
			case ComponentPro.Word.TextureStyle.Texture75Percent:
			case ComponentPro.Word.TextureStyle.Texture77Pt5Percent:
				return "pct75";
			case ComponentPro.Word.TextureStyle.Texture80Percent:
			case ComponentPro.Word.TextureStyle.Texture82Pt5Percent:
				return "pct80";
			case ComponentPro.Word.TextureStyle.Texture85Percent:
				return "pct85";
			case ComponentPro.Word.TextureStyle.Texture87Pt5Percent:
				return "pct87";
			case ComponentPro.Word.TextureStyle.Texture90Percent:
			case ComponentPro.Word.TextureStyle.Texture92Pt5Percent:
				return "pct90";
			case ComponentPro.Word.TextureStyle.Texture95Percent:
			case ComponentPro.Word.TextureStyle.Texture97Pt5Percent:
				return "pct95";
			case ComponentPro.Word.TextureStyle.TextureCross:
				return "thinHorzCross";
			case ComponentPro.Word.TextureStyle.TextureDarkCross:
				return "horzCross";
			case ComponentPro.Word.TextureStyle.TextureDarkDiagonalCross:
				return "diagCross";
			case ComponentPro.Word.TextureStyle.TextureDarkDiagonalDown:
				return "reverseDiagStripe";
			case ComponentPro.Word.TextureStyle.TextureDarkDiagonalUp:
				return "diagStripe";
			case ComponentPro.Word.TextureStyle.TextureDarkHorizontal:
				return "horzStripe";
			case ComponentPro.Word.TextureStyle.TextureDarkVertical:
				return "vertStripe";
			case ComponentPro.Word.TextureStyle.TextureDiagonalCross:
				return "thinDiagCross";
			case ComponentPro.Word.TextureStyle.TextureDiagonalDown:
				return "thinReverseDiagStripe";
			case ComponentPro.Word.TextureStyle.TextureDiagonalUp:
				return "thinDiagStripe";
			case ComponentPro.Word.TextureStyle.TextureHorizontal:
				return "thinHorzStripe";
			case ComponentPro.Word.TextureStyle.TextureSolid:
				return "solid";
			case ComponentPro.Word.TextureStyle.TextureVertical:
				return "thinVertStripe";
			default:
				return "clear";
		}
	}
	/// <summary>
	/// Converts a border style to its attribute text. Hairline shares "single", Cleared gives
	/// "nil", None gives "none", and any style not listed falls back to "single" rather than to no
	/// border.
	/// </summary>
	private string c_NPQ(ComponentPro.Word.BorderStyle borderStyle)
	{
		switch (borderStyle)
		{
			case ComponentPro.Word.BorderStyle.TwistedLines1:
				return "twistedLines1";
			case ComponentPro.Word.BorderStyle.Triple:
				return "triple";
			case ComponentPro.Word.BorderStyle.DashSmallGap:
				return "dashSmallGap";
			case ComponentPro.Word.BorderStyle.Single:
			case ComponentPro.Word.BorderStyle.Hairline:
				return "single";
			case ComponentPro.Word.BorderStyle.Dot:
				return "dotted";
			case ComponentPro.Word.BorderStyle.DotDash:
				return "dotDash";
			case ComponentPro.Word.BorderStyle.DashLargeGap:
				return "dashed";
			case ComponentPro.Word.BorderStyle.DotDotDash:
				return "dotDotDash";
			case ComponentPro.Word.BorderStyle.Double:
				return "double";
			case ComponentPro.Word.BorderStyle.ThinThinSmallGap:
				return "thickThinSmallGap";
			case ComponentPro.Word.BorderStyle.ThinThickSmallGap:
				return "thinThickSmallGap";
			case ComponentPro.Word.BorderStyle.ThinThickThinSmallGap:
				return "thinThickThinSmallGap";
			case ComponentPro.Word.BorderStyle.ThickThinMediumGap:
				return "thickThinMediumGap";
			case ComponentPro.Word.BorderStyle.ThinThickMediumGap:
				return "thinThickMediumGap";
			case ComponentPro.Word.BorderStyle.ThickThickThinMediumGap:
				return "thinThickThinMediumGap";
			case ComponentPro.Word.BorderStyle.ThickThinLargeGap:
				return "thickThinLargeGap";
			case ComponentPro.Word.BorderStyle.ThinThickLargeGap:
				return "thinThickLargeGap";
			case ComponentPro.Word.BorderStyle.ThinThickThinLargeGap:
				return "thinThickThinLargeGap";
			case ComponentPro.Word.BorderStyle.Thick:
				return "thick";
			case ComponentPro.Word.BorderStyle.Wave:
				return "wave";
			case ComponentPro.Word.BorderStyle.DoubleWave:
				return "doubleWave";
			case ComponentPro.Word.BorderStyle.DashDotStroker:
				return "dashDotStroked";
			case ComponentPro.Word.BorderStyle.Engrave3D:
				return "threeDEngrave";
			case ComponentPro.Word.BorderStyle.Emboss3D:
				return "threeDEmboss";
			case ComponentPro.Word.BorderStyle.Outset:
				return "outset";
			case ComponentPro.Word.BorderStyle.Inset:
				return "inset";
			case ComponentPro.Word.BorderStyle.Cleared:
				return "nil";
			case ComponentPro.Word.BorderStyle.None:
				return "none";
			default:
				return "single";
		}
	}
	/// <summary>
	/// Wavy gives "wave", and any underline not listed gives "none".
	/// </summary>
	private string GetUnderlineValue(ComponentPro.Word.UnderlineStyle underline)
	{
		switch (underline)
		{
			case ComponentPro.Word.UnderlineStyle.Dash:
				return "dash";
			case ComponentPro.Word.UnderlineStyle.DotDotDashHeavy:
				return "dashDotDotHeavy";
			case ComponentPro.Word.UnderlineStyle.DotDashHeavy:
				return "dashDotHeavy";
			case ComponentPro.Word.UnderlineStyle.DashHeavy:
				return "dashedHeavy";
			case ComponentPro.Word.UnderlineStyle.DashLong:
				return "dashLong";
			case ComponentPro.Word.UnderlineStyle.DashLongHeavy:
				return "dashLongHeavy";
			case ComponentPro.Word.UnderlineStyle.DotDash:
				return "dotDash";
			case ComponentPro.Word.UnderlineStyle.DotDotDash:
				return "dotDotDash";
			case ComponentPro.Word.UnderlineStyle.Dotted:
				return "dotted";
			case ComponentPro.Word.UnderlineStyle.DottedHeavy:
				return "dottedHeavy";
			case ComponentPro.Word.UnderlineStyle.Double:
				return "double";
			case ComponentPro.Word.UnderlineStyle.Single:
				return "single";
			case ComponentPro.Word.UnderlineStyle.Thick:
				return "thick";
			case ComponentPro.Word.UnderlineStyle.Wavy:
				return "wave";
			case ComponentPro.Word.UnderlineStyle.WavyDouble:
				return "wavyDouble";
			case ComponentPro.Word.UnderlineStyle.WavyHeavy:
				return "wavyHeavy";
			case ComponentPro.Word.UnderlineStyle.Words:
				return "words";
			default:
				return "none";
		}
	}
	/// <summary>
	/// Returns the highlight name for one of a fixed set of colors, or "none". System.Drawing.Color
	/// equality also compares whether a color is a known or named color, so Color.FromArgb(255, 0,
	/// 0, 0) does not equal Color.Black and yields "none".
	/// </summary>
	private string c_TCZ(System.Drawing.Color color)
	{
		if (color == System.Drawing.Color.Black)
		{
			return "black";
		}
		if (color == System.Drawing.Color.Blue)
		{
			return "blue";
		}
		if (color == System.Drawing.Color.Cyan)
		{
			return "cyan";
		}
		if (color == System.Drawing.Color.DarkBlue)
		{
			return "darkBlue";
		}
		if (color == System.Drawing.Color.DarkCyan)
		{
			return "darkCyan";
		}
		if (color == System.Drawing.Color.DarkGray)
		{
			return "darkGray";
		}
		// An ARGB color with alpha 0 and 128 in each channel also maps to darkGray.
		if (color == System.Drawing.Color.FromArgb(0, 128, 128, 128))
		{
			return "darkGray";
		}
		if (color == System.Drawing.Color.DarkGreen)
		{
			return "darkGreen";
		}
		if (color == System.Drawing.Color.DarkMagenta)
		{
			return "darkMagenta";
		}
		if (color == System.Drawing.Color.DarkRed)
		{
			return "darkRed";
		}
		if (color == System.Drawing.Color.Green)
		{
			return "green";
		}
		// Gold is the color that maps to darkYellow.
		if (color == System.Drawing.Color.Gold)
		{
			return "darkYellow";
		}
		if (color == System.Drawing.Color.LightGray)
		{
			return "lightGray";
		}
		if (color == System.Drawing.Color.Magenta)
		{
			return "magenta";
		}
		if (color == System.Drawing.Color.Red)
		{
			return "red";
		}
		if (color == System.Drawing.Color.White)
		{
			return "white";
		}
		if (color == System.Drawing.Color.Yellow)
		{
			return "yellow";
		}
		return "none";
	}
	/// <summary>
	/// Math.Round rounds halves to even, so 2.5 gives "2" and 3.5 gives "4". The result is
	/// formatted with the invariant culture so no culture-specific digits or signs appear.
	/// </summary>
	public string c_EQC(float value)
	{
		return ((int)System.Math.Round(value)).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// Produces six uppercase hex digits in RRGGBB order and drops alpha; for example, R 255, G
	/// 128, B 0 gives "FF8000".
	/// </summary>
	private string ToHexColor(System.Drawing.Color color)
	{
		return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
	}
	/// <summary>
	/// The paragraph's own setting of property 31 wins. If it is not set, the style's setting is
	/// used, then each BaseFormat format in turn. If the property is found nowhere, the paragraph is not
	/// bidirectional.
	/// </summary>
	private bool c_XDZ(ComponentPro.Word.ParagraphStyle paragraphStyle, ComponentPro.Word.ParagraphFormat paragraphFormat)
	{
		if (paragraphFormat.IsSet(31))
		{
			if (!paragraphFormat.Bidi)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else if ((paragraphStyle == null))
		{
			// With no style, there is nothing to inherit from, so an unset paragraph setting means
			// false.
			return false;
		}
		else if ((paragraphStyle != null && paragraphStyle.ParagraphFormat.IsSet(31)))
		{
			if (!paragraphStyle.ParagraphFormat.Bidi)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			// The as cast ends the walk at the first base that is null or not a ParagraphFormat.
			for (ComponentPro.Word.ParagraphFormat format = paragraphStyle.ParagraphFormat.BaseFormat as ComponentPro.Word.ParagraphFormat; format != null; format = format.BaseFormat as ComponentPro.Word.ParagraphFormat)
			{
				if (format.IsSet(31))
				{
					if (!format.Bidi)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Returns FontSize from the "Default Paragraph Font" style when that style exists and
	/// IsSet(key) is true, and 0 otherwise. The key only gates the lookup; the value read is always
	/// FontSize.
	/// </summary>
	private float GetDefaultParagraphFontValue(ComponentPro.Word.WordDocument document, short key)
	{
		ComponentPro.Word.Style defaultFont = document.Styles.FindByName("Default Paragraph Font") as ComponentPro.Word.Style;
		document.Styles.FindByName("Normal");
		float fontSize = 0f;
		if (defaultFont != null && defaultFont.CharacterFormat.IsSet(key))
		{
			fontSize = defaultFont.CharacterFormat.FontSize;
		}
		return fontSize;
	}
	/// <summary>
	/// Arabic gives "decimal" and LeadingZero gives "decimalZero"; any pattern type not listed
	/// gives "none".
	/// </summary>
	private string GetNumberFormatValue(ComponentPro.Word.ListLevel listLevel)
	{
		string format = string.Empty;
		switch (listLevel.PatternType)
		{
			case ComponentPro.Word.ListNumberType.Arabic:
				format = "decimal";
				break;
			case ComponentPro.Word.ListNumberType.UppercaseRoman:
				format = "upperRoman";
				break;
			case ComponentPro.Word.ListNumberType.LowercaseRoman:
				format = "lowerRoman";
				break;
			case ComponentPro.Word.ListNumberType.UppercaseLetter:
				format = "upperLetter";
				break;
			case ComponentPro.Word.ListNumberType.LowercaseLetter:
				format = "lowerLetter";
				break;
			case ComponentPro.Word.ListNumberType.Ordinal:
				format = "ordinal";
				break;
			case ComponentPro.Word.ListNumberType.OrdinalText:
				format = "ordinalText";
				break;
			case ComponentPro.Word.ListNumberType.LeadingZero:
				format = "decimalZero";
				break;
			case ComponentPro.Word.ListNumberType.Bullet:
				format = "bullet";
				break;
			default:
				format = "none";
				break;
		}
		return format;
	}
	/// <summary>
	/// Returns the character whose code is index minus one for indexes 1 through 8, so 3 gives
	/// U+0002. Every other index, including 0, 9 or a negative number, gives U+0008.
	/// </summary>
	private char c_QAZ(int index)
	{
		switch (index)
		{
			case 1:
				return (char)(0x0000);
			case 2:
				return (char)(0x0001);
			case 3:
				return (char)(0x0002);
			case 4:
				return (char)(0x0003);
			case 5:
				return (char)(0x0004);
			case 6:
				return (char)(0x0005);
			case 7:
				return (char)(0x0006);
			case 8:
				return (char)(0x0007);
			default:
				return (char)(0x0008);
		}
	}
}
}
