/*
 * Holds the two AlgorithmIdentifier parameters of a PBES2 scheme, key derivation first and
 * encryption second, and maps them to and from an ASN.1 SEQUENCE. During decoding, BeginDecode
 * checks the outer tag, CreateChild is called for each element by position, and AfterDecode checks
 * that both were read. Encoding writes the same two values in the same order.
 */
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

internal class AlgorithmParametersPBES2 : AsnValue
{
    private AlgorithmIdentifier _kdf;
    private AlgorithmIdentifier _encryt;
    public AlgorithmIdentifier Kdf
    {
        get
        {
            return  _kdf;
        }
    }
    public AlgorithmIdentifier Encryt
    {
        get
        {
            return _encryt;
        }
    }
    public AlgorithmParametersPBES2()
    {
    }
    public AlgorithmParametersPBES2(AlgorithmIdentifier kdf, AlgorithmIdentifier encryt)
    {
        this._kdf = kdf;
        this._encryt = encryt;
    }

    void AsnValue.BeginDecode(AsnTag tag, bool constructed, int length)
    {
        AsnTagChecker.Check(AsnTag.SEQUENCE, tag, constructed);
    }
    /// <summary>
    /// Child 0 is the key derivation identifier and child 1 the encryption one. Each call allocates
    /// a fresh identifier for the decoder to fill, and any further element gets null.
    /// </summary>
    AsnValue AsnValue.CreateChild(AsnTag tag, bool constructed, int index)
    {
        int childIndex = index;
        switch (childIndex)
        {
            case 0:
                this._kdf = new AlgorithmIdentifier();
                return this._kdf;
            case 1:
                this._encryt = new AlgorithmIdentifier();
                return this._encryt;
            default:
                return null;
        }
    }
    void AsnValue.BeforeChild(byte[] data, int index, int tagStart)
    {
    }
    void AsnValue.AfterDecode()
    {
        if (_kdf == null)
        {
            throw new CryptographicException("Key derivation algorithm not found in PBES2Parameters.");
        }
        if (_encryt == null)
        {
            throw new CryptographicException("Key encryption algorithm not found in PBES2Parameters.");
        }
    }
    void AsnValue.Encode(AsnWriter writer)
    {
        writer.WriteSequence(new AsnValue[] { _kdf, _encryt });
    }
}
