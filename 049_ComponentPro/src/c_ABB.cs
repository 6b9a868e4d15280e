/*
 * Reads and writes a run of records, each led by a c_OAB header whose c_RB7 type picks how its
 * body is handled. c_TYB walks the stream up to a given length, keeping every header, filling
 * _shape, _properties or _anchor, and skipping bodies of other types. c_FOB ignores what was read.
 * It builds a fixed property list, then writes an outer header sized by c_QYB, the shape record,
 * the property record and an anchor record, in that order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
internal class c_ABB : c_J7A
{
    private const int RecordHeaderSize = 8;
    private const int PropertyTableHeaderSize = 8;
    private const int PropertySize = 6;
    private const int AnchorSize = 4;
    /// <summary>
    /// _shape and _anchor hold only the last record of their kind that c_TYB met; _headers keeps
    /// every header, in order.
    /// </summary>
    private c_KAB _shape;
    private List<c_JAB> _properties;
    private c_ZAB _anchor;
    private List<c_OAB> _headers;
    public c_ABB()
    {
        _properties = new List<c_JAB>();
    }
    /// <summary>
    /// Tamanho total dos registros gravados.
    /// </summary>
    public int c_QYB
    {
        // Counts the bytes c_FOB writes after the outer header: 16 for the shape record (8-byte
        // header plus 8-byte body), the property record, and 12 for the anchor record (8 plus 4).
        // With the default properties that is 16 + 64 + 12 = 92.
        get
        {
            int size = 0;
            size += 16;
            size += GetPropertiesSize();
            size += 12;
            return size;
        }
    }
    /// <summary>
    /// Lê os registros a partir da stream.
    /// </summary>
    public void c_TYB(Stream stream, uint length)
    {
        _headers = new List<c_OAB>();
        uint end = (uint)stream.Position + length;
        while (stream.Position < end)
        {
            c_OAB header = new c_OAB();
            header.c_TYB(stream);
            _headers.Add(header);
            switch (header.c_RB7)
            {
                case c_GBB.M:
                    _shape = new c_KAB();
                    _shape.c_TYB(stream);
                    break;
                case c_GBB.L:
                    ReadProperties(stream, header);
                    break;
                case c_GBB.P:
                case c_GBB.Q:
                case c_GBB.R:
                    _anchor = new c_ZAB();
                    _anchor.c_TYB(stream);
                    break;
                // Only this case moves on by the header's length; the other cases depend on their
                // readers consuming exactly the body.
                default:
                    stream.Position += header.c_QYB;
                    break;
            }
        }
    }
    /// <summary>
    /// Grava os registros na stream.
    /// </summary>
    public void c_FOB(Stream stream)
    {
        // Must run before c_QYB is read below, since the outer length is computed from this list;
        // properties read earlier are discarded.
        CreateDefaultProperties();
        c_OAB header = new c_OAB();
        header.c_RB7 = c_GBB.E;
        header.c_SB7 = 0u;
        header.c_QYB = (uint)c_QYB;
        header.c_HUD = 15u;
        header.c_FOB(stream);
        WriteShapeRecord(stream);
        WriteProperties(stream);
        _anchor = new c_ZAB();
        _anchor.c_P5L = 120L;
        header = new c_OAB();
        header.c_RB7 = c_GBB.R;
        header.c_QYB = 4u;
        header.c_SB7 = 0u;
        header.c_HUD = 0u;
        header.c_FOB(stream);
        _anchor.c_FOB(stream);
    }
    private void ReadProperties(Stream stream, c_OAB header)
    {
        // Each fixed property entry is 6 bytes; variable data follows all entries, so the entry
        // count is taken from the record instance.
        int count = (int)header.c_SB7;
        // Stops at the entry count taken from the instance or once the bytes read reach the header
        // length, whichever comes first.
        for (int read = 0, index = 0; index < count && read < header.c_QYB; index++)
        {
            c_JAB property = new c_JAB();
            read += property.c_TYB(stream);
            _properties.Add(property);
        }
        // Complex entries (c_HFZ) get their data in this second pass, in entry order.
        for (int i = 0; i < _properties.Count; i++)
        {
            if (_properties[i].c_HFZ)
            {
                stream.Read(_properties[i].c_LT7, 0, _properties[i].c_LT7.Length);
            }
        }
    }
    private void WriteProperties(Stream stream)
    {
        c_OAB header = new c_OAB();
        header.c_RB7 = c_GBB.L;
        // GetPropertiesSize includes the 8-byte header, so it is removed here: 64 - 8 = 56 for the
        // defaults.
        header.c_QYB = (uint)(GetPropertiesSize() - PropertyTableHeaderSize);
        header.c_SB7 = 4u;
        header.c_HUD = 3u;
        header.c_FOB(stream);
        for (int i = 0; i < _properties.Count; i++)
        {
            _properties[i].c_FOB(stream);
        }
        for (int i = 0; i < _properties.Count; i++)
        {
            if (_properties[i].c_HFZ)
            {
                stream.Write(_properties[i].c_LT7, 0, _properties[i].c_LT7.Length);
            }
        }
    }
    /// <summary>
    /// Adds the 8-byte header, 6 bytes per entry, and c_MT7 extra bytes for each complex entry. For
    /// the defaults this gives 8 + 6 + (6 + 32) + 6 + 6 = 64, where 32 is the UTF-16 length of the
    /// 16-character string.
    /// </summary>
    private int GetPropertiesSize()
    {
        int size = 0;
        if (_properties != null)
        {
            size += 8;
            for (int i = 0; i < _properties.Count; i++)
            {
                if (_properties[i].c_HFZ)
                {
                    size += (int)_properties[i].c_MT7 + PropertySize;
                }
                else
                {
                    size += PropertySize;
                }
            }
        }
        return size;
    }
    private void CreateDefaultProperties()
    {
        _properties = new List<c_JAB>();
        c_JAB property = new c_JAB();
        property.c_EM7 = true;
        property.c_HFZ = false;
        property.c_KT7 = 260;
        property.c_MT7 = 1u;
        _properties.Add(property);
        property = new c_JAB();
        property.c_EM7 = true;
        property.c_HFZ = true;
        property.c_KT7 = 261;
        property.c_LT7 = Encoding.Unicode.GetBytes("autowalls_ru_17\0");
        property.c_MT7 = (uint)property.c_LT7.Length;
        _properties.Add(property);
        property = new c_JAB();
        property.c_EM7 = false;
        property.c_HFZ = false;
        property.c_KT7 = 262;
        property.c_MT7 = 2u;
        _properties.Add(property);
        property = new c_JAB();
        property.c_EM7 = false;
        property.c_HFZ = false;
        property.c_KT7 = 511;
        property.c_MT7 = 524288u;
        _properties.Add(property);
    }
    private void WriteShapeRecord(Stream stream)
    {
        c_OAB header = new c_OAB();
        header.c_RB7 = c_GBB.M;
        header.c_SB7 = 75u;
        header.c_HUD = 2u;
        // Matches the 8-byte shape body that c_QYB counts.
        header.c_QYB = 8u;
        header.c_FOB(stream);
        c_KAB shape = new c_KAB();
        shape.c_RZW = 1026u;
        shape.c_OT7 = 2560u;
        shape.c_FOB(stream);
    }
}
