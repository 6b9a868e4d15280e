using System;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Net;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Represents an ArtifactResponse element.
    /// </summary>
    public class ArtifactResponse : StatusResponseType
    {
        private XmlElement message;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResponse"/> class.
        /// </summary>
        public ArtifactResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResponse"/> class using a specified base64 encoded string.
        /// </summary>
        public ArtifactResponse(string base64String)
            : this(Saml.SamlUtil.FromBase64String(base64String))
        {
        }

        /// <summary>
        /// Creates a System.Security.Cryptography.Xml.SignedXml object.
        /// </summary>
        /// <returns>System.Security.Cryptography.Xml.SignedXml object</returns>
        protected override Saml.PrefixSignedXml CreateSignedXml()
        {
            // Signing needs an owning document, so one is built from GetXml on first use and kept
            // for later calls.
            if (DocumentOwner == null)
            {
                XmlElement xml = GetXml();
                DocumentOwner = xml.OwnerDocument;
            }
            
            return new ArtifactResponseSignedXml(DocumentOwner);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactResponse"/> class using a specified XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to initialize the new instance from.</param>
        public ArtifactResponse(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnArtifactResponse);

            // Every child other than Issuer, Signature, Extensions and Status counts as the
            // wrapped message; if there are several, the last one is kept.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                XmlElement childNode = xmlNode as XmlElement;
                if (childNode != null)
                {
                    if (childNode.LocalName.Equals("Issuer") &&
                            childNode.NamespaceURI.Equals(Saml.SamlConst.ASSERTION_NS))
                    {
                        continue;
                    }
                    else if (childNode.LocalName.Equals("Signature") &&
                            childNode.NamespaceURI.Equals(Saml.SamlConst.XML_DSIG_NS))
                    {
                        continue;
                    }
                    else if (childNode.LocalName.Equals("Extensions") &&
                             childNode.NamespaceURI.Equals(Saml.SamlConst.PROTOCOL_NS))
                    {
                        continue;
                    }
                    else if (childNode.LocalName.Equals("Status") &&
                        childNode.NamespaceURI.Equals(Saml.SamlConst.PROTOCOL_NS))
                    {
                        continue;
                    }
                    else
                        this.message = Saml.SamlUtil.PrepareForSignatureValidation(childNode);
                }
            }
        }

        /// <summary>
        /// Validates an XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to be validated.</param>
        /// <returns>true if the XML element is valid, otherwise false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("ArtifactResponse") &&
                    xmlElement.NamespaceURI.Equals(Saml.SamlConst.PROTOCOL_NS));
        }

        /// <summary>
        /// Returns the XML element representing this Saml2 ArtifactResponse element using a specified XML document to create the element.
        /// </summary>
        /// <param name="xmlDocument"> XML document to create the XML element with.</param>
        /// <returns>The XML element representing this Saml2 ArtifactResponse element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlArtifactResponse = 
                xmlDocument.CreateElement(Saml.SamlConst.SAML_PROTOCOL_PREFIX,
                                          "ArtifactResponse", Saml.SamlConst.PROTOCOL_NS);
            UpdateXml(xmlArtifactResponse);

            if (this.message != null)
                xmlArtifactResponse.AppendChild(xmlDocument.ImportNode(this.message, true));

            return xmlArtifactResponse;
        }

        /// <summary>
        /// Gets or sets the SAML message encapsulated by this ArtifactResponse element.
        /// </summary>
        public XmlElement Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        /// <summary>
        /// Sends an ArtifactResponse element in an HttpResponse over SOAP protocol.
        /// </summary>
        /// <param name="httpResponse"> HttpResponse the ArtifactResponse is sent with.</param>
        public void Send(Microsoft.AspNetCore.Http.HttpResponse httpResponse)
        {
            try
            {
                // The SOAP envelope is built in its own document, which is then saved whole to the
                // response body.
                XmlElement soapEnvelop = Saml.SoapUtil.ToSoap(GetXml());
                SamlTrace.Log(LogLevel.Verbose, "SOAP response to send: " + soapEnvelop.OuterXml);

                httpResponse.ContentType = "text/xml";
                httpResponse.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");
                Stream outputStream = httpResponse.Body;
                MemoryStream buffer = new MemoryStream();
                soapEnvelop.OwnerDocument.Save(buffer);
                outputStream.WriteAsync(buffer.ToArray(), 0, (int)buffer.Length).GetAwaiter().GetResult();
                // Closes the response body, so nothing more can be written to this response after
                // Send.
                outputStream.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including in serialisation, is rethrown as a SamlException with the
                // original as its inner exception.
                throw new Saml.SamlException(ex, Saml.SamlExceptionStatus.FailedToSendResponse);
            }
        }

        /// <summary>
        /// Sends a SAML request to the destination URL and gets a SAML ArtifactResponse 
        /// wrapped in a SOAP envelope in HTTP response.
        /// </summary>
        /// <param name="destinationUrl">The destination URL to send the SAML request to.</param>
        /// <param name="samlMessage">The SAML request message to send.</param>
        /// <returns>A SAML ArtifactResponse received.</returns>
        public static ArtifactResponse SendSamlMessageReceiveAftifactResponse(string destinationUrl,
                                                Saml.SignableSamlObject samlMessage)
        {
            // WebRequest.Create throws for a malformed URL or an unsupported scheme; this call
            // sits outside the try, so that exception is not wrapped.
            return SendSamlMessageReceiveAftifactResponse(
                WebRequest.Create(destinationUrl), samlMessage);
        }

        /// <summary>
        /// Sends a SAML request to the destination URL through a WebRequest object and gets a SAML ArtifactResponse 
        /// wrapped in a SOAP envelope in HTTP response.
        /// </summary>
        /// <param name="webRequest">WebRequest object that specifies the destination URL to send the SAML request to.</param>
        /// <param name="samlMessage">The SAML request message to send.</param>
        /// <returns>A SAML ArtifactResponse received.</returns>
        public static ArtifactResponse SendSamlMessageReceiveAftifactResponse(WebRequest webRequest, 
                                                Saml.SignableSamlObject samlMessage)
        {
            XmlElement xmlArtifactResponse;
            try
            {
                XmlDocument soapRequestXmlDocument = new XmlDocument();
                soapRequestXmlDocument.PreserveWhitespace = true;
                // A null resolver stops external entities and DTDs in the XML from being fetched
                // when the document is loaded.
                soapRequestXmlDocument.XmlResolver = null;
                // place SAML request within a SOAP envelope in HTTP request
                XmlElement soapEnvelop = Saml.SoapUtil.ToSoap(samlMessage.GetXml(), soapRequestXmlDocument);
                soapRequestXmlDocument.AppendChild(soapEnvelop);

                SamlTrace.Log(LogLevel.Verbose, "SOAP request to send: {0}", soapRequestXmlDocument.OuterXml);
                
                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml";
                webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");

                using(Stream outputSteam = webRequest.GetRequestStream())
                    soapRequestXmlDocument.Save(outputSteam);

                using (WebResponse httpWebResponse = webRequest.GetResponse())
                {
                    using (StreamReader httpResponseReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {                        
                        string soapResponseXml = httpResponseReader.ReadToEnd();
                        SamlTrace.Log(LogLevel.Verbose, "Received SOAP response message: {0}", soapResponseXml);
                        // The request document is reused to hold the response, so the request's
                        // contents are replaced here.
                        soapRequestXmlDocument.LoadXml(soapResponseXml);
                    }
                }

                // The SAML element is taken out of the SOAP envelope before parsing. Parse
                // failures in the constructor below are outside the try and are not wrapped.
                XmlElement returnedXml = Saml.SoapUtil.FromSoap(soapRequestXmlDocument.DocumentElement);
                SamlTrace.Log(LogLevel.Verbose, "Response converted from SOAP message: {0}", returnedXml.OuterXml);
                xmlArtifactResponse = returnedXml;
            }
            catch (Exception ex)
            {
                throw new Saml.SamlException(ex, Saml.SamlExceptionStatus.FailedToSendReceiveRequestResponseOverSoap);
            }

            return new ArtifactResponse(xmlArtifactResponse);
        }
    }
}
