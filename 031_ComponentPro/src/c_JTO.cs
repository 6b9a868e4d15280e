/// <summary>
/// Carries one object into the c_UVO call made by c_SRO.c_KTO; nothing is read back.
/// </summary>
internal class c_JTO
{

	public object c_F4N;

	public c_JTO(object c_F4N)
	{
		this.c_F4N = c_F4N;
	}
}
