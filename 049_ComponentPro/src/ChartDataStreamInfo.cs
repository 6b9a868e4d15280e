/// <summary>
/// Reads and writes a chart data stream: a header at _offset holding a total length, a sub-stream
/// count and a table of (type id, offset) pairs, with offsets relative to _offset, followed by the
/// sub-stream bodies. Read walks the table and hands each body to a c_SOLLETRO; bodies whose c_QZB
/// is below 2 are prefs that are consumed and removed from the list rather than kept. The type-0
/// pref holds a name table whose strings depend on the code page from the type-1 pref, so it is
/// only located at first and parsed later. Write does the reverse: it temporarily inserts those
/// pref entries, writes the bodies, then goes back to fill in the table and the length.
/// </summary>
class ChartDataStreamInfo
{
    private const int InvalidValue = -2147483648;
    private const short UnicodeCodePage = 1200;
    private int _offset; // data streamreader/writer offset         
    private int _length; // data stream source length            
    private System.Guid _type;
    private System.Collections.Generic.List<c_SOLLETRO> _subStreams = new System.Collections.Generic.List<c_SOLLETRO>();
    /// <summary>
    /// Stays -1 until a type-1 pref is read; any value other than 1200 makes ReadNames use c_ARR
    /// instead of c_KRR.
    /// </summary>
    private short _codePage = -1; // codepage         
    /// <summary>
    /// Set when the type-0 pref is met and cleared once its names are read, so the name table is
    /// parsed at most once per Read.
    /// </summary>
    private ObjectPoolInfo _objectPool; // object pool stream

