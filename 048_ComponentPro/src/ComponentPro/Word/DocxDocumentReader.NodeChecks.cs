using System;
using System.Collections.Generic;
using System.Xml;
namespace ComponentPro.Word
{
internal partial class DocxDocumentReader
{
	private enum c_HXA { A, B, C };

	private delegate void c_VXA(XmlReader reader, INode node);
	private delegate void c_WXA(XmlReader reader, FormatBase format);
	private delegate void c_XXA(XmlReader reader, IStyle style);

	/// <summary>
	/// Returns true only for a VML picture that is neither a text box nor an OLE object and whose
	/// imagedata carries a non-empty r:id.
	/// </summary>
	private bool IsVmlPicture(XmlNode parentNode)
	{
		//Not text box
		XmlNode node = DocxXmlHelper.FindElement(parentNode, "textbox");
		if (node != null)
		{
			return false;
		}

		//Not OLEObject
		node = DocxXmlHelper.FindElement(parentNode, "OLEObject");
		if (node != null)
		{
			return false;
		}

		bool imageIDOK = false;
		XmlNode shape = DocxXmlHelper.FindElement(parentNode, "shape");
		XmlNode shapetype = DocxXmlHelper.FindElement(parentNode, "shapetype");
		XmlNode imageData = DocxXmlHelper.FindElement(parentNode, "imagedata"); 

		//Check whether there is a correct rid(relationship id)
		if (imageData != null)
		{
			XmlAttribute imageAttribute = imageData.Attributes["r:id"];
			if (imageAttribute != null && !string.IsNullOrEmpty(imageAttribute.Value))
			{
				imageIDOK = true;
			}
		}

		if (imageIDOK && shape != null)
		{
			if (shapetype != null)
			{
				XmlAttribute shapeTypeAttribut1 = shape.Attributes["type"];
				XmlAttribute shapeTypeAttribut2 = shapetype.Attributes["id"];
				if (shapeTypeAttribut2 != null && shapeTypeAttribut1 != null)
				{
					// With a shapetype present, both the shape's type reference and the shapetype
					// id must name _x0000_t75; the shape refers to the id with a leading '#'.
					if (shapeTypeAttribut1.Value == "#_x0000_t75" &&
						shapeTypeAttribut2.Value == "_x0000_t75")
					{
						return true;
					}
				}
			}
			else
			{
				XmlAttribute shapeTypeAttribut = shape.Attributes["type"];
				if (shapeTypeAttribut != null)
				{
					if (shapeTypeAttribut.Value == "#_x0000_t75")
					{
						return true;
					}
				}

				//Check whether it is a linking image
				if (imageData != null)
				{
					XmlAttribute idAttribute = imageData.Attributes["r:id"];
					XmlAttribute hrefAttribute = imageData.Attributes["r:href"];
					if (hrefAttribute != null || ( idAttribute != null && c_LRX.ContainsKey(idAttribute.Value)) )
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	private byte[] c_F2X(string relationId, bool isHeaderFooter, bool isNumbering)
	{
		string targetName = null;
		if (isHeaderFooter)
		{
			//Header/footer
			
			Dictionary<string, System.Collections.DictionaryEntry> headerFooterRelationShips = c_ZYX(c_JRX);
			// The indexer throws KeyNotFoundException when relationId is absent from these
			// relationships, so callers must pass an id taken from the same part.
			System.Collections.DictionaryEntry entry = headerFooterRelationShips[relationId];
			targetName = (string)entry.Value;
		}
		else if (isNumbering)
		{
			//Numbering
			Dictionary<string, System.Collections.DictionaryEntry> headerFooterRelationShips = c_ZYX("numbering.xml.rels");
			System.Collections.DictionaryEntry entry = headerFooterRelationShips[relationId];
			targetName = entry.Value.ToString();
		}
		else
		{
			System.Collections.DictionaryEntry entry = c_LRX[relationId];
			targetName = entry.Value.ToString();
		}

		
		//Remove media/
		targetName = targetName.Replace("media/", null);

		PackageFile file = c_ZUX("word/media/", targetName);
		if (file == null)
		{
			file = c_ZUX("media/", targetName);
		}

		return c_GKY(file);
	}

	/// <summary>
	/// Returns null when no file was found. The whole stream is read from position 0, so a stream
	/// longer than int.MaxValue bytes cannot be loaded.
	/// </summary>
	private byte[] c_GKY(PackageFile file)
	{
		if (file != null)
		{
			int fileLength = (int)file.c_ZCG.Length;
			byte[] imageBytes = new byte[fileLength];
			file.c_ZCG.Position = 0;
			file.c_ZCG.Read(imageBytes, 0, fileLength);
			return imageBytes;
		}

		return null;
	}

	private string UnescapeXml(string text)
	{
		text = text.Replace("&lt;", "<");
		text = text.Replace("&gt;", ">");
		// &amp; is replaced last so that "&amp;lt;" becomes "&lt;" and is not decoded twice into
		// "<".
		text = text.Replace("&amp;", "&");

		return text;
	}

	void c_R0Z(XmlReader reader)
	{
		if (reader.LocalName == string.Empty)
		{
			SkipToNamedNode(reader);
		}
	}


	/// <summary>
	/// c_RYX and c_DKY call each other, so an OLE object is always followed by a separator, its
	/// icon picture and an end mark; this ends only because those three items are never OLE
	/// objects.
	/// </summary>
	private void c_RYX(ParagraphItem item, Paragraph paragraph)
	{
		paragraph.Items.Add(item);
		c_N3Z(item);

		//OlePicture processing
		if (item is OleObject)
		{
			c_DKY(item as OleObject, paragraph);
		}
	}/*----c_RYX----*/
	
	
	private void c_DKY(OleObject oleObject, Paragraph paragraph)
	{
		FieldMark fieldMarkSeparator = new FieldMark(c_U7Q);
		fieldMarkSeparator.Type = FieldMarkType.FieldSeparator;
		c_RYX(fieldMarkSeparator, paragraph);

		Picture oleIcon = oleObject.OlePicture;
		c_RYX(oleIcon, paragraph);

		FieldMark fieldMarkEnd = new FieldMark(c_U7Q);
		fieldMarkEnd.Type = FieldMarkType.FieldEnd;
		c_RYX(fieldMarkEnd, paragraph);
	}

	private void c_Z1Z(Paragraph paragraph)
	{
		// Pending items are appended once and then cleared so the next paragraph does not receive
		// them again.
		if (c_CSX != null)
		{
			paragraph.Items.Add(c_CSX);
			c_CSX = null;
		}
		if (c_DSX != null)
		{
			paragraph.Items.Add(c_DSX);
			c_DSX = null;
		}
	}

	/// <summary>
	/// Indicates whether there is graphic node
	/// </summary>
	/// <param name="parentNode">Current Xml node</param>
	/// <returns>Returns whether there is graphic node</returns>
	private bool HasGraphicNode(XmlNode parentNode)
	{
		XmlNode node = DocxXmlHelper.FindElement(parentNode, "group");
		if (node != null)
		{
			return true;
		}

		return false;
	}	/*----HasGraphicNode----*/

	/// <summary>
	/// Indicates whether there is OLE object node
	/// </summary>
	/// <param name="parentNode">Current Xml node</param>
	/// <returns>Returns whether there is OLE object node</returns>
	private bool HasOleObjectNode(XmlNode parentNode)
	{
		XmlNode node = DocxXmlHelper.FindElement(parentNode, "OLEObject");
		if (node != null)
		{
			return true;
		}

		return false;
	}	/*----HasOleObjectNode----*/

	/// <summary>
	/// Indicates whether there is specified node
	/// </summary>
	/// <param name="parentNode">Current Xml node</param>
	/// <param name="nodeName">Specified node</param>
	/// <returns>Whether there is specified node</returns>
	private bool HasElement(XmlNode parentNode, string nodeName)
	{
		XmlNode node = DocxXmlHelper.FindElement(parentNode, nodeName);
		if (node != null)
		{
			return true;
		}

		return false;
	}/*----HasElement----*/
	
	/// <summary>
	/// Reverses the string
	/// </summary>
	/// <param name="text">String</param>
	/// <returns>String</returns>
	private string ReverseString(string text)
	{
		char[] chArray = text.ToCharArray();
		string str = string.Empty;

		for (int i = chArray.Length - 1; i >= 0; i--)
		{
			str += chArray[i];
		}

		return str;
	}	/*----ReverseString----*/
    
    private void c_GHX(Section section)
	{
		// A watermark is kept only when the odd or the first-page header carries the watermark
		// flag; otherwise the document watermark is reset.
		if (section.Document.Watermark.Type != WatermarkType.NoWatermark &&
			!section.HeadersFooters.OddHeader.c_MUW && !section.HeadersFooters.FirstPageHeader.c_MUW)
		{
			section.Document.c_LUW(WatermarkType.NoWatermark);
		}
	}/*----c_GHX----*/

	private float c_U3X(string value)
	{
		if (value.EndsWith("in"))
		{
			// Inches may be fractional; "1.5in" becomes 108 points and "2in" becomes 144
			// points at 72 points per inch.
			float vleInch = c_U4X(value.Replace("in", string.Empty));
			return (float)(vleInch * UnitsConvertor.Instance.ConvertUnits(1, 
				PrintUnits.Inch, PrintUnits.Point));
		}
		else
		{
			value = value.Replace("pt", string.Empty);
			return c_U4X(value);
		}
	}
	
	
	
}/*----DocxDocumentReader----*/
}
