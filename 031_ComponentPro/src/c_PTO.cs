/// <summary>
/// Carries one string into the c_XVO call made by c_SRO.c_QTO; nothing is read back.
/// </summary>
internal class c_PTO
{

	public string c_PXO;

	public c_PTO(string c_PXO)
	{
		this.c_PXO = c_PXO;
	}
}
