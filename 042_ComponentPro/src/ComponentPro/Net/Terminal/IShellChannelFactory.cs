/*
 * Creates a ShellChannel from terminal settings and the window's width and height.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface IShellChannelFactory
    {
        ShellChannel CreateChannel(TerminalSettings settings, int windowWidth, int windowHeight);
    }
}
