/// <summary>
/// Built by c_SRO.c_YTO; c_AYO and c_BYO are copied back after c_BWO, c_F4N is not.
/// </summary>
internal class c_XTO
{

	public object c_BYO;

	public object c_AYO;

	public object c_F4N;

	public c_XTO(object c_F4N, object c_AYO, object c_BYO)
	{
		this.c_F4N = c_F4N;
		this.c_AYO = c_AYO;
		this.c_BYO = c_BYO;
	}
}
