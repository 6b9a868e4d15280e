/// <summary>
/// Built by c_SRO.c_QSO; its bool is copied back to the caller's ref parameter after c_GVO returns.
/// </summary>
internal class c_PSO
{

	public bool c_GJM;

	public c_PSO(bool c_GJM)
	{
		this.c_GJM = c_GJM;
	}
}
