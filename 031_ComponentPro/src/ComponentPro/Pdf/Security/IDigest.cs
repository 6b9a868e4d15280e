/*
 * Hash contract: Update feeds in bytes, DoFinal writes the digest into output, and Reset starts
 * over.
 */
namespace ComponentPro.Pdf.Security;

internal interface IDigest
{
	string GetAlgorithmName();

	int GetDigestSize();

	void Update(byte input);

	void Update(byte[] input, int offset, int length);

	int DoFinal(byte[] output, int outputOffset);

	void Reset();
}
