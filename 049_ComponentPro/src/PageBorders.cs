/*
 * Holds six c_C4A border entries, either freshly constructed or each parsed from a 4-byte slice of
 * one property value, and exposes them by index or through named accessors. Index 0 is left, 1
 * top, 2 bottom and 3 right; indexes 4 and 5 only have the generic names FifthBorder and
 * SixthBorder.
 */
using System;

[CLSCompliant(false)]
internal class PageBorders
{
    private c_C4A[] _borders = new c_C4A[6];

    internal PageBorders()
    {
        InitializeBorders();
    }

    internal PageBorders(c_W5A properties)
    {
        // A null property set gives the same default entries as the parameterless constructor.
        if (properties == null)
        {
            InitializeBorders();
        }
        else
        {
            byte[] data = properties.c_HC3(54789);
            // When c_HC3 returns null, 24 zero bytes are parsed instead, which keeps the six
            // slices at offsets 0, 4, 8, 12, 16 and 20 inside the array.
            if (data == null)
            {
                data = new byte[24];
            }
            for (int i = 0; i < 6; i++)
            {
                _borders[i] = new c_C4A(data, (4 * i));
            }
        }
    }

    internal c_C4A this[int index]
    {
        // Indexes outside 0–5 throw IndexOutOfRangeException from the array.
        get { return _borders[index]; }
        set { _borders[index] = value; }
    }

    internal c_C4A TopBorder
    {
        get { return _borders[1]; }
        set { _borders[1] = value; }
    }

    internal c_C4A RightBorder
    {
        get { return _borders[3]; }
        set { _borders[3] = value; }
    }

    internal c_C4A LeftBorder
    {
        get { return _borders[0]; }
        set { _borders[0] = value; }
    }

    internal c_C4A BottomBorder
    {
        get { return _borders[2]; }
        set { _borders[2] = value; }
    }

    internal c_C4A FifthBorder
    {
        get { return _borders[4]; }
        set { _borders[4] = value; }
    }

    internal c_C4A SixthBorder
    {
        get { return _borders[5]; }
        set { _borders[5] = value; }
    }

    private void InitializeBorders()
    {
        for (int i = 0; i < 6; i++)
        {
            _borders[i] = new c_C4A();
        }
    }
}
