namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    /// <summary>
    /// The key layout of the on-screen keyboard.
    /// </summary>
    public enum KeyBoardStyle
    {
        STANDARD,
        NORM,
        NORM_GENESIS,
        NORM_CHERATING_7,
        NORM_CHERATING_10,
        NUM,
        NUM_EXT,
        NUM_GENESIS
    }

    /// <summary>
    /// What the Enter key does: NEXT moves to the next field, ENTER sends an Enter key.
    /// </summary>
    public enum KeyEnter
    {
        NEXT,
        ENTER
    }
}
