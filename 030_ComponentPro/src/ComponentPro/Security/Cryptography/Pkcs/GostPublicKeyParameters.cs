/*
 * Holds the three object identifiers of a GOST public key parameter set and reads and writes them
 * as an ASN.1 sequence through the IAsn1Type callbacks. The constructor fills in default
 * identifiers. Decoding replaces them one by one, in position order, through CreateChild. Encode
 * writes the sequence back.
 */
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography.Pkcs
{
  internal class GostPublicKeyParameters : IAsn1Type
  {
    private Asn1ObjectIdentifier publicKeyParamSet = null;
    private Asn1ObjectIdentifier digestParamSet = null;
    private Asn1ObjectIdentifier encryptionParamSet = null;

    public ObjectIdentifier PublicKeyParamSet { get { return publicKeyParamSet.Oid; } }
    public ObjectIdentifier DigestParamSet { get { return digestParamSet.Oid; } }
    public ObjectIdentifier EncryptionParamSet { get { return encryptionParamSet.Oid; } }

    public GostPublicKeyParameters()
    {
      // These defaults stay in place for any element that the decoded input does not supply.
      publicKeyParamSet = new Asn1ObjectIdentifier("1.2.643.2.2.36.0");
      digestParamSet = new Asn1ObjectIdentifier("1.2.643.2.2.30.1");
      encryptionParamSet = new Asn1ObjectIdentifier("1.2.643.2.2.31.1");
    }
    
    void IAsn1Type.BeginDecode(Asn1Tag tag, bool constructed, int index)
    {
      Asn1Util.CheckTag(Asn1Tag.Sequence, tag, constructed);
    }
    /// <summary>
    /// Children arrive by position: 0 is the public key set, 1 the digest set and 2 the encryption
    /// set. Any further element gets null.
    /// </summary>
    IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
    {
      switch(index)
      {
        case 0:
          publicKeyParamSet = new Asn1ObjectIdentifier();
          return publicKeyParamSet;
        case 1:
          digestParamSet = new Asn1ObjectIdentifier(); 
          return digestParamSet;
        case 2: 
          encryptionParamSet = new Asn1ObjectIdentifier(); 
          return encryptionParamSet;
      }
      return null;
    }
    void IAsn1Type.SetValue(byte[] data, int offset, int count){}
    void IAsn1Type.EndDecode()
    {
      if(publicKeyParamSet == null)
        throw new CryptographicException("Public key parameter set not found in DSS signature.");
      if(digestParamSet == null)
        throw new CryptographicException("Digest parameter set not found in DSS signature.");
    }
    void IAsn1Type.Encode(Asn1Writer writer)
    {
      // When the encryption set still equals the constructor's default, only two elements are
      // written. Input that left out the third element therefore encodes back without it.
      if(encryptionParamSet.Oid.Value == "1.2.643.2.2.31.1")
        writer.WriteSequence(new IAsn1Type[]{publicKeyParamSet, digestParamSet});
      else
        writer.WriteSequence(new IAsn1Type[]{publicKeyParamSet, digestParamSet, encryptionParamSet});
    }
  }
}
