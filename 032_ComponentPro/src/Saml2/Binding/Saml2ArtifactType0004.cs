/*
 * Represents a 44-byte SAML 2.0 artifact made of a two-byte type code, a two-byte endpoint index,
 * a 20-byte source ID and a 20-byte message handle. Incoming artifacts arrive through
 * CreateFromHttpArtifactQueryString or CreateFromHttpArtifactHttpForm, which read SAMLart and
 * RelayState from the request and decode SAMLart with the string constructor; Parse builds one
 * from raw bytes instead. On the way out, SendHttpPost writes a form carrying SAMLart and Redirect
 * hands the same value to SamlUtil.Redirect, both using ToString(). Only the two request factories
 * set RelayState.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using ComponentPro.Saml;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2.Binding
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_Saml2ArtifactType0004"]/*' />
    public class Saml2ArtifactType0004 : Saml2Artifact
    {
        /// <summary>
        /// Shared by every instance and compared against the first two bytes of any decoded
        /// artifact.
        /// </summary>
        private static readonly byte[] typeCode = new byte[] { 0x00, 0x04 };

        /// <summary>
        /// Each is expected to hold 20 bytes, but only the decoding paths produce arrays of that
        /// length; the setters and constructors store what they are given.
        /// </summary>
        private byte[] sourceId;
        private byte[] messageHandle;

        /// <summary>
        /// Filled only by the request factories, and there is no setter, so instances built any
        /// other way keep null.
        /// </summary>
        private string relayState;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_Saml2ArtifactType0004.Saml2ArtifactType00041"]/*' />
        public Saml2ArtifactType0004()
            : base(typeCode, new byte[] { 0x00, 0x00 })
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_Saml2ArtifactType0004.Saml2ArtifactType00043"]/*' />
        public Saml2ArtifactType0004(byte[] sourceId, byte[] messageHandle)
            : base(typeCode, new byte[] { 0x00, 0x00 })
        {
            this.sourceId = sourceId;
            this.messageHandle = messageHandle;
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_Saml2ArtifactType0004.Saml2ArtifactType00045"]/*' />
        public Saml2ArtifactType0004(byte[] endpointIndex, byte[] sourceId, byte[] messageHandle)
            : base(typeCode, endpointIndex)
        {
            this.sourceId = sourceId;
            this.messageHandle = messageHandle;
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_Saml2ArtifactType0004.Saml2ArtifactType00042"]/*' />
        public Saml2ArtifactType0004(string artifact)
            : base(typeCode, new byte[] { 0x00, 0x00 })
        {
            // Logged before decoding, so the raw input is recorded even when decoding then fails.
            SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact from String: {0}", artifact);
            
            try
            {
                // A null or non-base64 string throws here, and the general catch below wraps that
                // as Type4ArtifactIsInvalid.
                byte[] decoded = Convert.FromBase64String(artifact);
                // Bytes beyond the 44th are ignored; for example, a 46-byte decode is accepted and
                // its last two bytes are dropped.
                if (decoded.Length < 44)
                {
                    throw new SamlException(SamlExceptionStatus.Type4ArtifactIsTooShort);
                }

                for (int i = 0; i < typeCode.Length; i++)
                {
                    if (decoded[i] != typeCode[i])
                    {
                        throw new SamlException(SamlExceptionStatus.ArtifactTypeCodeIsInvalid);
                    }
                }
                // EndpointIndex goes through the base setter, whose two-byte length check this new
                // array passes, and its getter returns that same array, so the copy below fills
                // the stored index.
                TypeCode = new byte[2];
                EndpointIndex = new byte[2];
                // Layout traced: bytes 0-1 are the type code, 2-3 the endpoint index, 4-23 the
                // source ID and 24-43 the message handle, which is 2+2+20+20 = 44.
                Array.Copy(decoded, 0, TypeCode, 0, 2);
                Array.Copy(decoded, 2, EndpointIndex, 0, 2);
                sourceId = new byte[20];
                Array.Copy(decoded, 4, sourceId, 0, 20);
                messageHandle = new byte[20];
                Array.Copy(decoded, 24, messageHandle, 0, 20);
            }
            catch (SamlException)
            {
                // Rethrown unchanged so the specific status (too short, wrong type code) survives
                // instead of being replaced by the general one below.
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.Type4ArtifactIsInvalid);
            }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.Parse"]/*' />
        public static Saml2ArtifactType0004 Parse(byte[] artifact)
        {
            // Unlike the string constructor, this requires exactly 44 bytes and reports failures
            // as ArgumentException rather than SamlException.
            if (artifact.Length != 44)
            {
                throw new ArgumentException("Artifact length must be 44 bytes it was " + artifact.Length + "bytes");
            }

            byte[] tc = new byte[] { artifact[0], artifact[1] };
            if (Util.ByteArraysDiffer(tc, typeCode))
            {
                throw new ArgumentException("Illegal artifact type code");
            }

            byte[] ei = new byte[] { artifact[2], artifact[3] };
            byte[] sid = new byte[20];
            Array.Copy(artifact, 4, sid, 0, 20);
            byte[] sh = new byte[20];
            Array.Copy(artifact, 24, sh, 0, 20);
            
            // The slices are fresh arrays, so the new instance shares no storage with the input.
            return new Saml2ArtifactType0004(ei, sid, sh);
        }
        #endregion

        #region override RemainingArtifact

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.RemainingArtifact"]/*' />
        public override byte[] RemainingArtifact
        {
            get
            {
                // Everything after the type code: endpoint index at 0-1, source ID at 2-21 and
                // message handle at 22-41, giving 2+20+20 = 42 bytes. Array.Copy throws if either
                // 20-byte field is null or shorter.
                byte[] remaining = new byte[42];
                Array.Copy(EndpointIndex, 0, remaining, 0, 2);
                Array.Copy(SourceId, 0, remaining, 2, 20);
                Array.Copy(MessageHandle, 0, remaining, 22, 20);
                return remaining;
            }
        }
        #endregion

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_Saml2ArtifactType0004.SourceId"]/*' />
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

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_Saml2ArtifactType0004.MessageHandle"]/*' />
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

        #endregion

        #region SendHttpPost

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.SendHttpPost"]/*' />
        public void SendHttpPost(HttpResponse httpResponse, string assertionConsumerServiceUrl, string relayState)
        {
            // Writes straight to the response body stream through the Stream overload.
            SendHttpPost(httpResponse.Body, assertionConsumerServiceUrl, relayState);
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.SendHttpPost2"]/*' />
        public void SendHttpPost(Stream outputStream, string assertionConsumerServiceUrl, string relayState)
        {
            ArtifactPostForm artifactPostForm = new ArtifactPostForm();
            artifactPostForm.ActionUrl=assertionConsumerServiceUrl;
            // The artifact travels as ToString() in the hidden SAMLart field. RelayState is added
            // whenever it is not null, so an empty string is still sent.
            artifactPostForm.SetHiddenField("SAMLart", ToString());
            if(relayState != null)
            {
                artifactPostForm.SetHiddenField("RelayState", relayState);
            }
            artifactPostForm.WriteTo(outputStream);
        }
        #endregion

        #region Redirect

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.Redirect"]/*' />
        public void Redirect(HttpResponse httpResponse, string assertionConsumerServiceUrl, string relayState)
        {
            // Guarding on the level avoids calling ToString() just for logging.
            if (SamlTrace.LogLevel >= LogLevel.Verbose)
            {
                SamlTrace.Log(LogLevel.Verbose, "Saml Artifact Type0004 Redirect");
                SamlTrace.Log(LogLevel.Verbose, "RedirectUrl: {0}, artifact: {1}, relayState: {2}", assertionConsumerServiceUrl, ToString(), relayState);
            }

            // These are the same SAMLart and optional RelayState pairs as in the POST form, handed
            // to SamlUtil.Redirect with the target URL.
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("SAMLart", ToString());            
            if (relayState != null)
            {
                parameters.Add("RelayState", relayState);
            }
            SamlUtil.Redirect(httpResponse, assertionConsumerServiceUrl, parameters);
        }
        #endregion

        #region Properties
        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_Saml2ArtifactType0004.RelayState"]/*' />
        public string RelayState
        {
            get { return relayState; }
        }
        #endregion

        #region CreateFromHttpArtifactQueryString
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.CreateFromHttpArtifactQueryString"]/*' />
        public static Saml2ArtifactType0004 CreateFromHttpArtifactQueryString(HttpRequest httpRequest)
        {
            // Every failure inside, including the SamlException for a missing SAMLart or a bad
            // artifact, is rewrapped as FailedToReceiveArtifact, with the original exception
            // passed along.
            try
            {
                string artifact = SamlUtil.GetQueryStringParameter(httpRequest, "SAMLart");
                // Null and empty both count as missing.
                if (string.IsNullOrEmpty(artifact))
                {
                    throw new SamlException(SamlExceptionStatus.QueryStringIsMissingSamlArt);
                }
                Saml2ArtifactType0004 saml2Artifact = new Saml2ArtifactType0004(artifact);
                // Read only after decoding succeeds, so RelayState is never consulted for a
                // rejected artifact.
                saml2Artifact.relayState = SamlUtil.GetQueryStringParameter(httpRequest, "RelayState");
                if (SamlTrace.LogLevel >= LogLevel.Verbose)
                    SamlTrace.Log(LogLevel.Verbose, "Create from Http Artifact Query String. Artifact: {0}, relayState: {1}", saml2Artifact.ToString(), saml2Artifact.relayState);
                return saml2Artifact;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToReceiveArtifact);
            }
        }
        #endregion

        #region CreateFromHttpArtifactPostForm
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.CreateFromHttpArtifactHttpForm"]/*' />
        public static Saml2ArtifactType0004 CreateFromHttpArtifactHttpForm(HttpRequest httpRequest)
        {
            // Unlike the query-string factory, this one has no wrapping catch: the missing-field
            // and decoding SamlExceptions reach the caller with their own status.
            SamlTrace.Log(LogLevel.Verbose, "Creating from http artifact POST form");
            string artifact = SamlUtil.GetPostFormParameter(httpRequest, "SAMLart");
            if (string.IsNullOrEmpty(artifact))
            {
                throw new SamlException(SamlExceptionStatus.SamlArtHiddenFieldIsMissing);
            }
            Saml2ArtifactType0004 saml2Artifact = new Saml2ArtifactType0004(artifact);
            // Set through the private field because RelayState has no setter.
            saml2Artifact.relayState = SamlUtil.GetPostFormParameter(httpRequest, "RelayState");
            if (SamlTrace.LogLevel >= LogLevel.Verbose)
                SamlTrace.Log(LogLevel.Verbose, "HTTP Artifact type 0004, received artifact in HTTP form. Artifact:{0}, relayState:{1}", saml2Artifact.ToString(), saml2Artifact.relayState);
            return saml2Artifact;
        }
        #endregion

        #region IsValid

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_Saml2ArtifactType0004.IsValid"]/*' />
        public static bool IsValid(string artifact)
        {
            // A null or non-base64 string makes Convert.FromBase64String throw rather than return
            // false.
            byte[] decoded = Convert.FromBase64String(artifact);
            // Uses the same acceptance rule as the string constructor: at least 44 bytes with the
            // type code prefix; the other fields are not examined.
            if (decoded.Length < 44)
            {
                return false;
            }
            for (int i = 0; i < typeCode.Length; i++)
            {
                if (decoded[i] != typeCode[i])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
