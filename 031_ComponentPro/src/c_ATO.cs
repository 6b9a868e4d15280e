/// <summary>
/// Carries one bool into the c_QVO call made by c_SRO.c_BTO; nothing is read back.
/// </summary>
internal class c_ATO
{

	public bool c_LYO;

	public c_ATO(bool c_LYO)
	{
		this.c_LYO = c_LYO;
	}
}
