/// <summary>
/// Block cipher that encrypts or decrypts one BlockSize-byte block per call, between the given
/// input and output offsets.
/// </summary>
internal interface IBlockCipher
{
	int BlockSize
	{
		get;
	}

	void EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
	void DecryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
}
