/// <summary>
/// Carries one string into the c_AWO call made by c_SRO.c_WTO; nothing is read back.
/// </summary>
internal class c_VTO
{

	public string c_MP;

	public c_VTO(string c_MP)
	{
		this.c_MP = c_MP;
	}
}
