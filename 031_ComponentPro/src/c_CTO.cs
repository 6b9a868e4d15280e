/// <summary>
/// Carries one bool into the c_RVO call made by c_SRO.c_DTO; nothing is read back.
/// </summary>
internal class c_CTO
{

	public bool c_NYO;

	public c_CTO(bool c_NYO)
	{
		this.c_NYO = c_NYO;
	}
}
