/// <summary>
/// Holds a byte array passed at construction and returns it through Value.
/// </summary>
internal class c_bo
{
	#region Fields

	private readonly byte[] value;

	#endregion

	#region Properties

	public byte[] Value
	{
		get
		{
			return value;
		}
	}

	#endregion

	#region Constructor

	public c_bo(byte[] value)
	{
		this.value = value;
	}

	#endregion
}
