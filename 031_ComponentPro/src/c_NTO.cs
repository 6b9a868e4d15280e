/// <summary>
/// Carries two ints into the c_WVO call made by c_SRO.c_OTO; nothing is read back.
/// </summary>
internal class c_NTO
{

	public int c_PYO;

	public int c_QYO;

	public c_NTO(int c_PYO, int c_QYO)
	{
		this.c_PYO = c_PYO;
		this.c_QYO = c_QYO;
	}
}
