/*
 * Selects numeric or application mode for the keypad.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum KeypadMode
    {
        Numeric = 0,
        Application = 1,
    }
}
