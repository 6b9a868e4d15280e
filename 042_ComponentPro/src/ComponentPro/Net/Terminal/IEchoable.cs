/*
 * Exposes one read-write flag that turns echo on or off.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface IEchoable
    {
        bool Echo { get; set; }
    }
}
