using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Specifies the XHTML document strict type.
    /// </summary>
    public enum XHTMLValidationType
    {
        /// <summary>
        /// Strict is 0 and the default; None is 2.
        /// </summary>
        Strict,
        Transitional,
        None,
        /// <summary>
        /// The samples' name of the validating mode that asks least: Transitional.
        /// </summary>
        Lenient = Transitional
    }
}
