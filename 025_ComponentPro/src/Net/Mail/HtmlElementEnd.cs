namespace ComponentPro.Net.Mail
{
    using System;

    /// <summary>
    /// The end element.
    /// </summary>
    internal class HtmlElementEnd : ComponentPro.Net.Mail.HtmlElement
    {
        /// <summary>
        /// Gets the type of element.
        /// </summary>
        public override ComponentPro.Net.Mail.HtmlElementType Type
        {
            get
            {
                // Always End; this element carries no data besides its type.
                return HtmlElementType.End;
            }
        }
    }
}
