/*
 * Holds a 6-byte record made of two 16-bit values, one raw byte and one flag byte, and reads or
 * writes it on a stream field by field in that order. Bits 0 to 4 of the flag byte are exposed as
 * separate bool properties, while c_XFB still gives access to the whole byte.
 */
using System;
using System.IO;


namespace ComponentPro.IO.Word
{
    [CLSCompliant(false)]
    internal class c_D4A :BinaryRecord
    {
        /// <summary>
        /// 6 is the byte size of the fields: 2 + 2 + 1 + 1.
        /// </summary>
        internal const int c_CT5 = 6;
        internal short c_ZS5;
        internal short c_AT5;
        internal byte c_BT5;
        internal byte c_PVM;

        internal c_D4A()
        {

        }
        internal c_D4A(Stream stream)
        {
            // Reads the record at once, starting at the stream's current position.
            c_TYB(stream);
        }

        internal short c_DT5
        {
            get
            {
                return c_ZS5;
            }
            set
            {
                c_ZS5 = value;
            }

        }

        internal short c_ET5
        {
            get
            {
                return c_AT5;
            }
            set
            {
                c_AT5 = value;
            }

        }

        internal byte c_XFB
        {
            get
            {
                return c_PVM;
            }
            set
            {
                c_PVM = value;
            }
        }

        internal bool c_FT5
        {
            get
            {

                return ((c_PVM & 0x01) != 0x00);
            }

            set
            {
                if (value)
                {
                    // Setting ORs the bit in; clearing ANDs with a mask that has only that bit
                    // off, such as 0xFE for bit 0, so the other flags keep their values.
                    c_PVM |= 0x01;
                    return;
                }
                c_PVM &= 0xFE;
            }
        }

        internal bool c_GT5
        {
            get
            {

                return (((c_PVM & 0x02) >> 1) != 0x00);
            }
            set
            {

                if (value)
                {
                    c_PVM |= 0x02;
                    return;
                }
                c_PVM &= 0xFD;
            }
        }

        internal bool c_Z0Q
        {
            get
            {

                return (((c_PVM & 0x04) >> 2) != 0x00);
            }
            set
            {

                if (value)
                {
                    c_PVM |= 0x04;
                    return;
                }
                c_PVM &= 0xFB;
            }
        }

        internal bool c_HT5
        {
            get
            {
                return (((c_PVM & 0x08) >> 3) != 0x00);
            }
            set
            {
                if (value)
                {
                    c_PVM |= 0x08;
                    return;
                }
                c_PVM &= 0xF7;
            }
        }

        internal bool c_JT5
        {
            get
            {
                return (((c_PVM & 0x10) >> 4) != 0x00);
            }
            set
            {
                if (value)
                {
                    c_PVM |= 0x10;
                    return;
                }
                c_PVM &= 0xEF;
            }
        }

        internal void c_TYB(Stream stream)
        {
            c_ZS5 = c_UKE(stream);
            c_AT5 = c_UKE(stream);
            // ReadByte returns -1 at the end of the stream, and the byte cast turns that into
            // 0xFF.
            c_BT5 = (byte)stream.ReadByte();
            c_PVM = (byte)stream.ReadByte();
        }

        internal void c_FOB(Stream stream)
        {
            // The fields are written in the same order c_TYB reads them.
            c_TKE(stream, c_ZS5);
            c_TKE(stream, c_AT5);
            stream.WriteByte(c_BT5);
            stream.WriteByte(c_PVM);
        }
    }
}
