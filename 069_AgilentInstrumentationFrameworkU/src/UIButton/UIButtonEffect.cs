namespace Agilent.Instrumentation.Framework.UI.UIButton
{
    /// <summary>
    /// How a button shows that it is pressed.
    /// </summary>
    public enum UIButtonEffect
    {
        DARKEN_ONPRESS,
        SHRINK_ONPRESS,
        SWITCH_ONPRESS
    }
}
