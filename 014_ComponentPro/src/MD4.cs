/*
 * Adapts the HashAlgorithm base class to an AbstractHash engine. Input slices are passed to
 * Update, HashFinal pads the data and calls Finalize, and Initialize resets the engine's state.
 */
using System.Security.Cryptography;

#pragma warning disable 435

internal class MD4 : HashAlgorithm
{

    #region HashAlgorithm implementation

    internal IHashTransform GetAbstractHash()
    {
        return _md;
    }

    public MD4() : this(false)
    {
    }

    internal MD4(bool isSSL)
    {
        // 128 bits matches the 16 bytes that AbstractHash.Finalize builds from its four state
        // words.
        this.HashSizeValue = 128;
        _md = new MD4CoreImplementation();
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
} // class MD4

#pragma warning restore 435
