/// <summary>
/// Carries one bool into the c_PVO call made by c_SRO.c_ZSO; nothing is read back.
/// </summary>
internal class c_YSO
{

	public bool c_MYO;

	public c_YSO(bool c_MYO)
	{
		this.c_MYO = c_MYO;
	}
}
