using System;
using System.Text;
using System.Xml;
using ComponentPro.Saml;

/// <summary>
/// Utility functions that facilitate SOAP messages manipulation.
/// </summary>
internal static class SoapUtilities
{
    public const string SOAPAction = "SOAPAction";

    public const string WssNsUri = "http://oasis-open.org/committees/security";

    /// <summary>
    /// Resolves an xml element to the payload of its SOAP body.
    /// </summary>
    /// <param name="xmlSoapMessage">The XmlElement that contains the envelope element of a valid SOAP message.</param>
    /// <returns>The first child element of the SOAP body.</returns>
    /// <exception cref="SamlException">The element is not a SOAP envelope, or its body is missing or empty.</exception>
    public static XmlElement ResolveSOAPBody(XmlElement xmlSoapMessage)
    {
        if (!IsSoapEnvelope(xmlSoapMessage))
            throw new SamlException(SamlExceptionStatus.XmlIsNotASoapMessage);

        StringBuilder xpath = new StringBuilder();
        // Matching on local name and namespace URI instead of a prefixed name means no namespace
        // manager is needed and any prefix the sender chose is accepted.
        xpath.AppendFormat("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", ElmName.Body, NS.ENV);

        XmlElement soapBodyElement = xmlSoapMessage.SelectSingleNode(xpath.ToString()) as XmlElement;
        if (soapBodyElement == null)
            throw new SamlException(SamlExceptionStatus.SoapBodyIsMissing);

        // Only the first child element is returned; text, comments and any further elements in the
        // body are ignored.
        XmlElement soapPayloadElement = soapBodyElement.SelectSingleNode("*") as XmlElement;
        if (soapPayloadElement == null)
            throw new SamlException(SamlExceptionStatus.SoapBodyIsEmpty);

        return soapPayloadElement;
    }

    public static bool IsSoapEnvelope(XmlElement xmlElement)
    {
        // Both name and namespace must match; an Envelope from another SOAP version's namespace is
        // rejected.
        return xmlElement.LocalName.Equals(ElmName.Envelope) && xmlElement.NamespaceURI.Equals(NS.ENV);
    }



    /// <summary>
    /// Encapsulate the given xml element to a SOAP Envelope.
    /// </summary>
    /// <param name="el">The element to be encapsulated.</param>
    /// <returns>The encapsulated XmlElement.</returns>
    public static XmlElement EncapsulateToSoapEnvelope(XmlElement el)
    {
        // The envelope needs an owner document; PreserveWhitespace keeps the payload's whitespace
        // text nodes so its content is not altered during the copy.
        XmlDocument doc = new XmlDocument();
        doc.PreserveWhitespace = true;
        XmlElement elEnvelop = EncapsulateToSoapEnvelope(el, doc);

        // Making the envelope the document root lets callers reach it through
        // OwnerDocument.DocumentElement.
        doc.AppendChild(elEnvelop);

        return elEnvelop;
    }

    /// <summary>
    /// Encapsulate the given xml element to a SOAP Envelope.</summary>
    /// <param name="el">The element to be encapsulated.</param>
    /// <param name="doc">The XmlDocument that will be the owner of the returned element.</param>
    /// <returns>The encapsulated XmlElement.</returns>
    public static XmlElement EncapsulateToSoapEnvelope(XmlElement el, XmlDocument doc)
    {
        XmlElement elEnvelop = doc.CreateElement(NS_ENV.ENV, ElmName.Envelope, NS.ENV);

        XmlElement elBody = doc.CreateElement(NS_ENV.ENV, ElmName.Body, NS.ENV);
        elEnvelop.AppendChild(elBody);

        // ImportNode deep-copies the payload into the target document, since a node owned by
        // another document cannot be appended directly; the caller's element stays unchanged.
        elBody.AppendChild(doc.ImportNode(el, true));

        return elEnvelop;
    }

    public class ElmName
    {
        public const string Body = "Body";
        public const string Envelope = "Envelope";
    }

    public class NS
    {
        public const string ENV = "http://schemas.xmlsoap.org/soap/envelope/";
    }

    public class NS_ENV
    {
        public const string ENV = "SOAP-ENV";
    }
}
