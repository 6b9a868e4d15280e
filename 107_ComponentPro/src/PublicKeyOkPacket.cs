/*
 * Carries a key algorithm name and a key blob under type bc, the same type value that
 * ClientAuthenticator parses as a prompt request. Fields are read and written name first, then
 * blob, and read failures become c_cu.
 */
using System;



using ComponentPro;


internal class PublicKeyOkPacket : SshPacket
{
    private string keyAlgorithm;

    private byte[] keyBlob;

    public PublicKeyOkPacket(c_dq reader) : base(c_cr.bc)
    {
        try {
            this.keyAlgorithm = reader.c_c451aec8();
            this.keyBlob = reader.c_c3ea32ad();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public PublicKeyOkPacket(string keyAlgorithm, byte[] keyBlob) : base(c_cr.bc)
    {
        this.keyAlgorithm = keyAlgorithm;
        this.keyBlob = keyBlob;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_759a07c9(this.keyAlgorithm);
        writer.c_daf67898(this.keyBlob);
    }
}
