/*
 * Carries one unsigned sequence number under type c, read with c_69beebce and written with
 * c_25a5bb06. Parse errors surface as c_cu, as in the other packets.
 */
using System;



using ComponentPro;


internal class UnimplementedPacket : SshPacket
{
    private readonly uint sequenceNumber;

    public UnimplementedPacket(c_dq reader) : base(c_cr.c)
    {
        try {
            this.sequenceNumber = reader.c_69beebce();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public UnimplementedPacket(uint sequenceNumber) : base(c_cr.c)
    {
        this.sequenceNumber = sequenceNumber;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_25a5bb06(this.sequenceNumber);
    }

    public uint SequenceNumber
    {
        get {
            return this.sequenceNumber;
        }
    }
}