    public int Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }
    public System.Guid TypeId
    {
        get { return _type; }
        set { _type = value; }
    }
    public int Length
    {
        get { return _length; }
        set { _length = value; }
    }
    public int Count
    {
        get { return _subStreams.Count; }
    }
    public System.Collections.Generic.List<c_SOLLETRO> SubStreams
    {
        get { return _subStreams; }
    }

    public ChartDataStreamInfo(System.Guid type, int offset)
    {
        _type = type;
        _offset = offset; // value indict the chart data stream decribe info position
    }

    public void Read(System.IO.Stream stream)
    {
        byte[] data = new byte[4];
        // The header starts at _offset: length, then count, then the table of pairs.
        stream.Position = _offset;

        _length = c_AX.c_SKE(stream, data);
        // Each table entry is a pair of four-byte values, so at least count × 8 bytes must remain.
        int subStreamCount = ReadCount(stream, data, 4 * 2);
        System.Collections.Generic.List<int> offsets = new System.Collections.Generic.List<int>();
        int TID, TOffset, nextOffset = 0;

        // read sub stream type and position offset info
        for (int index = 0; index < subStreamCount; index++)
        {
            TID = c_AX.c_SKE(stream, data);
            TOffset = c_AX.c_SKE(stream, data);
            // The long cast keeps _offset + TOffset from overflowing before the bounds check.
            if (TOffset < 0 || (long)_offset + TOffset > stream.Length)
            {
                throw new System.IO.IOException("Invalid chart data stream offset.");
            }
            _subStreams.Add(new c_SOLLETRO(TID));
            offsets.Add(TOffset);
        }
        // _length acts as an end marker so the last sub-stream also gets a size; with offsets 16
        // and 40 and a length of 100, the sizes are 24 and 60.
        offsets.Add(_length);

        // read sub stream         
        System.Collections.Generic.Dictionary<int, string> names = null;
        for (int index = 0; index < subStreamCount; index++)
        {
            var s = _subStreams[index];
            TOffset = offsets[index];
            nextOffset = offsets[index + 1];
            // seek to startpos            
            stream.Position = _offset + offsets[index];

            // Offsets that are not ascending give a negative size here and are rejected.
            int subStreamLength = nextOffset - TOffset;
            if (subStreamLength < 0)
            {
                throw new System.IO.IOException("Invalid chart data stream length.");
            }
            if (s.c_QZB < 2)
            {
                // pref streams are not kept in the list
                ReadPref(s, stream, subStreamLength, ref names);

                // Removing from both lists and stepping index back keeps offsets[index + 1]
                // pointing at the end of the current entry.
                _subStreams.RemoveAt(index);
                offsets.RemoveAt(index);
                subStreamCount--;
                index--;

                continue;
            }

            // Parses the name table before the first regular sub-stream if no type-1 pref has
            // triggered it yet.
            ReadPendingNames(stream, ref names);
            s.c_ZCC(stream, subStreamLength);
            // set name to defined type
            string name;
            // Names are matched to sub-streams by their c_QZB value.
            if (names != null && names.TryGetValue(s.c_QZB, out name))
            {
                s.c_OZ = name;
            }
        }
    }

    private void ReadPendingNames(System.IO.Stream stream, ref System.Collections.Generic.Dictionary<int, string> names)
    {

        if (_objectPool != null)
        {
            names = ReadObjectPoolNames(stream, _objectPool);

            _objectPool = null;
        }
    }

    private System.Collections.Generic.Dictionary<int, string> ReadObjectPoolNames(System.IO.Stream stream, ObjectPoolInfo objectPool)
    {
        // save position        
        long pos = stream.Position;

        // seek object pool offset
        stream.Position = objectPool.Offset;
        // read obj names
        var data = ReadNames(stream);

        // restore position
        stream.Position = pos;

        return data;
    }

    private void ReadPref(c_SOLLETRO subStream, System.IO.Stream stream, int length, ref System.Collections.Generic.Dictionary<int, string> names)
    {
        // read pref datastream         
        var type = subStream.c_QZB;

        if (type == 0)
        {
            _objectPool = new ObjectPoolInfo();
            // Only the position and length are recorded here; the names are parsed once the code
            // page is known.
            _objectPool.Offset = stream.Position;
            _objectPool.Length = length;
            // skip obj 
            stream.Position += length;

            return;
        }
        subStream.c_ZCC(stream, length);

        // find obj names
        if (subStream.c_QZB == 1)
        {
            // The code page must be set before ReadPendingNames so the strings are decoded with
            // it.
            _codePage = (short)subStream.c_GBC;

            ReadPendingNames(stream, ref names);

        }
    }

    private System.Collections.Generic.Dictionary<int, string> ReadNames(System.IO.Stream stream)
    {
        // obj count
        byte[] data = new byte[4];
        // Four bytes per entry is only the id, a lower bound for the size check.
        int nameCount = ReadCount(stream, data, 4);

        System.Collections.Generic.Dictionary<int, string> result = new System.Collections.Generic.Dictionary<int, string>();
        for (int index = 0; index < nameCount; index++)
        {
            int TId = c_AX.c_SKE(stream, data);
            string TName = _codePage != UnicodeCodePage ? c_AX.c_ARR(stream, -1) : c_AX.c_KRR(stream, -1);

            // Duplicate ids make Dictionary.Add throw.
            result.Add(TId, TName);
        }
        return result;
    }

    private static int ReadCount(System.IO.Stream stream, byte[] data, int entrySize)
    {
        int count = c_AX.c_SKE(stream, data);
        long remaining = stream.Length - stream.Position;
        // Casting to long keeps count × entrySize from overflowing; a count of 3 with 8-byte
        // entries needs 24 remaining bytes.
        if (count < 0 || (long)count * entrySize > remaining)
        {
            throw new System.IO.IOException("Invalid chart data stream count.");
        }
        return count;
    }

    public void Write(System.IO.Stream stream)
    {
        // Offsets in the table are written relative to this start.
        _offset = (int)stream.Position;

        // length placeholder      
        c_AX.c_KRC(stream, 0);

        var names = CollectNames();

        c_SOLLETRO s = new c_SOLLETRO(1);
        s.c_THW = c_LU.D;
        s.c_GBC = (names.Count == 0 ? (short)1251 : (short)(-535));
        // When a name pref was inserted at index 0, this one goes after it, at index 1.
        _subStreams.Insert(names.Count > 0 ? 1 : 0, s);

        int TCount = _subStreams.Count;
        c_AX.c_KRC(stream, TCount);

        // write type,offset info
        stream.Position += TCount * 4 * 2;
        System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();
        int index_1;
        for (index_1 = 0; index_1 < TCount; index_1++)
        {
            var t = _subStreams[index_1];

            positions.Add((int)stream.Position);
            t.c_HPC(stream);
        }
        long end = stream.Position;
        // The table follows the length and count at _offset + 8.
        stream.Position = _offset + 8;
        for (int index = 0, count = positions.Count; index < count; index++)
        {
            int pos = positions[index] - _offset;
            c_AX.c_KRC(stream, _subStreams[index].c_QZB);
            c_AX.c_KRC(stream, pos);
        }
        // Removes the one or two pref entries inserted above, leaving the list as it was before
        // Write.
        _subStreams.RemoveRange(0, names.Count > 0 ? 2 : 1);

        _length = (int)(end - _offset);
        stream.Position = _offset;
        // Back-patches the placeholder written at _offset, then returns to the end of the data.
        c_AX.c_KRC(stream, _length);

        stream.Position = end;
    }

    private System.Collections.Generic.Dictionary<int, string> CollectNames()
    {
        System.Collections.Generic.Dictionary<int, string> names = new System.Collections.Generic.Dictionary<int, string>();
        for (int index = 0, count = _subStreams.Count; index < count; index++)
        {
            var s = _subStreams[index];
            if (s.c_OZ != null)
            {
                // Two sub-streams with the same c_QZB and a name make Add throw.
                names.Add(s.c_QZB, s.c_OZ);
            }
        }
        if (names.Count > 0)
        {
            // The type-0 pref carries the collected names dictionary in c_GBC.
            c_SOLLETRO t = new c_SOLLETRO(0);
            t.c_GBC = names;

            // add at first position
            _subStreams.Insert(0, t);
        }

        return names;
    }

    // obj pool offset info
    private class ObjectPoolInfo
    {
        public long Offset; // object pool offset in datastream 
        public int Length; // object stream length
    }
}
