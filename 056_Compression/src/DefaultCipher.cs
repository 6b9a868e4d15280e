/// <summary>
/// Cipher subclass that adds only a parameterless constructor.
/// </summary>
class DefaultCipher : Cipher
{
    public DefaultCipher()
    {
    }
}
