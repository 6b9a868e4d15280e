/// <summary>
/// Carries one bool into the c_VVO call made by c_SRO.c_LTO; nothing is read back.
/// </summary>
internal class c_MTO
{

	public bool c_CYO;

	public c_MTO(bool c_CYO)
	{
		this.c_CYO = c_CYO;
	}
}
