/*
 * Runs one block of an MD4-style compression on the c_PP base: the override loads a block into the
 * base's word buffer, mixes it into four local registers through the private step helpers, and
 * folds the registers back into the chaining fields. Since those fields live in the base, each
 * call continues from the state left by the previous block.
 */
using System.Security.Cryptography;

internal class c_QP : c_PP
{
	// Per-block transform for the MD4 hash: the sixteen message words are read little-endian into the shared
	// word buffer and run through three rounds of sixteen steps; the results are added to the chaining state.
	protected override void c_WFD(byte[] buffer, int offset)
	{
		uint[] words = this.c_R8D;
		uint a = base.c_KZA;
		uint b = this.c_EOB;
		uint c = this.c_FOB;
		uint d = this.c_GOB;

		// Each pass consumes four bytes, so the buffer must hold four times words.Length bytes
		// starting at offset.
		for(int i = 0; i < words.Length; i++)
		{
			words[i] = c_PP.c_ZLE(buffer, offset);
			offset += 4;
		}

		// Round one takes the words in order 0 to 15. The updated register cycles a, d, c, b with
		// shifts 3, 7, 11, 19, and each step sees the other three registers as the previous step
		// left them.
		a = Round1(a, b, c, d, words[0], 3);
		d = Round1(d, a, b, c, words[1], 7);
		c = Round1(c, d, a, b, words[2], 11);
		b = Round1(b, c, d, a, words[3], 19);
		a = Round1(a, b, c, d, words[4], 3);
		d = Round1(d, a, b, c, words[5], 7);
		c = Round1(c, d, a, b, words[6], 11);
		b = Round1(b, c, d, a, words[7], 19);
		a = Round1(a, b, c, d, words[8], 3);
		d = Round1(d, a, b, c, words[9], 7);
		c = Round1(c, d, a, b, words[10], 11);
		b = Round1(b, c, d, a, words[11], 19);
		a = Round1(a, b, c, d, words[12], 3);
		d = Round1(d, a, b, c, words[13], 7);
		c = Round1(c, d, a, b, words[14], 11);
		b = Round1(b, c, d, a, words[15], 19);

		// Round two walks the words by column: 0, 4, 8, 12, then 1, 5, 9, 13, and so on.
		a = Round2(a, b, c, d, words[0], 3);
		d = Round2(d, a, b, c, words[4], 5);
		c = Round2(c, d, a, b, words[8], 9);
		b = Round2(b, c, d, a, words[12], 13);
		a = Round2(a, b, c, d, words[1], 3);
		d = Round2(d, a, b, c, words[5], 5);
		c = Round2(c, d, a, b, words[9], 9);
		b = Round2(b, c, d, a, words[13], 13);
		a = Round2(a, b, c, d, words[2], 3);
		d = Round2(d, a, b, c, words[6], 5);
		c = Round2(c, d, a, b, words[10], 9);
		b = Round2(b, c, d, a, words[14], 13);
		a = Round2(a, b, c, d, words[3], 3);
		d = Round2(d, a, b, c, words[7], 5);
		c = Round2(c, d, a, b, words[11], 9);
		b = Round2(b, c, d, a, words[15], 13);

		// Round three uses the order 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15.
		a = Round3(a, b, c, d, words[0], 3);
		d = Round3(d, a, b, c, words[8], 9);
		c = Round3(c, d, a, b, words[4], 11);
		b = Round3(b, c, d, a, words[12], 15);
		a = Round3(a, b, c, d, words[2], 3);
		d = Round3(d, a, b, c, words[10], 9);
		c = Round3(c, d, a, b, words[6], 11);
		b = Round3(b, c, d, a, words[14], 15);
		a = Round3(a, b, c, d, words[1], 3);
		d = Round3(d, a, b, c, words[9], 9);
		c = Round3(c, d, a, b, words[5], 11);
		b = Round3(b, c, d, a, words[13], 15);
		a = Round3(a, b, c, d, words[3], 3);
		d = Round3(d, a, b, c, words[11], 9);
		c = Round3(c, d, a, b, words[7], 11);
		b = Round3(b, c, d, a, words[15], 15);

		base.c_KZA += a;
		this.c_EOB += b;
		this.c_FOB += c;
		this.c_GOB += d;
	}

	private static uint Round1(uint a, uint b, uint c, uint d, uint word, int shift)
	{
		// Picks each bit from c where b has a 1 and from d where b has a 0; for low bits b=1100,
		// c=1010, d=0110 it gives 1010.
		return c_PP.c_ANE(a + ((b & c) | (~b & d)) + word, shift);
	}

	private static uint Round2(uint a, uint b, uint c, uint d, uint word, int shift)
	{
		// Sets a bit where at least two of b, c and d have it; with the same 1100, 1010, 0110 the
		// result is 1110.
		return c_PP.c_ANE(a + ((b & c) | (b & d) | (c & d)) + word + 1518500249u, shift);
	}

	private static uint Round3(uint a, uint b, uint c, uint d, uint word, int shift)
	{
		return c_PP.c_ANE(a + (b ^ c ^ d) + word + 1859775393u, shift);
	}
}
