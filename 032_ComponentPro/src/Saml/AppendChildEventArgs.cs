/*
 * Carries one pending append through the AppendChild event so a handler can look at the target and
 * swap or drop the node; the raiser then appends whatever NewChild holds.
 */
using System;
using System.Xml;

namespace ComponentPro.Saml
{
    public class AppendChildEventArgs:EventArgs
    {
        XmlNode parent;
        XmlNode newChild;
        XmlDocument document;

        internal AppendChildEventArgs(XmlDocument doc, XmlNode parent, XmlNode newChild)
        {
            // When the root element is appended, the document is passed both here and as parent.
            this.document = doc;
            this.parent = parent;
            this.newChild = newChild;
        }

        public XmlDocument Document
        {
            get { return document; }
        }

        public XmlNode Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Setting this to null makes the raiser skip the append and return null.
        /// </summary>
        public XmlNode NewChild
        {
            get { return newChild; }
            set { this.newChild = value; }
        }

    }
}
