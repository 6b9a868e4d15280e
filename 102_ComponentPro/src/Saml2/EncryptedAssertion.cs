/*
 * Holds a SAML 2.0 assertion in encrypted form and turns it back into clear text. Constructors
 * either parse an existing EncryptedAssertion element or encrypt an assertion, given as an
 * XmlElement or an Assertion, and store what SamlUtil.Encrypt returns in the inherited
 * EncryptedData. Encryption uses either an asymmetric key with a KeyInfo or an X.509 certificate.
 * Shorter overloads default the key method to RSA-OAEP and the data method to AES-256. Decryption
 * runs through DecryptToXmlElement, which calls SamlUtil.Decrypt on EncryptedData and
 * EncryptedKeys; the Decrypt overloads then parse that element into an Assertion.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// The EncryptedData and EncryptedKeys properties come from EncryptedElementType, and every
	/// decrypt path here reads them.
	/// </summary>
	public class EncryptedAssertion : EncryptedElementType, IAssertion
	{
		public EncryptedAssertion()
			: base() { }

		/// <summary>
		/// The base constructor runs before this check, so the element is parsed first. A
		/// well-formed element with another local name or namespace is then rejected with
		/// XmlIsNotAnEncryptedAssertion.
		/// </summary>
		public EncryptedAssertion(XmlElement xmlElement)
			: base(xmlElement) 
		{
			if (!EncryptedAssertion.IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedAssertion);
		}


		/// <summary>
		/// Takes already-encrypted parts as they are, with no name check and no encryption step.
		/// </summary>
		public EncryptedAssertion(System.Xml.XmlElement encryptedData, System.Xml.XmlNodeList encryptedKeys)
			: base(encryptedData, encryptedKeys) { }

		/// <summary>
		/// Wraps the content key with RSA-OAEP and encrypts the assertion with AES-256, then chains
		/// to the five-argument constructor.
		/// </summary>
		public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, KeyInfo keyInfo)
			: this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url), keyInfo) { }

		public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo) { }

		/// <summary>
		/// The key and KeyInfo go to SamlUtil.Encrypt together. Any exception, including a
		/// SamlException, is rewrapped with FailedToEncryptSamlAssertion.
		/// </summary>
		public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				this.EncryptedData = SamlUtil.Encrypt(samlAssertion, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptSamlAssertion);
			}
		}



		/// <summary>
		/// Uses the same RSA-OAEP and AES-256 defaults, but the key comes from the certificate
		/// rather than from a separate key and KeyInfo.
		/// </summary>
		public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate)
			: this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url)) { }

		public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				this.EncryptedData = SamlUtil.Encrypt(samlAssertion, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptSamlAssertion);
			}
		}

		public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod) { }


		public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, KeyInfo keyInfo)
			: this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url), keyInfo) { }

		public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo) { }

		/// <summary>
		/// The Assertion is serialized with GetXml() inside the try, so a failure while building
		/// its XML is reported here too. A SamlException passes through with its own status; other
		/// exceptions become FailedToEncryptSamlAssertion.
		/// </summary>
		public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				XmlElement assertionXmlElement = samlAssertion.GetXml();
				this.EncryptedData = SamlUtil.Encrypt(assertionXmlElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (SamlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new SamlException(SamlExceptionStatus.FailedToEncryptSamlAssertion, ex);
			}
		}



		public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate)
			: this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url)) { }

		public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod) { }

		/// <summary>
		/// Unlike the asymmetric-key overload, this one rewraps every exception, SamlException
		/// included.
		/// </summary>
		public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement assertionXmlElement = samlAssertion.GetXml();

				this.EncryptedData = SamlUtil.Encrypt(assertionXmlElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptSamlAssertion);
			}
		}


		/// <summary>
		/// Decryption and signature preparation happen in DecryptToXmlElement, so this layer only
		/// parses the result into an Assertion. A parse failure is reported as
		/// FailedToDecryptSamlAssertion.
		/// </summary>
		public Assertion Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement clearTextAssertion = this.DecryptToXmlElement(keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
				return new Assertion(clearTextAssertion);
			}
			catch (SamlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, ex);
			}
		}

		/// <summary>
		/// Passes null for both methods, which leaves the choice to SamlUtil.Decrypt.
		/// </summary>
		public Assertion Decrypt(X509Certificate2 x509Certificate)
		{
			return this.Decrypt(x509Certificate, null, null);
		}

		public Assertion Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return this.Decrypt(x509Certificate, null, dataEncryptionMethod);
		}

		public Assertion Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement clearTextAssertion = this.DecryptToXmlElement(x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
				return new Assertion(clearTextAssertion);
			}
			catch (SamlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, ex);
			}
		}


		/// <summary>
		/// Goes through the two-argument DecryptToXmlElement, which supplies a null key method.
		/// </summary>
		public Assertion Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement clearTextAssertion = this.DecryptToXmlElement(keyDecryptingKey, dataEncryptionMethod);
				return new Assertion(clearTextAssertion);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToDecryptSamlAssertion);
			}
		}


		public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate)
		{
			return this.DecryptToXmlElement(x509Certificate, null, null);
		}

		public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return this.DecryptToXmlElement(x509Certificate, null, dataEncryptionMethod);
		}

		/// <summary>
		/// When SamlUtil.IsSigned reports a signature, the decrypted element is replaced by the
		/// output of PrepareForSignatureValidation. Callers therefore receive that prepared form,
		/// and so does every Decrypt overload that wraps it in an Assertion. An unsigned element is
		/// returned exactly as decrypted.
		/// </summary>
		public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement clearTextAssertion = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
				if (SamlUtil.IsSigned(clearTextAssertion))
				{
					clearTextAssertion = SamlUtil.PrepareForSignatureValidation(clearTextAssertion);
				}
				return clearTextAssertion;
			}
			catch (SamlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, ex);
			}
		}

		public XmlElement DecryptToXmlElement(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			return this.DecryptToXmlElement(keyDecryptingKey, null, dataEncryptionMethod);
		}

		/// <summary>
		/// Follows the same flow as the certificate overload, but takes the private key directly.
		/// </summary>
		public XmlElement DecryptToXmlElement(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement clearTextAssertion = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
				if (SamlUtil.IsSigned(clearTextAssertion))
				{
					clearTextAssertion = SamlUtil.PrepareForSignatureValidation(clearTextAssertion);
				}
				return clearTextAssertion;
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToDecryptSamlAssertion);
			}
		}


		/// <summary>
		/// Compares the local name and the SAML 2.0 assertion namespace ordinally and ignores the
		/// prefix, so x:EncryptedAssertion in that namespace passes. A null element throws
		/// NullReferenceException.
		/// </summary>
		public static Boolean IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EncryptedAssertion") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Creates a new saml-prefixed element in the given document and has the base UpdateXml
		/// fill it. The element is returned without being appended, so the caller decides where it
		/// goes.
		/// </summary>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement encryptedAssertionXmlElement = xmlDocument.CreateElement("saml", "EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion");

			this.UpdateXml(encryptedAssertionXmlElement);

			return encryptedAssertionXmlElement;
		}
	}
}
