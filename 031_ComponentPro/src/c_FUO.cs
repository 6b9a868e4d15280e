/// <summary>
/// Carries one bool into the c_FWO call made by c_SRO.c_GUO; nothing is read back.
/// </summary>
internal class c_FUO
{

	public bool c_TYO;

	public c_FUO(bool c_TYO)
	{
		this.c_TYO = c_TYO;
	}
}
