/*
 * Carries one attribute write through the SetAttribute event. The raising element writes the final
 * AttributeName and AttributeValue once the handlers have run.
 */
using System;
using System.Xml;

namespace ComponentPro.Saml
{
    public class SetAttributeEventArgs : EventArgs
    {
        /// <summary>
        /// The element that is about to receive the attribute; handlers can read it but not replace
        /// it.
        /// </summary>
        XmlElement element;
        private string attributeName;
        string attributeValue;
        bool cancel;

        internal SetAttributeEventArgs(XmlElement element, string name, string value)
        {
            this.element = element;
            this.attributeName = name;
            this.attributeValue = value;
        }

        public XmlElement Element
        {
            get { return element; }
        }

        /// <summary>
        /// Setting this to null skips the write, the same as setting Cancel.
        /// </summary>
        public string AttributeName
        {
            get { return attributeName; }
            set { attributeName = value; }
        }

        public string AttributeValue
        {
            get { return attributeValue; }
            set { attributeValue = value; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
