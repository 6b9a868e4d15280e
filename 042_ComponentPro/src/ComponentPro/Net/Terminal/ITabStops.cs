/*
 * Gives the next tab stop from a column, clears every stop, and reports IsEnabled.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface ITabStops
    {
        int GetNextTabStop(int column);

        void ClearAll();

        bool IsEnabled { get; }
    }
}
