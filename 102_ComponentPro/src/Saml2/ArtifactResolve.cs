using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Web;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	#region ArtifactResolve Class

	/// <summary>
	/// <para><see cref="ArtifactResolve"/> is used by SAML requesters to ask for the SAML protocol 
	/// message that corresponds to a <see cref="Saml2.Artifact"/>.</para>
	/// <para>For details, see line 935 of saml-core-2.0-os.pdf.</para>
	/// </summary>
	public class ArtifactResolve : RequestAbstractType
	{
		#region Fields
		private Artifact artifact;
		#endregion Fields
		#region Constructors
		/// <summary>
		/// Creates an empty ArtifactResolve. 
		/// You need to initialize it manually using the URL query parameters.
		/// You may find it easier to use <see cref="ArtifactResolve.Create(HttpRequestBase)"/> instead.
		/// </summary>
		public ArtifactResolve()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ArtifactResolve class by using an Extensible Markup Language (XML) element 
		/// that contains the information to load.
		/// </summary>
		/// <param name="xmlElement">
		/// An <see cref="XmlElement"/> that contains the information required to initialize the new instance.
		/// </param>
		/// <exception cref="SamlException">
		/// If the <see cref="XmlElement"/> is not a valid ArtifactResolve.
		/// </exception>
		public ArtifactResolve(XmlElement xmlElement)
			: base(xmlElement)
		{
			// The base constructor has already read the shared request attributes and children
			// before this name and namespace check runs, so a wrong element fails only after that
			// parsing.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnArtifactResolve);
			}
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement child = node as XmlElement;
					// Any child that passes Artifact.IsValid is taken; if there are several, the
					// last one wins and earlier ones are dropped without error.
					if (Artifact.IsValid(child))
					{
						this.artifact = new Artifact(child);
					}
				}
			}
		}
		#endregion Constructors

		#region Methods
		/// <summary>Creates  an instance of the XmlSignature class.</summary>
		protected override PrefixSignedXml CreateSignedXml()
		{
			// The signing document is built once from GetXml and then reused, so later changes to
			// this object are not seen by a signature over the cached document.
			if (OwnerDocument == null)
			{
				XmlElement element = GetXml();
				OwnerDocument = element.OwnerDocument;
			}
			return new XmlSignature2(OwnerDocument);
		}

		/// <summary>
		/// Create an instance of <see cref="ArtifactResolve"/> using an <see cref="HttpRequestBase"/>.
		/// </summary>
		/// <param name="httpRequest"><see cref="HttpRequestBase"/> instance.</param>
		/// <returns>An instance of <see cref="ArtifactResolve"/>.</returns>
		/// <exception cref="SamlException">
		/// An <see cref="ArtifactResolve"/> instance cannot be created due to inaccessible or malformed content.
		/// </exception>
		public static ArtifactResolve Create(HttpRequestBase httpRequest)
		{
			// Reading the SOAP body and parsing it are chained, so both transport and format
			// failures surface from this one call.
			return new ArtifactResolve(SoapUtil.ReceiveRequest(httpRequest));
		}

		/// <summary>
		/// Create an instance of <see cref="ArtifactResolve"/> using an <see cref="HttpRequest"/>.
		/// </summary>
		/// <param name="httpRequest"><see cref="HttpRequest"/> instance.</param>
		/// <returns>An instance of <see cref="ArtifactResolve"/>.</returns>
		/// <exception cref="SamlException">
		/// An <see cref="ArtifactResolve"/> instance cannot be created due to inaccessible or malformed content.
		/// </exception>
		public static ArtifactResolve Create(HttpRequest httpRequest)
		{
			return new ArtifactResolve(SoapUtil.ReceiveRequest(httpRequest));
		}

		/// <summary>
		/// Validates the XML element against <b>ArtifactResolveType</b>.
		/// </summary>
		/// <param name="xmlElement">The XML element to validate.</param>	
		/// <returns>
		/// <b>true</b>, if the XML element is a valid <b>ArtifactResolveType</b>; otherwise, <b>false</b>.
		/// </returns>		
		public static bool IsValid(XmlElement xmlElement)
		{
			// Only the local name and namespace are compared, both case-sensitively; attributes
			// and children are not checked here.
			return xmlElement.LocalName.Equals("ArtifactResolve") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		/// <summary>
		/// Returns this <see cref="ArtifactResolve"/> as an XML element within the context of the specified XML document.
		/// </summary>
		/// <param name="xmlDocument">An XML document to create an XML element for this <see cref="ArtifactResolve"/>.</param>
		/// <returns>An XML element representation of this <see cref="ArtifactResolve"/>.</returns>
		/// <exception cref="SamlException">
		/// If there is an internal error when generating XML content.
		/// </exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The prefix here is "saml" although the namespace is the protocol namespace; the
			// prefix is only a label, so the element still matches IsValid on reading.
			XmlElement element = xmlDocument.CreateElement("saml", "ArtifactResolve", "urn:oasis:names:tc:SAML:2.0:protocol");
			// Base content is written before the artifact so that the shared request children come
			// ahead of the Artifact child in document order.
			base.UpdateXml(element);
			// With no artifact set, the element is still produced, just without an Artifact child.
			if (this.artifact != null)
			{
				element.AppendChild(this.artifact.GetXml(xmlDocument));
			}
			return element;
		}
		#endregion Methods

		#region Properties
		/// <summary>Gets or sets the artifact that uniquely identifies the SAML protocol message to be returned.</summary>
		public Artifact Artifact
		{
			get { return this.artifact; }
			set { this.artifact = value; }
		}
		#endregion Properties

		/// <summary>
		/// Sends an ArtifactResolve request, and waits for an ArtifactResponse to arrive.
		/// </summary>
		/// <param name="destinationUrl">The destination URL of the artifact.</param>	
		/// <param name="artifactResolve">The ArtifactResolve to send.</param>	
		/// <returns>The XML element of the received ArtifactResponse.</returns>			
		public static XmlElement SendReceiveXml(string destinationUrl, XmlElement artifactResolve)
		{
			return SoapUtil.SendRequestReceiveResponse(destinationUrl, artifactResolve);
		}

		/// <summary>
		/// Sends an ArtifactResolve request, and waits for an ArtifactResponse to arrive.
		/// </summary>		
		/// <param name="webRequest">The web request.</param>			
		/// <param name="artifactResolve">The ArtifactResolve to send.</param>	
		/// <returns>The XML element of the received ArtifactResponse.</returns>			
		public static XmlElement SendReceiveXml(WebRequest webRequest, XmlElement artifactResolve)
		{
			return SoapUtil.SendRequestReceiveResponse(webRequest, artifactResolve);
		}

		/// <summary>
		/// Gets the ArtifactResolve request over SOAP.
		/// </summary>
		/// <param name="httpRequest">The HTTP request with the SOAP content.</param>		
		/// <returns>
		/// An XML element representing the ArtifactResolve request.
		/// </returns>		
		public static XmlElement CreateXml(HttpRequestBase httpRequest)
		{
			return SoapUtil.ReceiveRequest(httpRequest);
		}

		/// <summary>
		/// Sends an ArtifactResponse over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
		/// <param name="artifactResponse">The ArtifactResponse to send.</param>
		public static void SendXml(HttpResponseBase httpResponse, XmlElement artifactResponse)
		{
			SoapUtil.SendResponse(httpResponse, artifactResponse);
		}

		/// <summary>
		/// Gets the ArtifactResolve request over SOAP.
		/// </summary>
		/// <param name="httpRequest">The HTTP request with the SOAP content.</param>		
		/// <returns>
		/// An XML element representing the ArtifactResolve request.
		/// </returns>		
		public static XmlElement CreateXml(HttpRequest httpRequest)
		{
			return SoapUtil.ReceiveRequest(httpRequest);
		}

		/// <summary>
		/// Sends an ArtifactResponse over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
		/// <param name="artifactResponse">The ArtifactResponse to send.</param>
		public static void SendXml(HttpResponse httpResponse, XmlElement artifactResponse)
		{
			SoapUtil.SendResponse(httpResponse, artifactResponse);
		}

		/// <summary>
		/// Sends this ArtifactResolve over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
		public void Send(HttpResponseBase httpResponse)
		{
			// This writes the request itself as a SOAP response body, using the same path as
			// SendXml.
			SoapUtil.SendResponse(httpResponse, GetXml());
		}

		/// <summary>
		/// Sends this ArtifactResolve over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
		public void Send(HttpResponse httpResponse)
		{
			SoapUtil.SendResponse(httpResponse, GetXml());
		}
	}
	#endregion ArtifactResolve Class
}
