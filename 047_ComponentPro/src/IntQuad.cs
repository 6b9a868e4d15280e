/// <summary>
/// Groups four ints in a value type, so assigning it copies all four fields.
/// </summary>
internal struct IntQuad
{
	public int First;

	public int Second;

	public int Third;

	public int Fourth;
}
