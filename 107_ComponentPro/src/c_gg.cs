/*
 * Message of type c_cr.i holding one byte array. The packet constructor reads the array and
 * rewraps read errors as c_cu, while c_759a07c9 writes the array back with the same array writer.
 */
using System;

internal class c_gg : c_co
{
    private byte[] data;

    public c_gg(c_dq packet)
        : base(c_cr.i)
    {
        try
        {
            this.data = packet.c_c3ea32ad();
        }
        catch (Exception exception)
        {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", exception);
        }
    }
    
    public c_gg(byte[] bytes)
        : base(c_cr.i)
    {
        // The array is kept as passed, without a copy.
        this.data = bytes;
    }

    public byte[] c_4011c6b4()
    {
        return this.data;
    }
    
    protected override void c_759a07c9(c_dq writer)
    {
        writer.c_daf67898(this.data);
    }
}
