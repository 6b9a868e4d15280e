/// <summary>
/// Carries one bool into the c_SVO call made by c_SRO.c_FTO; nothing is read back.
/// </summary>
internal class c_ETO
{

	public bool c_OYO;

	public c_ETO(bool c_OYO)
	{
		this.c_OYO = c_OYO;
	}
}
