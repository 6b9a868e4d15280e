/// <summary>
/// Carries one int into the c_EWO call made by c_SRO.c_EUO; nothing is read back.
/// </summary>
internal class c_DUO
{

	public int c_DQF;

	public c_DUO(int c_DQF)
	{
		this.c_DQF = c_DQF;
	}
}
