/*
 * Base for keyed hash algorithms that keeps its own copy of the key: both accessors clone the
 * array, the setter refuses changes while State is nonzero, and Dispose zeroes the key before
 * dropping it.
 */
using System.Security.Cryptography;

internal abstract class HmacBase : System.Security.Cryptography.HashAlgorithm
{
    protected byte[] keyValue;

    protected HmacBase()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (keyValue != null)
        {
            System.Array.Clear(keyValue, 0, keyValue.Length);
            keyValue = null;
        }
        base.Dispose(disposing);
    }

    public virtual byte[] Key
    {
        get { return (byte[])keyValue.Clone(); }
        set
        {
            if (this.State != 0)
            {
                throw new CryptographicException("Cannot change key when hash transform is in progress.");
            }
            keyValue = (byte[])value.Clone();
        }
    }

}
