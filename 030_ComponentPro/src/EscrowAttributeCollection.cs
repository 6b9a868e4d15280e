using System.Collections;

/// <summary>
/// A collection of tagged string attribute values.
/// </summary>
internal class EscrowAttributeCollection : Asn1Collection, IAsn1Type
{
  internal EscrowAttributeCollection() : base(Asn1Tag.Sequence) {}
  IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
  {
    IAsn1Type child = null;
    // Only indexes 0x00010001, 0x00010002 and 0x00010006 are accepted. Each is wrapped with tag
    // number index minus 0x10000, that is 1, 2 or 6. Other children are refused with null.
    switch (index)
    {
      case 0x00010001:
      case 0x00010002:
      case 0x00010006:
        child = new Asn1TaggedValue(new Asn1String(), index - 0x00010000, Asn1Tag.IA5String);
        break;
      default:
        return null;
    }
    Add(child);
    return child;
  }
  
  /// <summary>
  /// Adds an item with the provided attribute type and value to the collection.
  /// </summary>
  public void Add(string value, EscrowAttributeType type)
  {
    // Encoding.ASCII turns non-ASCII characters into '?', and a null value throws.
    Add(new Asn1TaggedValue(new Asn1String(Asn1Tag.IA5String, System.Text.Encoding.ASCII.GetBytes(value)), (int)type, Asn1Tag.IA5String));
  }

  /// <summary>
  /// Retrieves all values of the specified attribute type from this object.
  /// </summary>
  public string[] GetValues(EscrowAttributeType type)
  {
    int tagNumber = (int)type;
    System.Collections.ArrayList values = new System.Collections.ArrayList();
    // Values come back in collection order. The result is an empty array when the type is absent.
    foreach(Asn1TaggedValue item in this)
      if (item.TagNumber == tagNumber)
        values.Add(((Asn1String)item.Inner).Text);
    return (string[])values.ToArray(typeof(string));
  }
}
