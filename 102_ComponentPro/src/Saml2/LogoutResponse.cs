using System;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;
using System.Web;
using System.Web.UI;
 
namespace ComponentPro.Saml2
{	
	/// <summary>
	/// Represents the &lt;samlp:LogoutResponse&gt; element which is an extension of <see cref="StatusResponseType"/>.
	/// </summary>
	public class LogoutResponse : StatusResponseType
	{
		/// <summary>
		/// Set only by the CreateFromHttp* factory methods; otherwise it stays null.
		/// </summary>
		private string _relayState;

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public LogoutResponse()
		{
		}

		/// <summary>
		/// Creates a new instance with the specified base64 string.
		/// The passed string must be base64 decodable. For example,
		/// the immediate output of <see cref="GetBase64String()"/> whose
		/// URL-encoding is perserved, or the base64 string derived from
		/// GetXml().OuterXml.
		/// </summary>
		/// <param name="base64String">
		/// The base64 string. 
		/// </param>
		/// <remarks>
		/// The passed string should not be URL-decoded, HTML-decoded, or otherwise altered.
		/// </remarks>
		public LogoutResponse( string base64String )
			: this( SamlUtil.FromBase64String( base64String ) )
		{
		}

		/// <summary>
		/// Constructs a new LogoutResponse with the given xmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> used to instantiate a new LogoutResponse instance.
		/// </param>
		public LogoutResponse( XmlElement xmlElement )
			: base( xmlElement )
		{
			// The base constructor reads the status response fields before the element name is
			// checked.
			if ( !LogoutResponse.IsValid( xmlElement ) )
			{
				throw new SamlException( SamlExceptionStatus.XmlIsNotALogoutResponse );
			}
		}

		/// <summary>
		/// Gets the RelayState that was received via HTTP-Post or HTTP-Redirect.
		/// </summary>
		public string RelayState
		{
			get { return this._relayState; }
		}


		#region SignableSamlObject methods

		/// <summary>
		/// Creates an <see cref="PrefixSignedXml"/> instance used to sign this <see cref="LogoutResponse"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="PrefixSignedXml"/> instance created.
		/// </returns>
		protected override PrefixSignedXml CreateSignedXml()
		{
			// When no owner document exists yet, the XML is built once and its document is kept
			// for signing.
			if ( base.OwnerDocument == null )
			{
				XmlElement xmlElement = GetXml();
				base.OwnerDocument = xmlElement.OwnerDocument;
			}

			// Reuses the LogoutRequest signed-XML helper for responses too.
			return new LogoutRequestPrefixSignedXml( base.OwnerDocument );
		}

		#endregion

		/// <summary>
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="LogoutResponse"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="LogoutResponse"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid( XmlElement xmlElement )
		{
			// Only the local name and namespace decide; the prefix is not checked.
			return
				xmlElement.LocalName.Equals( "LogoutResponse" ) &&
				xmlElement.NamespaceURI.Equals( SamlConstants.NamespaceUriProtocol );
		}

