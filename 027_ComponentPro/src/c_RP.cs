/*
 * Runs one block of an MD5-style compression on the c_PP base. It shares the word buffer and the
 * four chaining fields with the base class, as the MD4 variant does. Each call mixes sixteen words
 * through sixty-four steps, and the step helpers take a per-step constant as well as a shift.
 * Calls must see blocks in message order, because every call updates the chaining fields the next
 * call starts from.
 */
using System.Security.Cryptography;

internal class c_RP : c_PP
{
	// Per-block transform for the MD5 hash: the sixteen message words are read little-endian into the shared
	// word buffer and run through four rounds of sixteen steps; the results are added to the chaining state.
	protected override void c_WFD(byte[] buffer, int offset)
	{
		uint[] words = this.c_R8D;
		uint a = base.c_KZA;
		uint b = this.c_EOB;
		uint c = this.c_FOB;
		uint d = this.c_GOB;

		// Each pass consumes four bytes, so four times words.Length bytes must be available from
		// offset.
		for(int i = 0; i < words.Length; i++)
		{
			words[i] = c_PP.c_ZLE(buffer, offset);
			offset += 4;
		}

		// Round one takes words 0 to 15 in order. The updated register cycles a, d, c, b with
		// shifts 7, 12, 17, 22.
		a = Round1(a, b, c, d, words[0], 7, 3614090360u);
		d = Round1(d, a, b, c, words[1], 12, 3905402710u);
		c = Round1(c, d, a, b, words[2], 17, 606105819u);
		b = Round1(b, c, d, a, words[3], 22, 3250441966u);
		a = Round1(a, b, c, d, words[4], 7, 4118548399u);
		d = Round1(d, a, b, c, words[5], 12, 1200080426u);
		c = Round1(c, d, a, b, words[6], 17, 2821735955u);
		b = Round1(b, c, d, a, words[7], 22, 4249261313u);
		a = Round1(a, b, c, d, words[8], 7, 1770035416u);
		d = Round1(d, a, b, c, words[9], 12, 2336552879u);
		c = Round1(c, d, a, b, words[10], 17, 4294925233u);
		b = Round1(b, c, d, a, words[11], 22, 2304563134u);
		a = Round1(a, b, c, d, words[12], 7, 1804603682u);
		d = Round1(d, a, b, c, words[13], 12, 4254626195u);
		c = Round1(c, d, a, b, words[14], 17, 2792965006u);
		b = Round1(b, c, d, a, words[15], 22, 1236535329u);

		// Round two starts at word 1 and steps by five modulo 16: 1, 6, 11, 0, 5, 10, and so on.
		a = Round2(a, b, c, d, words[1], 5, 4129170786u);
		d = Round2(d, a, b, c, words[6], 9, 3225465664u);
		c = Round2(c, d, a, b, words[11], 14, 643717713u);
		b = Round2(b, c, d, a, words[0], 20, 3921069994u);
		a = Round2(a, b, c, d, words[5], 5, 3593408605u);
		d = Round2(d, a, b, c, words[10], 9, 38016083u);
		c = Round2(c, d, a, b, words[15], 14, 3634488961u);
		b = Round2(b, c, d, a, words[4], 20, 3889429448u);
		a = Round2(a, b, c, d, words[9], 5, 568446438u);
		d = Round2(d, a, b, c, words[14], 9, 3275163606u);
		c = Round2(c, d, a, b, words[3], 14, 4107603335u);
		b = Round2(b, c, d, a, words[8], 20, 1163531501u);
		a = Round2(a, b, c, d, words[13], 5, 2850285829u);
		d = Round2(d, a, b, c, words[2], 9, 4243563512u);
		c = Round2(c, d, a, b, words[7], 14, 1735328473u);
		b = Round2(b, c, d, a, words[12], 20, 2368359562u);

		// Round three starts at word 5 and steps by three modulo 16: 5, 8, 11, 14, 1, 4, and so
		// on.
		a = Round3(a, b, c, d, words[5], 4, 4294588738u);
		d = Round3(d, a, b, c, words[8], 11, 2272392833u);
		c = Round3(c, d, a, b, words[11], 16, 1839030562u);
		b = Round3(b, c, d, a, words[14], 23, 4259657740u);
		a = Round3(a, b, c, d, words[1], 4, 2763975236u);
		d = Round3(d, a, b, c, words[4], 11, 1272893353u);
		c = Round3(c, d, a, b, words[7], 16, 4139469664u);
		b = Round3(b, c, d, a, words[10], 23, 3200236656u);
		a = Round3(a, b, c, d, words[13], 4, 681279174u);
		d = Round3(d, a, b, c, words[0], 11, 3936430074u);
		c = Round3(c, d, a, b, words[3], 16, 3572445317u);
		b = Round3(b, c, d, a, words[6], 23, 76029189u);
		a = Round3(a, b, c, d, words[9], 4, 3654602809u);
		d = Round3(d, a, b, c, words[12], 11, 3873151461u);
		c = Round3(c, d, a, b, words[15], 16, 530742520u);
		b = Round3(b, c, d, a, words[2], 23, 3299628645u);

		// Round four starts at word 0 and steps by seven modulo 16: 0, 7, 14, 5, 12, 3, and so on.
		a = Round4(a, b, c, d, words[0], 6, 4096336452u);
		d = Round4(d, a, b, c, words[7], 10, 1126891415u);
		c = Round4(c, d, a, b, words[14], 15, 2878612391u);
		b = Round4(b, c, d, a, words[5], 21, 4237533241u);
		a = Round4(a, b, c, d, words[12], 6, 1700485571u);
		d = Round4(d, a, b, c, words[3], 10, 2399980690u);
		c = Round4(c, d, a, b, words[10], 15, 4293915773u);
		b = Round4(b, c, d, a, words[1], 21, 2240044497u);
		a = Round4(a, b, c, d, words[8], 6, 1873313359u);
		d = Round4(d, a, b, c, words[15], 10, 4264355552u);
		c = Round4(c, d, a, b, words[6], 15, 2734768916u);
		b = Round4(b, c, d, a, words[13], 21, 1309151649u);
		a = Round4(a, b, c, d, words[4], 6, 4149444226u);
		d = Round4(d, a, b, c, words[11], 10, 3174756917u);
		c = Round4(c, d, a, b, words[2], 15, 718787259u);
		b = Round4(b, c, d, a, words[9], 21, 3951481745u);

		// Adding the local registers back into the base fields chains this block to the next. The
		// uint sums wrap modulo 2^32 in the default unchecked context.
		base.c_KZA += a;
		this.c_EOB += b;
		this.c_FOB += c;
		this.c_GOB += d;
	}

	private static uint Round1(uint a, uint b, uint c, uint d, uint word, int shift, uint constant)
	{
		// Unlike the MD4 steps, every step here adds b after the c_ANE call, so the new register
		// depends on its neighbour as well as on the mixed sum.
		return b + c_PP.c_ANE(a + ((b & c) | (~b & d)) + word + constant, shift);
	}

	private static uint Round2(uint a, uint b, uint c, uint d, uint word, int shift, uint constant)
	{
		// Selects bits of b where d has a 1 and bits of c where d has a 0.
		return b + c_PP.c_ANE(a + ((b & d) | (c & ~d)) + word + constant, shift);
	}

	private static uint Round3(uint a, uint b, uint c, uint d, uint word, int shift, uint constant)
	{
		return b + c_PP.c_ANE(a + (b ^ c ^ d) + word + constant, shift);
	}

	private static uint Round4(uint a, uint b, uint c, uint d, uint word, int shift, uint constant)
	{
		// For low bits b=1100, c=1010, d=0110, ~d ends in 1001, b | ~d ends in 1101, and c XOR
		// that ends in 0111.
		return b + c_PP.c_ANE(a + (c ^ (b | ~d)) + word + constant, shift);
	}
}
