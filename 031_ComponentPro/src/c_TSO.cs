/// <summary>
/// Carries one bool into the c_LVO call made by c_SRO.c_USO; nothing is read back.
/// </summary>
internal class c_TSO
{

	public bool c_JYO;

	public c_TSO(bool c_JYO)
	{
		this.c_JYO = c_JYO;
	}
}
