using System;

namespace ComponentPro.IO.Synchronization
{
  /// <summary>
  /// Provides filesystem checksums functionality.
  /// </summary>
  class Checksums
  {
    /// <summary>
    /// Calculates the Adler test checksum of the specified partial byte sequence.
    /// </summary>
    /// <param name="adler">The value of the Adler checksum for the starting data already processed.</param>
    /// <param name="buf">The array containing the byte sequence.</param>
    /// <param name="startindex">The index of the first byte to use for checksum calculation.</param>
    /// <param name="count">The number of bytes to use for checksum calculation.</param>
    /// <returns>uint</returns>
    /// <exception cref="IndexOutOfRangeException">
    /// <paramref name="startindex"/> and <paramref name="count"/> describe a range outside the valid indexes of the <paramref name="buf"/> parameter.
    /// </exception>
    /// <exception cref="OverflowException">
    /// <paramref name="count"/> is a negative number.
    /// </exception>    
    public static uint CalculateAdler32Checksum(uint adler, byte[] buf, int startindex, int count)
    {
      // Unpack the running checksum: the low 16 bits are the byte sum (s1) and the high 16 bits
      // are the sum of sums (s2). A fresh checksum starts from adler = 1, giving s1 = 1 and s2 =
      // 0.
      uint s1 = adler & 0xffff;
      uint s2 = (adler >> 16) & 0xffff;
      // 65521 is the largest prime number that is less than 65536.
      const uint baseChecksum = 65521;
      // 5552 is the largest n such that 255n(n+1)/2 + (n+1)(65521-1) <= 2^32-1.
      const uint blockSize = 5552;

      // A null buffer returns 1 whatever value adler holds, so any running value passed in is
      // discarded.
      if (buf == null)
      {
        return 1;
      }
      else
      {
        int i = startindex;
        // The checked cast makes a negative count throw OverflowException before any byte is read.
        // A count of 0 skips the loop and returns adler repacked.
        uint len = checked((uint)count);

        while (len > 0)
        {
          // Take at most blockSize bytes before reducing, so s1 and s2 cannot exceed uint range
          // between modulo steps.
          uint k = blockSize;
          if (len < blockSize) k = len;
          len = checked(len - k);

          // This loop is unrolled 16 bytes at a time. The checked adds cannot overflow within a
          // block, given the blockSize bound.
          while (k >= 16)
          {
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
            k = checked(k - 16);
          }

          // Handles the leftover 0 to 15 bytes of the block.
          if (k != 0)
          {
            do
            {
              s1 = checked(s1 + (uint)buf[i++]); s2 += s1;
              k = checked(k - 1);
            }
            while (k != 0);
          }

          // Reducing once per block instead of once per byte gives the same result, because sums
          // taken mod 65521 are preserved.
          s1 %= baseChecksum;
          s2 %= baseChecksum;
        }



        // Repack the two sums. For example, the single byte 'a' (97) starting from adler = 1 gives
        // s1 = 98 and s2 = 98, which yields 0x00620062.
        return (s2 << 16) | s1;
      }
    }

    /// <summary>
    /// Rolling checksum placeholder for the specified byte array.
    /// </summary>
    /// <param name="data">The <see cref="Byte"/> array to calculate.</param>
    /// <param name="length">The length to calculate.</param>
    /// <returns>Always 0.</returns>
    private static int RollingChecksum(byte[] data, int length)
    {
      return 0;
    }
  }
}
