using System;
using System.Security.Cryptography;

/// <summary>
/// HMAC over the hash algorithm type PHash names (MD5 or SHA-1 implementations).
/// </summary>
internal class HmacHashAlgorithm : KeyedHashAlgorithm
{
  private readonly HMAC hmac;

  public HmacHashAlgorithm(Type hashType)
  {
    if (typeof(MD5).IsAssignableFrom(hashType))
      hmac = new HMACMD5();
    else if (typeof(SHA1).IsAssignableFrom(hashType))
      hmac = new HMACSHA1();
    else
      throw new ArgumentException("Unsupported hash algorithm.", "hashType");
    HashSizeValue = hmac.HashSize;
  }

  public override byte[] Key
  {
    get { return hmac.Key; }
    set { hmac.Key = value; }
  }

  public override void Initialize()
  {
    hmac.Initialize();
  }

  protected override void HashCore(byte[] array, int ibStart, int cbSize)
  {
    hmac.TransformBlock(array, ibStart, cbSize, null, 0);
  }

  protected override byte[] HashFinal()
  {
    hmac.TransformFinalBlock(new byte[0], 0, 0);
    byte[] result = hmac.Hash;
    hmac.Initialize();
    return result;
  }
}

/// <summary>
/// A managed MD5 (BouncyCastle's digest), used where only FIPS algorithms may come from the system.
/// </summary>
internal class Md5Managed : MD5
{
  private readonly Org.BouncyCastle.Crypto.Digests.MD5Digest digest = new Org.BouncyCastle.Crypto.Digests.MD5Digest();

  public override void Initialize()
  {
    digest.Reset();
  }

  protected override void HashCore(byte[] array, int ibStart, int cbSize)
  {
    digest.BlockUpdate(array, ibStart, cbSize);
  }

  protected override byte[] HashFinal()
  {
    byte[] result = new byte[16];
    digest.DoFinal(result, 0);
    return result;
  }
}
