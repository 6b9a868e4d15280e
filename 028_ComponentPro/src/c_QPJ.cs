/// <summary>
/// Value type bundling four byte-array fields, each null by default.
/// </summary>
internal struct c_QPJ
{
    public byte[] c_V4C;

    public byte[] c_OQJ;

    public byte[] c_DUJ;

    public byte[] c_EUJ;
}
