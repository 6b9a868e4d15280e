/// <summary>
/// Built by c_SRO.c_HSO for the c_AVO call; afterwards every field except c_F4N is copied back into
/// the caller's ref parameters, so the callee may change them.
/// </summary>
internal class c_GSO
{

	public bool c_GJM;

	public object c_DR;

	public object c_RLD;

	public object c_F4N;

	public object c_YUO;

	public object c_XUO;

	public object c_G1N;

	public c_GSO(object c_F4N, object c_G1N, object c_DR, object c_XUO, object c_YUO, object c_RLD, bool c_GJM)
	{
		this.c_F4N = c_F4N;
		this.c_G1N = c_G1N;
		this.c_DR = c_DR;
		this.c_XUO = c_XUO;
		this.c_YUO = c_YUO;
		this.c_RLD = c_RLD;
		this.c_GJM = c_GJM;
	}
}
