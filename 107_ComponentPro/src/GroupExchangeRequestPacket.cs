/*
 * Represents a group size request in one of two layouts, chosen by packet type. Type i carries
 * only the preferred size; other types carry minimum, preferred and maximum. For the short form
 * the bounds are derived, so Minimum and Maximum are always set. That lets
 * DiffieHellmanGroupExchange choose sizes the same way for both layouts.
 */
using System;



using ComponentPro;


internal class GroupExchangeRequestPacket : SshPacket
{
    private readonly int maximum;

    private readonly int minimum;

    private readonly int preferred;

    public GroupExchangeRequestPacket(int preferred) : base(c_cr.i)
    {
        this.preferred = preferred;
        // Example: preferred 1024 gives minimum 512 and maximum 2048, while preferred 4096 gives
        // 512 and 4096. The derived range therefore always contains preferred.
        this.minimum = System.Math.Min(512, this.preferred);
        this.maximum = System.Math.Max(2048, this.preferred);
    }

    public GroupExchangeRequestPacket(c_dq reader, c_cr packetType) : base(packetType)
    {
        try {
            if (this.PacketType != c_cr.i)
            {
                this.minimum = reader.c_fe98c5a6();
                this.preferred = reader.c_fe98c5a6();
                this.maximum = reader.c_fe98c5a6();
            }
            else
            {
                this.preferred = reader.c_fe98c5a6();
                this.minimum = System.Math.Min(512, this.preferred);
                this.maximum = System.Math.Max(2048, this.preferred);
            }
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    protected override void WritePayload(c_dq writer)
    {
        // Bounds are written only for the full layout, which mirrors the reader constructor, so
        // the short layout sends preferred alone.
        if (this.PacketType != c_cr.i)
        {
            writer.c_759a07c9(this.minimum);
        }

        writer.c_759a07c9(this.preferred);
        if (this.PacketType != c_cr.i)
        {
            writer.c_759a07c9(this.maximum);
        }
    }

    /// <summary>
    /// The exchange hash also uses this flag to leave out the derived bounds.
    /// </summary>
    public bool IsOldRequest
    {
        get {
            return this.PacketType == c_cr.i;
        }
    }

    public int Minimum
    {
        get {
            return this.minimum;
        }
    }

    public int Maximum
    {
        get {
            return this.maximum;
        }
    }

    public int Preferred
    {
        get {
            return this.preferred;
        }
    }
}
