using System;
using System.Security.Cryptography;

/// <summary>
/// The <see cref="TlsPrf"/> implements the TLS 1.0 pseudo-random
/// function, combining the P_MD5 and P_SHA1 outputs.
/// </summary>
internal class TlsPrf : DeriveBytes
{
  private PHash md5Hash = null;
  private PHash sha1Hash = null;

  public TlsPrf(byte[] secret, string label, byte[] seed) { Init(secret, System.Text.Encoding.ASCII.GetBytes(label),		seed); }
  public TlsPrf(byte[] secret, byte[] label, byte[] seed)	{ Init(secret, label, seed); }

  #region DeriveBytes Interface
  /// <summary>
  /// Resets the <see cref="TlsPrf"/>.
  /// </summary>
  public override void Reset()
  {
    md5Hash.Reset();
    sha1Hash.Reset();
  }

  /// <summary>
  /// Gets a specified number of bytes.
  /// </summary>
  /// <param name="count">The number of bytes to get.</param>
  /// <returns>An array of bytes.</returns>
  public override byte[] GetBytes(int count)
  {
    // Both streams advance by count on every call, so their outputs stay aligned. Successive calls
    // continue the same PRF output.
    byte[] md5Bytes = md5Hash.GetBytes(count);
    byte[] sha1Bytes = sha1Hash.GetBytes(count);
    byte[] result = new byte[count];

    for(int i = 0; i < count; i++)
      result[i] = (byte)(md5Bytes[i] ^ sha1Bytes[i]);
    return result;
  }
  #endregion

  private void Init(byte[] secret, byte[] label, byte[] seed)
  {
    // Rounds up, so an odd-length secret shares its middle byte. A 47-byte secret gives two
    // 24-byte halves, bytes 0-23 and 23-46.
    int halfLength = (secret.Length + 1) / 2;
    // Both hashes expand the same input: the label followed by the seed.
    byte[] labelAndSeed = new byte[label.Length + seed.Length];
    System.Array.Copy(label, 0, labelAndSeed, 0, label.Length);
    System.Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);

    byte[] firstHalf = new byte[halfLength];
    byte[] secondHalf = new byte[halfLength];
    System.Array.Copy(secret, 0, firstHalf, 0, halfLength);
    System.Array.Copy(secret, secret.Length - halfLength, secondHalf, 0, halfLength);
    // In FIPS-only mode a different MD5 implementation type is used; the SHA-1 side is unchanged.
    if (ComponentPro.Security.SecuritySettings.FipsAlgorithmsOnly)
      md5Hash = new PHash(typeof(Md5Managed), firstHalf, labelAndSeed);
    else
      md5Hash = new PHash(typeof(MD5CryptoServiceProvider), firstHalf, labelAndSeed);
    sha1Hash = new PHash(typeof(SHA1CryptoServiceProvider), secondHalf, labelAndSeed);
  }

  public void Clear() {}
}
