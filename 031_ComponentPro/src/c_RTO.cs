/// <summary>
/// Carries one int into the c_YVO call made by c_SRO.c_STO; nothing is read back.
/// </summary>
internal class c_RTO
{

	public int c_RYO;

	public c_RTO(int c_RYO)
	{
		this.c_RYO = c_RYO;
	}
}
