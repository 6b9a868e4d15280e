using System;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents the &lt;md:AdditionalMetadataLocation&gt; element.
	/// </summary>
	/// <remarks>
	/// Note that the element content provides a URI reference to the instance of metadata and the 
	/// required Namespace attribute indicates the XML namespace of the root element of that metadata instance.
	/// </remarks>
	public class AdditionalMetadataLocation : SamlObject
	{
		private string _uri;
		private string _xmlNamespace;

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public AdditionalMetadataLocation()
			:base(null)
		{
		}

		/// <summary>
		/// Constructs an instance with the supplied xmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The XmlElement that is used to initialize this instance.
		/// </param>
		public AdditionalMetadataLocation( XmlElement xmlElement )
			:base(xmlElement)
		{
			if (!AdditionalMetadataLocation.IsValid(xmlElement))
			{
				// Throws for any element that is not AdditionalMetadataLocation in the metadata
				// namespace.
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAdditionalMetadataLocation);
			}
   
			_xmlNamespace = XmlUtil.GetAttributeStringValue( xmlElement, "Namespace" );
			// The URI is the trimmed text content, so whitespace around it is dropped on read.
			_uri = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Constructs a new instance with the Uri and XmlNamespace specified.
		/// </summary>
		/// <param name="xmlNamespace">
		/// The XML namespace of the root element of the provided uri metadata instance.
		/// </param>
		/// <param name="uri">
		/// Pointer to the other metadata instance. 
		/// </param>
		public AdditionalMetadataLocation(string xmlNamespace, string uri)
			:base(null)
		{
			_xmlNamespace = xmlNamespace;
			_uri = uri;
		}

		/// <summary>
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="AdditionalMetadataLocation"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="AdditionalMetadataLocation"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return
				xmlElement.LocalName.Equals("AdditionalMetadataLocation") &&
				xmlElement.NamespaceURI.Equals(SamlConstants.NamespaceUriMetadata);
		}

		/// <summary>
		/// Gets the XmlElement representaion of this instance.
		/// </summary>
		/// <param name="xmlDocument">
		/// The XmlDocument from which to create the element.
		/// </param>
		/// <returns>
		/// The XmlElement representaion of this instance.
		/// </returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement(SamlConstants.PrefixMetadata, "AdditionalMetadataLocation", SamlConstants.NamespaceUriMetadata);

			// An empty namespace writes no attribute, so it reads back as whatever
			// GetAttributeStringValue returns for a missing attribute.
			if (!String.IsNullOrEmpty(_xmlNamespace))
				xmlElement.SetAttribute( "Namespace", _xmlNamespace );

			// The URI is written as text content, not as an attribute.
			xmlElement.AppendChild(xmlDocument.CreateTextNode(_uri));
			return xmlElement;
		}

		/// <summary>
		/// Gets and sets the Uri.
		/// </summary>
		public string Uri
		{
			get { return _uri; }
			set { _uri = value; }
		}

		/// <summary>
		/// Gets and sets the XML namespace.
		/// </summary>
		public string XmlNamespace
		{
			get { return _xmlNamespace; }
			set { _xmlNamespace = value; }
		}
	}
}
