/// <summary>
/// Computes a 32-bit FNV-1a hash over a string's UTF-16 chars, giving 0 for null and the offset
/// basis 2166136261 for an empty string.
/// </summary>
internal sealed class ExceptionMessages
{
    internal static uint ComputeHash(string str)
    {
        uint hash = 0;

        if (str != null)
        {
            hash = 2166136261;

            for (int i = 0; i < str.Length; ++i)
            {
                hash = (str[i] ^ hash) * 16777619;
            }
        }

        return hash;
    }
}
