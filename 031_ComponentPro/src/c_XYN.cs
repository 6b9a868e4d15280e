/// <summary>
/// Built by c_SRO.c_E0N; only c_G1N is copied back after c_DVO returns.
/// </summary>
internal class c_XYN
{

	public object c_F4N;
	public object c_G1N;

	public c_XYN(object sender, object args)
	{
		c_F4N = sender;
		c_G1N = args;
	}
}
