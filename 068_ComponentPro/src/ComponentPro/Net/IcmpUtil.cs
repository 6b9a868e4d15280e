/*
 * Big-endian helpers that write and read 16- and 32-bit integers one byte at a time, so the wire
 * order never depends on the platform's byte order.
 */
using System.IO;

namespace ComponentPro.Net {
    class IcmpUtil {
        public static int GetPositiveShort(int v) {
            // Keeps only the low 16 bits, e.g. -1 becomes 65535.
            return v & 0xffff;
        }

        public static void WriteShort(BinaryWriter bw, int v) {
            bw.Write( (byte) ((v >> 8) & 0xff));
            bw.Write((byte)(v &0xff));
        }

        public static void WriteInt(BinaryWriter bw, int v) {
            bw.Write((byte)((v >> 24) & 0xff));
            bw.Write((byte)((v >> 16) & 0xff));
            bw.Write((byte)((v >> 8) & 0xff));
            bw.Write((byte)(v & 0xff));
        }

        public static int ReadShort(BinaryReader br) {
            // C# evaluates operands left to right, so the first byte read becomes the high byte.
            return (br.ReadByte() << 8) + br.ReadByte();
        }

        public static int ReadInt(BinaryReader br) {
            // A first byte of 0x80 or more makes the result negative, e.g. FF FF FF FF gives -1.
            return (br.ReadByte() << 24) + (br.ReadByte() << 16) + (br.ReadByte() << 8) + br.ReadByte();
        }
    }
}
