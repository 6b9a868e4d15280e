namespace ComponentPro.Net.Mail
{
    using System;

    /// <summary>
    /// Base class of all Html elements
    /// </summary>
    internal abstract class HtmlElement
    {
        /// <summary>
        /// Gets the element type
        /// </summary>
        public abstract HtmlElementType Type
        {
            // Implemented by each element kind so callers can switch on the type.
            get;
        }
    }
}
