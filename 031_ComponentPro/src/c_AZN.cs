/// <summary>
/// Built by c_SRO.c_J0N; after c_JVO returns, every field except c_F4N is copied back to the
/// caller.
/// </summary>
internal class c_AZN
{

	public bool c_GJM;

	public object c_HYO;

	public object c_F4N;

	public object c_G4N;

	public object c_G1N;

	public c_AZN(object c_F4N, object c_G1N, object c_HYO, object c_G4N, bool c_GJM)
	{
		this.c_F4N = c_F4N;
		this.c_G1N = c_G1N;
		this.c_HYO = c_HYO;
		this.c_G4N = c_G4N;
		this.c_GJM = c_GJM;
	}
}
