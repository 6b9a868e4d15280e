/// <summary>
/// Built by c_SRO.c_M0N; only c_G1N is copied back after c_HVO returns.
/// </summary>
internal class c_QXN
{

	public object c_F4N;

	public object c_G1N;

	public c_QXN(object c_F4N, object c_G1N)
	{
		this.c_F4N = c_F4N;
		this.c_G1N = c_G1N;
	}
}
