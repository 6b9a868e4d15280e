/*
 * Reads typed attribute values from SAML elements and builds or parses XmlDocument instances. Each
 * Parse method trims the attribute text and returns a fixed default when the attribute is absent.
 * Conversion failures become SamlException, directly in ParseInt and through SamlUtil in the
 * others. LoadXml and LoadXmlDocument both start from CreateXmlDocument, so parsed documents keep
 * whitespace and have no resolver.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

internal static class XmlHelper
{
    /// <summary>
    /// An absent attribute and a literal "0" both give 0. For example, " 42 " trims to 42.
    /// </summary>
    internal static int ParseInt(XmlElement xmlElement, string attributeName)
    {
        int val;

        if (xmlElement.HasAttribute(attributeName))
        {
            string valueStr = xmlElement.GetAttribute(attributeName).Trim();

            try
            {
                val = Convert.ToInt32(valueStr);
            }
            catch (Exception ex)
            {
                // Convert.ToInt32 fails on text such as "4x" or "2147483648". The error is
                // rethrown as a SamlException carrying the attribute name.
                throw new SamlException(ex, SamlExceptionStatus.InvalidAttributeValue, attributeName);
            }
        }
        else
        {
            return 0; // default value
        }

        return val;
    }

    internal static bool ParseBool(XmlElement xmlElement, string attributeName)
    {
        if (xmlElement.HasAttribute(attributeName))
        {
            string valueStr = xmlElement.GetAttribute(attributeName).Trim();
            return SamlUtil.ToBoolean(valueStr, attributeName);
        }
        else
        {
            return false; // default value
        }
    }

    /// <summary>
    /// Returns null when the attribute is absent, and an empty string when it is present but blank.
    /// </summary>
    internal static string ParseString(XmlElement xmlElement, string attributeName)
    {
        if (xmlElement.HasAttribute(attributeName))
        {
            return xmlElement.GetAttribute(attributeName).Trim();
        }
        else
        {
            return null; // default value
        }
    }

    internal static DateTime ParseDateTime(XmlElement xmlElement, string attributeName)
    {
        // DateTime.MinValue marks an absent attribute.
        return ParseDateTime(xmlElement, attributeName, DateTime.MinValue);
    }

    internal static DateTime ParseDateTime(XmlElement xmlElement, string attributeName,
        DateTime defaultValue)
    {
        if (xmlElement.HasAttribute(attributeName))
        {
            string valueStr = xmlElement.GetAttribute(attributeName).Trim();
            return SamlUtil.ToDateTime(valueStr, attributeName);
        }
        else
        {
            return defaultValue;
        }
    }

    internal static XmlElement LoadXml(string xml)
    {
        XmlElement xmlElement;
        try
        {
            XmlDocument xmlDocument = LoadXmlDocument(xml);
            xmlElement = xmlDocument.DocumentElement;
        }
        catch (Exception e)
        {
            // The full input XML is put into the exception message.
            throw new SamlException("Failed to load XML: " + xml, e);
        }

        return xmlElement;
    }

    internal static XmlDocument CreateXmlDocument()
    {
        XmlDocument xmlDocument = new XmlDocument();
        // Whitespace nodes are kept exactly as they are loaded or appended.
        xmlDocument.PreserveWhitespace = true;
        xmlDocument.XmlResolver = null; // to prevent downloading of DTDs from the internet
        return xmlDocument;
    }

    internal static XmlDocument LoadXmlDocument(string xml)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        // With ProhibitDtd set, any DTD in the input makes Load throw instead of being processed.
        settings.ProhibitDtd = true; // to prevent the XML parser to download the DTD from the internet
        settings.XmlResolver = null;

        XmlDocument xmlDocument = CreateXmlDocument();

        using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml), settings))
        {
            xmlDocument.Load(reader);
        }
        
        return xmlDocument;
    }
}
