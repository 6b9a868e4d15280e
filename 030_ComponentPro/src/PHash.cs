using System;
using System.Security.Cryptography;

/// <summary>
/// A <see cref="PHash"/> implements the P_hash data expansion
/// function of the TLS pseudo-random function.
/// </summary>
internal class PHash : DeriveBytes
{
  private byte[] currentHash;
  private byte[] seed;
  private byte[] buffer;
  private KeyedHashAlgorithm hmac;
  private ByteBuffer output = new ByteBuffer();

  public PHash(Type hashType, byte[] secret, byte[] seedBytes)
  {
    seed = seedBytes;
    hmac = new HmacHashAlgorithm(hashType);
    hmac.Key = secret;
    // Sized for one hash output followed by the seed, which is the input of each output block.
    buffer = new byte[(hmac.HashSize / 8) + seedBytes.Length];
    Reset();
  }

  #region DeriveBytes interface
  /// <summary>
  /// Resets the <see cref="PHash"/>.
  /// </summary>
  public override void Reset()
  {
    output.Clear();
    // Restarts the chain from A(0) = seed and drops bytes buffered by earlier calls.
    currentHash = seed;
  }

  /// <summary>
  /// Gets a specified number of bytes.
  /// </summary>
  /// <param name="count">The number of bytes to get.</param>
  /// <returns>The array of bytes.</returns>
  public override byte[] GetBytes(int count)
  {
    // Each round advances A(i) = HMAC(A(i-1)) and appends HMAC(A(i) + seed). With 20-byte SHA-1
    // blocks, asking for 48 bytes runs 3 rounds and produces 60. It returns 48 and keeps 12 for
    // the next call.
    while(output.Length < count)
    {
      currentHash = hmac.ComputeHash(currentHash);
      System.Array.Copy(currentHash, 0, buffer, 0, currentHash.Length);
      System.Array.Copy(seed, 0, buffer, currentHash.Length, seed.Length);
      byte[] block = hmac.ComputeHash(buffer);
      output.Write(block, 0, block.Length);
    }

    byte[] result = output.ReadRange(0, count);
    output.RemoveStart(count);
    return result;
  }
  #endregion

  public void Clear()
  {
    currentHash = null;
    seed = null;
    buffer = null;
  }
}
