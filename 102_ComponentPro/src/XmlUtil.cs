/*
 * Turns the attribute strings of an XmlElement into typed values, and strings into XML documents.
 * Every attribute reader goes through GetAttributeValue, which tells an absent attribute apart
 * from one that is present but empty. The typed readers trim the text and pass it to Util's
 * converters, and they return a fixed fallback when the attribute is absent. The many one-line
 * forms are aliases that give the same results; some can be called as extensions and some only
 * statically.
 */
using System;
using System.Globalization;
using System.Xml;
using ComponentPro.Saml;

/// <summary>
/// Reads the attributes of SAML elements (an absent attribute gives null, false or the default date) and loads XML
/// documents; the SAML classes call these as static helpers and as extensions of XmlElement.
/// </summary>
internal static class XmlUtil
{
    public static string GetAttributeValue(this XmlElement xmlElement, string name)
    {
        // XmlElement.GetAttribute alone gives an empty string for a missing attribute. The
        // HasAttribute test makes absence come back as null instead, and every typed reader below
        // relies on that null to choose its fallback.
        return xmlElement.HasAttribute(name) ? xmlElement.GetAttribute(name) : null;
    }

    public static string GetAttribute(XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetAttributeAsString(XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetAttributeStringValue(XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetStringAttribute(XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetAttributeText(XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetString(this XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetAttrib(this XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }
    public static string GetAttrVal(this XmlElement xmlElement, string name) { return GetAttributeValue(xmlElement, name); }

    public static bool GetBooleanAttribute(this XmlElement xmlElement, string name)
    {
        string value = GetAttributeValue(xmlElement, name);
        // An absent attribute gives false without calling Util.ToBoolean. A present value is
        // trimmed first, so ToBoolean receives " true " as "true".
        return value != null && Util.ToBoolean(value.Trim());
    }

    public static bool IsTrue(this XmlElement xmlElement, string name) { return GetBooleanAttribute(xmlElement, name); }
    public static bool AttributeExistsAndTrue(this XmlElement xmlElement, string name) { return GetBooleanAttribute(xmlElement, name); }

    /// <summary>An integer attribute; -1 when it is absent.</summary>
    public static int GetIntegerNullable(this XmlElement xmlElement, string name)
    {
        string value = GetAttributeValue(xmlElement, name);
        // Absence gives -1 here but 0 in GetAttributeAsInt below, so a caller of this form can
        // tell a missing attribute from a present 0. A present value that is not numeric, or is
        // out of int range, throws FormatException or OverflowException from int.Parse.
        if (value == null)
            return -1;
        return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public static int GetAttributeAsInt(XmlElement xmlElement, string name)
    {
        string value = GetAttributeValue(xmlElement, name);
        // Absence gives 0, the same as a present "0". Invariant culture with NumberStyles.Integer
        // accepts a sign and surrounding whitespace but no thousands separator, so "1,000" throws.
        return value == null ? 0 : int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
    public static int GetIntAttribute(XmlElement xmlElement, string name) { return GetAttributeAsInt(xmlElement, name); }
    public static int GetIntegerAttribute(XmlElement xmlElement, string name) { return GetAttributeAsInt(xmlElement, name); }
    public static int ConvertIntegerAttribute(XmlElement xmlElement, string name) { return GetAttributeAsInt(xmlElement, name); }

    public static DateTime GetAttributeAsDateTime(this XmlElement xmlElement, string name, DateTime defaultValue)
    {
        string value = GetAttributeValue(xmlElement, name);
        // Only an absent attribute yields defaultValue. A present value, even one that cannot be
        // parsed, goes to Util.ToDateTime, and its result or exception is passed on unchanged.
        return value == null ? defaultValue : Util.ToDateTime(value.Trim());
    }

    /// <summary>
    /// The forms without a default use DateTime.MinValue for an absent attribute.
    /// </summary>
    public static DateTime GetAttributeAsDateTime(this XmlElement xmlElement, string name) { return GetAttributeAsDateTime(xmlElement, name, DateTime.MinValue); }
    public static DateTime GetDateTimeAttribute(this XmlElement xmlElement, string name) { return GetAttributeAsDateTime(xmlElement, name); }
    public static DateTime GetDateTimeAttrib(this XmlElement xmlElement, string name, DateTime defaultValue) { return GetAttributeAsDateTime(xmlElement, name, defaultValue); }
    public static DateTime GetAttributeDateTimeValue(XmlElement xmlElement, string name, DateTime defaultValue) { return GetAttributeAsDateTime(xmlElement, name, defaultValue); }
    public static DateTime GetAttributeDateTime(XmlElement xmlElement, string name, DateTime defaultValue) { return GetAttributeAsDateTime(xmlElement, name, defaultValue); }
    public static DateTime GetDateTimeFromXmlElement(XmlElement xmlElement, string name) { return GetAttributeAsDateTime(xmlElement, name); }
    public static DateTime GetDateTimeFromXmlElement(XmlElement xmlElement, string name, DateTime defaultValue) { return GetAttributeAsDateTime(xmlElement, name, defaultValue); }
    public static DateTime ConvertDateTimeAttribute(XmlElement xmlElement, string name) { return GetAttributeAsDateTime(xmlElement, name); }

    public static XmlDocument CreateDocument()
    {
        return Util.CreateXmlDocument();
    }

    public static XmlDocument LoadXml(string xml)
    {
        return Util.ToXmlDocument(xml);
    }

    public static XmlElement ToXmlElement(this string xml)
    {
        // The string is parsed through LoadXml and its root element is returned. The element still
        // belongs to the new document, so inserting it into another document needs ImportNode
        // first.
        return LoadXml(xml).DocumentElement;
    }

    public static XmlDocument XmlDocumentFromString(string xml) { return LoadXml(xml); }
}
