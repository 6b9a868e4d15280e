using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using ComponentPro.Saml;
using System.Web;
using System.Web.UI;

namespace ComponentPro.Saml2
{   
	/// <summary>
	/// Represents the LogoutRequest element which is an extension of RequestAbstractType.
	/// </summary>
	public class LogoutRequest : RequestAbstractType
	{
		private BaseId _baseId;
		private EncryptedId _encryptedId;
		private NameId _nameId;
		private IList<SessionIndex> _sessionIndexes = new List<SessionIndex>();
		private DateTime _notOnOrAfter;
		private string _relayState;
		private string _reason;

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public LogoutRequest()
		{
			// DateTime.MaxValue stands for "no NotOnOrAfter"; GetXml leaves the attribute out
			// while the value stays at this sentinel, so a real expiry must differ from it.
			_notOnOrAfter = DateTime.MaxValue;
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
		public LogoutRequest( String base64String )
			: this( SamlUtil.FromBase64String( base64String ) )
		{
		}
	  
		/// <summary>
		/// Constructs a new instance with the given XmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> from which this instance will be instantiated. Note that the element may not
		/// be attached to an <see cref="XmlDocument"/>.
		/// </param>
		public LogoutRequest( XmlElement xmlElement )
			: base( xmlElement )
		{
			// The base constructor has already read the common request fields before this name and
			// namespace check runs, so a wrong element is rejected only after that work.
			if ( !IsValid( xmlElement ) )
			{
				throw new SamlException( SamlExceptionStatus.XmlIsNotALogoutRequest );
			}

			this._reason          = XmlUtil.GetAttributeStringValue( xmlElement, "Reason" );
			// A missing NotOnOrAfter attribute falls back to the same MaxValue sentinel the
			// default constructor uses, so writing the object back out omits the attribute again.
			this._notOnOrAfter    = XmlUtil.GetAttributeDateTimeValue( xmlElement, "NotOnOrAfter", DateTime.MaxValue );

			// Only element children are inspected; text, comments and whitespace between them are
			// skipped.
			foreach( XmlNode xmlNode in xmlElement.ChildNodes )
			{
				if ( xmlNode is XmlElement )
				{
					XmlElement childElement = ( XmlElement ) xmlNode;
					// The tests run in a fixed order and the first match wins, so an element that
					// passes more than one IsValid check is stored under the earliest one only.
					if ( BaseId.IsValid( childElement ) )
					{
						// A second identifier element of the same kind replaces the earlier one;
						// only the last is kept.
						_baseId = new BaseId( childElement );
					}
					else if ( NameId.IsValid( childElement ) )
					{
						_nameId  = new NameId( childElement );
					}
					else if ( EncryptedId.IsValid( childElement ) )
					{
						_encryptedId  = new EncryptedId( childElement );
					}
					else if ( SessionIndex.IsValid( childElement ) )
					{
						// Session indexes are the only repeatable child, and they are kept in
						// document order.
						_sessionIndexes.Add( new SessionIndex( childElement ) );
					}
				}
			}
		}

		#region SignableSamlObject methods

		/// <summary>
		/// Creates an <see cref="PrefixSignedXml"/> instance used to sign this <see cref="LogoutRequest"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="PrefixSignedXml"/> instance created.
		/// </returns>
		protected override PrefixSignedXml CreateSignedXml()
		{
			// Signing needs the element to live in a document, so when none is attached yet the
			// XML is built once and its owner document is cached on the base object for later
			// calls.
			if ( base.OwnerDocument == null )
			{
				XmlElement xmlElement = GetXml();
				base.OwnerDocument    = xmlElement.OwnerDocument;
			}

			// The signed-XML helper is built on the whole owner document, not just this element.
			return new LogoutRequestPrefixSignedXml( base.OwnerDocument );
		}

		#endregion
     
		/// <summary>
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="LogoutRequest"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="LogoutRequest"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid( XmlElement xmlElement )
		{
			// The check is by local name and namespace only, so any prefix is accepted; Equals
			// here is ordinal and case-sensitive.
			return 
				xmlElement.LocalName.Equals( "LogoutRequest" ) && 
				xmlElement.NamespaceURI.Equals( SamlConstants.NamespaceUriProtocol );
		}

		/// <summary>
		/// Creates a new <see cref="System.Xml.XmlElement"/> representaion of this <see cref="LogoutRequest"/>.
		/// </summary>
		/// <param name="xmlDocument">
		/// The <see cref="XmlDocument"/> from which to create the element.
		/// </param>
		/// <returns>
		/// The <see cref="XmlElement"/> representaion of this <see cref="LogoutRequest"/>.
		/// </returns>
		public override XmlElement GetXml( XmlDocument xmlDocument )
		{
			// The element is created in the protocol namespace under the PrefixSaml prefix; the
			// namespace, not the prefix, is what IsValid checks when the message is read back.
			XmlElement xmlElement = xmlDocument.CreateElement( SamlConstants.PrefixSaml, "LogoutRequest", SamlConstants.NamespaceUriProtocol );
      
			// The base type writes its own attributes and children first, so the ones below come
			// after them in the output.
			base.UpdateXml( xmlElement );

			// An empty Reason string is treated like null and no attribute is written.
			if (!String.IsNullOrEmpty(this._reason))
				xmlElement.SetAttribute( "Reason", _reason );

			// The MaxValue sentinel means no expiry, so the attribute is written only for a real
			// value.
			if ( this._notOnOrAfter != DateTime.MaxValue )
				xmlElement.SetAttribute( "NotOnOrAfter", SamlUtil.ToDateTimeString( _notOnOrAfter ) );

			// Children are appended in a fixed order: BaseId, NameId, EncryptedId, then session
			// indexes. Receivers that validate against the schema may rely on that order.
			if ( this._baseId != null )
			{
				xmlElement.AppendChild( _baseId.GetXml( xmlDocument ) );
			}

			if ( this._nameId != null )
			{
				xmlElement.AppendChild( _nameId.GetXml( xmlDocument ) );
			}

			if ( this._encryptedId != null )
				xmlElement.AppendChild( _encryptedId.GetXml( xmlDocument ) );

			// SessionIndexes has a public setter, so the list can be null here; a null list simply
			// writes no session indexes.
			if ( this._sessionIndexes != null )
			{
				foreach ( SessionIndex sessionIndex in _sessionIndexes )
				{
					xmlElement.AppendChild( sessionIndex.GetXml( xmlDocument ) );
				}
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets and sets the child BaseId element.
		/// </summary>
		public BaseId BaseId
    	{
			get { return this._baseId; }
			set { this._baseId = value; }
		}

		/// <summary>
		/// Gets and sets the EncryptedId.
		/// </summary>
		public EncryptedId EncryptedId
		{
			get { return this._encryptedId; }
			set { this._encryptedId = value; }
		}

		/// <summary>
		/// Gets and sets the NameId.
		/// </summary>
		public NameId NameId
		{
			get { return this._nameId; }
			set { this._nameId = value; }
		}

		/// <summary>
		/// Gets and sets the NotOnOrAfter attribute
		/// </summary>
		public DateTime NotOnOrAfter
		{
			get { return this._notOnOrAfter; }
			set { this._notOnOrAfter = value; }
		}

		/// <summary>
		/// Gets and sets the reason attribute value.
		/// </summary>
		public string Reason
		{
			get { return this._reason; }
			set { this._reason = value; }
		}

		/// <summary>
		/// Gets and sets the SessionIndex collection.
		/// </summary>
		public IList<SessionIndex> SessionIndexes
		{
			get { return this._sessionIndexes; }
			set { this._sessionIndexes = value; }
		}

		/// <summary>
		/// Gets the RelayState that was received via HTTP-Post or HTTP-Redirect.
		/// </summary>
		public string RelayState
		{
			// Read-only; it is set only by the CreateFromHttp* factory methods and stays null for
			// objects built any other way.
			get { return this._relayState; }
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
		public static LogoutRequest CreateFromHttpRequest( HttpRequest request, AsymmetricAlgorithm key )
		{
			return CreateFromHttpRequest( request, "SAMLRequest", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name used to find in QueryString or form variables the protocol message.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutRequest CreateFromHttpRequest( HttpRequest request, string messageQueryName, AsymmetricAlgorithm key )
		{
			// A non-empty query parameter with the message name selects the Redirect binding;
			// anything else, including an empty value, falls back to reading the form as a POST.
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
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </returns>
		public static LogoutRequest CreateFromHttpRequestBase( HttpRequestBase request, AsymmetricAlgorithm key )
		{
			return CreateFromHttpRequestBase( request, "SAMLRequest", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HTTP request.
		/// </summary>
		/// <param name="request">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name used to find in QueryString or form variables the protocol message.
		/// </param>
		/// <param name="key">The certificate required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HTTP request.
		/// </returns>
		/// <remarks>
		/// If request is a HTTP-Post, it will end up calling CreateFromHttpPost to parse request;
		/// it will call CreateFromHttpRedirect to parse request if it is a HTTP-Redirect.
		/// </remarks>
		public static LogoutRequest CreateFromHttpRequestBase( HttpRequestBase request, string messageQueryName, AsymmetricAlgorithm key )
		{
			// Same binding choice as the HttpRequest overload: a non-empty query value means
			// Redirect, otherwise POST.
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
		/// The name of the variable in the HTML form used to obtain the base64 encoded LogoutRequest.
		/// </param>
		/// <returns>
		/// The new instance initialized with the base64 string value within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// If the RelayState is not null, it will get the value from form variable "RelayState".
		/// </remarks>
		public static LogoutRequest CreateFromHttpPost( HttpRequestBase httpRequest, string messageFormVariableName )
		{
			string relayState;
			// The POST binding gets no key, so nothing in this path is handed a key to check a
			// signature with.
			XmlElement xmlElement = PostUtil.ReceiveRequest( httpRequest, messageFormVariableName, out relayState );
			LogoutRequest result = new LogoutRequest( xmlElement );
			// RelayState is stored as PostUtil returned it.
			result._relayState = relayState;
      
			return result;
		}

		/// <summary>
		/// Returns a new instance initialized with the Base64 value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 value within the specified HttpRequest.
		/// </returns>
		/// <remarks>
		/// The instance will be initialized via a call to <seealso cref="CreateFromHttpPost(HttpRequestBase,string)"/> with default Form variable name of "SAMLRequest".
		/// </remarks>
		public static LogoutRequest CreateFromHttpPost( HttpRequestBase httpRequest )
		{
			// "SAMLRequest" is the default form field name for a request message.
			return CreateFromHttpPost( httpRequest, "SAMLRequest" );
		}

		/// <summary>
		/// Returns a new instance initialized with the Base64 string value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageFormVariableName">
		/// The name of the variable in the HTML form used to obtain the base64 encoded LogoutRequest.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 string value within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// If the RelayState is not null, it will get the value from form variable "RelayState".
		/// </remarks>
		public static LogoutRequest CreateFromHttpPost( HttpRequest httpRequest, string messageFormVariableName )
		{
			string relayState;
			// PostUtil decodes the form value and returns the element along with the RelayState
			// form field.
			XmlElement xmlElement = PostUtil.ReceiveRequest( httpRequest, messageFormVariableName, out relayState );
			LogoutRequest result  = new LogoutRequest( xmlElement );
			result._relayState    = relayState;

			return result;
		}	

		/// <summary>
		/// Returns a new instance initialized with the Base64 string value contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <returns>
		/// The new instance initialized with the Base64 string value within the specified HttpRequest instance.
		/// </returns>
		/// <remarks>
		/// The instance will be initialized via a call to <seealso cref="CreateFromHttpPost(HttpRequest,string)"/> with default Form variable name of "SAMLRequest".
		/// </remarks>
		public static LogoutRequest CreateFromHttpPost( HttpRequest httpRequest )
		{
			// Defaults the form field name to "SAMLRequest".
			return CreateFromHttpPost( httpRequest, "SAMLRequest" );
		}	

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified URI query string.
		/// </summary>
		/// <param name="redirectUrl">
		/// The full URL from which to obtain the query string.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutRequest.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified query string.
		/// </returns>
		public static LogoutRequest CreateFromHttpRedirect( String redirectUrl, string messageQueryName, AsymmetricAlgorithm key )
		{
			string relayState;
			string signatureAlgorithm;
			string signature;
			// The signature algorithm and signature values read from the query are not kept; only
			// the element and RelayState reach the new instance.
			XmlElement xmlElement = RedirectUtil.ParseQueryString( redirectUrl, messageQueryName, key, out relayState, out signatureAlgorithm, out signature );
			
			// The parsed element must still pass the LogoutRequest check in the constructor, or
			// SamlException is thrown.
			LogoutRequest result = new LogoutRequest( xmlElement );
			result._relayState = relayState;
			return result;
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequestBase instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequestBase instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutRequest.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		public static LogoutRequest CreateFromHttpRedirect( HttpRequestBase httpRequest, string messageQueryName, AsymmetricAlgorithm key )
		{
			// RawUrl keeps the query string exactly as received, which signature checking over the
			// encoded query needs.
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
		/// It is initialized via a call to <see cref="CreateFromHttpRedirect(HttpRequestBase,string,AsymmetricAlgorithm)"/>
		/// with messageQueryName being set to "SAMLRequest".
		/// </remarks>
		public static LogoutRequest CreateFromHttpRedirect( HttpRequestBase httpRequest, AsymmetricAlgorithm key )
		{
			// Uses RawUrl with the default "SAMLRequest" parameter name.
			return CreateFromHttpRedirect( httpRequest.RawUrl, "SAMLRequest", key );
		}

		/// <summary>
		/// Returns a new instance initialized with the values contained within the specified HttpRequest instance.
		/// </summary>
		/// <param name="httpRequest">
		/// The HttpRequest instance to use to initialize the new instance.
		/// </param>
		/// <param name="messageQueryName">
		/// The name of the query parameter used to obtain the deflated, base64-encoded LogoutRequest.
		/// </param>
		/// <param name="key">The key required to verify signature.</param>
		/// <returns>
		/// The new instance initialized with the values contained within the specified HttpRequest instance.
		/// </returns>
		public static LogoutRequest CreateFromHttpRedirect( HttpRequest httpRequest, string messageQueryName, AsymmetricAlgorithm key )
		{
			// RawUrl is passed so the query string reaches the parser without being decoded first.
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
		/// with messageQueryName being set to "SAMLRequest".
		/// </remarks>
		public static LogoutRequest CreateFromHttpRedirect( HttpRequest httpRequest, AsymmetricAlgorithm key )
		{
			// Uses RawUrl with the default "SAMLRequest" parameter name.
			return CreateFromHttpRedirect( httpRequest.RawUrl, "SAMLRequest", key );
		}

		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <remarks>
		/// SignatureAlgorithm would be null when this method is called. If you want to sign the LogoutRequest with a certificate,
		/// you should use the other overload that takes the signatureAlgorithm parameter.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key )
		{
			// Passes a null signature algorithm; whether a key can still produce a signature
			// without one is left to RedirectUtil.
			this.Redirect( httpResponse, baseUrl, relayState, key, null );
		}

		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to baseUrl with the encoded LogoutRequest appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm )
		{
			// GetXml() builds a fresh XML element on each call, so changes made to the object
			// before this point are included.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString( "SAMLRequest", GetXml(), relayState, key, signatureAlgorithm );
			SamlUtil.RedirectUser( httpResponse, baseUrl, queryParameters );
		}

		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <param name="endResponse">
		/// true to call HttpResponse.End and make ASP.NET raise EndRequest event and skip all the
		///  events in between; otherwise, false.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to baseUrl with the encoded LogoutRequest appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse )
		{
			// endResponse is passed through to decide whether the ASP.NET response is ended after
			// the redirect.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString("SAMLRequest", GetXml(), relayState, key, signatureAlgorithm);
			SamlUtil.RedirectUser( httpResponse, baseUrl, queryParameters, endResponse );
		}
    
		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <remarks>
		/// SignatureAlgorithm would be null when this method is called. If you want to sign the LogoutRequest with a certificate,
		/// you should use the other overload that takes the signatureAlgorithm parameter.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key = null )
		{
			// key defaults to null, so calling without it sends the request unsigned.
			this.Redirect( httpResponse, baseUrl, relayState, key, null );
		}

		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to baseUrl with the encoded LogoutRequest appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm )
		{
			// Builds the query with "SAMLRequest" as the parameter name and redirects the client
			// to it.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString( "SAMLRequest", GetXml(), relayState, key, signatureAlgorithm );
			SamlUtil.RedirectUser( httpResponse, baseUrl, queryParameters );
		}

		/// <summary>
		/// Encodes the LogoutRequest, signs the encoded LogoutRequest if key is not null, and appends it and the URL-encoded
		/// RelayState to the URL contained within the destination property value and redirects the client to that URL.
		/// </summary>
		/// <param name="httpResponse">
		/// The HttpResponse instance to use to redirect the client to the destination site.
		/// </param>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <param name="endResponse">
		/// true to call HttpResponse.End and make ASP.NET raise EndRequest event and skip all the
		///  events in between; otherwise, false.
		/// </param>
		/// <remarks>
		/// The client will ultimately be redirected to baseUrl with the encoded LogoutRequest appended to the query string.
		/// </remarks>
		public void Redirect( HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse )
		{
			// Like the overload above, with endResponse deciding whether the response is ended.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString("SAMLRequest", GetXml(), relayState, key, signatureAlgorithm);
			SamlUtil.RedirectUser( httpResponse, baseUrl, queryParameters, endResponse );
		}

		/// <summary>
		/// Returns the URL ready to redirect to that contains the encoded LogoutRequest as well as URL-encoded RelayState.
		/// </summary>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <param name="signatureAlgorithm">
		/// The signature algorithm identifier to use in the signing.
		/// </param>
		/// <returns>
		/// The URL ready to redirect to that contains the encoded LogoutRequest as well as URL-encoded RelayState.
		/// </returns>
		public string GetRedirectUrl( string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm )
		{
			// Builds the same query as Redirect but returns the URL instead of redirecting, so the
			// caller decides how to send it.
			NameValueCollection queryParameters = RedirectUtil.CreateQueryString("SAMLRequest", GetXml(), relayState, key, signatureAlgorithm);
			return SamlUtil.GetUrl( baseUrl, queryParameters );
		}

		/// <summary>
		/// Returns the URL ready to redirect to that contains the encoded LogoutRequest as well as URL-encoded RelayState.
		/// </summary>
		/// <param name="baseUrl">
		/// The identity provider's login URL.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		/// <param name="key">
		/// The key used to sign the LogoutRequest. Null if you don't want to sign it.
		/// </param>
		/// <returns>
		/// The URL ready to redirect to that contains the encoded LogoutRequest as well as URL-encoded RelayState.
		/// </returns>
		/// <remarks>
		/// SignatureAlgorithm would be null when this method is called. If you want to sign the LogoutRequest with a certificate,
		/// you should use the other overload that takes the signatureAlgorithm parameter.
		/// </remarks>
		public string GetRedirectUrl( string baseUrl, string relayState, AsymmetricAlgorithm key )
		{
			// A null signature algorithm is passed here.
			return GetRedirectUrl( baseUrl, relayState, key, null );
		}

		/// <summary>
		/// Sends a LogoutRequest using HTTP-POST protocol.
		/// </summary>
		/// <param name="response">
		/// The HttpResponse instance to use to send provided LogoutRequest to the provided url.
		/// </param>
		/// <param name="destinationURL">
		/// The Url of the target location to POST the LogoutRequest to.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		public void SendHttpPost( HttpResponseBase response, string destinationURL, string relayState )
		{
			// The HTTP-POST binding takes no key; any signature has to be in the XML already
			// before this call.
			PostUtil.SendRequest( response, destinationURL, GetXml(), relayState );
		}
    
		/// <summary>
		/// Sends a LogoutRequest using HTTP-POST protocol.
		/// </summary>
		/// <param name="response">
		/// The HttpResponse instance to use to send provided LogoutRequest to the provided url.
		/// </param>
		/// <param name="destinationURL">
		/// The Url of the target location to POST the LogoutRequest to.
		/// </param>
		/// <param name="relayState">
		/// The URL-encoded state to include in redirect URL sent to specified URL.
		/// </param>
		public void SendHttpPost( HttpResponse response, string destinationURL, string relayState )
		{
			// Same as the HttpResponseBase overload: no key is taken, so no signing happens here.
			PostUtil.SendRequest( response, destinationURL, GetXml(), relayState );
		}		
	}
}
