/*
 * Scrolls the rectangle from left and top to right and bottom by a line count.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface IScrollHandler
    {
        void Scroll(int left, int top, int right, int bottom, int lines);
    }
}
