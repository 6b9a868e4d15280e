using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML AudienceRestrictionCondition element.
	/// </summary>
	public class AudienceRestrictionCondition : Condition
	{
		private IList<Audience> audiences = new List<Audience>();
        
        /// <summary>
        /// Creates an empty AudienceRestrictionCondition object.
        /// </summary>
		public AudienceRestrictionCondition() : base(null)
		{}

		/// <summary>
		/// Creates an AudienceRestrictionCondition object from the given XML element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public AudienceRestrictionCondition(XmlElement xmlElement) : base(xmlElement)
		{
			if(!AudienceRestrictionCondition.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudienceRestrictionCondition);
			}
			// Only Audience children in the SAML 1.0 assertion namespace are kept. Text, comments
			// and any other elements are skipped without error, so an unknown child is silently
			// dropped.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					if(Audience.IsValid(childElement))
					{
						this.audiences.Add(new Audience(childElement));
					}
				}
			}
		}
        
        /// <summary>
        /// Finds out whether the given XMl element is a valid AudienceRestrictionCondition element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("AudienceRestrictionCondition") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");

			XmlElement xmlElement = xmlDocument.CreateElement("saml", "AudienceRestrictionCondition", "urn:oasis:names:tc:SAML:1.0:assertion");

			// Audiences are written in list order. An empty list produces an empty
			// AudienceRestrictionCondition element.
			foreach(Audience audience in audiences)
			{
				xmlElement.AppendChild(audience.GetXml(xmlDocument));
			}
			
			return xmlElement; 
		}

		/// <summary>
		/// Gets or sets the list of Audiences
		/// </summary>
		public IList<Audience> Audiences
		{
			get { return audiences; }
			// The setter replaces the list reference, so assigning null makes GetXml throw when it
			// enumerates.
			set { this.audiences = value; }
		}
	}
}
