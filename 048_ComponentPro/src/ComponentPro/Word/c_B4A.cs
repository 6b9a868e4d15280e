/*
 * Reads and writes a table of bookmark names. The table has a 6-byte header whose bytes 2–5 hold
 * the name count, followed by each name as a 16-bit character count and its UTF-16 little-endian
 * characters. The reading constructor checks every count against the table length before
 * allocating or reading. Names added with c_JEC are written by c_CBC, which also records the
 * table's offset and length in the Fib. c_UUD looks up a name's position.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Binary structure that holds the bookmark names
    /// of a Word binary .doc file
    /// </summary>
    [CLSCompliant(false)]
    internal class c_B4A
    {
        private List<string> _names;
        private int _count;
        internal int c_ZQ5
        {
            // This is the stored count, which can differ from the list's size (c_PS5) after c_JEC
            // calls until c_CBC updates it.
            get { return (_count);}
            set { _count = value; }
        }
        internal string this[int index]
        {
            get { return (_names[index]); }
        }
        internal int c_PS5
        {
            get 
            { 
                // Returns 0 when the list is null.
                if (_names != null)
                    return(_names.Count);
                return(0);
            }
        }

        internal c_B4A(Stream stream, int length)
        {
            int headerSize = 6;
            long startPosition = stream.Position;
            byte[] buffer = new byte[headerSize];
            short charCount;
            int i;
            string name;

            stream.Read(buffer, 0, headerSize);
            _count = BitConverter.ToInt32(buffer, 2);
            // Each name needs at least its 2-byte character count, so a 26-byte table allows at
            // most (26 − 6) / 2 = 10 names.
            if (_count < 0 || (long)_count * 2 > (long)length - headerSize)
                throw new InvalidTableException("");
            _names = new List<string>(_count);
            for (i = 0; i < _count; i++)
            {
                stream.Read(buffer, 0, 2);
                charCount = BitConverter.ToInt16(buffer, 0);
                // The name's bytes must fit within the table as measured from its start: a
                // 3-character name needs 6 more bytes past its count field.
                if (charCount < 0 || stream.Position - startPosition + charCount * 2L > length)
                    throw new InvalidTableException("");
                byte[] nameBytes = new byte[charCount * 2];
                stream.Read(nameBytes, 0, nameBytes.Length);
                name = Encoding.Unicode.GetString(nameBytes);
                _names.Add(name);
            }
            long endPosition = stream.Position;
            if (endPosition - startPosition > length)
                throw new InvalidTableException("");
        }

        internal c_B4A()
        {
            _count = 0;
            _names = new List<string>(_count);
        }

        internal void c_CBC(Stream stream, Fib fib)
        {
            // When there are no names, nothing is written and the Fib fields stay untouched.
            if (_names.Count > 0)
            {
                int headerSize = 6;
                fib.c_RS5 = (int)stream.Position;

                byte[] nameBytes;
                byte[] header = new byte[headerSize];
                byte[] bytes = BitConverter.GetBytes(_names.Count);

                bytes.CopyTo(header, 2);
                // The reader ignores these two bytes and reads only the count at bytes 2–5.
                header[0] = (byte)0xFF; header[1] = (byte)0xFF;
                stream.Write(header, 0, header.Length);
                _count = _names.Count;
                for (int i = 0; i < _count; i++)
                {
                    nameBytes = Encoding.Unicode.GetBytes(_names[i]);
                    // The count is in UTF-16 code units, so a character outside the Basic
                    // Multilingual Plane counts as 2. Names "A" and "BC" give 6 + (2 + 2) + (2 +
                    // 4) = 16 bytes in all.
                    bytes = BitConverter.GetBytes((short)(nameBytes.Length / 2));
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Write(nameBytes, 0, nameBytes.Length);
                }
                fib.c_SS5 = (int)stream.Position - fib.c_RS5;
            }
        }

        internal void c_JEC(string name)
        {
            // Duplicates are not rejected; c_UUD then finds the first one.
            _names.Add(name);
        }

        internal int c_UUD(string name)
        {
            int result = -1;

            for (int i = 0; i < _names.Count; i++)
            {
                // String == compares ordinally and is case-sensitive; the search returns the first
                // exact match, or -1 if none.
                if (this[i] == name)
                {
                    result = i;
                    break;
                }
            }
            return (result);
        }

    }
}
