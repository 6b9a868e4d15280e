/// <summary>
/// Groups four negative int constants, valued -1 through -4.
/// </summary>
internal sealed class c_DWA {
	public const int c_DFW = -3;
	public const int c_NAG = -2;
	public const int c_LAG = -1;
	public const int c_HCW = -4;
}
