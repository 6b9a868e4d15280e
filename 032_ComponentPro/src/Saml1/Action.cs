/*
 * Holds a SAML 1 assertion Action as an optional namespace string plus a text value. The
 * XmlElement constructor accepts only an Action element in the SAML 1 assertion namespace, and
 * takes the trimmed Namespace attribute if present and the trimmed inner text. GetXml writes the
 * same two values back as a saml:Action element and leaves the attribute out while the namespace
 * is null. A parse-and-write round trip keeps both values but drops surrounding whitespace.
 */
using System.Xml;

namespace ComponentPro.Saml1
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_SamlAction"]/*' />
    public class Action : ComponentPro.Saml.SamlObject
    {
        /// <summary>
        /// Null unless set or read from a Namespace attribute; null suppresses the attribute in
        /// GetXml, while an empty string still writes Namespace="".
        /// </summary>
        private string actionNamespace;
        private string actionValue;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SamlAction.SamlAction"]/*' />
        public Action()
            : base(null)
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SamlAction.SamlAction1"]/*' />
        public Action(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (xmlElement == null) throw new System.ArgumentNullException(nameof(xmlElement));
            // These checks run after the base constructor has already received the element.
            if (!IsValid(xmlElement))
            {
                throw new ComponentPro.Saml.SamlException(ComponentPro.Saml.SamlExceptionStatus.XmlIsNotAnAction);
            }

            if (xmlElement.HasAttribute("Namespace"))
            {
                actionNamespace = xmlElement.GetAttribute("Namespace").Trim();
            }
            // InnerText joins the text of all descendants and is trimmed at both ends, so " read "
            // becomes "read".
            actionValue = xmlElement.InnerText.Trim();
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SamlAction.SamlAction2"]/*' />
        public Action(string actionNamespace, string actionValue)
            : base(null)
        {
            this.actionNamespace = actionNamespace;
            this.actionValue = actionValue;
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SamlAction.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new System.ArgumentNullException(nameof(xmlElement));
            // The prefix is ignored; only the local name and the namespace URI decide, and both
            // comparisons are case-sensitive.
            return xmlElement.LocalName.Equals("Action") && xmlElement.NamespaceURI.Equals(ComponentPro.Saml.SamlNamespaces.SAML1ASSERT);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SamlAction.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new System.ArgumentNullException(nameof(xmlDocument));
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "Action", ComponentPro.Saml.SamlNamespaces.SAML1ASSERT);
            if (actionNamespace != null)
            {
                xmlElement.SetAttribute("Namespace", actionNamespace);
            }
            // Characters such as < in the value are escaped when the document is serialized, not
            // here.
            xmlElement.AppendChild(xmlDocument.CreateTextNode(actionValue));
            return xmlElement;
        }
        #endregion

        #region Properties
        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SamlAction.Namespace"]/*' />
        public string Namespace
        {
            get { return actionNamespace; }
            set { actionNamespace = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SamlAction.Value"]/*' />
        public string Value
        {
            get { return actionValue; }
            set { actionValue = value; }

        }
        #endregion
    }
}
