/*
 * Builds ASN.1 encodings as tag, length and content bytes. c_R3U holds a one-byte tag from c_S3U
 * and turns content bytes into that form; each subclass computes its own content and hands it to
 * the base c_T3U. c_Z3U and c_D4U hold ordered item lists. c_Z3U encodes its items through its own
 * GetContents. c_Y3U instead walks a list, dispatches on each item's type, handles tagged c_B4U
 * items and nested lists, and appends everything to one stream. Each c_Y3U closes its stream after
 * one call, so nested values get fresh instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace ComponentPro.Pdf
{
    class c_R3U
    {
        /// <summary>
        /// Written as the first byte. The parameterless constructor leaves it at the default c_S3U
        /// value; c_D4U and c_J4U use that constructor, and their bytes are produced by c_Y3U or by
        /// an inner c_Z3U instead.
        /// </summary>
        private c_S3U _tag;
        private System.IO.MemoryStream _stream;
        public c_R3U()
        { }

        public c_R3U(c_S3U tag)
        {
            _tag=tag;
        }

        /// <summary>
        /// Each call starts a new stream, so an instance can be encoded repeatedly. Example: tag
        /// byte t and value {0xAB} give t, 0x01, 0xAB. MemoryStream.ToArray still works after
        /// Close.
        /// </summary>
        internal byte[] c_T3U(byte[] value)
        {
            _stream = new System.IO.MemoryStream();

            _stream.WriteByte((byte)_tag);
            WriteLength(value.Length);
            _stream.Write(value, 0, value.Length);
            _stream.Close();
            return _stream.ToArray();
        }

        /// <summary>
        /// Lengths up to 127 take one byte. Longer ones take a byte holding 0x80 plus the count of
        /// length bytes, then the length with its most significant byte first. Example: 300 needs
        /// two bytes, giving 0x82, 0x01, 0x2C.
        /// </summary>
        private void WriteLength(int length)
        {
            if (length > 127)
            {
                int num = 1;
                uint i = (uint)length;
                // Counts bytes by shifting right 8 bits until nothing is left; 300 shifts to 1 and
                // then to 0, so num ends at 2.
                while ((i >>= 8) != 0)
                {
                    num++;
                }

                _stream.WriteByte((byte)(num | 128));

                // j starts at the shift of the top byte and steps down by 8, so bytes go out most
                // significant first.
                for (int j = (num - 1) * 8; j >= 0; j -= 8)
                {
                    _stream.WriteByte((byte)(length >> j));
                }
            }
            else
            {
                _stream.WriteByte((byte)length);
            }
        }
    }

    /// <summary>
    /// BIT STRING Class
    /// </summary>
    class c_Q3U : c_R3U 
    {
        private readonly byte[] _value;

        /// <summary>
        /// Written as a single byte in front of the data, so only its low 8 bits survive.
        /// </summary>
        private int _unusedBits;



        public c_Q3U(byte[] data, int unusedBits)
            : base(c_S3U.c_ERB)
        {
            _value = data;
            _unusedBits = unusedBits;
        }

        /// <summary>
        /// Content is the unused-bits count followed by the data: data {0xAB} with 0 unused bits
        /// gives content {0x00, 0xAB} and length 2.
        /// </summary>
        public byte[] c_T3U()
        {
            byte[] b = new byte[_value.Length + 1];
            b[0] = (byte)_unusedBits;
            // b.Length - 1 equals _value.Length, so all of the data follows the count byte.
            Array.Copy(_value, 0, b, 1, b.Length - 1);

            return c_T3U(b);
        }
    }

    /// <summary>
    /// OctetString Class
    /// </summary>
    class c_W3U : c_R3U
    {
        private byte[] _value;
        /// <summary>
        /// The array is stored without copying and encoded as tag, length and bytes.
        /// </summary>
        internal c_W3U(byte[] data):base(c_S3U.c_SRB)
        {
            _value = data;
        }

        public byte[] c_T3U()
        {
            return c_T3U(_value);
        }

    }

    /// <summary>
    /// IA5String
    /// </summary>
    class c_X3U:c_R3U
    {
        /// <summary>
        /// Bytes encoded unchanged by c_T3U.
        /// </summary>
        public byte[] c_FWN;
        /// <summary>
        /// The ASCII decode result is not kept; the bytes are stored and encoded exactly as given.
        /// </summary>
        public c_X3U(byte[] data):base(c_S3U.c_KRB)
        {
            c_FWN = data;
            string result = System.Text.Encoding.ASCII.GetString(data);
            if (result == null)
                throw new ArgumentNullException("IA5 string cannot be null");
        }

        public byte[] c_T3U()
        {
            return c_T3U(c_FWN);
        }


    }

    /// <summary>
    /// Holds one MemoryStream per instance. Both c_N4U and c_C4U close it, so each instance serves
    /// a single call, which is why nested values are encoded by new instances.
    /// </summary>
    class c_Y3U
    {
        System.IO.MemoryStream _stream;
        internal c_Y3U()
        {
            _stream = new System.IO.MemoryStream();
        }
        /// <summary>
        /// Retrieves encoded data for a single value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal byte[] c_N4U(c_R3U value)
        {
            //The beginning of the sequence
            c_Y3U _Encoder = new c_Y3U();
            // Opens with 0x30, the same byte c_C4U writes for a nested c_Z3U, then 0x80 for an
            // indefinite length, so no length has to be known in advance. value is expected to be
            // a c_Z3U with at least two items. Item 0 is written if it is a c_A4U, and item 1 if
            // it is a c_B4U.
            _stream.WriteByte(0x30);
            _stream.WriteByte((byte)0x80);
            byte[] b;

            if ((value as c_Z3U)[0] is c_A4U)
            {
                b = ((value as c_Z3U)[0] as c_A4U).c_T3U();
                _stream.Write(b, 0, b.Length);
            }
            if ((value as c_Z3U)[1] is c_B4U)
            {
                c_R3U obj = (value as c_Z3U)[1];
                // The tagged item gets 0xA0 plus its tag number and another indefinite length
                // 0x80. Its inner value is put into a one-item c_Z3U only so that c_C4U, which
                // walks lists, can encode it through the separate _Encoder instance.
                _stream.WriteByte((byte)(0xa0 | ((obj as c_B4U).c_R4U)));//  ExplicitTag
                _stream.WriteByte((byte)0x80);
                List<c_R3U> lstItems = new List<c_R3U>();
                lstItems.Add((obj as c_B4U).c_BCR);
                c_Z3U seq = new c_Z3U(lstItems);
                b = _Encoder.c_C4U(seq);
                _stream.Write(b, 0, b.Length);
            }

            // Two pairs of zero bytes end the two indefinite-length encodings opened above: the
            // tagged item first, then the outer one.
            _stream.WriteByte((byte)0x0);
            _stream.WriteByte((byte)0x0);
            _stream.WriteByte((byte)0x0);
            _stream.WriteByte((byte)0x0);
            _stream.Close();
            return _stream.ToArray();
        }
        /// <summary>
        /// Retrieves encoded data for a list
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal byte[] c_C4U(c_R3U value)
        {
            
            // value must be a c_Z3U or a c_D4U. The items of a c_D4U are copied into a c_Z3U so
            // one loop serves both. Any other type leaves objList null, and the foreach throws.
            c_Z3U objList = null;
            if (value is c_Z3U)
                objList = value as c_Z3U;
            else if (value is c_D4U)
            {
                objList = new c_Z3U();
                foreach (c_R3U i in (value as c_D4U).c_BCR)
                    objList.c_BCR.Add(i);
            }

            foreach (c_R3U objValue in objList)
            {
                // Each branch puts either the item's complete encoding or, for nested lists, just
                // their contents into buffer, and may first write a tag and length to _stream. The
                // shared Write at the end of the loop then appends buffer.
                byte[] buffer = null;
                if (objValue is c_E4U)
                {
                    buffer = (objValue as c_E4U).c_T3U();
                }
                else if (objValue is c_F4U)
                {
                    buffer = (objValue as c_F4U).c_T3U();
                }
                else if (objValue is c_G4U)
                {
                    buffer = (objValue as c_G4U).c_T3U();
                }
                else if (objValue is c_A4U)
                {
                    buffer = (objValue as c_A4U).c_T3U();
                }
                else if (objValue is c_B4U)
                {
                    // A tagged item's inner value is encoded first. A c_Z3U or c_B4U goes through
                    // a fresh c_Y3U inside a one-item list; a c_H4U or c_E4U is encoded directly.
                    // Other inner types leave buffer null.
                    if ((objValue as c_B4U).c_BCR is c_Z3U)
                    {
                        List<c_R3U> lstItems = new List<c_R3U>();
                        lstItems.Add((objValue as c_B4U).c_BCR);
                        c_Z3U seq = new c_Z3U(lstItems);
                        c_Y3U _Encoder = new c_Y3U();
                        buffer = _Encoder.c_C4U(seq);
                    }
                    else if ((objValue as c_B4U).c_BCR is c_B4U)
                    {
                        c_Y3U seq = new c_Y3U();
                        buffer = seq.c_C4U(new c_Z3U(new List<c_R3U> { (objValue as c_B4U).c_BCR }));
                    }
                    else if ((objValue as c_B4U).c_BCR is c_H4U)
                    {
                        c_Y3U parser = new c_Y3U();
                        buffer = ((objValue as c_B4U).c_BCR as c_H4U).c_T3U();
                    }
                    else if ((objValue as c_B4U).c_BCR is c_E4U)
                    {
                        c_Y3U parser = new c_Y3U();
                        buffer = ((objValue as c_B4U).c_BCR as c_E4U).c_T3U();
                    }
                    // Explicit tagging writes 0xA0 plus the tag number and the inner encoding's
                    // length in front of it, so the inner tag stays. Example: tag number 0 around
                    // 3 inner bytes gives 0xA0, 0x03, then those bytes.
                    if ((objValue as c_B4U).c_V4U)
                    {
                        _stream.WriteByte((byte)(0xa0 | ((objValue as c_B4U).c_R4U)));//  ExplicitTag
                        WriteLength(buffer);
                    }
                    else
                    {
                        // Implicit tagging rewrites the first byte of the inner encoding instead:
                        // only bit 0x20 is kept, and 0x80 plus the tag number is OR'd in. Example:
                        // tag number 1 over a first byte 0x30 gives 0xA1, and over 0x02 gives
                        // 0x81.
                        buffer[0] = (byte)(buffer[0] & 0x20);
                        buffer[0] = (byte)(buffer[0] | (0x80 | ((objValue as c_B4U).c_R4U)));//  ImplicitTag
                    }
                }
                else if (objValue is c_D4U)
                {
                    // A c_D4U item is encoded as bare contents by a fresh encoder, and 0x31 and
                    // their length are written in front of them here.
                    c_Y3U seq = new c_Y3U();
                    buffer = seq.c_C4U(objValue);
                    _stream.WriteByte(0x31);
                    WriteLength(buffer);
                }
                else if (objValue is c_Z3U)
                {
                    // A nested c_Z3U is handled the same way with 0x30. The contents are read back
                    // from the inner encoder's stream, which ToArray allows after Close.
                    c_Y3U seq = new c_Y3U();
                    seq.c_C4U(objValue);
                    buffer = seq._stream.ToArray();
                    _stream.WriteByte(0x30);
                    WriteLength(buffer);
                }
                else if(objValue is c_H4U)
                {
                    buffer = (objValue as c_H4U).c_T3U(); 
                }
                else if(objValue is c_J4U)
                {
                    buffer = (objValue as c_J4U).c_T3U();   
                }
                else if (objValue is c_K4U)
                {
                    buffer = (objValue as c_K4U).c_T3U();
                }
                else if (objValue is c_Q3U)
                {
                    buffer = (objValue as c_Q3U).c_T3U();
                }
                else if (objValue is c_M4U)
                {
                    buffer = (objValue as c_M4U).c_T3U();
                }
                else if(objValue is c_X3U)
                {
                    buffer = (objValue as c_X3U).c_T3U();
                }
                else if (objValue is c_W3U)
                {
                    buffer = (objValue as c_W3U).c_T3U();
                }

                // Items of a type not listed above leave buffer null, and this Write then throws.
                _stream.Write(buffer, 0, buffer.Length);

            }

            // Closing ends this instance's use. The concatenated items come back without an outer
            // tag or length.
            _stream.Close();
            return _stream.ToArray();
        }

        /// <summary>
        /// Same length form as c_R3U.WriteLength, written to this encoder's stream; for example,
        /// 200 bytes give 0x81, 0xC8.
        /// </summary>
        private void WriteLength(byte[] data)
        {
            if (data.Length > 127)
            {
                int num = 1;
                uint i = (uint)data.Length;
                while ((i >>= 8) != 0)
                {
                    num++;
                }

                _stream.WriteByte((byte)(num | 128));

                for (int j = (num - 1) * 8; j >= 0; j -= 8)
                {
                    _stream.WriteByte((byte)(data.Length >> j));
                }
            }
            else
            {
                _stream.WriteByte((byte)data.Length);
            }
        }
    }
    /// <summary>
    /// PrintableString Class
    /// </summary>
    class c_M4U : c_R3U
    {
        private byte[] _value;
        /// <summary>
        /// As with c_X3U, the bytes are stored unchanged and encoded as tag, length and bytes.
        /// </summary>
        public c_M4U(byte[] data):base(c_S3U.c_HRB)
        {
            _value = data;
            string result = System.Text.Encoding.ASCII.GetString(data);
            if (result == null)
                throw new ArgumentNullException("printable string cannot be null");
        }

        public byte[] c_T3U()
        {
           return c_T3U(_value);
        }
    }

    /// <summary>
    /// Ordered item list with no encoding of its own; c_Y3U.c_C4U encodes it behind the byte 0x31.
    /// The list constructor copies the items, so later changes to the caller's list are not seen.
    /// </summary>
    class c_D4U : c_R3U, IEnumerable
    {
        private List<c_R3U> _items;
        public List<c_R3U> c_BCR
        {
            get { return _items; }
        }
        public c_D4U()
        {
            _items = new List<c_R3U>();
        }

        public c_D4U(List<c_R3U> items)
        {
            _items = new List<c_R3U>();
            foreach(c_R3U r in items)
            {
                _items.Add(r);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)_items.GetEnumerator();
        }


        public c_R3U this[int index]
        {
            get { return _items[index]; }
        }

    }


    /// <summary>
    /// Tagged value, encoded with an explicit or an implicit context tag.
    /// </summary>
    class c_B4U : c_R3U
    {
        /// <summary>
        /// c_V4U chooses which of the two forms c_Y3U writes, and the tag number is OR'd into a
        /// single tag byte.
        /// </summary>
        private bool _isExplicit;
        private c_R3U _value;
        private int _tagNumber;

        internal c_R3U c_BCR
        {
            get { return _value; }
        }
        internal bool c_V4U
        {
            get { return _isExplicit; }
        }

        internal int c_R4U
        {
            get { return _tagNumber; }
        }

        /// <summary>
        /// c_Y3U builds the tag byte from c_V4U and c_R4U rather than from the base tag set here.
        /// </summary>
        internal c_B4U(bool isExplicit, c_R3U value, int tagNumber)
            : base(c_S3U.c_EVA)
        {
            _isExplicit = isExplicit;
            _value = value;
            _tagNumber = tagNumber;

        }
    }

    /// <summary>
    /// ObjectDescriptor 
    /// </summary>
    class c_K4U : c_R3U
    {
        private byte[] _value;
        /// <summary>
        /// Null throws; the bytes are encoded unchanged as tag, length and bytes.
        /// </summary>
        public c_K4U(byte[] value)
            : base(c_S3U.c_C5U)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            _value = value;
        }

        public byte[] c_T3U()
        {
            return c_T3U(_value);
        }
    }
    /// <summary>
    /// Boolean Class
    /// </summary>
    class c_F4U : c_R3U
    {
        private bool _value;

        public c_F4U(bool value)
            : base(c_S3U.c_BRA)
        {
            _value = value;
        }

        /// <summary>
        /// Only a first byte of 0xFF reads as true; any other value gives false, and an empty array
        /// throws.
        /// </summary>
        public c_F4U(byte[] data)
            : base(c_S3U.c_BRA)
        {
            _value = (data[0] == 0xff);
        }

        /// <summary>
        /// True becomes the single content byte 0xFF and false becomes 0x00, which the byte
        /// constructor reads back.
        /// </summary>
        private byte[] GetContents()
        {
            byte[] result = new byte[1];
            result[0] = _value ? ((byte)0xff) : ((byte)0x0);
            return result;
        }

        public byte[] c_T3U()
        {
            return c_T3U(GetContents());
        }
    }
    /// <summary>
    /// Value of another type: an object identifier followed by a value
    /// </summary>
    class c_J4U : c_R3U
    {
        private c_Z3U _sequence;
        /// <summary>
        /// No base tag is set. Encoding goes through a c_Z3U holding the identifier first and the
        /// value second, so value must be a type that c_Z3U.GetContents handles.
        /// </summary>
        public c_J4U(c_A4U oid, c_R3U value)
        {
            _sequence = new c_Z3U();
            //add objidentifier
            _sequence.c_BCR.Add((c_R3U)oid);
            _sequence.c_BCR.Add(value);
        }

        public byte[] c_T3U()
        {
            return _sequence.c_T3U();
        }

    }

    /// <summary>
    /// IntegerClass
    /// </summary>
    class c_E4U : c_R3U
    {
        private long _value;

        public c_E4U(long value)
            : base(c_S3U.c_TRB)
        {
            _value = value;
        }

        /// <summary>
        /// The content bytes come from c_H5U.c_J5U(_value).c_K5U().
        /// </summary>
        private byte[] GetContents()
        {
            return c_H5U.c_J5U(_value).c_K5U();
        }

        public byte[] c_T3U()
        {
            return c_T3U(GetContents());
        }
    }
    /// <summary>
    /// Null Class
    /// </summary>
    class c_G4U : c_R3U
    {
        public c_G4U()
            : base(c_S3U.c_CAA)
        {
        }

        /// <summary>
        /// Empty contents, so the encoding is the tag byte followed by a 0x00 length.
        /// </summary>
        private byte[] GetContents()
        {
            byte[] result = new byte[0];
            return result;
        }

        public byte[] c_T3U()
        {
            return c_T3U(GetContents());
        }
    }

    /// <summary>
    /// Encode ObjectTag Class 
    /// </summary>
    class c_A4U : c_R3U
    {
        private string _oid;
        private char _separator = '.';
        /// <summary>
        /// Takes dotted text, and null or empty text throws. GetContents later needs at least two
        /// arcs.
        /// </summary>
        public c_A4U(string oid):base(c_S3U.c_M5U)
        {
            if (string.IsNullOrEmpty(oid))
                throw new ArgumentNullException("Oid");
            _oid = oid;
        }

        public c_A4U(byte[] data):base(c_S3U.c_M5U)
        {
            _oid = DecodeOid(data);
        }

        /// <summary>
        /// The first two arcs share one field as first × 40 + second, so "1.2" starts with 42
        /// (0x2A). Later arcs shorter than 18 characters go through int.Parse and WriteField(long);
        /// longer ones go through c_H5U.
        /// </summary>
        private byte[] GetContents()
        {
            string oid = _oid;
            string[] values = oid.Split(_separator);
            //First Two Contain First two elements of Object Tag.
            int first = int.Parse(values[0]);
            int second = int.Parse(values[1]);
            byte[] bytes;
            //By default we are taking initial size to First two Tags.
            System.IO.MemoryStream bOut = new System.IO.MemoryStream();
            WriteField(first * 40 + second, bOut);
            //rest OID will write 
            for (int i = 2; i < values.Length; i++)
            {
                string s = values[i];
                if (s.Length < 18)
                {
                    WriteField(int.Parse(s), bOut);
                }
                else
                {
                    WriteField(new c_H5U(s), bOut);
                }
            }
            bytes = bOut.ToArray();
            bOut.Dispose();
            return bytes;
        }
        /// <summary>
        /// Private Method for OID Encoding
        /// </summary>
        /// <param name="value"></param>
        /// <param name="stream"></param>
        private void WriteField(long value, System.IO.Stream stream)
        {
            // Writes the value in base 128, most significant group first, with 0x80 set on every
            // byte but the last; each nested test adds one more leading group. Example: 840 is 6 ×
            // 128 + 72, so it writes 0x86 then 0x48, and values below 128 take one byte.
            if (value >= (long)0x80L)       // 10000000
            {
                if (value >= (long)0x4000L)     // 100000000000000
                {
                    if (value >= (long)0x200000L)   // 1000000000000000000000
                    {
                        if (value >= (long)0x10000000L) //10000000000000000000000000000
                        {
                            if (value >= (long)0x800000000L) //Long have max size is 9223372036854775807
                            {
                                if (value >= (long)0x40000000000L)
                                {
                                    if (value >= (long)0x2000000000000L)
                                    {
                                        if (value >= (long)0x100000000000000L)
                                        {
                                            stream.WriteByte((byte)((value >> 56) | (long)0x80L));
                                        }
                                        stream.WriteByte((byte)((value >> 49) | (long)0x80L));
                                    }
                                    stream.WriteByte((byte)((value >> 42) | (long)0x80L));


                                }
                                stream.WriteByte((byte)((value >> 35) | (long)0x80L));
                            }
                            stream.WriteByte((byte)((value >> 28) | (long)0x80L));
                        }
                        stream.WriteByte((byte)((value >> 21) | (long)0x80L));
                    }
                    stream.WriteByte((byte)((value >> 14) | (long)0x80L));
                }
                stream.WriteByte((byte)((value >> 7) | (long)0x80L));
            }
            stream.WriteByte((byte)(value & (long)0x7F));
        }
        /// <summary>
        /// private method for OID Encoding
        /// </summary>
        /// <param name="value"></param>
        /// <param name="stream"></param>
        private void WriteField(c_H5U value, System.IO.Stream stream)
        {
            // Fills bytes from last to first, each from c_O5U() masked to 7 bits with 0x80 set,
            // moving on with c_P5U(7). The last byte then has 0x80 cleared. A count of zero writes
            // the single byte 0x00.
            int byteCount = (value.c_LXL() + 6) / 7;
            if (byteCount == 0)
            {
                stream.WriteByte((byte)0x00);
            }
            else
            {
                c_H5U i = value;
                byte[] bytes = new byte[byteCount];
                for (int j = byteCount - 1; j >= 0; --j)
                {
                    bytes[j] = (byte)(i.c_O5U() & 0x7f | 0x80);
                    i = i.c_P5U(7);
                }
                bytes[byteCount - 1] &= 0x7f;
                stream.Write(bytes, 0, bytes.Length);
            }
        }
        /// <summary>
        /// Encoding ObjectTag
        /// </summary>
        /// <returns></returns>
        public byte[] c_T3U()
        {
            return c_T3U(GetContents());
        }
        /// <summary>
        /// Decode Object Tag
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string DecodeOid(byte[] data)
        {
            // Each byte adds 7 bits to value, and a byte without 0x80 ends an arc. The first arc
            // gives two numbers: value / 40 picks 0, 1 or 2 (anything from 80 up counts as 2), and
            // the remainder follows. Example: 2A 86 48 gives 42, which becomes "1.2", then 6 × 128
            // + 72, which becomes ".840", so "1.2.840".
            System.Text.StringBuilder c = new System.Text.StringBuilder();
            long value = 0;
            bool isFirst = true;
            for (int i = 0; i != data.Length; i++)
            {
                int b = data[i];
                // Once value reaches 0x80000000000000, further bytes are skipped instead of
                // shifted in, which keeps value * 0x80 inside a long.
                if (value < 0x80000000000000L)
                {
                    value = value * 0x80L + (long)(b & 0x7F);
                    if ((b & 0x80) == 0)             // end of number reached
                    {
                        if (isFirst)
                        {
                            switch ((int)value / 40)
                            {
                                case 0:
                                    c.Append('0');
                                    break;
                                case 1:
                                    c.Append('1');
                                    value -= 40;
                                    break;
                                default:
                                    c.Append('2');
                                    value -= 80;
                                    break;
                            }

                            isFirst = false;
                        }
                        c.Append('.');
                        c.Append(value);
                        value = 0;
                    }
                }
            }
            return c.ToString();
        }
    }

    /// <summary>
    /// TeletextString 
    /// </summary>
    class c_H4U : c_R3U
    {
        private byte[] _value;

        /// <summary>
        /// Null throws; the bytes are encoded unchanged.
        /// </summary>
        public c_H4U(byte[] value)
            : base(c_S3U.c_FRB)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            _value = value;
        }

        public byte[] c_T3U()
        {
            return c_T3U(_value);
        }
    }

    /// <summary>
    /// Ordered item list whose own tag combines two c_S3U values. The list constructor copies the
    /// items, so later changes to the caller's list are not seen.
    /// </summary>
    class c_Z3U : c_R3U, IEnumerable
    {
        private List<c_R3U> _items;
        public List<c_R3U> c_BCR
        {
            get { return _items; }
        }

        /// <summary>
        /// Init Sequence of Value
        /// </summary>
        public c_Z3U()
            : base(c_S3U.c_ZQA | c_S3U.c_CSB)
        {
            _items = new List<c_R3U>();
        }
        /// <summary>
        /// Init Sequence of Value
        /// </summary>
        /// <param name="items"></param>
        public c_Z3U(List<c_R3U> items)
            : base(c_S3U.c_ZQA | c_S3U.c_CSB)
        {
            _items = new List<c_R3U>();
            foreach (c_R3U r in items)
            {
                _items.Add(r);
            }
        }

        /// <summary>
        /// Concatenates the full encoding of each item. Only these types are handled: c_B4U, c_D4U,
        /// c_K4U, c_Q3U, c_M4U and c_X3U items leave buffer null and the Write throws, so lists
        /// holding them need c_Y3U.c_C4U.
        /// </summary>
        private byte[] GetContents()
        {
            System.IO.MemoryStream c = new System.IO.MemoryStream();
            foreach (c_R3U objValue in _items)
            {
                byte[] buffer = null;
                if (objValue is c_E4U)
                {
                    buffer = (objValue as c_E4U).c_T3U();
                }
                else if (objValue is c_F4U)
                {
                    buffer = (objValue as c_F4U).c_T3U();
                }
                else if (objValue is c_G4U)
                {
                    buffer = (objValue as c_G4U).c_T3U();
                }
                else if (objValue is c_A4U)
                {
                    buffer = (objValue as c_A4U).c_T3U();
                }
                else if (objValue is c_H4U)
                {
                    buffer = (objValue as c_H4U).c_T3U();
                }
                else if (objValue is c_Z3U)
                {
                    buffer = (objValue as c_Z3U).c_T3U();
                }
                else if (objValue is c_J4U)
                {
                    buffer = (objValue as c_J4U).c_T3U();
                }
                else if (objValue is c_W3U)
                {
                    buffer = (objValue as c_W3U).c_T3U();
                }
                c.Write(buffer, 0, buffer.Length);
            }
            return c.ToArray();
        }
        /// <summary>
        /// Encode Sequence value 
        /// </summary>
        /// <returns></returns>
        public byte[] c_T3U()
        {

            // The contents are complete before the base wraps them, because the length byte
            // depends on their size. Example: two content bytes give the tag, 0x02, then those
            // bytes.
            byte[] data = GetContents();

            return c_T3U(data);
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)_items.GetEnumerator();
        }

        public c_R3U this[int index]
        {
            get { return _items[index]; }
        }

    }
}
