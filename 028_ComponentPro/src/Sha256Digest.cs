/*
 * Computes SHA-256, or with the constructor flag false the 224-bit variant, which starts from a
 * different fixed state and outputs only the first seven state words. HashDigest buffers input and
 * applies padding, calling ProcessBlock once per 64-byte block to update the eight chaining words
 * h0..h7. GetHashValue then serializes those words big-endian at the end. c_SG restores the
 * starting state and is run by the constructor and by Dispose.
 */
using System;

internal class Sha256Digest : HashDigest {
	private uint h2, h3, h4, h5,
		h6, h7, h0, h1;

	private bool isSha256;
	private int hashSize;
	private uint[] schedule;

	public Sha256Digest(bool sha256)
	{
		this.isSha256 = sha256;
		this.hashSize = sha256 ? 256 : 224;
		// The schedule must exist before c_SG runs, because c_SG clears it.
		this.schedule = new uint[64];
		this.c_SG();
	}

	protected override byte[] GetHashValue()
	{
		// c_APG is in bits, so 256 gives 32 bytes and 224 gives 28, which is why h7 is written
		// only for the 256-bit form.
		byte[] data = new byte[this.c_APG / 8];
		this.WriteUInt32(data,  0, this.h0);
		this.WriteUInt32(data,  4, this.h1);
		this.WriteUInt32(data,  8, this.h2);
		this.WriteUInt32(data, 12, this.h3);
		this.WriteUInt32(data, 16, this.h4);
		this.WriteUInt32(data, 20, this.h5);
		this.WriteUInt32(data, 24, this.h6);
		if (this.isSha256) {
			this.WriteUInt32(data, 28, this.h7);
		}
		return data;
	}

	protected override void ProcessBlock(byte[] data, int offset) {
		// Reads 16 big-endian words (64 bytes from offset), then expands them. Each later word
		// adds w[t-16], w[t-7], a mix of w[t-15] rotated right 7 and 18 and shifted 3, and a mix
		// of w[t-2] rotated right 17 and 19 and shifted 10.
		for (int i = 0; i < 16; i++) {
			this.schedule[i] = this.ReadUInt32(data, ref offset);
		}

		for (int t = 16; t < 64; t++) {
			uint w2 = this.schedule[t -  2];
			uint w15 = this.schedule[t - 15];
			this.schedule[t] = (((w2 >> 17) | (w2 << 15)) ^
				((w2 >> 19) | (w2 << 13)) ^ (w2 >> 10))
				+ this.schedule[t - 7] + (((w15 >> 7) | (w15 << 25)) ^
				((w15 >> 18) | (w15 << 14)) ^ (w15 >> 3)) + this.schedule[t - 16];
		}

		uint a = this.h0,
			b = this.h1,
			c = this.h2,
			d = this.h3,
			e = this.h4,
			f = this.h5,
			g = this.h6,
			h = this.h7;

		// Each pass runs eight rounds and renames the working variables instead of shifting them.
		// Eight passes therefore cover all 64 rounds and leave a..h in their usual roles for the
		// additions below. Each new e is the old d plus t1, and each new a is t1 plus the rotation
		// and majority terms.
		for (int round = 0; round < 64;) {
			uint t1 = h + (((e >> 6) | (e << 26)) ^ ((e >> 11) | (e << 21)) ^
				((e >> 25) | (e << 7))) + ((e & f) ^ ((~e) & g)) + RoundConstants[round] + this.schedule[round];
			uint a1 = t1 + (((a >> 2) | (a << 30)) ^ ((a >> 13) | (a << 19)) ^
				((a >> 22) | (a << 10))) + ((a & b) ^ (a & c) ^ (b & c));

			uint e1 = d + t1;
			round++;
			t1 = g + (((e1 >> 6) | (e1 << 26)) ^ ((e1 >> 11) | (e1 << 21)) ^
				((e1 >> 25) | (e1 << 7))) + ((e1 & e) ^ ((~e1) & f)) + RoundConstants[round] + this.schedule[round];
			uint a2 = t1 + (((a1 >> 2) | (a1 << 30)) ^ ((a1 >> 13) | (a1 << 19)) ^
				((a1 >> 22) | (a1 << 10))) + ((a1 & a) ^ (a1 & b) ^ (a & b));

			uint e2 = c + t1;
			round++;
			t1 = f + (((e2 >> 6) | (e2 << 26)) ^ ((e2 >> 11) | (e2 << 21)) ^
				((e2 >> 25) | (e2 << 7))) + ((e2 & e1) ^ ((~e2) & e)) + RoundConstants[round] + this.schedule[round];
			uint a3 = t1 + (((a2 >> 2) | (a2 << 30)) ^ ((a2 >> 13) | (a2 << 19)) ^
				((a2 >> 22) | (a2 << 10))) + ((a2 & a1) ^ (a2 & a) ^ (a1 & a));

			uint e3 = b + t1;
			round++;
			t1 = e + (((e3 >> 6) | (e3 << 26)) ^ ((e3 >> 11) | (e3 << 21)) ^
				((e3 >> 25) | (e3 << 7))) + ((e3 & e2) ^ ((~e3) & e1)) + RoundConstants[round] + this.schedule[round];
			uint a4 = t1 + (((a3 >> 2) | (a3 << 30)) ^ ((a3 >> 13) | (a3 << 19)) ^
				((a3 >> 22) | (a3 << 10))) + ((a3 & a2) ^ (a3 & a1) ^ (a2 & a1));

			uint e4 = a + t1;
			round++;
			t1 = e1 + (((e4 >> 6) | (e4 << 26)) ^ ((e4 >> 11) | (e4 << 21)) ^
				((e4 >> 25) | (e4 << 7))) + ((e4 & e3) ^ ((~e4) & e2)) + RoundConstants[round] + this.schedule[round];
			d = t1 + (((a4 >> 2) | (a4 << 30)) ^ ((a4 >> 13) | (a4 << 19)) ^
				((a4 >> 22) | (a4 << 10))) + ((a4 & a3) ^ (a4 & a2) ^ (a3 & a2));

			h = a1 + t1;
			round++;
			t1 = e2 + (((h >> 6) | (h << 26)) ^ ((h >> 11) | (h << 21)) ^
				((h >> 25) | (h << 7))) + ((h & e4) ^ ((~h) & e3)) + RoundConstants[round] + this.schedule[round];
			c = t1 + (((d >> 2) | (d << 30)) ^ ((d >> 13) | (d << 19)) ^
				((d >> 22) | (d << 10))) + ((d & a4) ^ (d & a3) ^ (a4 & a3));

			g = a2 + t1;
			round++;
			t1 = e3 + (((g >> 6) | (g << 26)) ^ ((g >> 11) | (g << 21)) ^
				((g >> 25) | (g << 7))) + ((g & h) ^ ((~g) & e4)) + RoundConstants[round] + this.schedule[round];
			b = t1 + (((c >> 2) | (c << 30)) ^ ((c >> 13) | (c << 19)) ^
				((c >> 22) | (c << 10))) + ((c & d) ^ (c & a4) ^ (d & a4));

			f = a3 + t1;
			round++;
			t1 = e4 + (((f >> 6) | (f << 26)) ^ ((f >> 11) | (f << 21)) ^
				((f >> 25) | (f << 7))) + ((f & g) ^ ((~f) & h)) + RoundConstants[round] + this.schedule[round];
			a = t1 + (((b >> 2) | (b << 30)) ^ ((b >> 13) | (b << 19)) ^
				((b >> 22) | (b << 10))) + ((b & c) ^ (b & d) ^ (c & d));

			e = a4 + t1;
			round++;
		}

		// Adds the block result into the chaining words modulo 2^32, so each block builds on all
		// before it.
		this.h0 = a + this.h0;
		this.h1 = b + this.h1;
		this.h2 = c + this.h2;
		this.h3 = d + this.h3;
		this.h4 = e + this.h4;
		this.h5 = f + this.h5;
		this.h6 = g + this.h6;
		this.h7 = h + this.h7;
	}

