/// <summary>
/// Carries one int into the c_HWO call made by c_SRO.c_MUO; nothing is read back.
/// </summary>
internal class c_KUO
{

	public int c_BNN;

	public c_KUO(int c_BNN)
	{
		this.c_BNN = c_BNN;
	}
}
