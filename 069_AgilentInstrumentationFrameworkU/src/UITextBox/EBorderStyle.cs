namespace Agilent.Instrumentation.Framework.UI.UITextBox
{
    /// <summary>
    /// The border drawn around the control's input area.
    /// </summary>
    public enum EBorderStyle
    {
        None,
        FixedSingle
    }
}
