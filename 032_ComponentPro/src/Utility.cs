/// <summary>
/// Helper methods.
/// </summary>
internal class Utility
{
	/// <summary>
	/// Determines whether two byte arrays hold the same bytes.
	/// </summary>
	/// <param name="a">The first array.</param>
	/// <param name="b">The second array.</param>
	/// <returns>true if both arrays have the same length and content; otherwise, false.</returns>
	public static bool AreEqual(byte[] a, byte[] b)
	{
		// Both arrays must be non-null; a null argument throws NullReferenceException. Comparison
		// stops at the first mismatch.
		if (a.Length != b.Length)
			return false;

		for (int i=0; i<a.Length; i++)
		{
			if (a[i] != b[i])
				return false;
		}

		return true;
	}
}