	/// <summary>
	/// Advances offset by 4 per call; the operands are evaluated left to right, so the first byte
	/// lands in the top eight bits.
	/// </summary>
	private uint ReadUInt32(byte[] data, ref int offset) {
		return (uint) ((data[offset++] << 24) | (data[offset++] << 16) |
			(data[offset++] <<  8) | data[offset++]);
	}

	/// <summary>
	/// Clears buffered input and the bit count through the base, then loads one of two fixed
	/// starting states selected by isSha256.
	/// </summary>
	public override void c_SG() {
		base.c_SG();
		Array.Clear(this.schedule, 0, this.schedule.Length);

		if (this.isSha256) {
			this.h0 = 0x6a09e667;
			this.h1 = 0xbb67ae85;
			this.h2 = 0x3c6ef372;
			this.h3 = 0xa54ff53a;
			this.h4 = 0x510e527f;
			this.h5 = 0x9b05688c;
			this.h6 = 0x1f83d9ab;
			this.h7 = 0x5be0cd19;
		} else {
			this.h0 = 0xc1059ed8;
			this.h1 = 0x367cd507;
			this.h2 = 0x3070dd17;
			this.h3 = 0xf70e5939;
			this.h4 = 0xffc00b31;
			this.h5 = 0x68581511;
			this.h6 = 0x64f98fa7;
			this.h7 = 0xbefa4fa4;
		}
	}

	protected override int BlockSize {
		get {
			return 64;
		}
	}

	/// <summary>
	/// An 8-byte length field means the base class throws rather than carrying once the count
	/// passes 2^64 - 1 bits.
	/// </summary>
	protected override int LengthSize {
		get {
			return 8;
		}
	}

	public override int c_APG {
		get {
			return this.hashSize;
		}
	}

	private static uint[] RoundConstants = new uint[] {
		0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5,
		0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
		0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3,
		0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
		0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc,
		0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
		0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7,
		0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
		0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13,
		0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
		0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3,
		0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
		0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5,
		0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
		0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208,
		0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2
	};
}