		/// <summary>
		/// Creates a new <see cref="XmlElement"/> representaion of this <see cref="LogoutResponse"/>.
		/// </summary>
		/// <param name="xmlDocument">
		/// The <see cref="XmlDocument"/> from which to create the element.
		/// </param>
		/// <returns>
		/// The <see cref="XmlElement"/> representaion of this <see cref="LogoutResponse"/>.
		/// </returns>
		public override XmlElement GetXml( XmlDocument xmlDocument )
		{
			// The element uses the protocol prefix; everything else in it comes from the base
			// type's UpdateXml.
			XmlElement xmlElement = xmlDocument.CreateElement( SamlConstants.PrefixSamlProtocol, "LogoutResponse", SamlConstants.NamespaceUriProtocol );

			base.UpdateXml( xmlElement );

			return xmlElement;
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <remarks>
		/// SignatureAlgorithm would be null when this method is called. If you want to sign the LogoutResponse with a certificate,
		/// you should use the other overload that takes the signatureAlgorithm parameter.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key )
		{
			// Passes a null signature algorithm.
			Redirect( httpResponse, logoutUrl, relayState, key, null );
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to logoutUrl with the encoded LogoutResponse appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm )
		{
			// Responses go out under the "SAMLResponse" query parameter, not "SAMLRequest".
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString( "SAMLResponse", GetXml(), relayState, key, signatureAlgorithm );
			SamlUtil.RedirectUser( httpResponse, logoutUrl, queryParameters );
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <param name="endResponse">
		/// true to call HttpResponse.End and make ASP.NET raise EndRequest event and skip all the
		///  events in between; otherwise, false.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to logoutUrl with the encoded LogoutResponse appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse )
		{
			// endResponse is passed through to decide whether the response is ended after the
			// redirect.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString("SAMLResponse", GetXml(), relayState, key, signatureAlgorithm);
			SamlUtil.RedirectUser( httpResponse, logoutUrl, queryParameters, endResponse );
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <remarks>
		/// SignatureAlgorithm would be null when this method is called. If you want to sign the LogoutResponse with a certificate,
		/// you should use the other overload that takes the signatureAlgorithm parameter.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key )
		{
			// Passes a null signature algorithm.
			Redirect( httpResponse, logoutUrl, relayState, key, null );
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to logoutUrl with the encoded LogoutResponse appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm )
		{
			// Builds the query under "SAMLResponse" and redirects the client to it.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString( "SAMLResponse", GetXml(), relayState, key, signatureAlgorithm );
			SamlUtil.RedirectUser( httpResponse, logoutUrl, queryParameters );
		}

		/// <summary>
		/// Redirects this <see cref="LogoutResponse"/> to the provided URL with 
		/// an optional relayState and a X509Certificate specified (both can be null).
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the logoutResponse.
		/// </param>
		/// <param name="logoutUrl">
		/// The identity provider's logout_response endpoint.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The X.509 certificate used to sign this LogoutResponse. If you
		/// don't want it to be signed, pass null.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <param name="endResponse">
		/// true to call HttpResponse.End and make ASP.NET raise EndRequest event and skip all the
		///  events in between; otherwise, false.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to logoutUrl with the encoded LogoutResponse appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string logoutUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse )
		{
			// Like the overload above, with endResponse passed through.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString("SAMLResponse", GetXml(), relayState, key, signatureAlgorithm);
			SamlUtil.RedirectUser( httpResponse, logoutUrl, queryParameters, endResponse );
		}

		/// <summary>
		/// Sends the LogoutResponse using HTTP-Post protocol.
		/// </summary>
		/// <param name="response">
		/// The HttpResponse instance to use to send provided LogoutResponse to the provided URL.
		/// </param>
		/// <param name="destinationUrl">
		/// The URL of the target location to POST the LogoutResponse to.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in URL sent to specified URL.
		/// </param>
		public void SendHttpPost( System.Web.HttpResponseBase response, string destinationUrl, string relayState )
		{
			// No key is taken; the XML is posted as it is.
			PostUtil.SendRequest( response, destinationUrl, GetXml(), relayState );
		}

		/// <summary>
		/// Sends the LogoutResponse using HTTP-Post protocol.
		/// </summary>
		/// <param name="response">
		/// The HttpResponse instance to use to send provided LogoutResponse to the provided URL.
		/// </param>
		/// <param name="destinationUrl">
		/// The URL of the target location to POST the LogoutResponse to.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in URL sent to specified URL.
		/// </param>
		public void SendHttpPost( HttpResponse response, string destinationUrl, string relayState )
		{
			// No key is taken; the XML is posted as it is.
			PostUtil.SendRequest( response, destinationUrl, GetXml(), relayState );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutResponse CreateFromHttpRequest( HttpRequest request, AsymmetricAlgorithm key )
		{
			// "SAMLResponse" is the default name used to look up the message.
			return CreateFromHttpRequest( request, "SAMLResponse", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name used to find the protocol message from QueryString or form variables.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutResponse CreateFromHttpRequest( HttpRequest request, string messageQueryName, AsymmetricAlgorithm key )
		{
			// A non-empty query value selects the Redirect binding; otherwise the form is read as
			// a POST, and the key is not used on that path.
			if ( !String.IsNullOrEmpty( request.QueryString[messageQueryName] ) )
				return CreateFromHttpRedirect( request, messageQueryName, key );
			else
				return CreateFromHttpPost( request, messageQueryName );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutResponse CreateFromHttpRequestBase( HttpRequestBase request, AsymmetricAlgorithm key )
		{
			// Default name is "SAMLResponse".
			return CreateFromHttpRequestBase( request, "SAMLResponse", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name used to find the protocol message from QueryString or form variables.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutResponse CreateFromHttpRequestBase( HttpRequestBase request, string messageQueryName, AsymmetricAlgorithm key )
		{
			// Same binding choice: a non-empty query value means Redirect, otherwise POST.
			if ( !String.IsNullOrEmpty( request.QueryString[messageQueryName] ) )
				return CreateFromHttpRedirect( request, messageQueryName, key );
			else
				return CreateFromHttpPost( request, messageQueryName );
		}
		
		/// <summary>
		/// Returns a new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageFormVariableName">
		/// The name of the variable in the Html form used to obtain the base64 encoded LogoutResponse.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// If the RelayState is not null, it will get the value from form variable "RelayState".
		/// </remarks>
		public static LogoutResponse CreateFromHttpPost( HttpRequestBase httpRequest, string messageFormVariableName )
		{
			string relayState;
			// Uses ReceiveResponse rather than ReceiveRequest, and also returns the RelayState.
			XmlElement xmlElement = PostUtil.ReceiveResponse( httpRequest, messageFormVariableName, out relayState );
			LogoutResponse result = new LogoutResponse( xmlElement );
			result._relayState = relayState;

			return result;
		}

		/// <summary>
		/// Returns a new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 value within the specified HttpRequest.
		/// </returns>
		/// <remarks>
		/// The instance will be initialized via a call to <seealso cref="CreateFromHttpPost(HttpRequestBase,string)"/> with default Form variable name of "SAMLResponse".
		/// </remarks>
		public static LogoutResponse CreateFromHttpPost( HttpRequestBase httpResponse )
		{
			// The parameter is named httpResponse but it holds the incoming request.
			return CreateFromHttpPost( httpResponse, "SAMLResponse" );
		}

		/// <summary>
		/// Returns a new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageFormVariableName">
		/// The name of the variable in the Html form used to obtain the base64 encoded LogoutResponse.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 value within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// If the RelayState is not null, it will get the value from form variable "RelayState".
		/// </remarks>
		public static LogoutResponse CreateFromHttpPost( HttpRequest httpRequest, string messageFormVariableName )
		{
			string relayState;
			// Decodes the form field and reads the RelayState.
			XmlElement xmlElement = PostUtil.ReceiveResponse( httpRequest, messageFormVariableName, out relayState );
			LogoutResponse result = new LogoutResponse( xmlElement );
			result._relayState = relayState;
      
			return result;
		}		
	
		/// <summary>
		/// Returns a new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// The instance will be initialized via a call to <seealso cref="CreateFromHttpPost(HttpRequest,string)"/> with default Form variable name of "SAMLResponse".
		/// </remarks>
		public static LogoutResponse CreateFromHttpPost( HttpRequest httpResponse )
		{
			// Defaults the form field name to "SAMLResponse".
			return CreateFromHttpPost( httpResponse, "SAMLResponse" );
		}
		
		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		public static LogoutResponse CreateFromHttpRedirect( HttpRequestBase httpRequest, AsymmetricAlgorithm key )
		{
			// RawUrl keeps the query encoded exactly as received.
			return LogoutResponse.CreateFromHttpRedirect( httpRequest.RawUrl, "SAMLResponse", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutResponse.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		public static LogoutResponse CreateFromHttpRedirect( HttpRequestBase httpRequest, string messageQueryName, AsymmetricAlgorithm key )
		{
			// RawUrl is passed so the parser sees the query as received.
			return CreateFromHttpRedirect( httpRequest.RawUrl, messageQueryName, key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// It is initialized via a call to <see cref="CreateFromHttpRedirect(HttpRequest,string,AsymmetricAlgorithm)"/>
		/// with messageQueryName being set to "SAMLResponse"
		/// </remarks>
		public static LogoutResponse CreateFromHttpRedirect( HttpRequest httpRequest, AsymmetricAlgorithm key )
		{
			// Uses RawUrl with "SAMLResponse".
			return LogoutResponse.CreateFromHttpRedirect( httpRequest.RawUrl, "SAMLResponse", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutResponse.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		public static LogoutResponse CreateFromHttpRedirect( HttpRequest httpRequest, string messageQueryName, AsymmetricAlgorithm key )
		{
			// RawUrl is passed unchanged.
			return LogoutResponse.CreateFromHttpRedirect( httpRequest.RawUrl, messageQueryName, key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified URI query string.
		/// </summary>
		/// <param name="redirectUrl">
		/// The full URL from which to obtain the query string.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified query string.
		/// </returns>
		/// <remarks>
		/// It is initialized via a call to <see cref="CreateFromHttpRedirect(string,string,AsymmetricAlgorithm)"/>
		/// with messageQueryName being set to "SAMLResponse"
		/// </remarks>
		public static LogoutResponse CreateFromHttpRedirect( String redirectUrl, AsymmetricAlgorithm key )
		{
			// Defaults the parameter name to "SAMLResponse".
			return CreateFromHttpRedirect( redirectUrl, "SAMLResponse", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified URI query string.
		/// </summary>
		/// <param name="redirectUrl">
		/// The full URL from which to obtain the query string.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutResponse.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified query string.
		/// </returns>
		public static LogoutResponse CreateFromHttpRedirect( String redirectUrl, string messageQueryName, AsymmetricAlgorithm key )
		{
			string signatureAlgorithm;
			// The signature algorithm from the query is thrown away here; call the out overload to
			// see it.
			return CreateFromHttpRedirect( redirectUrl, messageQueryName, key, out signatureAlgorithm );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified URI query string.
		/// </summary>
		/// <param name="redirectUrl">
		/// The full URL from which to obtain the query string.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutResponse.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <param name="signatureAlgorithm">The signatureAlgorithm being used.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified query string.
		/// </returns>
		public static LogoutResponse CreateFromHttpRedirect( String redirectUrl, string messageQueryName, AsymmetricAlgorithm key, out string signatureAlgorithm )
		{
			string relayState;
			string signature;
			// Unlike LogoutRequest, this overload passes the signature algorithm back to the
			// caller; the signature value itself is still dropped.
			XmlElement xmlElement = RedirectUtil.ParseQueryString( redirectUrl, messageQueryName, key, out relayState, out signatureAlgorithm, out signature );

			// Throws SamlException if the decoded element is not a LogoutResponse.
			LogoutResponse result = new LogoutResponse( xmlElement );
			result._relayState = relayState;
			return result;
		}
	}
}
