/*
 * Receives KeyboardEvent values one at a time through a single HandleKey method.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface IKeyboardHandler
    {
        void HandleKey(KeyboardEvent keyEvent);
    }
}
