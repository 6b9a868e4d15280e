/*
 * Exposes an AbstractHash engine through the framework MD5 base type. HashCore streams input into
 * Update, and HashFinal stores Finalize's 16-byte result as HashValue.
 */
using System.Security.Cryptography;

internal class MD5 : System.Security.Cryptography.MD5
{
    #region HashAlgorithm implementation

    internal IHashTransform GetAbstractHash()
    {
        return _md;
    }

    public MD5() : this(false)
    {
    }

    internal MD5(bool isSSL)
    {
        // The 128-bit size matches the four 32-bit state words written out by Finalize.
        this.HashSizeValue = 128;
        _md = new MD5CoreImplementation();
    }

    public override void Initialize()
    {
        _md.Initialize();
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        _md.Update(array, ibStart, cbSize);
    }

    protected override byte[] HashFinal()
    {
        return HashValue = _md.Finalize();
    }

    #endregion
    readonly AbstractHash _md;
} // class MD5
