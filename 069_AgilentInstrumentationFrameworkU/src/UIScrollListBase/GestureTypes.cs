namespace Agilent.Instrumentation.Framework.UI.UIScrollListBase
{
    /// <summary>
    /// The direction of a finger or mouse stroke over a list, as reported by GestureEventArgs.
    /// </summary>
    public enum Gesture
    {
        None,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        Canceled
    }

    public enum ListOrientation
    {
        VERTICAL,
        HORIZONTAL
    }

    /// <summary>
    /// What a dragged item's popup shows.
    /// </summary>
    public enum PopupItemStyle
    {
        SHOW_TEXT,
        SHOW_PICONLY
    }
}
