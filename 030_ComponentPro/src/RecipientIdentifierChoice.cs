/// <summary>
/// The recipient certificate identifier.
/// </summary>
internal class RecipientIdentifierChoice
{
  private IssuerAndSerialNumber issuerAndSerialNumber;
  private Asn1OctetString subjectKeyIdentifier;
  private IAsn1Type choice;

  /// <summary>
  /// Each public constructor sets exactly one alternative and wraps it with its context tag: 0 for
  /// the issuer-and-serial form, 2 for the key identifier.
  /// </summary>
  public RecipientIdentifierChoice(IssuerAndSerialNumber value)
  {
    issuerAndSerialNumber = value;
    choice = new Asn1TaggedValue(
      issuerAndSerialNumber, 0, Asn1Tag.Sequence);
  }
  public RecipientIdentifierChoice(Asn1OctetString value)
  {
    subjectKeyIdentifier = value;
    choice = new Asn1TaggedValue(
      subjectKeyIdentifier, 2, Asn1Tag.OctetString);
  }

  public RecipientIdentifier GetIdentifier()
  {
    if (issuerAndSerialNumber != null)
      return new RecipientIdentifier(issuerAndSerialNumber);
    else if (subjectKeyIdentifier != null)
      return new RecipientIdentifier(subjectKeyIdentifier);
    return null;
  }

  /// <summary>
  /// Builds an empty alternative chosen by index, with tag number equal to index minus 0x00010000.
  /// For example, 0x00010002 wraps an empty key identifier as tag 2.
  /// </summary>
  public RecipientIdentifierChoice(int index)
  {
    switch(index)
    {
      case 0x00010000:
        issuerAndSerialNumber = new IssuerAndSerialNumber();
        choice = new Asn1TaggedValue(issuerAndSerialNumber, 0, Asn1Tag.Sequence);
        break;
      case 0x00010002:
        subjectKeyIdentifier = new Asn1OctetString();
        choice = new Asn1TaggedValue(subjectKeyIdentifier, 2, Asn1Tag.OctetString);
        break;
      // Unknown indexes get the shared null value, and GetIdentifier then returns null because
      // neither field is set.
      default:
        choice = Asn1Null.Value;
        break;
    }
  }

  public IAsn1Type GetChoice()
  {
    return choice;
  }
}

/// <summary>
/// Handles the three originator alternatives by delegating every decode and encode callback to the
/// object that BeginDecode chose.
/// </summary>
internal class OriginatorIdentifierOrKey : IAsn1Type
{
  private IssuerAndSerialNumber issuerAndSerialNumber;
  private Asn1OctetString subjectKeyIdentifier;
  private OriginatorPublicKey originatorKey;
  private IAsn1Type choice;

  /// <summary>
  /// Returns an identifier for whichever alternative was decoded, or null when the index was
  /// unknown.
  /// </summary>
  public RecipientIdentifier GetIdentifier()
  {
    if (issuerAndSerialNumber != null)
      return new RecipientIdentifier(issuerAndSerialNumber);
    else if (subjectKeyIdentifier != null)
      return new RecipientIdentifier(subjectKeyIdentifier);
    else if (originatorKey != null)
      return new RecipientIdentifier(originatorKey);
    return null;
  }

  public OriginatorIdentifierOrKey() {}

  void IAsn1Type.BeginDecode(Asn1Tag tag, bool constructed, int index)
  {
    Asn1Util.CheckTag(Asn1Tag.Choice, tag, constructed);
    // Index 0 is the untagged issuer-and-serial form. 0x00010000 wraps a key identifier as tag 0,
    // and 0x00010001 wraps a public key as tag 1.
    switch(index)
    {
      case 0:
        choice = issuerAndSerialNumber = new IssuerAndSerialNumber();
        break;
      case 0x00010000:
        subjectKeyIdentifier = new Asn1OctetString();
        choice = new Asn1TaggedValue(subjectKeyIdentifier, 0, Asn1Tag.OctetString);
        break;
      case 0x00010001:
        originatorKey = new OriginatorPublicKey();
        choice = new Asn1TaggedValue(originatorKey, 1, Asn1Tag.Sequence);
        break;
      default:
        choice = Asn1Null.Value;
        break;
    }
    // The chosen object then checks the tag itself and starts its own decode.
    choice.BeginDecode(tag, constructed, index);
  }
  
  /// <summary>
  /// The null check covers calls made before BeginDecode has chosen an alternative.
  /// </summary>
  IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
  {
    return choice != null ? choice.CreateChild(tag, constructed, index) : null;
  }
  
  void IAsn1Type.SetValue(byte[] data, int offset, int count)
  {
    if (choice != null)
      choice.SetValue(data, offset, count);
  }
  
  void IAsn1Type.EndDecode()
  {
    if (choice != null)
      choice.EndDecode();
  }

  /// <summary>
  /// Unlike the decode callbacks, this has no null check. Encoding needs a prior BeginDecode,
  /// because the default constructor leaves choice null.
  /// </summary>
  void IAsn1Type.Encode(Asn1Writer writer)
  {
    choice.Encode(writer);
  }
}
