/// <summary>
/// Holds the keys and IVs for the client and the server as separate byte arrays.
/// </summary>
internal struct KeyMaterial
{
	public byte[] ClientKey;

	public byte[] ServerKey;

	public byte[] ClientIv;

	public byte[] ServerIv;
}
