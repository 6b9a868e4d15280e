/*
 * Parses the fixed ten-byte gzip member header from a byte buffer into public fields, reading each
 * field in stream order.
 */
using System.IO;

namespace ComponentPro.Compression
{
    internal class GzipFileHeader
    {
        public byte ID1;
        public byte ID2;
        public byte CM;
        public byte FLG;
        public uint MTIME;
        public byte XFL;
        public byte OS;

        public void Read(byte[] bufferIn)
        {
            using (BinaryReader br = new BinaryReader(new MemoryStream(bufferIn)))
            {
                ID1 = br.ReadByte();
                ID2 = br.ReadByte();
                CM = br.ReadByte();
                FLG = br.ReadByte();
                // BinaryReader reads MTIME little-endian, which is the byte order gzip uses.
                MTIME = br.ReadUInt32();
                XFL = br.ReadByte();
                OS = br.ReadByte();
            }
        }

        /// <summary>
        /// Ten matches what Read consumes: four single bytes, the four-byte MTIME, then XFL and OS.
        /// </summary>
        public static int GetArchiveItemEntrySize1() { return 10; }
    }
}
