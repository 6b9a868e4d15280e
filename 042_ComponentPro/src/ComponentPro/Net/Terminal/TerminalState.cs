/*
 * The terminal state has a single value, None, which is zero.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum TerminalState
    {
        None = 0,
    }
}
