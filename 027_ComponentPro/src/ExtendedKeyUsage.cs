/*
 * Keeps a SEQUENCE of object identifiers for extended key usages. Each one is stored as an
 * AsnObjectIdentifier in the base collection and exposed as a plain ObjectIdentifier.
 */
using System;
using ComponentPro.Security;
using ComponentPro.Security.Cryptography;

// <summary>
// Represents the "ExtKeyUsageSyntax" type from RFC 5280.
// </summary>
class ExtendedKeyUsage : CryptographicCollection, IAsnElement
{
	internal ExtendedKeyUsage()
    :
        base(AsnTag.Sequence)
    {
    }
	
    IAsnElement IAsnElement.CreateChild(AsnTag implicitTagClass, bool constructed, int implicitTagNumber)
    {
        // Every child, whatever its tag, is decoded as an object identifier and appended in the
        // order it arrives.
        IAsnElement pn = new AsnObjectIdentifier();
        base.Add(pn);
        return pn;
    }

	public ObjectIdentifier this[int index]
	{
		get 
		{
			return ((AsnObjectIdentifier) base[index]).Oid;
		}
		set 
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			base[index] = new AsnObjectIdentifier(value);
		}
	}

	public void Add(ObjectIdentifier oid)
	{
        if (oid == null)
        {
            throw new ArgumentNullException("oid");
        }
        base.Add(new AsnObjectIdentifier(oid));
	}
}
