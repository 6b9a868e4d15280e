/*
 * Carries RC2 parameters, an IV octet string and an effective key bit count, encoded as an ASN.1
 * SEQUENCE with the IV first. Decoding fills the readonly _iv and _bits objects in place, because
 * CreateChild hands back these existing instances instead of creating new ones.
 */
using System.Security.Cryptography;

internal class AlgorithmParametersRC2 : AsnValue
{
    public byte[] GetIv()
    {
        // Returns a copy, so callers cannot change the stored IV bytes.
        return (byte[])_iv.Value.Clone();
    }
    public int EffectiveKeyBits
    {
        get
        {
            return _bits.ToInt32();
        }
    }
    private readonly AsnOctetString _iv = new AsnOctetString();
    private readonly AsnInt32 _bits = new AsnInt32();
    private bool _hasVersion;
    public AlgorithmParametersRC2()
    {
    }

    public AlgorithmParametersRC2(byte[] iv, int bits)
    {
        _iv = new AsnOctetString(iv);
        _bits = new AsnInt32(bits);
    }

    void AsnValue.BeginDecode(AsnTag tag, bool constructed, int length)
    {
        AsnTagChecker.Check(AsnTag.SEQUENCE, tag, constructed);
    }
    AsnValue AsnValue.CreateChild(AsnTag tag, bool constructed, int index)
    {
        int childIndex = index;
        switch (childIndex)
        {
            case 0:
                return _iv;
            case 1:
                _hasVersion = true;
                return _bits;
            default:
                return null;
        }
    }
    void AsnValue.BeforeChild(byte[] data, int index, int tagStart)
    {
    }
    void AsnValue.AfterDecode()
    {
        // This flag is set only when a second element was seen, so a SEQUENCE holding just the IV
        // is rejected.
        if (!_hasVersion)
        {
            throw new CryptographicException("Invalid PBEParameter.");
        }
    }
    void AsnValue.Encode(AsnWriter writer)
    {
        writer.WriteSequence(new AsnValue[] { _iv, _bits });
    }
}
