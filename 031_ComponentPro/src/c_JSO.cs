/// <summary>
/// Built by c_SRO.c_KSO; both ints are copied back after c_BVO returns, so changes made there reach
/// the caller.
/// </summary>
internal class c_JSO
{

	public int c_FYO;

	public int c_GYO;

	public c_JSO(int c_FYO, int c_GYO)
	{
		this.c_FYO = c_FYO;
		this.c_GYO = c_GYO;
	}
}
