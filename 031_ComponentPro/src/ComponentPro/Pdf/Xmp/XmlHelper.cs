/*
 * Converts typed values to and from the text content of XML elements, using the invariant culture
 * for numbers and dates. Each setter formats its value as a string and passes it to SetInnerXml.
 * SetInnerXml removes the element's existing children and appends a single text node. Each getter
 * parses a string back into its type. SetChild uses the same clearing step to replace an element's
 * content with one child element.
 */
using System;
using System.Globalization;
using System.Xml;

using ComponentPro.Pdf;

namespace ComponentPro.Pdf.Xmp {
	internal class XmlHelper {
		private const string c_StrF = "False";
		private const string c_StrT = "True";
		private const string c_PatternCompareRealValue = @"^[+-]?[\d]+([.]?[\d])*$";
		private const string c_DefaultDateTimeFormat = @"yyyy-MM-dd'T'HH:mm:ss.ffzzz";

		//PrivateConstructors
		//---------------------------------------------------------------------------------------
		private XmlHelper () {
		}


		//PublicMethods
		//---------------------------------------------------------------------------------------
		public static void SetInnerXml (XmlElement parent, string value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			ClearChildNodes(parent);

			// The text node is created by the parent's own document, which AppendChild requires.
			// The value is stored as escaped text, not parsed as markup, so "<a>" stays literal.
			XmlText child = parent.OwnerDocument.CreateTextNode(value);
			parent.AppendChild(child);
		}

		public static void SetBool (XmlElement parent, bool value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}

			// The spellings match bool.ToString(), so the values round-trip through GetBool.
			string str = value ? c_StrT : c_StrF;
			XmlHelper.SetInnerXml(parent, str);
		}

		public static bool GetBool (string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			// The comparison is exact and case-sensitive, so "true", " True" or an empty string
			// all give false.
			bool result = value.Equals(c_StrT) == true;
			return result;
		}

		public static void SetReal (XmlElement parent, float value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}

			string str = value.ToString(CultureInfo.InvariantCulture);
			XmlHelper.SetInnerXml(parent, str);
		}

		public static float GetReal (string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			double result = 0;
			// If parsing fails, result stays 0, so unparseable text returns 0f instead of
			// throwing. For example, "1.5" gives 1.5f.
			double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
			return ((float)result);
		}

		public static void SetInt (XmlElement parent, int value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}

			string str = value.ToString(CultureInfo.InvariantCulture);
			XmlHelper.SetInnerXml(parent, str);
		}

		public static int GetInt (string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			double result = 0;
			// NumberStyles.Integer rejects a decimal point, so "42" gives 42 but "2.5" fails and
			// gives 0.
			double.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
			return ((int)result);
		}

		public static void SetUri (XmlElement parent, Uri value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}

			string str = value.ToString();
			XmlHelper.SetInnerXml(parent, str);
		}

		public static Uri GetUri (string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			// The Uri constructor throws for relative or malformed text, unlike the numeric
			// getters.
			Uri result = new Uri(value);
			return result;
		}

		public static void SetDateTime (XmlElement parent, DateTime value) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}

			// UTC values are shifted to local time so that the zzz offset printed by the format
			// matches the clock time. Local and Unspecified values are written unchanged.
			DateTime local = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
			string str = local.ToString(c_DefaultDateTimeFormat, CultureInfo.InvariantCulture);
			XmlHelper.SetInnerXml(parent, str);
		}

		public static DateTime GetDateTime (string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			// Malformed text throws a FormatException here instead of falling back to a default.
			DateTime result = DateTime.Parse(value, CultureInfo.InvariantCulture);
			return result;
		}

		public static void SetChild (XmlElement parent, XmlElement child) {
			if (parent == null) {
				throw new ArgumentNullException("parent");
			}
			if (child == null) {
				throw new ArgumentNullException("child");
			}

			ClearChildNodes(parent);
			parent.AppendChild(child);
		}

		//PrivateMethods
		//---------------------------------------------------------------------------------------
		private static void ClearChildNodes (XmlNode node) {
			if (node == null) {
				throw new ArgumentNullException("node");
			}

			XmlNodeList childNodes = node.ChildNodes;
			// The count is read once and index 0 is removed each time. The child list is live, so
			// it shifts down after every removal.
			for (int i = 0, length = childNodes.Count; i < length; i++) {
				XmlNode childNode = childNodes[0];
				node.RemoveChild(childNode);
			}
		}

	}
}
