/*
 * Loads two byte blocks from a table stream, located by c_FD6/c_GD6 and c_YF6/c_ZF6 in a Fib, and
 * writes them back while recording their new positions. When c_G85 is positive and a
 * HeaderStoryTable is given, the constructor first reads the 32-bit offsets that lead each block
 * and shifts those past a point set by the header. It writes them back into the same stream before
 * copying the blocks, so the copies carry the adjusted offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
[System.CLSCompliantAttribute(false)]
internal class c_KBB
{
    private byte[] _descriptorData;
    private byte[] _plcfData;
    private List<int> _plcfOffsets;
    private List<int> _descriptorOffsets;
    internal c_KBB()
    {
    }
    /// <summary>
    /// Construtor da classe.
    /// </summary>
    /// <param name="header">O header da tabela.</param>
    /// <param name="stream">O stream da tabela atual.</param>
    internal c_KBB(Fib header, Stream stream, HeaderStoryTable reference)
    {
        int descriptorLength = header.c_GD6;
        int plcfLength = header.c_ZF6;
        CheckRange(stream, header.c_FD6, descriptorLength);
        CheckRange(stream, header.c_YF6, plcfLength);
        _descriptorData = new byte[descriptorLength];
        _plcfData = new byte[plcfLength];
        // Runs after the arrays exist, because c_TD7 uses their lengths to count offsets, and
        // before the reads below, which then pick up any rewritten offsets.
        AdjustOffsets(reference, header, stream);
        stream.Position = header.c_FD6;
        stream.Read(_descriptorData, 0, descriptorLength);
        stream.Position = header.c_YF6;
        stream.Read(_plcfData, 0, plcfLength);
    }
    /// <summary>
    /// Obtém os dados do cell descriptor byte 
    /// (contém informações das propriedades das células da tabela).
    /// </summary>
    internal byte[] c_X8Y
    {
        get
        {
            return _descriptorData;
        }
        set
        {
            _descriptorData = value;
        }
    }
    /// <summary>
    /// Obtém os dados do PLCF do cell descriptor byte 
    /// (contém informações das propriedades das células da tabela).
    /// </summary>
    internal byte[] c_W8Y
    {
        get
        {
            return _plcfData;
        }
        set
        {
            _plcfData = value;
        }
    }
    /// <summary>
    /// Grava o registro atual no arquivo.
    /// </summary>
    /// <param name="header">Header da tabela atual.</param>
    /// <param name="stream">O stream do arquivo que contém os registros. </param>
    internal void c_FOB(Fib header, Stream stream)
    {
        // Writes nothing unless both blocks are set; otherwise the header keeps its old positions
        // and lengths.
        if (_plcfData != null && _descriptorData != null)
        {
            // Each start is taken from the stream just before its write, so the second block lands
            // right after the first.
            header.c_FD6 = (int)stream.Position;
            stream.Write(_descriptorData, 0, _descriptorData.Length);
            header.c_GD6 = _descriptorData.Length;
            header.c_YF6 = (int)stream.Position;
            stream.Write(_plcfData, 0, _plcfData.Length);
            header.c_ZF6 = _plcfData.Length;
        }
    }
    /// <summary>
    /// Lê o registro atual a partir da stream do arquivo.
    /// </summary>
    internal void c_TD7(Fib header, Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        if (_descriptorData.Length > 0)
        {
            _descriptorOffsets = new List<int>();
            // A block of n+1 four-byte values followed by n two-byte entries is 6n+4 bytes, and
            // adding 2 then dividing by 6 gives n+1. For example, 22 bytes yields 4 offsets.
            int count = (_descriptorData.Length + 2) / 6;
            reader.BaseStream.Position = header.c_FD6;
            for (int i = 0; i < count; i++)
            {
                _descriptorOffsets.Add(reader.ReadInt32());
            }
        }
        if (_plcfData.Length > 0)
        {
            _plcfOffsets = new List<int>();
            int count = (_plcfData.Length + 2) / 6;
            reader.BaseStream.Position = header.c_YF6;
            for (int i = 0; i < count; i++)
            {
                _plcfOffsets.Add(reader.ReadInt32());
            }
        }
    }
    private static void CheckRange(Stream stream, int offset, int length)
    {
        // Rejects a negative length, or a positive one that starts before 0 or ends past the
        // stream; a zero length passes with any offset. The long sum cannot wrap. In a 100-byte
        // stream, offset 90 with length 20 fails.
        if (length < 0 || (length > 0 && (offset < 0 || (long)offset + length > stream.Length)))
        {
            throw new IOException("Invalid table data range.");
        }
    }
    private void AdjustOffsets(HeaderStoryTable reference, Fib header, Stream stream)
    {
        if (header.c_G85 > 0 && reference != null)
        {
            c_TD7(header, stream);
            if (UpdateOffsets(reference, header))
            {
                WriteOffsets(stream, header);
            }
        }
    }

    private bool UpdateOffsets(HeaderStoryTable reference, Fib header)
    {
        bool updated = false;
        if (header.c_G85 > 0 && reference != null)
        {
            // Offsets from start onward are changed; the shift comes from element 6 of the
            // reference's c_EZ5 and also sets end.
            int start = header.c_E85 + header.c_F85;
            int shift = reference.c_EZ5[6];
            int end = start + shift;
            if (_plcfOffsets != null)
            {
                updated = ShiftOffsets(true, start, end, shift);
            }
            // The descriptor list is shifted only if the PLCF shift succeeded, so without PLCF
            // offsets nothing is rewritten.
            if (_descriptorOffsets != null)
            {
                if (updated)
                    updated = ShiftOffsets(false, start, end, shift);
            }
        }
        return updated;
    }
    /// <summary>
    /// Example: offsets 0, 10, 20, 30, 40 with start 10 and shift 15 give end 25. Here first is 1
    /// and last is 3, so entries 1 to 3 become 10 and entry 4 becomes 25. If no offset reaches
    /// start or end, the list is left as is and false is returned.
    /// </summary>
    private bool ShiftOffsets(bool plcf, int start, int end, int shift)
    {
        int first = FindIndex(plcf, start);
        int last = FindIndex(plcf, end);
        if (first == int.MaxValue || last == int.MaxValue)
            return false;
        last++;
        FillRange(start, first, last, plcf);
        Subtract(last, shift, plcf);
        return true;
    }
    private void FillRange(int value, int from, int to, bool plcf)
    {
        List<int> offsets = plcf ? _plcfOffsets : _descriptorOffsets;
        for (int i = from; i < to; i++)
        {
            offsets[i] = value;
        }
    }
    private int FindIndex(bool plcf, int value)
    {
        List<int> offsets = plcf ? _plcfOffsets : _descriptorOffsets;
        int index = int.MaxValue;
        for (int i = 0, n = offsets.Count; i < n; i++)
        {
            if (offsets[i] >= value)
            {
                index = i; break;
            }
        }
        return index;
    }
    private void Subtract(int from, int shift, bool plcf)
    {
        List<int> offsets = plcf ? _plcfOffsets : _descriptorOffsets;
        for (int i = from, n = offsets.Count; i < n; i++)
        {
            offsets[i] = offsets[i] - shift;
        }
    }
    /// <summary>
    /// Overwrites only the leading offsets, in place in the source stream, so that stream must be
    /// writable; the two-byte entries after them are untouched.
    /// </summary>
    private void WriteOffsets(Stream stream, Fib header)
    {
        BinaryWriter bw = new BinaryWriter(stream);
        if (_descriptorOffsets != null)
        {
            bw.BaseStream.Position = header.c_FD6;
            for (int i = 0, n = _descriptorOffsets.Count; i < n; i++)
            {
                bw.Write(_descriptorOffsets[i]);
            }
        }
        if (_plcfOffsets != null)
        {
            bw.BaseStream.Position = header.c_YF6;
            for (int i = 0, n = _plcfOffsets.Count; i < n; i++)
            {
                bw.Write(_plcfOffsets[i]);
            }
        }
    }
}
