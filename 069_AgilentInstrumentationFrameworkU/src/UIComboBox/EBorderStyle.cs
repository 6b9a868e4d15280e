namespace Agilent.Instrumentation.Framework.UI.UIComboBox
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
