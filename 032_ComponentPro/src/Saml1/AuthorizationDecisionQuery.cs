using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
    /// Represents a SAML AuthorizationDecisionQuery element.
	/// </summary>
	public class AuthorizationDecisionQuery : SubjectQuery
	{
		/// <summary>
		/// Actions and Evidence are read by element name only. Any number of Actions accumulate,
		/// and a later Evidence replaces an earlier one.
		/// </summary>
		private IList<Action> actions = new List<Action>();
		private Evidence evidence;
		private string resource;

        /// <summary>
        /// Creates an empty AuthorizationDecisionQuery object.
        /// </summary>
		public AuthorizationDecisionQuery()
		{
		}

		/// <summary>
		/// Creates an AuthorizationDecisionQuery object from the given XML element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public AuthorizationDecisionQuery(XmlElement xmlElement) : base(xmlElement)
		{
			if(!AuthorizationDecisionQuery.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthorizationDecisionQuery);
			}
			this.resource = XmlUtil.GetAttribute(xmlElement, "Resource");
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					if(Action.IsValid(childElement))
					{
						this.actions.Add(new Action(childElement));
					}
					else if(Evidence.IsValid(childElement))
					{
						this.evidence = new Evidence(childElement);
					}
				}
			}
		}
        
        /// <summary>
        /// Finds out whether the given XMl element is a valid AuthorizationDecisionQuery element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("AuthorizationDecisionQuery") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");

			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "AuthorizationDecisionQuery", "urn:oasis:names:tc:SAML:1.0:protocol");
			// The subject content from the base class comes first, then Actions in list order,
			// then optional Evidence.
			xmlElement.AppendChild(base.GetXml(xmlDocument));
			xmlElement.SetAttribute("Resource", this.resource);
			
			foreach(Action action in this.actions)
			{
				xmlElement.AppendChild(action.GetXml(xmlDocument));
			}

			// A null Evidence is simply omitted; an empty Actions list adds no children.
			if(evidence != null)
			{
				xmlElement.AppendChild(evidence.GetXml(xmlDocument));
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the Actions in this object.
		/// </summary>
		public IList<Action> Actions
		{
			get { return this.actions; }
			set { this.actions = value; }
		}

		/// <summary>
		/// Gets or sets the Evidence in this object.
		/// </summary>
		public Evidence Evidence
		{
			get { return this.evidence; }
			set { this.evidence = value; }
		}

		/// <summary>
		/// Gets or sets the Resource in this object.
		/// </summary>
		public string Resource
		{
            get { return this.resource; }
            set { this.resource = value; }
		}
	}
}
