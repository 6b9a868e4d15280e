using Microsoft.Win32.SafeHandles;


/// <summary>
/// Adler-32 running checksum over a byte range.
/// </summary>
internal class AdlerChecksum
{
	/// <summary>
	/// Largest run of bytes that can be summed before s2 could overflow 32 bits, so the modulo is
	/// applied at least that often.
	/// </summary>
	private const int NMAX = 5552;
	/// <summary>
	/// Largest prime below 2^16; both sums are kept modulo it.
	/// </summary>
	private const uint BASE = 65521;

	/// <summary>Update a running Adler-32 checksum with the bytes buf[0..len-1]
	/// and return the updated checksum. If buf is null, this function returns
	/// the required initial value for the checksum.</summary>
	/// <returns>This function returns the next checksum.</returns>
	public static uint MakeChecksum(uint adler, byte[] buf, int index, int len) 
	{
		
		// The previous checksum is split into its two 16-bit sums so calls can be chained across
		// buffers.
		uint s1 = (uint)(adler & 0xffff);
		uint s2 = (uint)((adler >> 16) & 0xffff);
    
		// A null buffer yields the start value 1 (s1 = 1, s2 = 0), not a checksum of nothing.
		if (buf == null) 
			return 1;
    
		uint k;

		while (len > 0)
		{
			k = (uint)(len < NMAX ? len : NMAX);
			len -= (int)k;
			
			// Unrolled by 16 bytes; the tail below handles the remaining 0 to 15.
			while (k >= 16) 
			{
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;
				s1 += buf[index++]; s2 += s1;

				k -= 16;
			}
			if (k != 0) 
			{
				do 
				{
					s1 += buf[index++]; s2 += s1;
				}
				while (--k != 0);
			}

			s1 %= BASE;
			s2 %= BASE;
		}
    
		// Example: "a" from start value 1 gives s1 = 98, s2 = 98, so 0x00620062.
		return ((s2 << 16) | s1);
	}


	private static int Adler32(byte[] adler, int length)
	{
		return 0;
	}
}
