using System;

namespace ComponentPro.Security.Cryptography.Pkcs
{
  /// <summary>
  /// The SecureMimeCapabilities class represents the S/MIME capabilities attribute.
  /// See RFC 2633 for more information.
  /// </summary>
  internal class SecureMimeCapabilities : Asn1Collection, IAsn1Type
  {
    internal SecureMimeCapabilities() : base(Asn1Tag.Sequence) {}
    /// <summary>
    /// Every child of the sequence becomes a capability, whatever its tag or index. Each one is
    /// appended in input order.
    /// </summary>
    IAsn1Type IAsn1Type.CreateChild(Asn1Tag tag, bool constructed, int index)
    {
      IAsn1Type child = new SecureMimeCapability();
      base.Add(child);
      return child;
    }
    
    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <value>A <see cref="SecureMimeCapability"/>.</value>
    public SecureMimeCapability this[int index]
    {
      get { return (SecureMimeCapability)base[index]; }
      set
      {
        // Null elements are refused here, as in Add and Insert.
        if (value == null)
          throw new ArgumentNullException("value");
        base[index] = value;
      }
    }

    /// <summary>
    /// Gets the <see cref="SecureMimeCapability"/> having the specified capability identifier.
    /// </summary>
    /// <value>A <see cref="SecureMimeCapability"/>.</value>
    public SecureMimeCapability this[string oid]
    {
      get
      {
        if (oid == null)
          throw new ArgumentNullException("oid");

        // This is a linear search on the exact dotted OID string. When an identifier repeats, the
        // first match wins; when none matches, null is returned.
        foreach(SecureMimeCapability capability in this)
          if (capability.Oid.Value == oid)
            return capability;
        return null;
      }
    }

    /// <summary>
    /// Adds an element to the collection.
    /// </summary>
    public void Add(SecureMimeCapability capability)
    {
      if (capability == null)
        throw new ArgumentNullException("capability");
		base.Add(capability);
    }

    /// <summary>
    /// Inserts the specified element into the collection.
    /// </summary>
    public void Insert(SecureMimeCapability capability)
    {
      if (capability == null)
        throw new ArgumentNullException("capability");
		base.Insert(capability);
    }

    /// <summary>
    /// Copies the elements of the <see cref="Asn1Collection"/> to an Array,
    /// starting at a particular index.
    /// </summary>
    /// <param name="array">
    /// The one-dimensional <see cref="System.Array"/> that is the destination of the elements copied from <see cref="Asn1Collection"/>.
    /// The <see cref="System.Array"/> must have zero-based indexing.
    /// </param>
    /// <param name="index">The zero-based index in array at which copying begins.</param>
    public void CopyTo(SecureMimeCapability[] array, int index)
    {
      base.CopyTo(array, index);
    }
  }
}
