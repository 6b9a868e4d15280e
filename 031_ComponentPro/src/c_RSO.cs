/// <summary>
/// Built by c_SRO.c_SSO; after c_MVO returns only c_TXO and c_GJM are copied back, while the uint
/// and both strings are input only.
/// </summary>
internal class c_RSO
{

	public string c_EYO;

	public string c_DYO;

	public bool c_GJM;

	public uint c_NKA;

	public object c_TXO;

	public c_RSO(object c_TXO, bool c_GJM, uint c_NKA, string c_DYO, string c_EYO)
	{
		this.c_TXO = c_TXO;
		this.c_GJM = c_GJM;
		this.c_NKA = c_NKA;
		this.c_DYO = c_DYO;
		this.c_EYO = c_EYO;
	}
}
