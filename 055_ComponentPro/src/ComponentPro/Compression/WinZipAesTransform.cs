// Stands in for the AES block transform the WinZip AES entry cipher drives (the part holds no AES code: its S-box
// tables are absent). The block encryption is done by the framework's AES; this class adds the WinZip counter mode.
using System;
using System.Security.Cryptography;

/// <summary>Chaining modes of the AES transform; WinZipCounter is the WinZip AES counter mode.</summary>
internal enum AesTransformMode
{
	a = 0,
	WinZipCounter = 1
}

/// <summary>
/// AES in the WinZip AE-1/AE-2 counter mode: a 16-byte little-endian counter starting at 1 is encrypted and XORed
/// with the data, so encrypting and decrypting are the same operation.
/// </summary>
internal class WinZipAesTransform
{
	private readonly ICryptoTransform encryptor;
	private readonly byte[] counter = new byte[16];
	private readonly byte[] keyStream = new byte[16];
	private int keyStreamPosition = 16;

	public AesTransformMode Mode;

	public WinZipAesTransform(byte[] key)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.ECB;
		aes.Padding = PaddingMode.None;
		aes.Key = key;
		encryptor = aes.CreateEncryptor();
	}

	/// <summary>Encrypts count bytes of input into output.</summary>
	public void Encrypt(byte[] input, byte[] output, int count)
	{
		Transform(input, output, count);
	}

	/// <summary>Decrypts count bytes of input into output.</summary>
	public void Decrypt(byte[] input, byte[] output, int count)
	{
		Transform(input, output, count);
	}

	private void Transform(byte[] input, byte[] output, int count)
	{
		if (Mode != AesTransformMode.WinZipCounter)
			throw new NotSupportedException("Only the WinZip AES counter mode is supported.");
		for (int i = 0; i < count; i++)
		{
			if (keyStreamPosition == 16)
			{
				for (int j = 0; j < 16 && ++counter[j] == 0; j++)
				{
				}
				encryptor.TransformBlock(counter, 0, 16, keyStream, 0);
				keyStreamPosition = 0;
			}
			output[i] = (byte)(input[i] ^ keyStream[keyStreamPosition++]);
		}
	}
}
