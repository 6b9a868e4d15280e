/// <summary>
/// Carries one bool into the c_NVO call made by c_SRO.c_WSO; nothing is read back.
/// </summary>
internal class c_VSO
{

	public bool c_KYO;

	public c_VSO(bool c_KYO)
	{
		this.c_KYO = c_KYO;
	}
}
