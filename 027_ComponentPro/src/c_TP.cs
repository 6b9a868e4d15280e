/*
 * Implements DeriveBytes as a stream of derived blocks. The constructor validates and stores the
 * password, salt and iteration count, and GetBytes pulls blocks from ComputeNextBlock, buffering
 * any unused tail in extra. Reset and both setters call Initialize, which wipes the buffers and
 * restarts the stream from the first block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

// Derives key bytes from a password and salt: every block hashes the previous block together with the
// password and salt for the configured number of iterations; bytes left over are kept for the next GetBytes call.
internal class c_TP : DeriveBytes
{
	private c_KP hash;
	private int blockSize;
	private byte[] passwordBytes;
	private int iterationCount;
	private byte[] saltBytes;
	/// <summary>
	/// Starts empty, so the first block hashes only the password and salt.
	/// </summary>
	private byte[] lastBlock;
	private int extraStart;
	private int extraEnd;
	private byte[] extra;

	public c_TP(c_HP hashType, string password, byte[] salt, int iterations)
	{
		if(password == null)
		{
			throw new ArgumentNullException("password");
		}
		this.hash = new c_FP(hashType).c_POB();
		// blockSize must be set before the salt and iteration setters run, because both call
		// Initialize, which sizes the leftover buffer from it.
		this.blockSize = this.hash.c_KJB / 8;
		this.passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
		this.c_MNE = salt;
		this.c_E6D = iterations;
		this.Initialize();
	}

	// Builds the next block from the previous block, the password and the salt, then re-hashes it
	// once per iteration.
	private byte[] ComputeNextBlock()
	{
		byte[] input = new byte[this.lastBlock.Length + this.passwordBytes.Length + this.saltBytes.Length];
		this.lastBlock.CopyTo(input, 0);
		this.passwordBytes.CopyTo(input, this.lastBlock.Length);
		this.saltBytes.CopyTo(input, this.lastBlock.Length + this.passwordBytes.Length);
		this.lastBlock = input;

		// With two iterations the first block is H(H(password || salt)), where H is one c_CZA,
		// c_BJB, c_AZA cycle.
		for(int i = 0; i < this.iterationCount; i++)
		{
			this.hash.c_CZA(this.lastBlock, 0, this.lastBlock.Length);
			this.lastBlock = this.hash.c_BJB();
			this.hash.c_AZA();
		}
		return this.lastBlock;
	}

	private void Initialize()
	{
		if(this.extra != null)
		{
			// Old key bytes are zeroed before the arrays are replaced.
			Array.Clear(this.extra, 0, this.extra.Length);
		}
		this.extra = new byte[this.blockSize];
		if(this.lastBlock != null)
		{
			Array.Clear(this.lastBlock, 0, this.lastBlock.Length);
		}
		this.lastBlock = new byte[0];
		this.extraStart = 0;
		this.extraEnd = 0;
	}

	public override void Reset()
	{
		this.Initialize();
	}

	public override byte[] GetBytes(int byteCount)
	{
		if(byteCount <= 0)
		{
			throw new ArgumentOutOfRangeException("cb");
		}
		byte[] result = new byte[byteCount];
		int available = this.extraEnd - this.extraStart;
		int copied = 0;
		if(available > 0)
		{
			// Only a request strictly smaller than the leftover is served from it alone. An equal
			// request falls through and empties the leftover, and then the loop does not run.
			if(byteCount < available)
			{
				System.Array.Copy(this.extra, this.extraStart, result, 0, byteCount);
				this.extraStart += byteCount;
				return result;
			}
			System.Array.Copy(this.extra, this.extraStart, result, 0, available);
			copied += available;
			this.extraStart = 0;
			this.extraEnd = 0;
		}
		while(copied < byteCount)
		{
			byte[] block = this.ComputeNextBlock();
			available = byteCount - copied;
			if(available > this.blockSize)
			{
				System.Array.Copy(block, 0, result, copied, this.blockSize);
				copied += this.blockSize;
			}
			else
			{
				System.Array.Copy(block, 0, result, copied, available);
				copied += available;
				// extraStart is always zero here. Example with blockSize 20: a request for 30
				// bytes takes one full block plus 10 bytes of the second block, and the last 10
				// bytes are kept, so extraEnd becomes 10.
				Array.Copy(block, available, this.extra, this.extraStart, this.blockSize - available);
				this.extraEnd += this.blockSize - available;
				return result;
			}
		}
		return result;
	}

	public int c_E6D
	{
		get
		{
			return this.iterationCount;
		}
		set
		{
			if(value <= 0)
			{
				throw new ArgumentOutOfRangeException("value");
			}
			this.iterationCount = value;
			this.Initialize();
		}
	}

	public byte[] c_MNE
	{
		get
		{
			// Returns a copy, and the setter clones its input, so callers cannot change the stored
			// salt.
			return (byte[])this.saltBytes.Clone();
		}
		set
		{
			if(value == null)
			{
				throw new ArgumentNullException("value");
			}
			if(value.Length < 8)
			{
				throw new ArgumentException("Not enough data.", "value");
			}
			this.saltBytes = (byte[])value.Clone();
			this.Initialize();
		}
	}
}
