using System;
using ComponentPro.Saml;
using ComponentPro.Saml.Binding;
using System.Security.Cryptography;

namespace ComponentPro.Saml2.Binding {
	/// <summary>
	/// Represents an artifact object for a SAMLv2.0 artifact.
	/// </summary>
	public abstract class Saml2Artifact : SamlArtifact {

		/// <summary>
		/// The constructor stores the index without checking its length; only the property setter
		/// enforces two bytes.
		/// </summary>
		private byte[] endpointIndex;

		/// <summary>
		/// Constructs a new Saml2Artifact object with its type code
		/// </summary>
		/// <param name="type">Type code bytes</param>
		/// <param name="index">Endpoint index bytes</param>
		protected Saml2Artifact(byte[] type, byte[] index) : base(type) {
			endpointIndex = index;
		}

		/// <summary>
		/// Gets or sets the endpoint index of the artifact. 
		/// An exception is thrown while setting if it is not two bytes.
		/// </summary>
		public byte[] EndpointIndex {
			get {
				return endpointIndex;
			} set {
				// A null value throws a NullReferenceException here rather than a SamlException.
				if (value.Length != 2) {
					throw new SamlException(
						SamlExceptionStatus.ArtifactEndPointIndexLengthIsInvalid);
				}
				endpointIndex = value;
			}
		}
	}
}
