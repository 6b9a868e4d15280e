using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Specifies the style sheet location type. This enumeration is for HTML output only.
    /// </summary>
    public enum StyleSheetLocation
    {
        /// <summary>
        /// Specifies a style sheet is in an external sheet file.
        /// </summary>
        External,
        /// <summary>
        /// Specifies a style sheet is saved in the same htm file as the html document contents.
        /// </summary>
        Internal
    }

    /// <summary>
    /// Specifies the type of a Style object.
    /// </summary>
    public enum StyleType
    {
        /// <summary>
        /// ParagraphStyle is 0 and the default; the four kinds take 0 to 3 in order.
        /// </summary>
        ParagraphStyle,
        CharacterStyle,
        TableStyle,
        OtherStyle
    }
}
