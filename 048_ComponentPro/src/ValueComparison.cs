/// <summary>
/// Stores a flag and two integers, and on construction sets Result to B when Current exceeds
/// Reference, C when smaller, A when equal; 5 against 3 gives B.
/// </summary>
internal struct ValueComparison
{
	internal bool Flag;

	internal int Current;

	internal int Reference;

	internal c_RWA.CompareResult Result;

	internal ValueComparison(bool flag, int current, int reference)
	{
		Flag = flag;
		Reference = reference;
		Current = current;
		if (Current > Reference)
		{
			Result = c_RWA.CompareResult.B;
		}
		else if (Current < Reference)
		{
			Result = c_RWA.CompareResult.C;
		}
		else
		{
			Result = c_RWA.CompareResult.A;
		}
	}
}
