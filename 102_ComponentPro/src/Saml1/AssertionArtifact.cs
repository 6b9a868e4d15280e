using System;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Saml assertion artifact
	/// </summary>
	public class AssertionArtifact : ComponentPro.Saml.SamlObject
	{
		/// <summary>
		/// This element lives in the protocol namespace with the "samlp" prefix, unlike the
		/// assertion-namespace types beside it.
		/// </summary>
		private string artifact;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionArtifact"/> class.
		/// </summary>
		public AssertionArtifact()
			:base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionArtifact"/> class to the specified artifact.
		/// </summary>
		/// <param name="artifact">The saml assertion artifact.</param>
		public AssertionArtifact(string artifact)
			:base(null)
		{
			this.artifact = artifact;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionArtifact"/> class from a specified XML element.
		/// </summary>
		public AssertionArtifact(XmlElement xmlElement)
			:base(xmlElement)
		{
			// Checks the name and namespace only. The text content is not validated.
			if(!IsValid(xmlElement))
				throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnAssertionArtifact);
			// Surrounding whitespace is trimmed on read. The artifact is kept as an opaque string
			// and is not decoded.
			this.artifact = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Determines whether the specified XML element represents an assertion artifact.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is an assertion artifact; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals( "AssertionArtifact" )
				&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
		}

		/// <summary>
		/// Gets the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used to create the XML representation.</param>
		/// <returns>The XML representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");
			XmlElement root = xmlDocument.CreateElement( "samlp", "AssertionArtifact", "urn:oasis:names:tc:SAML:1.0:protocol");
			// Written as a single text node with no trimming, so the value set through Artifact is
			// emitted exactly as stored.
			root.AppendChild(xmlDocument.CreateTextNode(artifact));
			return root;
		}

		/// <summary>
		/// Gets or sets the saml assertion artifact.
		/// </summary>
		/// <value>The saml assertion artifact.</value>
		public string Artifact
		{
			get
			{
				return artifact;
			}
			set
			{
				artifact = value;
			}
		}
	}
}
