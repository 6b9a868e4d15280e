using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the new encrypted name identifier in Single Logout protocol.
  /// </summary>
  public class NewEncryptedId : EncryptedElementType
  {
    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NewEncryptedId"/>.
    /// </summary>
    public NewEncryptedId()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NewEncryptedId"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the new encrypted name identifier.</param>
    /// <exception cref="SamlException">If the new encrypted name identifier is not valid.</exception>
    public NewEncryptedId(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is validated only after the base constructor has read it.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANewEncryptedId);
      }
    }

    /// <summary>
    /// Constructs an instance of <see cref="NewEncryptedId"/> with an encrypted data and
    /// an encrypted key elements.
    /// </summary>
    /// <param name="encryptedData">The encrypted data element.</param>
    /// <param name="encryptedKeys">The encrypted key elements.</param>
    public NewEncryptedId(XmlElement encryptedData, XmlNodeList encryptedKeys)
      : base(encryptedData, encryptedKeys)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NewEncryptedId"/> by encrypting a name identifier
    /// with an asymmetric key, using RSA-OAEP as the key encryption method.
    /// </summary>
    /// <param name="nameId">The name identifier to encrypt.</param>
    /// <param name="keyEncryptingKey">The key used to encrypt the data encryption key.</param>
    /// <param name="dataEncryptionMethod">The data encryption method.</param>
    /// <param name="keyInfo">The key information passed to the encryption.</param>
    public NewEncryptedId(NameId nameId,
      AsymmetricAlgorithm keyEncryptingKey,
      EncryptionMethod dataEncryptionMethod,
      KeyInfo keyInfo)
      : this(
      nameId,
      keyEncryptingKey,
      new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"),
      dataEncryptionMethod,
      keyInfo)
    {
    }

    /// <summary>
    /// Encrypts the given name ID with the given asymmetric key; any failure is wrapped as
    /// FailedToEncryptId with the cause kept.
    /// </summary>
    public NewEncryptedId(NameId nameId,
      AsymmetricAlgorithm keyEncryptingKey,
      EncryptionMethod keyEncryptionMethod,
      EncryptionMethod dataEncryptionMethod,
      KeyInfo keyInfo)
    {
      try
      {
        // A separate document is used only to build the name ID element that gets encrypted.
        XmlDocument xmlDocument = XmlUtil.CreateSamlSafeXmlDocument();
        // A null nameId throws here, and the catch reports it as an encryption failure.
        XmlElement nameIdElement = nameId.GetXml(xmlDocument);

        // Only EncryptedData is assigned here.
        EncryptedData = SamlUtil.Encrypt(nameIdElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
      }
      catch (Exception e)
      {
        throw new SamlException(e, SamlExceptionStatus.FailedToEncryptId);
      }
    }

    /// <summary>
    /// Same as the certificate overload below, with the key encryption method fixed to RSA-OAEP.
    /// </summary>
    public NewEncryptedId(NameId nameId,
      X509Certificate2 x509Certificate,
      EncryptionMethod dataEncryptionMethod)
      : this(nameId,
      x509Certificate,
      new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"),
      dataEncryptionMethod)
    {
    }

    /// <summary>
    /// Encrypts the name ID for the holder of the certificate; any failure becomes
    /// FailedToEncryptId.
    /// </summary>
    public NewEncryptedId(NameId nameId,
      X509Certificate2 x509Certificate,
      EncryptionMethod keyEncryptionMethod,
      EncryptionMethod dataEncryptionMethod)
    {
      try
      {
        XmlDocument xmlDocument = XmlUtil.CreateSamlSafeXmlDocument();
        XmlElement nameIdElement = nameId.GetXml(xmlDocument);

        EncryptedData = SamlUtil.Encrypt(nameIdElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
      }
      catch (Exception e)
      {
        throw new SamlException(e, SamlExceptionStatus.FailedToEncryptId);
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Passes a null key encryption method to the full overload.
    /// </summary>
    public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey,
      EncryptionMethod dataEncryptionMethod)
    {
      return Decrypt(keyDecryptingKey, null, dataEncryptionMethod);
    }

    /// <summary>
    /// Decrypts with the stored encrypted data and keys and parses the result as a NameId.
    /// </summary>
    public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey,
      EncryptionMethod keyEncryptionMethod,
      EncryptionMethod dataEncryptionMethod)
    {
      try
      {
        XmlElement decryptedElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
        // A decrypted element that is not a NameID makes NameId throw, and that is reported as
        // FailedToDecryptId.
        return new NameId(decryptedElement);
      }
      catch (Exception e)
      {
        throw new SamlException(e, SamlExceptionStatus.FailedToDecryptId);
      }
    }

    /// <summary>
    /// Passes a null key encryption method to the full certificate overload.
    /// </summary>
    public NameId Decrypt(X509Certificate2 x509Certificate,
      EncryptionMethod dataEncryptionMethod)
    {
      return Decrypt(x509Certificate, null, dataEncryptionMethod);
    }

    /// <summary>
    /// Decrypts using the certificate's key; any failure, including a result that is not a NameID,
    /// is wrapped as FailedToDecryptId.
    /// </summary>
    public NameId Decrypt(X509Certificate2 x509Certificate,
      EncryptionMethod keyEncryptionMethod,
      EncryptionMethod dataEncryptionMethod)
    {
      try
      {
        XmlElement decryptedElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
        return new NameId(decryptedElement);
      }
      catch (Exception e)
      {
        throw new SamlException(e, SamlExceptionStatus.FailedToDecryptId);
      }
    }

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a new encrypted name id or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // The name is matched in the protocol namespace only.
      return xmlElement.LocalName.Equals("NewEncryptedID")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns the XML representation of this new encrypted name id.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this new encrypted name id.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "NewEncryptedID",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      UpdateXml(xmlElement);

      return xmlElement;
    }

    #endregion
  }
}
