/*
 * Chooses between the plain ASCII character set and a graphics character set.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum CharacterSet
    {
        Ascii = 0,
        Graphics = 1,
    }
}
