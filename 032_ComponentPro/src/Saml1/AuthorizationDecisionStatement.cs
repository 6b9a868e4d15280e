using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML AuthorizationDecisionStatement element.
	/// </summary>
	public class AuthorizationDecisionStatement : SubjectStatement
	{
		private IList<Action> actions = new List<Action>();
		private DecisionType decision;
		private Evidence evidence;
		private string resource;

        /// <summary>
        /// Creates an AuthorizationDecisionStatement object.
        /// </summary>
		public AuthorizationDecisionStatement()
		{
		}

		/// <summary>
        /// Creates an AuthorizationDecisionStatement object from the given XML element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public AuthorizationDecisionStatement(XmlElement xmlElement) : base(xmlElement)
		{
			if(!AuthorizationDecisionStatement.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthorizationDecisionStatement);
			}
			this.resource = XmlUtil.GetAttribute(xmlElement, "Resource");
			// Decision is optional on read. When it is absent, the field keeps the DecisionType
			// default value.
			if(xmlElement.HasAttribute("Decision")) this.decision = ToSamlDecisionType(xmlElement.GetAttribute("Decision").Trim());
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
        /// Creates an AuthorizationDecisionStatement object with the specified resource and decision type.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="decision"></param>
        public AuthorizationDecisionStatement(string resource, DecisionType decision)
        {
            this.resource = resource;
            this.decision = decision;
        }
        
        /// <summary>
        /// Finds out whether the given XMl element is a valid AuthorizationDecisionStatement element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("AuthorizationDecisionStatement") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }
        
        /// <summary>
        /// Matching is case-sensitive after trimming: "permit" or any other text throws
        /// InvalidXmlDecisionAttributeValue.
        /// </summary>
        private static DecisionType ToSamlDecisionType(string name)
		{
			switch(name)
			{
				case "Permit": return DecisionType.Permit;
				case "Deny": return DecisionType.Deny;
				case "Indeterminate": return DecisionType.Indeterminate;
				default : throw new SamlException (SamlExceptionStatus.InvalidXmlDecisionAttributeValue);
			}
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
            // Unlike its siblings this method does not null-check xmlDocument, so a null argument
            // fails on this first call instead.
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "AuthorizationDecisionStatement", "urn:oasis:names:tc:SAML:1.0:assertion");
			
			xmlElement.AppendChild(base.GetXml(xmlDocument));
			xmlElement.SetAttribute("Resource", this.resource);
	        // The enum name is written as-is, which round-trips only while the DecisionType member
	        // names stay Permit, Deny and Indeterminate.
	        xmlElement.SetAttribute("Decision", this.decision.ToString());

			foreach(Action action in this.actions)
			{
				xmlElement.AppendChild(action.GetXml(xmlDocument));
			}

			if(evidence != null)
			{
				xmlElement.AppendChild(evidence.GetXml(xmlDocument));
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the Actions in this AuthorizationDecisionStatement.
		/// </summary>
		public IList<Action> Actions
		{
			get { return this.actions; }
			set { this.actions = value; }
		}

		/// <summary>
		/// Gets or sets the Decision in this object.
		/// </summary>
		public DecisionType Decision
		{
            get { return this.decision; }
            set { this.decision = value; }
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
