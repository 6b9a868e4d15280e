/*
 * A non-generic comparer for boxed ints that orders them by x minus y.
 */
using System.Collections;

internal class IntComparer : IComparer
{
	public int Compare(object x, object y)
	{
		// Both arguments must be boxed ints; any other value throws when unboxed.
		int i = (int) x;
		int j = (int) y;
		return (i - j);
	}
}
