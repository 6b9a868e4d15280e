/// <summary>
/// Carries one object into the c_TVO call made by c_SRO.c_HTO; nothing is read back.
/// </summary>
internal class c_GTO
{

	public object c_F4N;

	public c_GTO(object c_F4N)
	{
		this.c_F4N = c_F4N;
	}
}
