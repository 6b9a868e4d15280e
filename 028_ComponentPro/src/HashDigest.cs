/*
 * Provides the block buffering and final padding shared by streaming digests, leaving compression,
 * block and length-field sizes and output to subclasses. c_TG counts bits and hands each full
 * block to ProcessBlock. c_AAC pads, appends the bit count big-endian and returns GetHashValue.
 * c_SG, also run by Dispose, resets all state, and Create picks a concrete digest from a c_W9B
 * value.
 */
using System;
using System.Security.Cryptography;

internal abstract class HashDigest : c_U9B, IDisposable {
	private byte[] buffer;
	private ulong bitCountHigh;
	private ulong bitCountLow;
	private int bufferLength;

	protected HashDigest()
	{
		// BlockSize is read here before any subclass constructor body runs, so overrides must not
		// depend on subclass fields.
		this.buffer = new byte[this.BlockSize];
	}

	internal void WriteUInt32(byte[] data, int offset, uint value) {
		data[offset++] = (byte)(value >> 24);
		data[offset++] = (byte)(value >> 16);
		data[offset++] = (byte)(value >> 8);
		data[offset  ] = (byte) value;
	}

	internal void WriteUInt64(byte[] data, int offset, ulong value) {
		data[offset++] = (byte)(value >> 56);
		data[offset++] = (byte)(value >> 48);
		data[offset++] = (byte)(value >> 40);
		data[offset++] = (byte)(value >> 32);
		data[offset++] = (byte)(value >> 24);
		data[offset++] = (byte)(value >> 16);
		data[offset++] = (byte)(value >>  8);
		data[offset  ] = (byte) value;
	}

	public static HashDigest Create(c_W9B algorithm) {
        c_W9B kind = algorithm;
		switch (kind) {
            case c_W9B.c_PPG:
				return new Sha256Digest(true);
			case c_W9B.c_RPG:
				return new c_HQG(false);
			case c_W9B.c_SPG:
				return new c_HQG(true);
			default:
				throw new CryptographicException("Unsupported hash algorithm.");
		}
	}

	public void Dispose() {
		this.c_SG();
	}

	/// <summary>
	/// Does not reset state; c_SG must run before new data is hashed. With 64-byte blocks and an
	/// 8-byte length, 55 buffered bytes plus 0x80 fill 56 and fit in one block, while 56 buffered
	/// bytes reach 57 and force an extra zero-filled block.
	/// </summary>
	public byte[] c_AAC() {
		byte[] data = this.buffer;
        int position;
		this.bufferLength = (position = this.bufferLength) + 1;
		data[position] = 0x80;

		if (this.bufferLength > this.BlockSize - this.LengthSize) {
			Array.Clear(this.buffer, this.bufferLength, this.BlockSize - this.bufferLength);
			this.ProcessBlock(this.buffer, 0);
			this.bufferLength = 0;
		}

		Array.Clear(this.buffer, this.bufferLength,this.BlockSize - this.LengthSize - this.bufferLength);

		if (this.LengthSize == 16) {
			if (this.bitCountHigh == 0) {
				Array.Clear(this.buffer, this.BlockSize - 16, 8);
			} else {
				this.WriteUInt64(this.buffer, this.BlockSize - 16, this.bitCountHigh);
			}
		}

		this.WriteUInt64(this.buffer, this.BlockSize - 8, this.bitCountLow);
		this.ProcessBlock(this.buffer, 0);

		return this.GetHashValue();
	}

	public void c_TG(byte[] input, int offset, int count) {
		ulong bits = (ulong) count << 3;
        this.bitCountLow += bits;
		// A wrap of the low count carries into the high word only when the length field is wider
		// than 8 bytes; otherwise overflow throws.
		if (this.bitCountLow < bits)
			if (this.LengthSize != 8 && this.bitCountHigh != ulong.MaxValue)
                this.bitCountHigh++;
            else
				throw new InvalidOperationException("Data too long.");

		// Tops up a partly filled buffer first: 10 buffered bytes and count 100 copy 54, process
		// that block, then keep the last 46 buffered. The buffer never stays full, so c_AAC always
		// has room for 0x80.
		if (this.bufferLength > 0 && this.bufferLength + count >= this.BlockSize) {
            int remaining = this.BlockSize - this.bufferLength;
			Buffer.BlockCopy(input, offset, this.buffer, this.bufferLength, remaining);
			offset += remaining;
			count -= remaining;
			this.ProcessBlock(this.buffer, 0);
			this.bufferLength = 0;
		}

        while (count > 0)
			if (count >= this.BlockSize) {
				this.ProcessBlock(input, offset);
				offset += this.BlockSize;
				count -= this.BlockSize;
			} else {
				Buffer.BlockCopy(input, offset, this.buffer, this.bufferLength, count);
				this.bufferLength += count;

				count = 0;
			}
	}

	public virtual void c_SG() {
		this.bufferLength = 0;
		this.bitCountHigh = 0ul;
		this.bitCountLow = 0ul;
		Array.Clear(this.buffer, 0, this.buffer.Length);
	}

	protected abstract byte[] GetHashValue();
	protected abstract void ProcessBlock(byte[] data, int offset);

	protected abstract int BlockSize {
		get;
	}

	protected abstract int LengthSize {
		get;
	}

	public abstract int c_APG {
		get;
	}
}
