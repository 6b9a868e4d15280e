using System;
using System.Runtime.InteropServices;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The layout is explicit and 16 bytes long. The value fields at offset 8 overlap one another,
    /// so only the field that was written is meaningful.
    /// </summary>
    [CLSCompliant(false)]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
    internal struct PropVariant
    {
        /// <summary>
        /// VarType sits at offset 0, ahead of the shared value area.
        /// </summary>
        [FieldOffset(0)]
        public short VarType;
        [FieldOffset(8)]
        public IntPtr Pointer;
        [FieldOffset(8)]
        public byte ByteValue;
        [FieldOffset(8)]
        public int IntValue;
        [FieldOffset(8)]
        public bool BoolValue;
        [FieldOffset(8)]
        public long LongValue;
        [FieldOffset(8)]
        public double DoubleValue;
        [FieldOffset(8)]
        public short ShortValue;
        /// <summary>
        /// BlobData at offset 12 overlaps the upper half of the 8-byte members at offset 8.
        /// </summary>
        [FieldOffset(12)]
        public IntPtr BlobData;
    }
}
