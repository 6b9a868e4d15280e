using System;

using XmlElement = System.Xml.XmlElement;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined Metadata extension type SAML <see cref="LocalizedString"/>.
  /// </summary>
  public class LocalizedString
  {
    private string lang;
    private string str;

    /// <summary>
    /// Initializes an instance of <see cref="LocalizedString"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="LocalizedString"/>.</param>
    public LocalizedString(XmlElement xmlElement)
    {
      // Surrounding whitespace is trimmed so that indented XML text compares equal to the same
      // string built in code.
      str = xmlElement.InnerText.Trim();
      // GetAttribute returns an empty string, not null, when xml:lang is absent, so a parsed
      // instance never holds a null language.
      lang = xmlElement.GetAttribute("xml:lang");
    }

    /// <summary>
    /// Initializes an instance of <see cref="LocalizedString"/> with a string and language.
    /// </summary>
    /// <param name="localizedString">A string.</param>
    /// <param name="language">The language.</param>
    public LocalizedString(string localizedString, string language)
    {
      lang = language;
      str = localizedString;
    }

    /// <summary>
    /// Gets or sets the language.
    /// </summary>
    public string Language
    {
      get { return lang; }
      set { lang = value; }
    }

    /// <summary>
    /// Gets or sets the string.
    /// </summary>
    public string String
    {
      get { return str; }
      set { str = value; }
    }

    /// <summary>Determines whether the specified object is equal to the current object.</summary>
    /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
    /// 
    /// <param name="obj">The <see cref="T:System.Object" /> to compare with the current object. </param>
    public override bool Equals(object obj)
    {
      // A reference to the same instance is equal without building the comparison strings.
      if (obj == (object)this)
        return true;
      var o = obj as LocalizedString;
      // Language and text are joined with '$' and compared as one string. A null part joins as
      // empty, so a null language equals an empty one, and "a$" + "b" equals "a" + "$b".
      return (o != null) && (lang + '$' + str == o.lang + '$' + o.str);
    }

    internal void UpdateXml(XmlElement xmlElement)
    {
      // An empty or null language writes no xml:lang attribute. Read back, it becomes an empty
      // string.
      if (!string.IsNullOrEmpty(lang))
        xmlElement.SetAttribute("xml:lang", lang);
      // The text is appended to whatever the element already holds. Calling this twice on one
      // element writes the text twice.
      xmlElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(str));
    }

    /// <summary>Serves as a hash function for a particular type. </summary>
    /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
    public override int GetHashCode()
    {
      // The hash uses the same '$'-joined key as Equals, so objects that are equal always hash
      // alike.
      return (lang + '$' + str).GetHashCode();
    }

    /// <summary>Implements the operator ==.</summary>
    /// <returns>true if the specified objects are equal; otherwise, false.</returns>
    /// 
    /// <param name="x">The first object.</param>
    /// <param name="y">The second object to compare.</param>
    public static bool operator ==(LocalizedString x, LocalizedString y)
    {
      // Both sides are cast to object so these null checks do not call this operator again and
      // recurse.
      if ((object)x == null && (object)y == null)
        return true;

      if ((object)x == null || (object)y == null)
        return false;

      // This is the same key comparison as Equals, so == and Equals agree for any two non-null
      // values.
      return (x.lang + '$' + x.str == y.lang + '$' + y.str);
    }

    /// <summary>Implements the operator !=.</summary>
    /// <returns>true if the specified objects are unequal; otherwise, false.</returns>
    /// 
    /// <param name="x">The first object.</param>
    /// <param name="y">The second object to compare.</param>
    public static bool operator !=(LocalizedString x, LocalizedString y)
    {
      // The casts to object keep these null checks from calling this operator again.
      if ((object)x == null && (object)y == null)
        return false;

      if ((object)x == null || (object)y == null)
        return true;

      return (x.lang + '$' + x.str != y.lang + '$' + y.str);
    }
  }
}
