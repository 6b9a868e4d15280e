/// <summary>
/// Computes a 32-bit FNV-1a hash of a string's UTF-16 chars, starting from 2166136261 and returning
/// 0 for null.
/// </summary>
internal sealed class StringHasher
{
    internal static uint ComputeHash(string s)
    {
        uint hash = 0u;
        if (s != null)
        {
            hash = 2166136261u;
            for (int i = 0; i < s.Length; i++)
            {
                hash = (uint)(((int)s[i] ^ (int)hash) * 16777619);
            }
        }
        return hash;
    }
}
