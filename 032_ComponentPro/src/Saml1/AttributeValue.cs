using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML AttributeValue element.
	/// </summary>
	public class AttributeValue : SamlObject
	{
		private object attributeValue;
		internal IAttributeValueParser parser;

        /// <summary>
        /// Creates an empty AttributeValue object.
        /// </summary>
		public AttributeValue() : base(null)
		{}

		/// <summary>
		/// Creates an AttributeValue object.
		/// </summary>
		/// <param name="attributeValue"></param>
		public AttributeValue(object attributeValue) : base(null)
		{
			this.attributeValue = attributeValue;
		}

		/// <summary>
		/// The parser argument is used only to read the value and is not stored, so the parser
		/// field stays null after this constructor.
		/// </summary>
		internal AttributeValue(XmlElement xmlElement, IAttributeValueParser parser) : base(xmlElement)
		{
			// IsValid throws ArgumentNullException on a null element, so a null never reaches the
			// parser.
			if(!AttributeValue.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeValue);
			}

			// Any parser failure is rethrown as a SamlException with FailedToDeserialize, keeping
			// the original exception as the inner cause.
			try
			{
				this.attributeValue = parser.Parse(xmlElement); 
			}
			catch(Exception exception)
			{
				throw new SamlException(exception, SamlExceptionStatus.FailedToDeserialize);
			}
		}

		/// <summary>
		/// Determines whether the given XML element is a valid SAML AttributeValue element.
		/// </summary>
		/// <param name="xmlElement"></param>
		/// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("AttributeValue") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
		/// Returns string representation of the AttributeValue object.
		/// </summary>
		/// <returns>The string representation of the AttributeValue object.</returns>
		public override string ToString()
		{
            // Returns null rather than an empty string when no value is held.
            if (attributeValue == null)
            {
                return null;
            }
            else
                return attributeValue.ToString();
		}

		/// <summary>
		/// Returns the Xml representation of this object.
		/// </summary>
		/// <param name="xmlDocument"></param>
		/// <returns> Returns the Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			// Serialization needs a parser. Objects built with the public constructors never have
			// one set in this file, so GetXml throws for them until the field is assigned.
			if(parser == null) throw new SamlException("AttributeValue object was not initiated properly.");

			XmlElement xmlElement = xmlDocument.CreateElement("saml", "AttributeValue", "urn:oasis:names:tc:SAML:1.0:assertion");
			// A null value produces an empty AttributeValue element rather than an error.
			if(attributeValue != null)
			{
				try
				{
					xmlElement.AppendChild(parser.ToXml(xmlDocument, attributeValue));
				}
				catch(Exception exception)
				{
					throw new SamlException(exception, SamlExceptionStatus.FailedToSerializeAttributeValue);
				}
			}
			return xmlElement;
		}

		///<summary>
        /// Gets or sets the Value of this AttributeValue object.
        /// </summary>
        public object Value
        {
            get { return this.attributeValue; } 
            set { this.attributeValue = value; }
        }
	}
}
