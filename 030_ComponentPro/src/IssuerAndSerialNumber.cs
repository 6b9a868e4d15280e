/// <summary>
/// Pairs an issuer distinguished name with a certificate serial number and moves them to and from
/// an ASN.1 sequence. It is either built from a name and serial bytes or left empty for the
/// decoder. The decoder checks the sequence tag, fills the issuer at position 0 and the serial
/// number at position 1, and throws a CryptographicException at EndDecode if either is missing.
/// Encoding writes both in that order.
/// </summary>
internal class IssuerAndSerialNumber : IAsn1Type
{
  private Asn1Name issuer = null;
  private Asn1Integer serialNumber = null;

  public IssuerAndSerialNumber() {}
  public IssuerAndSerialNumber(DistinguishedName issuerName, byte[] serial)
  {
    issuer = new Asn1Name(issuerName);
    serialNumber = new Asn1Integer(serial);
  }

  public DistinguishedName Issuer { get { return issuer.Value; } }
  public byte[] SerialNumber { get { return serialNumber.Value; } }

  void IAsn1Type.BeginDecode(Asn1Tag tag, bool constructed, int index)
  {
    Asn1Util.CheckTag(Asn1Tag.Sequence, tag, constructed);
  }
  
  IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
  {
    switch(index)
    {
      case 0:
        issuer = new Asn1Name();
        return issuer;
      case 1:
        serialNumber = new Asn1Integer(); 
        return serialNumber;
    }
    return null;
  }
  
  void IAsn1Type.SetValue(byte[] data, int offset, int count) {}
  
  void IAsn1Type.EndDecode()
  {
    if (issuer == null)
      throw new System.Security.Cryptography.CryptographicException("Subject identifier does not contain an issuer.");
    if (serialNumber == null)
      throw new System.Security.Cryptography.CryptographicException("Subject identifier does not contain a serial number.");
  }

  void IAsn1Type.Encode(Asn1Writer writer)
  {
    writer.WriteConstructed(Asn1Tag.Sequence, new IAsn1Type[] { issuer, serialNumber });
  }
}
