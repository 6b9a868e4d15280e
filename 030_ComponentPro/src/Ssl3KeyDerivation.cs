using System.Security.Cryptography;

/// <summary>
/// The <see cref="Ssl3KeyDerivation"/> derives key material the SSL 3.0 way
/// from MD5 and SHA-1 digests of the secret and the seed.
/// </summary>
internal class Ssl3KeyDerivation : DeriveBytes
{
  private byte[] seed;
  private byte[] secret;
  private System.Security.Cryptography.HashAlgorithm md5;
  private System.Security.Cryptography.HashAlgorithm sha1;
  private int round = 1;
  private byte[] prefix = new byte[26];
  private ByteBuffer output = new ByteBuffer();

  /// <summary>
  /// Initializes a new instance of the <see cref="Ssl3KeyDerivation"/> class.
  /// </summary>
  public Ssl3KeyDerivation(byte[] secretBytes, byte[] seedBytes)
  {
    secret = secretBytes;
    seed = seedBytes;
    md5 = MD5.Create();
    sha1 = System.Security.Cryptography.SHA1.Create();
    Reset();
  }

  #region DeriveBytes Interface
  /// <summary>
  /// Resets the <see cref="Ssl3KeyDerivation"/>.
  /// </summary>
  public override void Reset()
  {
    output.Clear();
    // Rounds restart at 1, so the letter prefix sequence starts over at 'A'.
    round = 1;
  }

  /// <summary>
  /// Gets a specified number of bytes.
  /// </summary>
  /// <param name="count">The number of bytes to get.</param>
  /// <returns>An array of bytes.</returns>
  public override byte[] GetBytes(int count)
  {
    while (output.Length < count)
    {
      // Round n hashes n copies of the byte 64 + n, giving 'A', 'BB', 'CCC'. The 26-byte prefix
      // allows at most 26 rounds, 416 bytes, between resets.
      for (int i = 0; i < round; i++) prefix[i] = (byte)(64 + round);
      sha1.Initialize();
      sha1.TransformBlock(prefix, 0, round, prefix, 0);
      sha1.TransformBlock(secret, 0, secret.Length, secret, 0);
      sha1.TransformFinalBlock(seed, 0, seed.Length);
      md5.Initialize();
      md5.TransformBlock(secret, 0, secret.Length, secret, 0);
      md5.TransformFinalBlock(sha1.Hash, 0, 20);
      // Each round adds 16 bytes: MD5(secret + SHA1(prefix + secret + seed)). Asking for 48 bytes
      // needs 3 rounds.
      output.Write(md5.Hash, 0, 16);
      round++;
    }

    byte[] result = output.ReadRange(0, count);
    output.RemoveStart(count);
    return result;
  }
  #endregion

  public void Clear() {}
}
