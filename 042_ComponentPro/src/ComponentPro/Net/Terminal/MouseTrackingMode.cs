/*
 * Six mouse tracking modes, running from None at zero to AnyEvent at five.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum MouseTrackingMode
    {
        None = 0,
        X10 = 1,
        Normal = 2,
        Highlight = 3,
        ButtonEvent = 4,
        AnyEvent = 5,
    }
}
