/// <summary>
/// Carries an int and a bool into the c_CVO call made by c_SRO.c_LSO; nothing is read back.
/// </summary>
internal class c_MSO
{

	public int c_EZ;

	public bool c_QX;

	public c_MSO(int c_EZ, bool c_QX)
	{
		this.c_EZ = c_EZ;
		this.c_QX = c_QX;
	}
}
