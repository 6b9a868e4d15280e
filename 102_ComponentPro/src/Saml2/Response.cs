using System;

using System.Collections;
using System.Collections.Generic;
using System.Text;
using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using XmlNode = System.Xml.XmlNode;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using System.IO;
using System.Web;
using System.Net;
using System.Xml.Serialization;


namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the SAML 2.0 protocol element Response.
  /// </summary>
  public class Response : StatusResponseType
  {
    /// <summary>
    /// This holds a mix of Assertion, EncryptedAssertion and raw XmlElement items, in document
    /// order. Indexes used by the getters count every kind together.
    /// </summary>
    private IList choices;
    /// <summary>
    /// This is set only by the Create factories. Every other construction path leaves it null.
    /// </summary>
    private string relayState;

    /// <summary>
    /// Sends the specified SAML protocol message to the specified destination URL over SOAP and receives the SAML <see cref="Response"/>.
    /// </summary>
    /// <param name="destinationUrl">The URL of the SAML endpoint to send the <paramref name="samlMessage"/> to.</param>
    /// <param name="samlMessage">The SAML protocol message to send.</param>
    /// <returns>A <see cref="Response"/> object.</returns>
    public static Response SendSamlMessageReceiveResponse(string destinationUrl, SignableSamlObject samlMessage)
    {
      // WebRequest.Create picks the protocol handler from the URL scheme.
      return SendSamlMessageReceiveResponse(WebRequest.Create(destinationUrl), samlMessage);
    }

    /// <summary>
    /// Sends the specified SAML protocol message to the specified destination URL over SOAP and receives the SAML <see cref="Response"/>.
    /// </summary>
    /// <param name="webRequest">The <see cref="WebRequest"/> object for sending the request <paramref name="samlMessage"/> to a URL.</param>
    /// <param name="samlMessage">The SAML protocol message to send.</param>
    /// <returns>A <see cref="Response"/> object.</returns>
    public static Response SendSamlMessageReceiveResponse(WebRequest webRequest, SignableSamlObject samlMessage)
    {
      XmlElement samlMessageResponse;
      try
      {
        var doc = new System.Xml.XmlDocument();
        // Whitespace is preserved so that signed content is not reformatted before it is sent or
        // parsed.
        doc.PreserveWhitespace = true;
        var soapEnvelope = SoapUtil.ToSoap(samlMessage.GetXml(), doc);
        doc.AppendChild(soapEnvelope);

        SamlTrace.Log(LogLevel.Verbose, "SOAP request to send: {0}", doc.OuterXml);

        webRequest.Method = "POST";
        webRequest.ContentType = "text/xml";
        // Outgoing messages always carry this fixed SOAPAction header value.
        webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");

        // The request stream must be closed before GetResponse is called, and the using block
        // ensures this.
        using (Stream writer = webRequest.GetRequestStream())
        {
          doc.Save(writer);
        }

        string soapResponse;
        using (WebResponse webResponse = webRequest.GetResponse())
        using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
        {
          soapResponse = sr.ReadToEnd();
          SamlTrace.Log(LogLevel.Verbose, "Received SOAP response message: {0}", soapResponse);
        }

        // The same document is reloaded with the reply, which replaces the request that was sent.
        doc.LoadXml(soapResponse);

        samlMessageResponse = SoapUtil.FromSoap(doc.DocumentElement);
        SamlTrace.Log(LogLevel.Verbose, "Response converted from SOAP message: {0}", samlMessageResponse.OuterXml);
      }
      catch (Exception ex)
      {
        // Every failure, whether network, HTTP status or XML parsing, is wrapped in one
        // SamlException and the inner exception is kept.
        throw new SamlException(ex, SamlExceptionStatus.FailedToSendReceiveRequestResponseOverSoap);
      }

      // This runs outside the try block, so an invalid response element throws its own status and
      // is not wrapped as a transport failure.
      return new Response(samlMessageResponse);
    }

    /// <summary>
    /// Initializes an instance of <see cref="Response"/>.
    /// </summary>
    public Response() : base()
    {
      choices = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Initializes an instance of <see cref="Response"/> with a Base64-encoded string.
    /// </summary>
    /// <param name="base64String">A Base64-encoded string.</param>
    public Response(string base64String)
      : this(SamlUtil.FromBase64String(base64String))
    {

    }

    /// <summary>
    /// Initializes an instance of <see cref="Response"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="Response"/>.</param>
    public Response(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The list is created before validation so that it is never null, even while the constructor
      // is unwinding.
      choices = new System.Collections.ArrayList();

      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotASamlResponse);

      // Only direct children are scanned. Nested assertions and non-element nodes such as text or
      // comments are ignored.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childNode = (XmlElement)node;
          if (Assertion.IsValid(childNode))
          {
            Assertion assertion = new Assertion(childNode);
            choices.Add(assertion);
            // The document of the first signed assertion is kept so that later signing or checking
            // works on the same XML instance rather than a rebuilt copy.
            if (assertion.IsSigned() && OwnerDocument == null)
              OwnerDocument = assertion.OwnerDocument;
          }
          else if (EncryptedAssertion.IsValid(childNode))
            choices.Add(new EncryptedAssertion(childNode));
        }
      }
    }

    /// <summary>
    /// Creates an instance of <see cref="PrefixSignedXml"/> with an XML document.
    /// </summary>
    /// <returns>An instance of <see cref="PrefixSignedXml"/>.</returns>
    protected override PrefixSignedXml CreateSignedXml()
    {
      // Without a stored document, the XML is rebuilt once and its owner document is cached for
      // later calls.
      if (OwnerDocument == null)
      {
        XmlElement xmlElement = GetXml();
        OwnerDocument = xmlElement.OwnerDocument;
      }
      return new SamlSignedXml(OwnerDocument);
    }

    /// <summary>
    /// Returns the first <see cref="Assertion"/> assertion in this <see cref="Response"/>.
    /// </summary>
    /// <returns>The first <see cref="Assertion"/> in this response.</returns>
    public Assertion GetAssertion()
    {
      // This returns null when the first item is an encrypted assertion, even if a plain assertion
      // appears later.
      return GetAssertion(0);
    }

    /// <summary>
    /// Returns the assertion at the specified index in this <see cref="Response"/>.
    /// </summary>
    /// <param name="index">The index at which to return the assertion.</param>
    /// <returns>The assertion at the specified index in this response.</returns>
    public Assertion GetAssertion(int index)
    {
      Assertion assertion = null;
      // A negative index would make choices[index] throw an ArgumentOutOfRangeException. An index
      // that is too large returns null.
      if (choices != null && choices.Count > index)
      {
        Assertion tempSamlObject = choices[index] as Assertion;
        if (tempSamlObject != null)
          assertion = (Assertion)tempSamlObject;
        else if (choices[index] is XmlElement)
          assertion = new Assertion((XmlElement)choices[index]);
      }
      return assertion;
    }

    /// <summary>
    /// Returns the signed assertion at <paramref name="index"/> in this <see cref="Response"/>.
    /// </summary>
    /// <param name="index">The index at which to return the assertion.</param>
    /// <param name="x509Certificate">A public key certificate to verify the signature on the assertion with.</param>
    /// <returns>The assertion at the specified index in this response.</returns>
    /// <exception cref="SamlException">if the signature verification fails.</exception>
    public Assertion GetSignedAssertion(int index, X509Certificate2 x509Certificate)
    {
      Assertion assertion = GetAssertion(index);
      // A missing or unsigned assertion returns null rather than throwing.
      if (assertion == null || !assertion.IsSigned())
        return null;

      // A null certificate skips verification, so any signed assertion is returned unchecked.
      if (x509Certificate != null && !assertion.Validate(x509Certificate))
        throw new SamlException("The XML signature couldn't be verified.");

      return assertion;
    }

    /// <summary>
    /// Returns the first encrypted assertion in this <see cref="Response"/>.
    /// </summary>
    /// <returns>The first encrypted assertion in this response.</returns>
    public EncryptedAssertion GetEncryptedAssertion()
    {
      return GetEncryptedAssertion(0);
    }

    /// <summary>
    /// Returns the encrypted assertion at the specified index in this <see cref="Response"/>.
    /// </summary>
    /// <param name="index">The index at which to return the assertion.</param>
    /// <returns>The encrypted assertion at the specified index in this response.</returns>
    public EncryptedAssertion GetEncryptedAssertion(int index)
    {
      EncryptedAssertion assertion = null;
      // The index counts every item in choices, not only encrypted assertions.
      if (choices != null && choices.Count > index)
      {
        EncryptedAssertion tempSamlObject = choices[index] as EncryptedAssertion;
        if (tempSamlObject != null)
          assertion = (EncryptedAssertion)tempSamlObject;
        else if (choices[index] is XmlElement)
          assertion = new EncryptedAssertion((XmlElement)choices[index]);
      }
      return assertion;
    }

    /// <summary>
    /// Gets all assertion elements.
    /// </summary>
    /// <returns>All assertion elements.</returns>
    public Assertion[] GetAssertions()
    {
      List<Assertion> assertions = new List<Assertion>();
      if (choices != null)
        for (int i = 0; i < choices.Count; i++)
        {
          // Items that are not assertions come back as null and are skipped, so the array can be
          // shorter than Count.
          Assertion assertion = GetAssertion(i);
          if (assertion != null)
            assertions.Add(assertion);
        }
      return assertions.ToArray();
    }

    /// <summary>
    /// Gets all encrypted assertion elements.
    /// </summary>
    /// <returns>All encrypted assertion elements.</returns>
    public IList<EncryptedAssertion> GetEncryptedAssertions()
    {
      IList<EncryptedAssertion> assertions = new List<EncryptedAssertion>();
      if (choices != null)
        for (int i = 0; i < choices.Count; i++)
        {
          // A raw XmlElement of another kind makes this call throw rather than skip.
          EncryptedAssertion assertion = GetEncryptedAssertion(i);
          if (assertion != null)
            assertions.Add(assertion);
        }
      return assertions;
    }

    /// <summary>
    /// Returns all signed assertions in this <see cref="Response"/>.
    /// </summary>
    /// <param name="x509Certificate">A public key certificate to verify the signature on the assertion with.</param>
    /// <returns>The assertions in this response.</returns>
    /// <exception cref="SamlException">if one signature verification fails.</exception>
    public Assertion[] GetSignedAssertions(X509Certificate2 x509Certificate)
    {
      List<Assertion> assertions = new List<Assertion>();
      if (choices != null)
        for (int i = 0; i < choices.Count; i++)
        {
          // Unsigned assertions are skipped, but the first failed verification throws and returns
          // nothing.
          Assertion assertion = GetSignedAssertion(i, x509Certificate);
          if (assertion != null)
            assertions.Add(assertion);
        }

      return assertions.ToArray();
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="Response"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="Response"/>; otherwise, false.</returns>
    public new static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("Response") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="Response"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="Response"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("samlp", "Response", "urn:oasis:names:tc:SAML:2.0:protocol");
      // The base fields are written before the assertions so that they come first in the element.
      UpdateXml(xmlElement);

      // Items are written in list order. Objects of any other type are silently dropped.
      foreach (object choice in choices)
      {
        var assertion = choice as Assertion;
        if (assertion != null)
        {
          xmlElement.AppendChild(assertion.GetXml(xmlDocument));
        }
        else
        {
          var element = choice as XmlElement;
          if (element != null)
          {
            // Raw elements are imported deeply because they may belong to another document.
            xmlElement.AppendChild(xmlDocument.ImportNode(element, true));
          }
          else
          {
            var encryptedAssertion = choice as EncryptedAssertion;
            if (encryptedAssertion != null)
            {
              xmlElement.AppendChild(encryptedAssertion.GetXml(xmlDocument));
            }
          }
        }
      }

      return xmlElement;
    }

    /// <summary>
    /// Gets or sets assertions in this response.
    /// </summary>
    public IList Assertions
    {
      get { return choices; }
      // The setter accepts any IList, including null. A null list makes GetXml throw.
      set { this.choices = value; }
    }

    /// <summary>
    /// Gets relayState specified in the request validated with this <see cref="Response"/>.
    /// </summary>
    public string RelayState
    {
      get { return relayState; }
    }

    #region Create from HttpRequest

    /// <summary>
    /// Creates a <see cref="Response"/> object from the specified <see cref="HttpRequestBase"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequestBase"/> instance containing a SAML Response posted by the identity provider with HTTP POST.</param>
    /// <param name="messageFormVariableName">An HTML form input variable name, containing the SAML request .</param>
    /// <returns>A new instance of <see cref="Response"/> object.</returns>
    public static Response Create(HttpRequestBase httpRequest, string messageFormVariableName)
    {
      string relayState;
      // The relay state is read from the same form as the message.
      var samlResponse = CreateXml(httpRequest, messageFormVariableName, out relayState);
      var result = new Response(samlResponse);
      // The field is set after construction because no constructor takes a relay state.
      result.relayState = relayState;
      return result;
    }

    /// <summary>
    /// Creates a <see cref="Response"/> object from the specified <see cref="HttpRequestBase"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequestBase"/> instance containing a SAML Response posted by the identity provider with HTTP POST.</param>
    /// <returns>A new instance of <see cref="Response"/> object.</returns>
    public static Response Create(HttpRequestBase httpRequest)
    {
      return Response.Create(httpRequest, "SAMLResponse");
    }

    /// <summary>
    /// Creates a SAML <see cref="XmlElement"/> from the specified <see cref="HttpRequestBase"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequestBase"/> instance containing a SAML Request posted by the identity provider with HTTP POST.</param>
    /// <param name="messageFormVariableName">An HTML form input variable name, containing the SAML request .</param>
    /// <param name="relayState">Returns its HTML form input variable RelayState value.</param>
    /// <returns>An <see cref="XmlElement"/> corresponding to the SAML response posted and its RelayState.</returns>
    public static XmlElement CreateXml(HttpRequestBase httpRequest, string messageFormVariableName, out string relayState)
    {
      // A null field name falls back to "SAMLResponse".
      XmlElement samlResponse = PostUtil.GetRequiredSamlMessageFromHttpPost(httpRequest, messageFormVariableName ?? "SAMLResponse", out relayState);
      // The full decoded XML is logged at Verbose level.
      SamlTrace.Log(LogLevel.Verbose, "SAML Response received over HTTP POST: {0}, relayState: {1}", samlResponse.OuterXml, relayState);
      return samlResponse;
    }

    /// <summary>
    /// Creates a SAML <see cref="XmlElement"/> from the specified <see cref="HttpRequestBase"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequestBase"/> instance containing a SAML Request posted by the identity provider with HTTP POST.</param>
    /// <param name="relayState">Returns its HTML form input variable RelayState value.</param>
    /// <returns>An <see cref="XmlElement"/> corresponding to the SAML response posted and its RelayState.</returns>
    public static XmlElement CreateXml(HttpRequestBase httpRequest, out string relayState)
    {
      return CreateXml(httpRequest, "SAMLResponse", out relayState);
    }

    /// <summary>
    /// Creates a <see cref="Response"/> object from the specified <see cref="HttpRequest"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequest"/> instance containing a SAML Response posted by the identity provider with HTTP POST.</param>
    /// <param name="messageFormVariableName">An HTML form input variable name, containing the SAML request .</param>
    /// <returns>A new instance of <see cref="Response"/> object.</returns>
    public static Response Create(HttpRequest httpRequest, string messageFormVariableName)
    {
      string relayState;
      var samlResponse = CreateXml(httpRequest, messageFormVariableName, out relayState);
      var result = new Response(samlResponse);
      result.relayState = relayState;
      return result;
    }

    /// <summary>
    /// Creates a SAML <see cref="XmlElement"/> from the specified <see cref="HttpRequest"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequest"/> instance containing a SAML Request posted by the identity provider with HTTP POST.</param>
    /// <param name="messageFormVariableName">An HTML form input variable name, containing the SAML request .</param>
    /// <param name="relayState">Returns its HTML form input variable RelayState value.</param>
    /// <returns>An <see cref="XmlElement"/> corresponding to the SAML response posted and its RelayState.</returns>
    public static XmlElement CreateXml(HttpRequest httpRequest, string messageFormVariableName, out string relayState)
    {
      XmlElement samlResponse = PostUtil.GetRequiredSamlMessageFromHttpPost(httpRequest, messageFormVariableName ?? "SAMLResponse", out relayState);
      SamlTrace.Log(LogLevel.Verbose, "SAML Response received over HTTP POST: {0}, relayState: {1}", samlResponse.OuterXml, relayState);
      return samlResponse;
    }

    /// <summary>
    /// Creates a SAML <see cref="XmlElement" /> from the specified <see cref="HttpRequest" /> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequest" /> instance containing a SAML Request posted by the identity provider with HTTP POST.</param>
    /// <param name="relayState">Returns its HTML form input variable RelayState value.</param>
    /// <returns>An <see cref="XmlElement" /> corresponding to the SAML response posted and its RelayState.</returns>
    public static XmlElement CreateXml(HttpRequest httpRequest, out string relayState)
    {
      return CreateXml(httpRequest, "SAMLResponse", out relayState);
    }

    /// <summary>
    /// Creates a <see cref="Response"/> object from the specified <see cref="HttpRequest"/> object.
    /// </summary>
    /// <param name="httpRequest">A <see cref="HttpRequest"/> instance containing a <see cref="Response"/> object posted by the identity provider with HTTP POST.</param>
    /// <returns>A new instance of <see cref="Response"/> object.</returns>
    public static Response Create(HttpRequest httpRequest)
    {
      return Response.Create(httpRequest, "SAMLResponse");
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Response"/> class from a SOAP message in a .NET Framework <see cref="HttpRequest"/> object.
    /// </summary>
    /// <param name="httpRequest">The <see cref="HttpRequest"/> object containing the SOAP request message.</param>
    /// <returns>A <see cref="Response"/> object.</returns>
    public static Response CreateFromSoap(HttpRequest httpRequest)
    {
      // The SOAP body is taken from the request and parsed as a Response, which throws if it is
      // one.
      return new Response(SoapUtil.ReceiveRequest(httpRequest));
    }

    #endregion Create from HttpRequest

    #region send over SOAP

    /// <summary>
    /// Sends this <see cref="Response"/> in response to the SSOAP SAML request message in an ASP.NET Web application.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponseBase"/> object that represents the SAML service provider's response to the SOAP request message.</param>
    public void SendSoap(HttpResponseBase httpResponse)
    {
      SoapUtil.SendResponse(httpResponse, GetXml());
    }

    /// <summary>
    /// Sends this <see cref="Response"/> in response to the SSOAP SAML request message in an ASP.NET MVC HTTP response object.
    /// </summary>
    /// <param name="httpResponse">An <see cref="HttpResponse"/> object that represents the SAML service provider's response to the SOAP request message.</param>
    public void SendSoap(HttpResponse httpResponse)
    {
      SoapUtil.SendResponse(httpResponse, GetXml());
    }

    #endregion send over SOAP

    #region send over HTTP redirect

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP redirect with the base URL, SAML RelayState, and signature algorithm.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponseBase"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="baseUrl">The URL to redirect to.</param>
    /// <param name="relayState">The target URL in the application to redirect to.</param>
    /// <param name="key">The private key to use with XML signing.</param>
    /// <param name="signatureAlgorithm">The algorithm to sign the message with.</param>
    public void Redirect(HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
    {
      // This calls SendResponse, as the static overload does.
      RedirectUtil.SendResponse(httpResponse, baseUrl, GetXml(), relayState, key, signatureAlgorithm);
    }

    /// <summary>
    /// Sends the specified <see cref="XmlElement"/> SAML response over HTTP redirect with the base URL, SAML RelayState, and signature algorithm.
    /// </summary>
    /// <param name="samlResponse">The SAML response to send.</param>
    /// <param name="httpResponse">A <see cref="HttpResponseBase"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="baseUrl">The URL to redirect to.</param>
    /// <param name="relayState">The target URL in the application to redirect to.</param>
    /// <param name="key">The private key to use with XML signing.</param>
    /// <param name="signatureAlgorithm">The algorithm to sign the message with.</param>
    /// <example>
    /// Response.Redirect
    /// (
    ///   responseXml, 
    ///   Response, // HttpResponse object
    ///   baseUrl,
    ///   (relayState == "" || relayState == null) ? null : relayState, //Do not send empty string as RelayState
    ///   key, 
    ///   SignedXml.XmlDsigRSASHA256Url
    /// );
    /// </example>
    public static void Redirect(XmlElement samlResponse, HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
    {
      RedirectUtil.SendResponse(httpResponse, baseUrl, samlResponse, relayState, key, signatureAlgorithm);
    }

    /// <summary>
    /// Redirects the HTTP response to the specified destination URL with the SAML response.
    /// The data will be redirect encoded with, and sent in one the given binding formats. 
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponse"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="baseUrl">The URL to redirect to.</param>
    /// <param name="relayState">The target URL in the application to redirect to.</param>
    /// <param name="key">The private key to use with XML signing.</param>
    /// <param name="signatureAlgorithm">The algorithm to sign the message with.</param>
    public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
    {
      // This calls SendResponse, as the static overload does.
      RedirectUtil.SendResponse(httpResponse, baseUrl, GetXml(), relayState, key, signatureAlgorithm);
    }

    /// <summary>
    /// Redirects the HTTP response to the specified destination URL with the SAML response.
    /// The data will be redirect encoded with, and sent in one the given binding formats. 
    /// </summary>
    /// <param name="samlResponse">The SAML response to send.</param>
    /// <param name="httpResponse">A <see cref="HttpResponse"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="baseUrl">The URL to redirect to.</param>
    /// <param name="relayState">The target URL in the application to redirect to.</param>
    /// <param name="key">The private key to use with XML signing.</param>
    /// <param name="signatureAlgorithm">The algorithm to sign the message with.</param>
    /// <example>
    /// Response.Redirect
    /// (
    ///   responseXml, 
    ///   Response, // HttpResponse object
    ///   baseUrl,
    ///   (relayState == "" || relayState == null) ? null : relayState, //Do not send empty string as RelayState
    ///   key, 
    ///   SignedXml.XmlDsigRSASHA256Url
    /// );
    /// </example>
    public static void Redirect(XmlElement samlResponse, HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
    {
      RedirectUtil.SendResponse(httpResponse, baseUrl, samlResponse, relayState, key, signatureAlgorithm);
    }

    #endregion send over HTTP redirect

    #region send over HTTP POST

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the destination URL and RelayState.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponse"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(HttpResponse httpResponse, string targetUrl, string relayState)
    {
      SendHttpPost(httpResponse.OutputStream, "SAMLResponse", targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the form variable name, destination URL, and RelayState.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponse"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="messageFormVariableName">The form input variable name to use for the HTML form to be output to represent the SAML request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(HttpResponse httpResponse, string messageFormVariableName, string targetUrl, string relayState)
    {
      SendHttpPost(httpResponse.OutputStream, messageFormVariableName, targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the destination URL and RelayState.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponseBase"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(HttpResponseBase httpResponse, string targetUrl, string relayState)
    {
      SendHttpPost(httpResponse.OutputStream, "SAMLResponse", targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the form variable name, destination URL, and RelayState.
    /// </summary>
    /// <param name="httpResponse">A <see cref="HttpResponseBase"/> object that represents the SAML service provider's response to the HTTP request.</param>
    /// <param name="messageFormVariableName">The form input variable name to use for the HTML form to be output to represent the SAML request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(HttpResponseBase httpResponse, string messageFormVariableName, string targetUrl, string relayState)
    {
      SendHttpPost(httpResponse.OutputStream, messageFormVariableName, targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the destination URL and RelayState.
    /// </summary>
    /// <param name="output">An <see cref="Stream"/> to send the SAML response to.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(Stream output, string targetUrl, string relayState)
    {
      SendHttpPost(output, "SAMLResponse", targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the form variable name, destination URL, and RelayState.
    /// </summary>
    /// <param name="output">An <see cref="Stream"/> to send the SAML response to.</param>
    /// <param name="messageFormVariableName">The form input variable name to use for the HTML form to be output to represent the SAML request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    public void SendHttpPost(Stream output, string messageFormVariableName, string targetUrl, string relayState)
    {
      SendHttpPost(output, messageFormVariableName, targetUrl, relayState, null);
    }

    /// <summary>
    /// Sends this <see cref="Response"/> over HTTP POST with the form variable name, destination URL, and RelayState.
    /// </summary>
    /// <param name="output">An <see cref="Stream"/> to send the SAML response to.</param>
    /// <param name="messageFormVariableName">The form input variable name to use for the HTML form to be output to represent the SAML request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    /// <param name="xmlHeader">An XML header to add to the SAML response message.</param>
    public void SendHttpPost(Stream output, string messageFormVariableName, string targetUrl, string relayState, string xmlHeader)
    {
      // The XML is built at send time, so later changes to this object appear in later sends.
      var samlMessage = GetXml();
      Response.SendHttpPost(samlMessage, output, messageFormVariableName, targetUrl, relayState, xmlHeader);
    }

    /// <summary>
    /// Sends the specified SAML message over HTTP POST with the form variable name, destination URL, and RelayState.
    /// </summary>
    /// <param name="samlMessage">The SAML xml message to send.</param>
    /// <param name="output">An <see cref="Stream"/> to send the SAML response to.</param>
    /// <param name="messageFormVariableName">The form input variable name to use for the HTML form to be output to represent the SAML request.</param>
    /// <param name="targetUrl">A URL to perform HTTP POST binding to.</param>
    /// <param name="relayState">An opaque value that will need to be included with the message.</param>
    /// <param name="xmlHeader">An XML header to add to the SAML response message.</param>
    public static void SendHttpPost(XmlElement samlMessage, Stream output, string messageFormVariableName, string targetUrl, string relayState, string xmlHeader)
    {
      var writer = new BindingDocument();
      writer.ActionUrl = targetUrl;

      // A null header joins as empty. The header and XML are encoded as UTF-8 and then Base64 for
      // the hidden form field.
      writer.AddHiddenControl(messageFormVariableName, Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlHeader + samlMessage.OuterXml)));

      // An empty relay state is still posted as a field, and only null omits it.
      if (relayState != null)
        writer.AddHiddenControl("RelayState", relayState);

      // The HTML form is written straight to the stream, which is not closed here.
      writer.Write(output);
    }

    #endregion send over HTTP POST
  }
}
