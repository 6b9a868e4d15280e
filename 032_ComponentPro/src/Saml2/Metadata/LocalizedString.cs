using System;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 localized string type.	
	/// </summary>
	public class LocalizedString
	{
		private string language;
		private string str;


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		public LocalizedString(XmlElement xmlElement)
		{
			// Surrounding whitespace is dropped from the text; a missing xml:lang gives whatever
			// GetAttrVal returns for an absent attribute.
			this.str = xmlElement.InnerText.Trim();
			this.language = xmlElement.GetAttrVal("xml:lang");
		}


		/// <summary>
		/// Creates a new instance of this type
		/// </summary>
		/// <param name="localizedString">The localized string or normal string</param>
		/// <param name="language">The language.</param>
		public LocalizedString(string localizedString, string language)
		{
			this.language = language;
			this.str = localizedString;
		}


		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		public string Language
		{
			get { return language; }
			set { language = value; }
		}


		/// <summary>
		/// Gets or sets the string.
		/// </summary>
		public string String
		{
			get { return str; }
			set { str = value; }
		}


		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}

			LocalizedString localizedString = obj as LocalizedString;
			if (localizedString != null)
			{
				// Equality compares language and text joined by "$". For example, "en" with "a"
				// and "en$a" with an empty string can compare equal.
				return (language + "$" + str) == (localizedString.language + "$" + localizedString.str);
			}

			return false;
		}


		internal void WriteXmlTo(XmlElement xmlElement)
		{
			// An empty language is not written, so a round trip cannot tell empty from missing.
			if (!String.IsNullOrEmpty(language))
			{
				xmlElement.SetAttribute("xml:lang", language);
			}
			xmlElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(str));
		}


		public override int GetHashCode()
		{
			// The hash uses the same joined key as Equals, so equal objects hash alike.
			return (language + "$" + str).GetHashCode();
		}


		public static bool operator ==(LocalizedString x, LocalizedString y)
		{
			if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
			{
				return true;
			}

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return false;
			}

			return (x.language + "$" + x.str) == (y.language + "$" + y.str);
		}


		public static bool operator !=(LocalizedString x, LocalizedString y)
		{
			if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
			{
				return false;
			}

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return true;
			}

			return (x.language + "$" + x.str) != (y.language + "$" + y.str);
		}
	}
}
