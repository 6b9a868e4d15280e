using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// DR 7.6 Element <Action>
	///  
	/// ExtensionType
	/// Specifies an action on a resource
	/// Namespace | Required
	/// string | OPTIONAL
	///  
	/// UML Data Type
	/// Specifies an action on a resource
	/// Namespace = String
	/// Required = true
	///  
	/// Represents an <saml:Action> SAML XML element.
	///  
	/// Implements:
	/// SSTC code ~/trunk/saml2.0/schemas/assertion/saml-schema-assertion-2.0.xsd
	/// </summary>
	public class Action : SamlObject
	{
		private string _actionNamespace;
		private string _actionValue;

		#region Constructor
		/// <summary>
		/// Creates an empty Action class.
		/// </summary>
		public Action() : base(null)
		{
		}

		/// <summary>
		/// Creates a Action class from XML.
		/// </summary>
		/// <param name="xmlElement">The XML element that represents an SAML Action.</param>
		public Action(XmlElement xmlElement) : base(xmlElement)
		{
			// Rejects any element that is not saml:Action in the SAML 2.0 assertion namespace
			// before reading its contents.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAction);
			}

			this._actionNamespace = XmlUtil.GetAttributeValue(xmlElement, "Namespace");
			// InnerText joins all descendant text, so nested markup inside the element is
			// flattened into the action value.
			this._actionValue = xmlElement.InnerText;
		}

		/// <summary>
		/// Creates an Action class using the specified parameters.
		/// </summary>
		/// <param name="actionNamespace">The URI reference representing the namespace 
		/// governing the specified action.</param>
		/// <param name="actionValue">The action value being authorized.</param>
		public Action(string actionNamespace, string actionValue) : base(null)
		{
			this._actionNamespace = actionNamespace;
			this._actionValue = actionValue;
		}
		#endregion

		#region Public Methods

		public static bool IsValid(XmlElement xmlElement)
		{
			// Matches on local name and namespace URI so any prefix bound to the assertion
			// namespace is accepted.
			return (xmlElement.LocalName.Equals("Action")) && (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
		}

		#endregion

		#region XML serialization/deserialization

		// XML serialization
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			var xmlElement = xmlDocument.CreateElement(
				"saml",
				"Action",
				"urn:oasis:names:tc:SAML:2.0:assertion");
			// An empty or null namespace is omitted from the XML rather than written as an empty
			// attribute.
			if (!String.IsNullOrEmpty(this._actionNamespace))
			{
				xmlElement.SetAttribute("Namespace", this._actionNamespace);
			}
			// The value is added as a text node, so XML special characters in it are escaped when
			// the document is written.
			xmlElement.AppendChild(xmlDocument.CreateTextNode(this._actionValue));
			return xmlElement;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// 7.6: URI reference representing the namespace of the specified action.
		/// If this attribute is omitted from the Action element, 
		/// the namespace URI: urn:oasis:names:tc:SAML:1.0:action:rwedc has been applied.
		/// </summary>
		public string Namespace 
		{
			get {return this._actionNamespace;}
			set {this._actionNamespace = value;}
		}

		/// <summary>
		/// 7.6: The action being authorized. Required.
		/// Note that this schema imposes no restrictions on the text contents of 
		/// the <Action> element, however individual application profiles might placed 
		/// additional restrictions on this value.
		/// </summary>
		public string Uri 
		{
			get {return this._actionValue;}
			set {this._actionValue = value;}
		}

		#endregion
	}
}
