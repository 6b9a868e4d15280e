/*
 * Models a SAML 2.0 assertion authorization decision statement. It holds optional Resource and
 * Decision attributes, an ordered list of Action children and one optional Evidence. Parsing
 * validates the element with IsValid, then reads the two attributes and walks the children. GetXml
 * writes the same data back under the saml prefix and leaves out null or empty attributes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    public class AuthzDecisionStatement : Statement
    {
        private string decision;
        private Evidence evidence;
        private string resource;

        private IList<Action> actions = new List<Action>();

        public AuthzDecisionStatement()
            : base(null)
        {
        }

        public AuthzDecisionStatement(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthzDecisionStatement);

            resource = xmlElement.GetAttributeAsString("Resource");
            decision = xmlElement.GetAttributeAsString("Decision");

            // Action is tested before Evidence. Non-element nodes and unrecognised elements are
            // ignored, and a repeated Evidence replaces the earlier one.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (!(xmlNode is XmlElement))
                    continue;

                var element = (XmlElement)xmlNode;
                if (Action.IsValid(element))
                    actions.Add(new Action(element));
                else if (Saml2.Evidence.IsValid(element))
                    evidence = new Evidence(element);
            }
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            // Only the local name and namespace URI are compared, so any prefix is accepted.
            return xmlElement.LocalName.Equals("AuthzDecisionStatement") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // The element receives only Resource, Decision, the Actions in list order and
            // Evidence; no inherited content is written into it.
            var element = xmlDocument.CreateElement("saml", "AuthzDecisionStatement", "urn:oasis:names:tc:SAML:2.0:assertion");

            if (!string.IsNullOrEmpty(resource))
                element.SetAttribute("Resource", resource);

            // Decision is kept as a plain string and written exactly as given.
            if (!string.IsNullOrEmpty(decision))
                element.SetAttribute("Decision", decision);

            foreach (Action action in actions)
                element.AppendChild(action.GetXml(xmlDocument));

            if (evidence != null)
                element.AppendChild(evidence.GetXml(xmlDocument));

            return element;
        }

        public IList<Action> Actions { get => actions; set => actions = value; }
        
        public string Decision { get => decision; set => decision = value; }
        
        public Evidence Evidence { get => evidence; set => evidence = value; }
        
        public string Resource { get => resource; set => resource = value; }
    }
}
