/*
 * c_ef holds a list of c_be items under c_bn.ba. The list comes from a given list, from a single
 * item, or from a c_if packet as a count followed by that many items. c_4a9bcaae writes the count,
 * then each item in list order.
 */
using System;
using System.Collections.Generic;

internal class c_ef : c_bg
{
    private readonly List<c_be> entries;
    public c_ef(List<c_be> list) : base(c_bn.ba)
    {
        // The given list is kept by reference, so later changes by the caller show up in what is
        // written.
        entries = list;
    }
    public c_ef(c_be item) : base(c_bn.ba)
    {
        entries = new List<c_be>(1);
        entries.Add(item);
    }
    public c_ef(c_if packet, int protocolVersion) : base(c_bn.ba)
    {
        // The count comes straight from the packet; the list grows as each entry is read.
        int count = packet.c_fe98c5a6();
        entries = new List<c_be>();
        for (int i = 0; i < count; i++)
        {
            c_be item = new c_be(packet, protocolVersion);
            entries.Add(item);
        }
    }
    public override void c_4a9bcaae(c_if packet)
    {
        packet.c_759a07c9(entries.Count);
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].c_71d81278(packet);
        }
    }
}
