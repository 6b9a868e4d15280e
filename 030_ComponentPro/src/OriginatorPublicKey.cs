/// <summary>
/// Holds an algorithm identifier and the raw public key bytes of an originator, filled only by
/// decoding an ASN.1 sequence. Position 0 becomes the algorithm and position 1 the key, and
/// EndDecode throws a CryptographicException if either is absent. Encoding writes both back in that
/// order. PublicKey needs a decoded key, because the key field starts null.
/// </summary>
internal class OriginatorPublicKey : IAsn1Type
{
  private AlgorithmIdentifier algorithm = null;
  private Asn1RawData publicKey = null;

  public AlgorithmIdentifier Algorithm { get { return algorithm; } }
  public byte[] PublicKey { get { return publicKey.Value; } }

  void IAsn1Type.BeginDecode(Asn1Tag tag, bool constructed, int index)
  {
    Asn1Util.CheckTag(Asn1Tag.Sequence, tag, constructed);
  }
  
  IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
  {
    switch(index)
    {
      case 0:
        algorithm = new AlgorithmIdentifier();
        return algorithm;
      case 1:
        publicKey = new Asn1RawData(); 
        return publicKey;
    }
    return null;
  }
  
  void IAsn1Type.SetValue(byte[] data, int offset, int count) {}
  
  void IAsn1Type.EndDecode()
  {
    if (algorithm == null)
      throw new System.Security.Cryptography.CryptographicException("Originator identifier does not contain an algorithm.");
    if (publicKey == null)
      throw new System.Security.Cryptography.CryptographicException("Originator identifier does not contain a public key.");
  }

  void IAsn1Type.Encode(Asn1Writer writer)
  {
    writer.WriteConstructed(Asn1Tag.Sequence, new IAsn1Type[] { algorithm, publicKey });
  }

  public OriginatorPublicKey() {}
}
