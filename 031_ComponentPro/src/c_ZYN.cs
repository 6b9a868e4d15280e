/// <summary>
/// Built by c_SRO.c_G0N; both fields are copied back after c_KVO returns.
/// </summary>
internal class c_ZYN
{

	public bool c_GJM;

	public object c_TXO;

	public c_ZYN(object c_TXO, bool c_GJM)
	{
		this.c_TXO = c_TXO;
		this.c_GJM = c_GJM;
	}
}
