using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Specifies the direction of the text.
    /// </summary>
    public enum TextDirection
    {
        /// <summary>
        /// Horizontal
        /// </summary>
        Horizontal,
        /// <summary>
        /// Rotated 90 from bottom to top.
        /// </summary>
        VerticalBottomToTop,
        /// <summary>
        /// Rotated 90 from top to bottom.
        /// </summary>
        VerticalTopToBottom
    }

    /// <summary>
    /// None is 0, so an unset value applies no effect.
    /// </summary>
    public enum TextEffect
    {
        None,
        LasVegasLights,
        BlinkingBackground,
        SparkleText,
        MarchingBlackAnts,
        MarchingRedAnts,
        Shimmer
    }

    public enum TextFormFieldType
    {
        Regular,
        Number,
        Date,
        CurrentDate,
        CurrentTime,
        Calculated
    }

    public enum TextFormat
    {
        None,
        Uppercase,
        Lowercase,
        FirstCapital,
        Titlecase
    }

    /// <summary>
    /// Inline is 0 and the default; Behind is 6. New styles belong at the end to keep existing
    /// numbers.
    /// </summary>
    public enum TextWrappingStyle
    {
        Inline,
        TopAndBottom,
        Square,
        InFrontOfText,
        Tight,
        Through,
        Behind
    }
}
