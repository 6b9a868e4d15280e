using System;
using System.Xml;
using System.Net;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Represents an ArtifactResolve element.
    /// </summary>
    public class ArtifactResolve : RequestAbstractType
    {
        private Artifact artifact;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolve"/> class.
        /// </summary>
        public ArtifactResolve()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResolve"/> class using a specified XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to initialize the new instance from.</param>
        public ArtifactResolve(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already parsed the common request fields before the element
            // name is checked here.
            if (!IsValid(xmlElement))
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnArtifactResolve);

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildNode = (XmlElement)xmlNode;

                    // If several Artifact children are present, the last one wins; with none,
                    // Artifact stays null.
                    if (Artifact.IsValid(xmlChildNode))
                        this.artifact = new Artifact(xmlChildNode);
                }
            }
        }

        /// <summary>
        /// Creates a System.Security.Cryptography.Xml.SignedXml object.
        /// </summary>
        /// <returns>System.Security.Cryptography.Xml.SignedXml object</returns>
        protected override Saml.PrefixSignedXml CreateSignedXml()
        {
            // Signing needs an owning document, so one is created by serialising this object on
            // first use and is reused afterwards.
            if (DocumentOwner == null)
            {
                XmlElement xml = GetXml();
                DocumentOwner = xml.OwnerDocument;
            }
            
            // Uses the ArtifactResolve-specific SignedXml so the signature reference is resolved
            // by looking up the ID attribute on ArtifactResolve.
            return new ArtifactResolveSignedXml(DocumentOwner);
        }

        /// <summary>
        /// Creates an ArtifactResolve instance from an HTTP request received over SOAP.
        /// </summary>
        /// <param name="httpRequest">The HTTP request to initialize from.</param>
        /// <returns>The ArtifactResolve received.</returns>
        public static ArtifactResolve Create(Microsoft.AspNetCore.Http.HttpRequest httpRequest)
        {
            return new ArtifactResolve(Saml.SoapUtil.ReceiveRequest(httpRequest));
        }

        /// <summary>
        /// Validates an XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to be validated.</param>
        /// <returns>true if the XML element is valid, otherwise false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("ArtifactResolve") &&
                    xmlElement.NamespaceURI.Equals(Saml.SamlConst.PROTOCOL_NS));
        }

        /// <summary>
        /// Returns the XML element representing this Saml2 ArtifactResolve element using a specified XML document to create the element.
        /// </summary>
        /// <param name="xmlDocument"> XML document to create the XML element with.</param>
        /// <returns>The XML element representing this Saml2 ArtifactResolve element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlArtifactResolve = 
                xmlDocument.CreateElement(Saml.SamlConst.SAML_PREFIX,
                                          "ArtifactResolve", Saml.SamlConst.PROTOCOL_NS);            
            // Common request attributes and children are written first, so Artifact follows them
            // in the output.
            UpdateXml(xmlArtifactResolve);

            if (this.artifact != null)
                xmlArtifactResolve.AppendChild(this.artifact.GetXml(xmlDocument));

            return xmlArtifactResolve;
        }

        /// <summary>
        /// Gets or sets an Artifact.
        /// </summary>
        public Artifact Artifact
        {
            get { return artifact; }
            set { artifact = value; }
        }

        /// <summary>
        /// Sends a SAML ArtifactResolve XML element to a destination URL and receives a SAML Response over SOAP.
        /// </summary>
        /// <param name="destinationUrl">The URL of the destination web server the SAML ArtifactResolve XML is sent to.</param>
        /// <param name="artifactResolve">SAML ArtifactResolve XML.</param>
        /// <returns>SAML Response XML element.</returns>
        public static XmlElement SendReceiveXml(string destinationUrl, XmlElement artifactResolve)
        {
            // Blocks until the SOAP reply arrives and returns the unwrapped body element, not an
            // ArtifactResolve object.
            return Saml.SoapUtil.SendRequestReceiveResponse(destinationUrl, artifactResolve);
        }

        /// <summary>
        /// Sends a SAML ArtifactResolve XML element to a destination URL and receives a SAML Response over SOAP.
        /// </summary>
        /// <param name="webRequest">The WebRequest object that provides the destination URL.</param>
        /// <param name="artifactResolve">SAML ArtifactResolve XML.</param>
        /// <returns>SAML Response XML element.</returns>
        public static XmlElement SendReceiveXml(WebRequest webRequest, XmlElement artifactResolve)
        {
            return Saml.SoapUtil.SendRequestReceiveResponse(webRequest, artifactResolve);
        }

        /// <summary>
        /// Receives a SAML ArtifactResolve XML element sent over SOAP in an HTTP request.
        /// </summary>
        /// <param name="httpRequest">The HTTP request to read from.</param>
        /// <returns>SAML ArtifactResolve XML element.</returns>
        public static XmlElement CreateXml(Microsoft.AspNetCore.Http.HttpRequest httpRequest)
        {
            return Saml.SoapUtil.ReceiveRequest(httpRequest);
        }

        /// <summary>
        /// Sends a SAML ArtifactResponse XML element over SOAP in an HTTP response.
        /// </summary>
        /// <param name="httpResponse">The HTTP response to send with.</param>
        /// <param name="artifactResponse">SAML ArtifactResponse XML.</param>
        public static void SendXml(Microsoft.AspNetCore.Http.HttpResponse httpResponse, XmlElement artifactResponse)
        {
            Saml.SoapUtil.SendResponse(httpResponse, artifactResponse);
        }

        /// <summary>
        /// Sends this ArtifactResolve element over SOAP in an HTTP response.
        /// </summary>
        /// <param name="httpResponse">The HTTP response to send with.</param>
        public void Send(Microsoft.AspNetCore.Http.HttpResponse httpResponse)
        {
            // This writes the element as a SOAP response, not a request.
            Saml.SoapUtil.SendResponse(httpResponse, GetXml());
        }
    }
}
