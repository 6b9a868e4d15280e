using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// A signed XML that finds the element a reference names by its SAML identifier attribute: ID (SAML 2.0 messages,
    /// assertions and metadata), or AssertionID, ResponseID or RequestID (SAML 1.1). The SAML classes create it under
    /// the names below.
    /// </summary>
    internal class SignedXmlWithIdResolver : PrefixSignedXml
    {
        private static readonly string[] IdAttributes = { "ID", "AssertionID", "ResponseID", "RequestID" };

        public SignedXmlWithIdResolver()
        {
        }

        public SignedXmlWithIdResolver(XmlDocument document) : base(document)
        {
        }

        public SignedXmlWithIdResolver(XmlElement element) : base(element)
        {
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            if (document == null || idValue == null)
                return null;
            // An ID that several elements carry resolves to none of them.
            List<XmlElement> found = new List<XmlElement>();
            Find(document.DocumentElement, idValue, found);
            return found.Count == 1 ? found[0] : null;
        }

        private static void Find(XmlElement element, string idValue, List<XmlElement> found)
        {
            if (element == null)
                return;
            foreach (string name in IdAttributes)
            {
                XmlAttribute attribute = element.Attributes[name];
                if (attribute != null && attribute.Value == idValue)
                {
                    found.Add(element);
                    break;
                }
            }
            foreach (XmlNode child in element.ChildNodes)
                Find(child as XmlElement, idValue, found);
        }
    }

    internal class MessageSignedXml : SignedXmlWithIdResolver
    {
        public MessageSignedXml(XmlDocument document) : base(document) { }
        public MessageSignedXml(XmlElement element) : base(element) { }
    }

    internal class SamlMessageSignedXml : SignedXmlWithIdResolver
    {
        public SamlMessageSignedXml(XmlDocument document) : base(document) { }
        public SamlMessageSignedXml(XmlElement element) : base(element) { }
    }

    internal class PrefixXmlSignedXml : SignedXmlWithIdResolver
    {
        public PrefixXmlSignedXml(XmlDocument document) : base(document) { }
        public PrefixXmlSignedXml(XmlElement element) : base(element) { }
    }

    internal class Saml2SignedXml : SignedXmlWithIdResolver
    {
        public Saml2SignedXml(XmlDocument document) : base(document) { }
        public Saml2SignedXml(XmlElement element) : base(element) { }
    }

    internal class Saml2PrefixSignedXml : SignedXmlWithIdResolver
    {
        public Saml2PrefixSignedXml(XmlDocument document) : base(document) { }
        public Saml2PrefixSignedXml(XmlElement element) : base(element) { }
    }

    internal class LogoutRequestPrefixSignedXml : SignedXmlWithIdResolver
    {
        public LogoutRequestPrefixSignedXml(XmlDocument document) : base(document) { }
        public LogoutRequestPrefixSignedXml(XmlElement element) : base(element) { }
    }

    internal class EntitiesDescriptorSignedXml : SignedXmlWithIdResolver
    {
        public EntitiesDescriptorSignedXml(XmlDocument document) : base(document) { }
        public EntitiesDescriptorSignedXml(XmlElement element) : base(element) { }
    }

    internal class SignedXmlWithIdForPostBinding : SignedXmlWithIdResolver
    {
        public SignedXmlWithIdForPostBinding(XmlDocument document) : base(document) { }
        public SignedXmlWithIdForPostBinding(XmlElement element) : base(element) { }
    }

    internal class SignedXmlWithoutRefWorkAroundResolver : SignedXmlWithIdResolver
    {
        public SignedXmlWithoutRefWorkAroundResolver(XmlDocument document) : base(document) { }
        public SignedXmlWithoutRefWorkAroundResolver(XmlElement element) : base(element) { }
    }

    internal class XmlSignature2 : SignedXmlWithIdResolver
    {
        public XmlSignature2(XmlDocument document) : base(document) { }
        public XmlSignature2(XmlElement element) : base(element) { }
    }

    internal class XmlSignature6 : SignedXmlWithIdResolver
    {
        public XmlSignature6(XmlDocument document) : base(document) { }
        public XmlSignature6(XmlElement element) : base(element) { }
    }

    internal class AuthnQuerySignedXml : SignedXmlWithIdResolver
    {
        public AuthnQuerySignedXml(XmlDocument document) : base(document) { }
        public AuthnQuerySignedXml(XmlElement element) : base(element) { }
    }
}
