/// <summary>
/// Carries one int into the c_DWO call made by c_SRO.c_CUO; nothing is read back.
/// </summary>
internal class c_BUO
{

	public int c_CNN;

	public c_BUO(int c_CNN)
	{
		this.c_CNN = c_CNN;
	}
}
