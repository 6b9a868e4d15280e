// Written from their callers (c_ABB, CellMarker): a shape's client anchor record and a table cell's descriptor as CellMarker keeps it.
using System;
using System.IO;
using ComponentPro.Win32;

/// <summary>A shape's anchor or client data record body: one 32-bit value.</summary>
internal class c_ZAB
{
    internal long c_P5L;

    internal void c_TYB(Stream stream)
    {
        c_P5L = (uint)c_J7A.c_SKE(stream);
    }

    internal void c_FOB(Stream stream)
    {
        c_J7A.c_KRC(stream, (int)c_P5L);
    }
}

/// <summary>A table cell's descriptor (TC, twenty bytes): the flags, the preferred width and four borders (top, left, bottom, right).</summary>
[CLSCompliant(false)]
internal class c_W6A : c_N4A
{
    internal ushort c_P06;
    internal short Width;
    internal c_J6A c_F43 = new c_J6A();
    internal c_J6A c_E43 = new c_J6A();
    internal c_J6A c_H43 = new c_J6A();
    internal c_J6A c_G43 = new c_J6A();

    internal override int c_QYB { get { return 20; } }

    internal override void c_ZCC(byte[] data, int offset)
    {
        c_P06 = BitConverter.ToUInt16(data, offset);
        Width = BitConverter.ToInt16(data, offset + 2);
        c_F43 = new c_J6A(data, offset + 4);
        c_E43 = new c_J6A(data, offset + 8);
        c_H43 = new c_J6A(data, offset + 12);
        c_G43 = new c_J6A(data, offset + 16);
    }

    internal override int c_CBC(byte[] data, int offset)
    {
        BitConverter.GetBytes(c_P06).CopyTo(data, offset);
        BitConverter.GetBytes(Width).CopyTo(data, offset + 2);
        c_F43.c_CBC(data, offset + 4);
        c_E43.c_CBC(data, offset + 8);
        c_H43.c_CBC(data, offset + 12);
        c_G43.c_CBC(data, offset + 16);
        return 20;
    }
}
