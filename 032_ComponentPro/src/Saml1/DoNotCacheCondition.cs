using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML DoNotCacheCondition element.
	/// </summary>
	public class DoNotCacheCondition : Condition
	{
        /// <summary>
        /// Creates an empty DoNotCacheCondition object.
        /// </summary>
		public DoNotCacheCondition() : base(null)
		{}

		/// <summary>
		/// Creates a DoNotCacheCondition object from the given XML element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public DoNotCacheCondition(XmlElement xmlElement) : base(null)
        {
            // The element is passed to the base only after validation. The base receives null
            // here, unlike the other XML constructors.
            if (!DoNotCacheCondition.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotACacheCondition);
            }
        }

        /// <summary>
        /// Determines whether the given XML element is a valid SAML DoNotCacheCondition element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("DoNotCacheCondition") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }
        
        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			// The element has no content or attributes, so serializing needs no state.
			return xmlDocument.CreateElement("saml", "DoNotCacheCondition", "urn:oasis:names:tc:SAML:1.0:assertion"); 
		}
	}
}
