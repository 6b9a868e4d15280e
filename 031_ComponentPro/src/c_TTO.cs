/// <summary>
/// Carries one string into the c_ZVO call made by c_SRO.c_UTO; nothing is read back.
/// </summary>
internal class c_TTO
{

	public string c_MP;

	public c_TTO(string c_MP)
	{
		this.c_MP = c_MP;
	}
}
