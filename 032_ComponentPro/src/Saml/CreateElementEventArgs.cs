/*
 * Carries an element request through the CreateElement event. Handlers may rewrite the prefix,
 * local name and namespace, or hand back a ready element. The raising document then builds from
 * whatever this object holds.
 */
using System;
using System.Xml;

namespace ComponentPro.Saml
{
    public class CreateElementEventArgs:EventArgs
    {
        XmlDocument document;
        string prefix;
        string localName;
        string namespaceURI;
        XmlElement element;

        internal CreateElementEventArgs(XmlDocument doc, string prefix, string localName, string namespaceURI)
        {
            this.document = doc;
            this.prefix = prefix;
            this.localName = localName;
            this.namespaceURI = namespaceURI;
        }

        public XmlDocument Document
        {
            get { return document; }
        }

        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        public string LocalName
        {
            get { return localName; }
            set { localName = value; }
        }

        public string NamespaceURI
        {
            get { return namespaceURI; }
            set { namespaceURI = value; }
        }

        /// <summary>
        /// Null by default. If a handler sets it, this element is returned as is and the three name
        /// fields are ignored.
        /// </summary>
        public XmlElement Element
        {
            get { return element; }
            set { element = value; }
        }

    }
}
