/*
 * Wraps a fixed-size c_Q6A record and exposes fields packed into its 32-bit c_XFB word as three
 * flags, a second byte and an index, next to its plain Position and Length fields. Reading and
 * writing pass straight through to the wrapped record. The stream constructor reads one 13-byte
 * block and parses it through the base class.
 */
using ComponentPro.Win32;
using System;
using System.Text;
using System.IO;

namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal class BitFieldRecord : BinaryRecord
    {
        const int FlagMarked = 0;
        const int FlagEnabled = 1;
        const int FlagDirty = 2;

        const int LowBitMask = 0x01;
        const int IndexMask = 0xFFFC;
        const int IndexShift = 0x02;

        internal c_Q6A Data
        {
            get { return record; }
        }

        internal bool IsMarked
        {
            get { return IsBitSet(record.c_XFB, 0); }
            set { record.c_XFB = WithBit(record.c_XFB, 0, value); }
        }

        /// <summary>
        /// The bit is stored inverted: bit 1 set means not enabled, so a zeroed word reads as
        /// enabled.
        /// </summary>
        internal bool IsEnabled
        {
            get { return !IsBitSet(record.c_XFB, 1); }
            set { record.c_XFB = WithBit(record.c_XFB, 1, !value); }
        }

        internal bool IsDirty
        {
            get { return IsBitSet(record.c_XFB, 2); }
            set { record.c_XFB = WithBit(record.c_XFB, 2, value); }
        }

        /// <summary>
        /// Uses BitConverter byte order, so on little-endian hosts this is bits 8–15 of c_XFB,
        /// which overlap the upper part of Index.
        /// </summary>
        internal byte SecondByte
        {
            get { return BitConverter.GetBytes(record.c_XFB)[1]; }
            set
            {
                byte[] b = BitConverter.GetBytes(record.c_XFB);
                b[1] = value;
                record.c_XFB = BitConverter.ToUInt32(b, 0);
            }
        }

        internal int Position
        {
            get { return record.c_VQH; }
            set { record.c_VQH = value; }
        }

        internal int Length
        {
            get { return record.c_PYL; }
            set { record.c_PYL = value; }
        }

        /// <summary>
        /// The getter reads the bits under IndexMask using IndexShift; the setter shifts the value
        /// left two before replacing them, e.g. Index 5 stores 5 &lt;&lt; 2 = 0x14.
        /// </summary>
        internal int Index
        {
            get { return (int)ExtractBits(record.c_XFB, IndexMask, IndexShift); }
            set { record.c_XFB = ReplaceBits(record.c_XFB, IndexMask, value << 2); }
        }


        protected override FixedSizeStructure c_DU5
        {
            get { return record as FixedSizeStructure; }
        }

        internal override int c_QYB
        {
            get { return record.c_QYB; }
        }

        private c_Q6A record = new c_Q6A();

        internal BitFieldRecord()
        {
        }

        internal BitFieldRecord(byte[] data) :
            base(data)
        {
        }

        internal BitFieldRecord(Stream stream)
        {
            // Reads RecordSize bytes from the current stream position and hands the whole buffer
            // to the base parser.
            const uint RecordSize = 0x0D;

            byte[] buffer = new byte[RecordSize];

            stream.Read(buffer, 0, (int)RecordSize);
            c_ZCC(buffer);
        }

        internal void c_ZCC(byte[] c_CVM, int c_E6V)
        {
            record.c_ZCC(c_CVM, c_E6V);
        }

        internal int c_CBC(byte[] c_CVM, int c_E6V)
        {
            return record.c_CBC(c_CVM, c_E6V);
        }

    }
}
