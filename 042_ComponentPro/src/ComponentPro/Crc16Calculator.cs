/*
 * Table-driven CRC-16, processed most significant bit first with polynomial 0x1021 and a starting
 * value of 0. The static constructor builds the 256-entry table once, the Update overloads fold
 * bytes into m_crc, and Value reads or reseeds it.
 */
using System.CodeDom.Compiler;
using ComponentPro.Resources;
namespace ComponentPro
{
    /// <summary>
    /// CRC16 calculator. Polymonial = 0x1021.
    /// </summary>
    internal class Crc16Calculator
    {
        public Crc16Calculator()
        {
            Reset();
        }
        public void Update(byte by)
        {
            // The CRC's top byte XORed with the input selects the table entry, and the ushort cast
            // drops the bits shifted past 16.
            m_crc = (ushort)((m_crc << 8) ^ s_crcTable[(m_crc >> 8) ^ by]);
        }
        public void Update(byte[] bytes, int offset, int count)
        {
            for (var i = 0; i < count; ++i)
            {
                m_crc = (ushort)((m_crc << 8) ^ s_crcTable[(m_crc >> 8) ^ bytes[offset++]]);
            }
        }
        public void Reset()
        {
            m_crc = 0;
        }
        public ushort Value { get { return m_crc; } set { m_crc = value; } }
        private ushort m_crc;
        private static ushort[] s_crcTable;
        static Crc16Calculator()
        {
            s_crcTable = new ushort[256];
            for (var i = 0; i < 256; ++i)
            {
                // Example for i = 1: vChar = 0x100 reaches bit 15 only on the eighth pass, so v
                // becomes 0x1021 and s_crcTable[1] = 0x1021.
                var v = 0;
                var vChar = (i << 8);
                for (var j = 0; j < 8; j++)
                {
                    if (((v ^ vChar) & 0x8000) != 0)
                    {
                        v = v << 1;
                        vChar <<= 1;
                        v ^= 0x1021;
                    }
                    else
                    {
                        v <<= 1;
                        vChar <<= 1;
                    }
                }
                s_crcTable[i] = (ushort)v;
            }
        }
    }
}
