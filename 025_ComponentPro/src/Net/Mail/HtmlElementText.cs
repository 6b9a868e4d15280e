/*
 * Wraps a fixed piece of text as an HtmlElement whose Type is always Text; the content is set once
 * in the constructor and returned unchanged by both Content and ToString.
 */
using System;

namespace ComponentPro.Net.Mail {
#pragma warning disable 1591
    /// <summary>
    /// Represents a text element.
    /// </summary>
    internal class HtmlElementText : HtmlElement {
        private string _content_bk;
        /// <summary>
        /// Initializes instance of HtmlElementText set to a specified content.
        /// </summary>
        public HtmlElementText(string content) {
            // The setter is private, so this is the only place the content is assigned; a null
            // content is stored as given, and ToString then returns null.
            this.Content = content;
        }
        /// <summary>
        /// Returns the content of this HtmlElementText.
        /// </summary>
        public override string ToString() {
            return this.Content;
        }
        /// <summary>
        /// Gets the content of this HtmlElementText.
        /// </summary>
        public String Content {
            get { return _content_bk; }
            private set { _content_bk = value; }
        }
        /// <summary>
        /// Gets the type of this HtmlElement.
        /// </summary>
        public override HtmlElementType Type {
            get { return HtmlElementType.Text; }
        }
    }

#pragma warning restore
}
