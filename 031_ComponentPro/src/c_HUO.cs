/// <summary>
/// Carries one int into the c_GWO call made by c_SRO.c_JUO; nothing is read back.
/// </summary>
internal class c_HUO
{

	public int c_A2A;

	public c_HUO(int c_A2A)
	{
		this.c_A2A = c_A2A;
	}
}
