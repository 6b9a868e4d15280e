/*
 * Represents one capability entry as an ASN.1 sequence of an object identifier and optional raw
 * parameters. An instance is either built from an identifier and encoded parameter bytes, or left
 * empty for the decoder. During decoding, BeginDecode checks the sequence tag, CreateChild hands
 * out the identifier and then the parameter holder, and EndDecode requires the identifier. Encode
 * writes the parameters only when they are present.
 */
namespace ComponentPro.Security.Cryptography.Pkcs
{
  /// <summary>
  /// The SecureMimeCapability class represents an S/MIME capability of the 
  /// sending agent for encryption and/or signing.
  /// <seealso cref="SecureMimeCapabilities"/>
  /// </summary>
  public class SecureMimeCapability : IAsn1Type
  {
    private Asn1ObjectIdentifier capabilityId = null;
    private Asn1RawData parameterData = null;

    /// <summary>
    /// Creates a new SecureMimeCapability instance.
    /// </summary>
    internal SecureMimeCapability() {}
    internal SecureMimeCapability(ObjectIdentifier oid) : this(oid, null) {}
    /// <summary>
    /// The parameter bytes are decoded into a raw-data holder rather than stored as given, so they
    /// must form one complete encoded element. A null array leaves the capability without
    /// parameters.
    /// </summary>
    internal SecureMimeCapability(ObjectIdentifier oid, byte[] parameters)
    {
      capabilityId = new Asn1ObjectIdentifier(oid);
      if (parameters != null)
      {
        Asn1RawData obj = new Asn1RawData();
        Asn1Util.Decode(obj, parameters);
        parameterData = obj;
      }
    }

    /// <summary>
    /// Reads through the identifier field, so it needs a constructor that takes an identifier or a
    /// finished decode first.
    /// </summary>
    internal ObjectIdentifier Oid { get { return capabilityId.Oid; } }

    /// <summary>
    /// Gets the parameters.
    /// </summary>
    /// <value>A byte array.</value>
    public byte[] Parameters
    {
      get
      {
        if (parameterData == null)
          return null;
        return parameterData.Value;
      }
    }

    /// <summary>
    /// The copy shares the identifier object with this instance, while the parameter holder goes
    /// through its own Clone.
    /// </summary>
    internal SecureMimeCapability Clone()
    {
      SecureMimeCapability capability = new SecureMimeCapability();
      capability.capabilityId = capabilityId;
      if (parameterData != null)
        capability.parameterData = parameterData.Clone();
      return capability;
  }
    void IAsn1Type.BeginDecode(Asn1Tag tag, bool constructed, int index)
    {
      Asn1Util.CheckTag(Asn1Tag.Sequence, tag, constructed);
    }
    
    /// <summary>
    /// Position 0 is the identifier and position 1 the parameters; any later element gets null.
    /// </summary>
    IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
    {
      switch (index)
      {
        case 0:
          capabilityId = new Asn1ObjectIdentifier();
          return capabilityId;
        case 1:
          parameterData = new Asn1RawData(); 
          return parameterData;
      }
      return null;
    }
    
    void IAsn1Type.SetValue(byte[] data, int offset, int count) { }
    
    void IAsn1Type.EndDecode()
    {
      if (capabilityId == null)
        throw new System.Security.Cryptography.CryptographicException("S/MIME capability does not contain an identifier.");
    }

    void IAsn1Type.Encode(Asn1Writer writer)
    {
      if (parameterData == null)
        writer.WriteSequence(new IAsn1Type[] { capabilityId });
      else
        writer.WriteSequence(new IAsn1Type[] { capabilityId, parameterData });
    }
  }
}
