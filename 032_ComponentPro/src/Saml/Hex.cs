using System.Text;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Writes bytes as hexadecimal text (identifiers, artifacts).
    /// </summary>
    internal static class Hex
    {
        internal static string ToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
