/*
 * Parses a certification request from DER bytes, or from base-64 text framed by BEGIN/END
 * CERTIFICATE REQUEST lines, and then checks its signature and reads its subject, key and
 * attributes. The constructor hands the bytes to the codec. The codec calls DecodeValue, then
 * CreateDecodingValue once for each of the three top-level members, and finally DecodingCompleted.
 * DecodingCompleted decodes the encoded request-info member a second time into a
 * CertificationRequestInfo. VerifySignature checks the signature over those same encoded bytes.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Pkcs {
	class CertificationRequest : Asn1CodecValue {
		/// <summary>
		/// These bytes serve both as the signed data for VerifySignature and as the input to the
		/// second decoding pass in DecodingCompleted.
		/// </summary>
		Asn1EncodedValue encodedRequestInfo;
		AlgorithmIdentifier algorithm;
		AsnBitString signature;
		CertificationRequestInfo certRequestInfo;
		/// <summary>
		/// Set in DecodingCompleted from a Clone of the request-info subject, and returned by
		/// Subject.
		/// </summary>
		DistinguishedName subject;

		const string base64HeaderString = "-----BEGIN CERTIFICATE REQUEST-----";
		const string base64FooterString = "-----END CERTIFICATE REQUEST-----";


		/// <summary>
		/// Null or empty input throws before any decoding. A successful return means
		/// DecodingCompleted has passed, so all three members were found and the request info was
		/// decoded.
		/// </summary>
		public CertificationRequest(byte[] request) {
			if (request == null) {
				throw new ArgumentNullException("request");
			}

			if (request.Length == 0) {
				throw new ArgumentException("No data.", "request");
			}

			if (request[0] != 48) {
				// Not a SEQUENCE tag. Assume a PEM encoded request.
				request = RemoveHeadersAndFooters(request);
			}

			Codec.DecodeDirect(this, request);
		}

		/// <summary>
		/// Rejects any byte of 127 or above before ASCII decoding, so no character can be silently
		/// replaced. After trimming, the header and footer must sit exactly at the two ends of the
		/// text. Convert.FromBase64String skips whitespace, so line breaks inside the body are
		/// accepted.
		/// </summary>
		static byte[] RemoveHeadersAndFooters(byte[] request) {
			int i;
			for (i = 0; i < request.Length; i++) {
				if (request[i] >= 127) {
					throw new CryptographicException("Invalid certification request format.");
				}
			}

			string strRequest = Encoding.ASCII.GetString(request, 0, request.Length);
			strRequest = strRequest.Trim();

			// Some requests start with "-----BEGIN NEW CERTIFICATE REQUEST-----".
			strRequest = strRequest.Replace("NEW CERTIFICATE REQUEST", "CERTIFICATE REQUEST");

			if (!strRequest.StartsWith(CertificationRequest.base64HeaderString, StringComparison.Ordinal)) {
				throw new CryptographicException("Invalid certification request format.");
			}

			if (!strRequest.EndsWith(CertificationRequest.base64FooterString, StringComparison.Ordinal)) {
				throw new CryptographicException("Invalid certification request format.");
			}

			// Example: the header has 35 characters and the footer has 33. A trimmed 168-character
			// text therefore gives Substring(35, 100), which is the body alone.
			strRequest = strRequest.Substring(CertificationRequest.base64HeaderString.Length, strRequest.Length - CertificationRequest.base64HeaderString.Length - CertificationRequest.base64FooterString.Length);

			try {
				return Convert.FromBase64String(strRequest);
			}
			catch (FormatException ex) {
				throw new CryptographicException("Invalid Base-64 encoding of a certification request.", ex);
			}
		}


		/// <summary>
		/// The hash is chosen from the algorithm identifier and the verifier from its key type,
		/// using the key inside the request info. A hash or key type that isn't handled throws
		/// CryptographicException, while a failed verification returns false. The subject is
		/// compared only after the signature has passed.
		/// </summary>
		public bool VerifySignature(DistinguishedName subjectName) {
			HashAlgorithm hashAlgorithm;
			switch (algorithm.GetHashAlgorithmType()) {
				case HashAlgorithmType.MD5:
					hashAlgorithm = MD5.Create();
					break;

				case HashAlgorithmType.SHA1:
					hashAlgorithm = SHA1.Create();
					break;

				case HashAlgorithmType.SHA256:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA256", true);
					break;

				case HashAlgorithmType.SHA384:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA384", true);
					break;

				case HashAlgorithmType.SHA512:
					hashAlgorithm = (HashAlgorithm)CryptoHelper.CreateFromName("SHA512", true);
					break;

				default:
					throw new CryptographicException("Unsupported hash algorithm.");
			}

			switch (algorithm.GetKeyAlgorithmType()) {
				case KeyAlgorithmType.RSA:
					RSAParameters rsaParameters = certRequestInfo.PublicKeyInfo.ToRSAParameters();
					if (!SecuritySettings.FipsAlgorithmsOnly) {
						PatchedRSACryptoServiceProvider rsa = new PatchedRSACryptoServiceProvider();
						rsa.ImportParameters(rsaParameters);
						if (!rsa.VerifyData(encodedRequestInfo.Value, hashAlgorithm, signature.Value))
							return false;
					}
					else {
						RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
						rsa.ImportParameters(rsaParameters);
						if (!rsa.VerifyData(encodedRequestInfo.Value, hashAlgorithm, signature.Value))
							return false;
					}
					break;

				case KeyAlgorithmType.DSA:
					DSAParameters dsaParameters = certRequestInfo.PublicKeyInfo.ToDSAParameters();
					if (!SecuritySettings.FipsAlgorithmsOnly) {
						PatchedDSACryptoServiceProvider dsa = new PatchedDSACryptoServiceProvider();
						dsa.ImportParameters(dsaParameters);
						if (!dsa.VerifyData(encodedRequestInfo.Value, hashAlgorithm, signature.Value))
							return false;
					}
					else {
						DSACryptoServiceProvider dsa = new DSACryptoServiceProvider();
						dsa.ImportParameters(dsaParameters);
						if (!dsa.VerifyData(encodedRequestInfo.Value, signature.Value))
							return false;
					}
					break;

				default:
					throw new CryptographicException("Unsupported signature algorithm.");
			}

			// Names are compared by their ToString text, so two names that render to the same
			// string count as equal. A null subjectName throws here, but only once the signature
			// has passed.
			if (this.certRequestInfo.Subject.ToString() != subjectName.ToString())
				return false;

			return true;
		}

		public RsaDsaPublicKeyInfo PublicKeyInfo {
			get {
				return certRequestInfo.PublicKeyInfo;
			}
		}

		public DistinguishedName Subject {
			get {
				return subject;
			}
		}

		/// <summary>
		/// Looks through the attributes for the first one with the first OID that has at least one
		/// value, and parses that first value as an extension collection. It then takes the first
		/// extension with the second OID. The outer loop stops at the first attribute that yields
		/// such an extension. Returns null, not an empty array, when there is no such extension or
		/// it holds no URI names.
		/// </summary>
		public string[] SubjectAlternativeNameUris() {
			Extension extension = null;
			foreach (Attribute attr in certRequestInfo.Attributes) {
				if (attr.Oid.Value != "1.2.840.113549.1.9.14") continue;
				if (attr.Values.Count == 0) continue;
				byte[] value = attr.Values[0];
				ExtensionCollection extensions = new ExtensionCollection(value);
				for (int i = 0; i < extensions.Count; i++) {
					if (extensions[i].Oid != "2.5.29.17") continue;
					extension = extensions[i];
					break;
				}
				if (extension != null) break;
			}

			if (extension == null) return null;

			GeneralNames generalNames = new GeneralNames();
			Codec.DecodeDirect(generalNames, extension.Value);
			ArrayList collector = new ArrayList();
			foreach (string uri in generalNames.GetNames(GeneralNameChoiceType.UniformResourceLocator)) {
				collector.Add(uri);
			}

			if (collector.Count == 0) return null;

			return (string[])collector.ToArray(typeof(string));
		}

		public AttributeCollection Attributes {
			get {
				return certRequestInfo.Attributes;
			}
		}

		#region Codec support

		void Asn1CodecValue.DecodeValue(Asn1Type type, bool constructed, int length) {
			Codec.CheckType(Asn1Type.Sequence, type, constructed);
		}

		/// <summary>
		/// Each index creates its member afresh; a field stays null until its index is seen, and
		/// DecodingCompleted checks for that.
		/// </summary>
		Asn1CodecValue Asn1CodecValue.CreateDecodingValue(Asn1Type type, bool constructed, int tagIndex) {
			switch (tagIndex) {
				case 0:
					encodedRequestInfo = new Asn1EncodedValue();
					return encodedRequestInfo;

				case 1:
					algorithm = new AlgorithmIdentifier();
					return algorithm;

				case 2:
					signature = new AsnBitString();
					return signature;
			}

			return null;
		}

		void Asn1CodecValue.DecodeContent(byte[] buffer, int offset, int count) {
		}

		/// <summary>
		/// Decoding the request info here also runs that class's own checks and its public key
		/// validation, so a bad key makes the constructor throw.
		/// </summary>
		void Asn1CodecValue.DecodingCompleted() {
			if (encodedRequestInfo == null) {
				throw new CryptographicException("Certificate request info not found in certification request.");
			}

			if (algorithm == null) {
				throw new CryptographicException("Signature algorithm not found in certification request.");
			}

			if (signature == null) {
				throw new CryptographicException("Signature not found in certification request.");
			}

			certRequestInfo = new CertificationRequestInfo();
			Codec.DecodeDirect(certRequestInfo, encodedRequestInfo.Value);
			subject = certRequestInfo.Subject.Clone();
		}

		void Asn1CodecValue.EncodeValue(Asn1Writer writer) {
			Asn1CodecValue[] contents = new Asn1CodecValue[3];
			contents[0] = encodedRequestInfo;
			contents[1] = algorithm;
			contents[2] = signature;
			writer.WriteMembers(contents);
		}
		#endregion
	}
}
