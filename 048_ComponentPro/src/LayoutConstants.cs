/// <summary>
/// Groups layout constants: combinable power-of-two flags, a minimum size, default spacing and
/// size, and a points-to-hundredths-of-millimetre factor.
/// </summary>
internal abstract class LayoutConstants
{
    #region Constant
    internal enum LayoutFlags
    {
        None = 0, First = 1, Second = 2, Third = 4
    }

    internal const int MinimumSize = 2;
    internal const int DefaultSpacing = 20;
    internal const int DefaultSize = 50;
    internal const float PointsToHundredthsOfMillimeter = 35.3f;
    #endregion
}
