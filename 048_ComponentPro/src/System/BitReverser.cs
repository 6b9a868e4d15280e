/*
 * Reverses the bit order of 16-bit values by reversing each 4-bit group through a lookup table and
 * mirroring the groups' positions.
 */
namespace System {
    internal class BitReverser
    {
        private static readonly byte[] bitReverseNibble = new byte[]{0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15};

        public static readonly int[] CodeLengthOrder = new int[]{16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15};

        public static short BitReverse(int value)
        {
            // The value must fit in 16 bits, or the unmasked top index passes the table's end. For
            // example, 1 becomes 0x8000, which the short cast turns negative.
            return (short) ((bitReverseNibble[value & 15] << 12) | (bitReverseNibble[(value >> 4) & 15] << 8) | (bitReverseNibble[(value >> 8) & 15] << 4) | bitReverseNibble[value >> 12]);
        }
    }
}
