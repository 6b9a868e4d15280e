/*
 * Models a SAML 2.0 protocol authorization decision query built on SubjectQuery. It adds a
 * Resource attribute, an ordered list of Action children and at most one Evidence child. The XML
 * constructor checks the element's name and namespace with IsValid and lets the base parse the
 * inherited content. It then reads Resource and sorts the child elements into Actions and
 * Evidence. GetXml rebuilds the element in the same shape, and CreateSignedXml serializes the
 * query once and signs over that document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    public class AuthzDecisionQuery : SubjectQuery
    {
        /// <summary>
        /// Only one Evidence is kept. When the element holds several, the last one parsed replaces
        /// the earlier ones.
        /// </summary>
        private Evidence evidence;
        private string resource;

        private IList<Action> actions = new List<Action>();

        public AuthzDecisionQuery()
        {
        }

        public AuthzDecisionQuery(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationDecisionQuery);

            resource = xmlElement.GetAttributeAsString("Resource");
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                // Comments, text and whitespace nodes are skipped. Element children that are
                // neither Action nor Evidence are dropped and will not come back out of GetXml.
                if (!(xmlNode is XmlElement))
                    continue;

                var element = (XmlElement)xmlNode;
                if (Action.IsValid(element))
                    actions.Add(new Action(element));
                else if (Saml2.Evidence.IsValid(element))
                    evidence = new Evidence(element);
            }
        }

        protected override PrefixSignedXml CreateSignedXml()
        {
            // The owner document is cached in the inherited field, so later calls sign that same
            // document instead of serializing the query again.
            if (xmlDocument == null)
            {
                var xmlElement = GetXml();
                xmlDocument = xmlElement.OwnerDocument;
            }

            return new SignedXmlWithIdResolver(xmlDocument);
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthzDecisionQuery") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            var element = xmlDocument.CreateElement("samlp", "AuthzDecisionQuery", "urn:oasis:names:tc:SAML:2.0:protocol");
            // Inherited content is written first, so the children come out as base content, then
            // each Action in list order, then Evidence.
            base.UpdateXml(element);
            if (!string.IsNullOrEmpty(resource))
                element.SetAttribute("Resource", resource);

            foreach (Action action in actions)
                element.AppendChild(action.GetXml(xmlDocument));

            if (evidence != null)
                element.AppendChild(evidence.GetXml(xmlDocument));

            return element;
        }

        public IList<Action> Actions { get => actions; set => actions = value; }

        public Evidence Evidence { get => evidence; set => evidence = value; }

        public string Resource { get => resource; set => resource = value; }
    }
}
