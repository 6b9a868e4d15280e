/*
 * Base for SAML objects that write themselves into XML through a private document and element
 * pair. That pair reports each element creation, attribute write and child append to static events
 * shared by the whole process. GetXml builds a fresh document on every call, including calls
 * through ToString, so handlers run again each time an object is serialized. Handlers receive the
 * SamlObject as sender and can rename, replace, cancel or drop the node before the base System.Xml
 * call runs.
 */
using System;
using System.Xml;

namespace ComponentPro.Saml
{
    public abstract class SamlObject
    {
        /// <summary>
        /// These are static, so a handler added once sees every SamlObject in the process until it
        /// is removed.
        /// </summary>
        private static EventHandler<SetAttributeEventArgs> SetAttributeDelegate;
        private static EventHandler<CreateElementEventArgs> CreateElementDelegate;
        private static EventHandler<AppendChildEventArgs> AppendChildDelegate;

        /// <summary>
        /// Taken from the element the object was built from; it stays null when no element was
        /// given.
        /// </summary>
        internal XmlDocument OwnerDocument = null;

        public abstract XmlElement GetXml(XmlDocument xmlDocument);

        protected SamlObject(XmlElement element)
        {
            Licensing.Saml.LicenseManager.Verify("ComponentPro.Saml");
            if (element != null) OwnerDocument = element.OwnerDocument;
        }

        public virtual XmlElement GetXml()
        {
            // MyDocument keeps a link back to this object, so its overrides raise this object's On
            // methods.
            XmlDocument xmlDocument = new MyDocument(this);
            xmlDocument.PreserveWhitespace = true;
            XmlElement element = GetXml(xmlDocument);
            // Appending the root raises AppendChild with the document as Parent. The original
            // element is returned even if a handler replaced or dropped it.
            xmlDocument.AppendChild(element);
            return element;
        }

        public static event EventHandler<SetAttributeEventArgs> SetAttribute
        {
            add { SetAttributeDelegate += value; }
            remove { SetAttributeDelegate -= value; }
        }

        private sealed class MyElement : XmlElement
        {
            private MyDocument myDocument;

            public MyElement(string prefix, string localName, string namespaceURI, MyDocument doc)
                : base(prefix, localName, namespaceURI, doc)
            {
                myDocument = doc;
            }

            public override void SetAttribute(string name, string value)
            {
                SetAttributeEventArgs newEventArgs = new SetAttributeEventArgs(this, name, value);
                myDocument.OwnerDocument.OnSetAttribute(newEventArgs);
                // A null name or Cancel leaves the element without the attribute; otherwise the
                // name and value, possibly rewritten by a handler, are written.
                if (newEventArgs.AttributeName == null || newEventArgs.Cancel) return;
                base.SetAttribute(newEventArgs.AttributeName, newEventArgs.AttributeValue);
            }

            public override XmlNode AppendChild(XmlNode newChild)
            {
                AppendChildEventArgs newEventArgs = new AppendChildEventArgs(myDocument, this, newChild);
                myDocument.OwnerDocument.OnAppendChild(newEventArgs);
                // If a handler clears NewChild, the call does nothing and returns null.
                if (newEventArgs.NewChild == null) return null;
                return base.AppendChild(newEventArgs.NewChild);
            }

        }

        protected virtual void OnSetAttribute(SetAttributeEventArgs e)
        {
            if (SetAttributeDelegate != null) SetAttributeDelegate(this, e);
        }

        public static event EventHandler<CreateElementEventArgs> CreateElement
        {
            add { CreateElementDelegate += value; }
            remove { CreateElementDelegate -= value; }
        }

        private sealed class MyDocument : XmlDocument
        {
            internal SamlObject OwnerDocument;

            public MyDocument(SamlObject ownerDoc)
            {
                OwnerDocument = ownerDoc;
            }

            public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
            {
                CreateElementEventArgs e = new CreateElementEventArgs(this, prefix, localName, namespaceURI);
                OwnerDocument.OnCreateElement(e);
                // An element supplied by a handler is not a MyElement, so later attribute and
                // append calls on it raise no events.
                if (e.Element != null) return e.Element;
                else return new MyElement(e.Prefix, e.LocalName, e.NamespaceURI, this);
            }

            public override XmlNode AppendChild(XmlNode newChild)
            {
                AppendChildEventArgs appendChildEventArgs = new AppendChildEventArgs(this, this, newChild);
                OwnerDocument.OnAppendChild(appendChildEventArgs);
                if (appendChildEventArgs.NewChild == null) return null;
                return base.AppendChild(appendChildEventArgs.NewChild);
            }

        }

        protected virtual void OnCreateElement(CreateElementEventArgs e)
        {
            if (CreateElementDelegate != null) CreateElementDelegate(this, e);
        }

        public static event EventHandler<AppendChildEventArgs> AppendChild
        {
            add { AppendChildDelegate += value; }
            remove { AppendChildDelegate -= value; }
        }

        protected virtual void OnAppendChild(AppendChildEventArgs e)
        {
            if (AppendChildDelegate != null) AppendChildDelegate(this, e);
        }

        public override string ToString()
        {
            return GetXml().OuterXml;
        }

    }
}
