using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// &lt;element name="Action" type="saml:ActionType"/&gt;
    ///
    /// &lt;complexType name="ActionType"&gt;
    ///		&lt;simpleContent&gt;
    ///			 &lt;extension base="string"&gt;
    ///					&lt;attribute name="Namespace" type="anyURI" use="required"/&gt;
    ///			 &lt;/extension&gt;
    ///		&lt;/simpleContent&gt;
    /// &lt;/complexType&gt;
    /// </summary>
	public class Action : SamlObject
	{
        private string m_namespace;
        private string m_value;

        public Action() : base(null)
		{
		}

		/// <summary>
		/// Creates a <see cref="Action"/>.
		/// </summary>
		/// <param name="xmlElement">The <see cref="XmlElement"/> to use to create this <see cref="Action"/>.</param>
		public Action(XmlElement xmlElement) :base(xmlElement)
		{
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAction);

            // A missing Namespace attribute is read as an empty string, and GetXml then omits it.
            m_namespace = xmlElement.GetAttribute("Namespace");
            // InnerText is kept without trimming, unlike the Artifact and RespondWith values.
            m_value     = xmlElement.InnerText;
		}

		/// <summary>
		/// Creates a <see cref="Action"/>.
		/// </summary>
		/// <param name="actionNamespace">The xml namespace for the action.  Note.  This value should not be an empty string.</param>
		/// <param name="actionValue">The action value.</param>
		public Action(string actionNamespace, string actionValue) : base(null)
		{
			m_namespace = actionNamespace;
			m_value     = actionValue;
		}

        /// <summary>
        /// Validates the xml to ensure it conforms to the schema
        /// </summary>
        /// <param name="xmlElement">The xml to test</param>
        /// <returns>True, if the XmlElement validates into a Action</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Unlike the SAML 1.x types, a null element is not checked here and causes a
            // NullReferenceException.
            return (xmlElement.LocalName.Equals("Action") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "Action", "urn:oasis:names:tc:SAML:2.0:assertion");
            
            // Null and empty namespaces are both left out of the output, even though the schema
            // requires the attribute.
            if (!string.IsNullOrEmpty(m_namespace)) {
                xmlElement.SetAttribute("Namespace", m_namespace);
            }

            xmlElement.AppendChild(xmlDocument.CreateTextNode(m_value));
            return xmlElement;
        }

		#region Properties
		/// <summary>
		/// Returns the namespace of this action.
		/// </summary>
		public string Namespace 
		{
			get { return m_namespace; }
			set { m_namespace = value; }
		}

        /// <summary>
        /// Gets or sets the value of element Action
        /// </summary>
        public string Uri
		{
			get { return m_value; }
		    set { m_value = value; }
		}
		#endregion // Properties
	}
}
