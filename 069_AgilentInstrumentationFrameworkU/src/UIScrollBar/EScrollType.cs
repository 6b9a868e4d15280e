namespace Agilent.Instrumentation.Framework.UI.UIScrollBar
{
    /// <summary>
    /// The direction a scroll bar scrolls in.
    /// </summary>
    public enum EScrollType
    {
        Vertical,
        Horizontal,
        Both
    }
}
