/// <summary>
/// Built by c_SRO.c_AUO; only c_GJM is copied back after c_CWO, c_SYO is input only.
/// </summary>
internal class c_ZTO
{

	public bool c_GJM;

	public bool c_SYO;

	public c_ZTO(bool c_SYO, bool c_GJM)
	{
		this.c_SYO = c_SYO;
		this.c_GJM = c_GJM;
	}
}
