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
    internal struct c_NUA
    {
        /// <summary>
        /// c_F0V sits at offset 0, ahead of the shared value area.
        /// </summary>
        [FieldOffset(0)]
        public short c_F0V;
        [FieldOffset(8)]
        public IntPtr c_H0V;
        [FieldOffset(8)]
        public byte c_J0V;
        [FieldOffset(8)]
        public int c_K0V;
        [FieldOffset(8)]
        public bool c_M0V;
        [FieldOffset(8)]
        public long c_R1L;
        [FieldOffset(8)]
        public double c_L0V;
        [FieldOffset(8)]
        public short c_N0V;
        /// <summary>
        /// c_O0V at offset 12 overlaps the upper half of the 8-byte members at offset 8.
        /// </summary>
        [FieldOffset(12)]
        public IntPtr c_O0V;
    }
}
