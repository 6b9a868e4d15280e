using System;
using System.IO;
using System.Web;
using ComponentPro.Saml;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2.Binding
{
	/// <summary>
	/// Provides the functionality for the SAML 2.0 HTTP Artifact binding artifact format for Type 0x0004.
	/// </summary>
	public class Saml2ArtifactType0004 : Saml2Artifact
	{
		/// <summary>
		/// Type code 0x0004 sits in the first two bytes of every artifact this class builds or
		/// reads.
		/// </summary>
		private static readonly byte[] artifactType = new byte[] { 0x00, 0x04 };

		private byte[] sourceId;
		private byte[] messageHandle;

		private string relayState;

		/// <summary>
		/// Initializes a new instance of the <see cref="Saml2ArtifactType0004"/> class.
		/// </summary>
		public Saml2ArtifactType0004() : base(artifactType, new byte[2])
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Saml2ArtifactType0004"/> class.
		/// </summary>
		/// <param name="sourceId">Source ID</param>
		/// <param name="messageHandle">Message handle</param>
		public Saml2ArtifactType0004(byte[] sourceId, byte[] messageHandle)
			: base(artifactType, new byte[2])
		{
			this.sourceId = sourceId;
			this.messageHandle = messageHandle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Saml2ArtifactType0004"/> class.
		/// </summary>
		/// <param name="endpointIndex">Endpoint Index</param>
		/// <param name="sourceId">Source ID</param>
		/// <param name="messageHandle">Message handle</param>
		public Saml2ArtifactType0004(byte[] endpointIndex, byte[] sourceId, byte[] messageHandle)
			: base(artifactType, endpointIndex)
		{
			this.sourceId = sourceId;
			this.messageHandle = messageHandle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Saml2ArtifactType0004"/> class.
		/// </summary>
		/// <param name="artifact">Base64-encoded string of artifact</param>
		public Saml2ArtifactType0004(string artifact): base(artifactType, new byte[2])
		{
			// The raw input is logged before decoding, so malformed values still show up in the
			// trace.
			SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact from String: {0}", artifact);
			try
			{
				byte[] artifactArray = Convert.FromBase64String(artifact);

				// Layout is 2 type + 2 endpoint index + 20 source ID + 20 message handle = 44
				// bytes. Longer input passes this check, and bytes past offset 44 are ignored.
				if (artifactArray.Length < 44)
				{
					throw new SamlException(SamlExceptionStatus.Type4ArtifactIsTooShort);
				}

				// Only the type code is checked here. The other 42 bytes are taken as they are.
				for (int i = 0; i < artifactType.Length; ++i)
				{
					if (artifactArray[i] != artifactType[i])
					{
						throw new SamlException(SamlExceptionStatus.ArtifactTypeCodeIsInvalid);
					}
				}

				this.TypeCode = new byte[2];
				EndpointIndex = new byte[2];
				Array.Copy(artifactArray, 0, this.TypeCode, 0, 2);
				Array.Copy(artifactArray, 2, EndpointIndex, 0, 2);

				// The source ID is bytes 4 to 23 and the message handle is bytes 24 to 43.
				this.sourceId = new byte[20];
				Array.Copy(artifactArray, 4, this.sourceId, 0, 20);

				this.messageHandle = new byte[20];
				Array.Copy(artifactArray, 24, this.messageHandle, 0, 20);
			}
			catch (SamlException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new SamlException(e, SamlExceptionStatus.Type4ArtifactIsInvalid);
			}
		}

		/// <summary>
		/// Create an instance of <see cref="Saml2ArtifactType0004"/> from a raw byte array.
		/// </summary>
		/// <param name="artifact">The byte array</param>
		/// <returns>A strongly typed <see cref="Saml2ArtifactType0004"/> object</returns>
		public static Saml2ArtifactType0004 Parse(byte[] artifact)
		{
			// Unlike the string constructor, this requires exactly 44 bytes, with no trailing
			// data.
			if (artifact.Length != 44)
			{
				throw new ArgumentException("Artifact length must be 44 bytes it was " + artifact.Length + "bytes");
			}

			byte[] typeCode;
			typeCode = new byte[] { artifact[0], artifact[1] };
					
			if (!Utility.AreEqual(typeCode, artifactType))
			{
				throw new ArgumentException("Illegal artifact type code");
			}
						
			byte[] endpointIndex;
			endpointIndex = new byte[] { artifact[2], artifact[3] };
			
			byte[] sourceId = new byte[20];
			Array.Copy(artifact, 4, sourceId, 0, 20);
            
			byte[] assertionHandle = new byte[20];
			Array.Copy(artifact, 24, assertionHandle, 0, 20);

			return new Saml2ArtifactType0004(endpointIndex, sourceId, assertionHandle);
		}

		/// <summary>
		/// Gets the remaining artifact: the endpoint index, the source ID and the message handle.
		/// </summary>
		public override byte[] RemainingArtifact
		{
			get
			{
				// This is the 44-byte artifact without its 2-byte type code. The endpoint index
				// goes at offset 0, the source ID at 2 and the message handle at 22.
				byte[] remaining = new byte[42];
				// EndpointIndex needs at least 2 bytes, and SourceId and MessageHandle need at
				// least 20 each. Shorter or null arrays make Array.Copy throw.
				Array.Copy(EndpointIndex, 0, remaining, 0, 2);
				Array.Copy(SourceId, 0, remaining, 2, 20);
				Array.Copy(MessageHandle, 0, remaining, 22, 20);
				return remaining;
			}
		}

		/// <summary>
		/// Gets or sets the Source ID.
		/// </summary>
		public byte[] SourceId
		{
			get
			{
				return sourceId;
			}

			set
			{
				sourceId = value;
			}
		}

		/// <summary>
		/// Gets or sets the message handle.
		/// </summary>
		public byte[] MessageHandle
		{
			get
			{
				return messageHandle;
			}

			set
			{
				messageHandle = value;
			}
		}


		/// <summary>
		/// Sends a request to the specified URL using the HTTP POST method. The request will be submitted with the artifact.
		/// </summary>
		/// <param name="httpResponse">Http response</param>
		/// <param name="assertionConsumerServiceUrl">URL to send the request to</param>
		/// <param name="relayState">Relay state</param>
		/// <remarks>This method is used from an HTTP handler that processes SAML requests in an IdentityProvider</remarks>
		public void SendHttpPost(HttpResponseBase httpResponse, string assertionConsumerServiceUrl, string relayState)
		{
			SendHttpPost(httpResponse.OutputStream, assertionConsumerServiceUrl, relayState);
		}

		/// <summary>
		/// Sends a request to the specified URL using the HTTP POST method. The request will be submitted with the artifact.
		/// </summary>
		/// <param name="httpResponse">Http response</param>
		/// <param name="assertionConsumerServiceUrl">URL to send the request to</param>
		/// <param name="relayState">Relay state</param>
		/// <remarks>This method is used from an HTTP handler that processes SAML requests in an IdentityProvider</remarks>
		public void SendHttpPost(HttpResponse httpResponse, string assertionConsumerServiceUrl, string relayState)
		{
			SendHttpPost(httpResponse.OutputStream, assertionConsumerServiceUrl, relayState);
		}
		
		/// <summary>
		/// Sends a request to the specified URL using the HTTP POST method. The request will be submitted with the artifact.
		/// </summary>
		/// <param name="outputStream">Output stream of http response</param>
		/// <param name="assertionConsumerServiceUrl">URL to send the request to</param>
		/// <param name="relayState">Relay state</param>
		/// <remarks>This method is used from an HTTP handler that processes SAML requests in an IdentityProvider</remarks>
		public void SendHttpPost(Stream outputStream, string assertionConsumerServiceUrl, string relayState)
		{
			var httpPost = new BindingDocument();
			httpPost.ActionUrl = assertionConsumerServiceUrl;
			// SAMLart carries the string form from ToString. RelayState is added only when it is
			// non-null, so an empty string is still sent.
			httpPost.AddHiddenControl("SAMLart", ToString());
			if (relayState != null)
			{
				httpPost.AddHiddenControl("RelayState", relayState);
			}
			httpPost.Write(outputStream);
		}

		/// <summary>
		/// Redirects the HTTP request to the specified url and passes a request to it in the redirect URL.
		/// </summary>
		/// <param name="httpResponse">Http response</param>
		/// <param name="assertionConsumerServiceUrl">URL to send the request to</param>
		/// <param name="relayState">Relay state</param>
		/// <remarks>This method is used from an HTTP handler that processes SAML requests in an IdentityProvider</remarks>
		public void Redirect(HttpResponseBase httpResponse, string assertionConsumerServiceUrl, string relayState)
		{
			// The level check avoids building the artifact string when verbose tracing is off.
			if (SamlTrace.LogLevel >= LogLevel.Verbose)
			{
				SamlTrace.Log(LogLevel.Verbose, "Saml Artifact Type0004 Redirect");
				SamlTrace.Log(LogLevel.Verbose, "RedirectUrl: {0}, artifact: {1}, relayState: {2}", assertionConsumerServiceUrl, ToString(), relayState);
			}

			var parameters = new System.Collections.Specialized.NameValueCollection
			{
				{ "SAMLart", ToString() }
			};

			if (relayState != null)
			{
				parameters.Add("RelayState", relayState);
			}

			// Parameter order is SAMLart first, then RelayState.
			SamlUtil.Redirect(httpResponse, assertionConsumerServiceUrl, parameters);
		}


		/// <summary>
		/// Redirects the HTTP request to the specified url and passes a request to it in the redirect URL.
		/// </summary>
		/// <param name="httpResponse">Http response</param>
		/// <param name="assertionConsumerServiceUrl">URL to send the request to</param>
		/// <param name="relayState">Relay state</param>
		/// <remarks>This method is used from an HTTP handler that processes SAML requests in an IdentityProvider</remarks>
		public void Redirect(HttpResponse httpResponse, string assertionConsumerServiceUrl, string relayState)
		{
			if (SamlTrace.LogLevel >= LogLevel.Verbose)
			{
				SamlTrace.Log(LogLevel.Verbose, "Saml Artifact Type0004 Redirect");
				SamlTrace.Log(LogLevel.Verbose, "RedirectUrl: {0}, artifact: {1}, relayState: {2}", assertionConsumerServiceUrl, ToString(), relayState);
			}

			var parameters = new System.Collections.Specialized.NameValueCollection
			{
				{ "SAMLart", ToString() }
			};

			if (relayState != null)
			{
				parameters.Add("RelayState", relayState);
			}

			SamlUtil.Redirect(httpResponse, assertionConsumerServiceUrl, parameters);
		}

		/// <summary>
		/// Gets the relay state
		/// </summary>
		public string RelayState
		{
			get
			{
				return this.relayState;
			}
		}

		/// <summary>
		/// Creates an artifact from the http request query string
		/// </summary>
		/// <param name="httpRequest">The http request</param>
		/// <returns>A new instance of <see cref="Saml2ArtifactType0004"/></returns>
		public static Saml2ArtifactType0004 CreateFromHttpArtifactQueryString(HttpRequestBase httpRequest)
		{
			// Every failure, including a missing SAMLart, is wrapped as FailedToReceiveArtifact,
			// with the specific cause kept as the inner exception.
			try
			{
				String artifactFromQuery = SamlUtil.GetQueryStringParameter(httpRequest, "SAMLart");
				if (String.IsNullOrEmpty(artifactFromQuery))
				{
					throw new SamlException(SamlExceptionStatus.QueryStringIsMissingSamlArt);
				}

				var artifact = new Saml2ArtifactType0004(artifactFromQuery);

				// RelayState may be absent, and then the property stays null.
				artifact.relayState = SamlUtil.GetQueryStringParameter(httpRequest, "RelayState");

				if (SamlTrace.LogLevel >= LogLevel.Verbose)
				{
					SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact Query String. Artifact: {0}, relayState: {1}", artifact.ToString(), artifact.relayState);
				}

				return artifact;
			}
			catch (Exception e)
			{
				throw new SamlException(e, SamlExceptionStatus.FailedToReceiveArtifact);
			}
		}

		/// <summary>
		/// Creates an artifact from the http request post form
		/// </summary>
		/// <param name="httpRequest">The http request</param>
		/// <returns>A new instance of <see cref="Saml2ArtifactType0004"/></returns>
		public static Saml2ArtifactType0004 CreateFromHttpArtifactHttpForm(HttpRequestBase httpRequest)
		{
			// Unlike the query-string variant, errors here are not wrapped, so the caller sees the
			// specific SamlException status.
			SamlTrace.Log(LogLevel.Verbose, "Creating from http artifact POST form");

			String artifactFromForm = SamlUtil.GetFormParameter(httpRequest, "SAMLart");
			if (String.IsNullOrEmpty(artifactFromForm))
			{
				throw new SamlException(SamlExceptionStatus.SamlArtHiddenFieldIsMissing);
			}

			var artifact = new Saml2ArtifactType0004(artifactFromForm);

			artifact.relayState = SamlUtil.GetFormParameter(httpRequest, "RelayState");

			if (SamlTrace.LogLevel >= LogLevel.Verbose)
			{
				SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact Query String. Artifact: {0}, relayState: {1}", artifact.ToString(), artifact.relayState);
			}


			return artifact;
		}

		/// <summary>
		/// Creates an artifact from the http request query string
		/// </summary>
		/// <param name="httpRequest">The http request</param>
		/// <returns>A new instance of <see cref="Saml2ArtifactType0004"/></returns>
		public static Saml2ArtifactType0004 CreateFromHttpArtifactQueryString(HttpRequest httpRequest)
		{
			try
			{
				String artifactFromQuery = SamlUtil.GetQueryStringParameter(httpRequest, "SAMLart");
				if (String.IsNullOrEmpty(artifactFromQuery))
				{
					throw new SamlException(SamlExceptionStatus.QueryStringIsMissingSamlArt);
				}

				var artifact = new Saml2ArtifactType0004(artifactFromQuery);

				artifact.relayState = SamlUtil.GetQueryStringParameter(httpRequest, "RelayState");

				if (SamlTrace.LogLevel >= LogLevel.Verbose)
				{
					SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact Query String. Artifact: {0}, relayState: {1}", artifact.ToString(), artifact.relayState);
				}

				return artifact;
			}
			catch (Exception e)
			{
				throw new SamlException(e, SamlExceptionStatus.FailedToReceiveArtifact);
			}
		}

		/// <summary>
		/// Creates an artifact from the http request post form
		/// </summary>
		/// <param name="httpRequest">The http request</param>
		/// <returns>A new instance of <see cref="Saml2ArtifactType0004"/></returns>
		public static Saml2ArtifactType0004 CreateFromHttpArtifactHttpForm(HttpRequest httpRequest)
		{
			SamlTrace.Log(LogLevel.Verbose, "Creating from http artifact POST form");

			String artifactFromForm = SamlUtil.GetFormParameter(httpRequest, "SAMLart");
			if (String.IsNullOrEmpty(artifactFromForm))
			{
				throw new SamlException(SamlExceptionStatus.SamlArtHiddenFieldIsMissing);
			}

			var artifact = new Saml2ArtifactType0004(artifactFromForm);

			artifact.relayState = SamlUtil.GetFormParameter(httpRequest, "RelayState");

			if (SamlTrace.LogLevel >= LogLevel.Verbose)
			{
				SamlTrace.Log(LogLevel.Verbose, "HTTP Artifact type 0004, received artifact in HTTP form. Artifact:{0}, relayState:{1}", artifact.ToString(), artifact.relayState);
			}

			return artifact;
		}

		/// <summary>
		/// Parse a string artifact value to determine if it is valid.
		/// </summary>
		/// <param name="artifact">artifact</param>
		/// <returns>True if the value is a valid artifact</returns>
		public static bool IsValid(string artifact)
		{
			// A null or non-Base64 string makes Convert throw instead of returning false.
			byte[] artifactArray = Convert.FromBase64String(artifact);

			if (artifactArray.Length < 44)
			{
				return false;
			}

			// Any value of 44 or more bytes with the 0x0004 prefix counts as valid. The remaining
			// bytes are not inspected.
			for (int i = 0; i < artifactType.Length; ++i)
			{
				if (artifactArray[i] != artifactType[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
