using System;
using System.Xml;

namespace ComponentPro.Saml
{
	/// <summary>
	/// Provides data for an event that is raised when an XML element is appended to the document.
	/// </summary>
	public class AppendChildEventArgs : EventArgs
	{  
        /// <summary>
        /// The parent is fixed when the event is raised; handlers can read it but not replace it.
        /// </summary>
        private XmlNode m_parent;

        private XmlNode m_newChild;

        private XmlDocument m_document;

        /// <summary>
        /// Only the library raises this event, so handlers receive instances and never construct
        /// them.
        /// </summary>
        internal AppendChildEventArgs(XmlDocument document, XmlNode parent, XmlNode newChild)
        {
            m_document = document;
            m_parent = parent;
            m_newChild = newChild;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>The document.</value>
        public XmlDocument Document
        {
            get { return m_document; } 
        }

        /// <summary>
        /// Gets the parent of newly created element.
        /// </summary>
        /// <value>The parent element of newly created element.</value>
        public XmlNode Parent
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Gets or sets the newly created child.
        /// </summary>
        /// <value>The newly created child.</value>
        public XmlNode NewChild
        {
            // A handler may replace the child, so the code raising the event should read NewChild
            // back after the handlers run, not keep the node it passed in.
            get { return m_newChild; }
            set { m_newChild = value; }
        }
	}	
	
	/// <summary>
	/// Provides data for the event that is raised when a new element is going to be added to XML document.
	/// </summary>
	public class CreateElementEventArgs : EventArgs
	{
        /// <summary>
        /// The name parts are editable so a handler can rename the element or move it to another
        /// namespace before it is created.
        /// </summary>
        private XmlDocument m_document;

        private string m_namespacePrefix;

        private string m_localName;

        private string m_namespaceURI;

        /// <summary>
        /// This is null when the event is raised. A handler may set it to supply a ready-made
        /// element in place of the one built from Prefix, LocalName and NamespaceURI.
        /// </summary>
        private XmlElement m_element;

        internal CreateElementEventArgs(XmlDocument document, string namespacePrefix, string localName, string namespaceURI)
        {
            m_document = document;
            m_namespacePrefix = namespacePrefix;
            m_localName = localName;
            m_namespaceURI = namespaceURI;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>The document.</value>
        public XmlDocument Document
        {
            get { return m_document; }
        }

        /// <summary>
        /// Gets or sets the namespace prefix of the element.
        /// </summary>
        /// <value>The namespace prefix.</value>
        public string Prefix
        {
            get { return m_namespacePrefix; }
            set { m_namespacePrefix = value; }
        }

        /// <summary>
        /// Gets or sets the local name of the element.
        /// </summary>
        /// <value>The local name.</value>
        public string LocalName
        {
            get { return m_localName; }
            set { m_localName = value; }
        }

        /// <summary>
        /// Gets or sets the namespace URI of the element.
        /// </summary>
        /// <value>The namespace URI.</value>
        public string NamespaceURI
        {
            get { return m_namespaceURI; }
            set { m_namespaceURI = value; }
        }

        /// <summary>
        /// Gets or sets the element that is going to be added to XML document.
        /// </summary>
        /// <value>The element.</value>
        public XmlElement Element
        {
            get { return m_element; }
            set { m_element = value; }
        }
	}

    /// <summary>
    /// Provides data for the event that is raised when a new attribute value is going to be set.
    /// </summary>
    public class SetAttributeEventArgs : EventArgs
    {
        /// <summary>
        /// The element is fixed; only the attribute name, the value and the cancel flag are meant
        /// to change.
        /// </summary>
        private XmlElement m_element;

        private string m_name;

        private string m_value;

        /// <summary>
        /// This defaults to false, so the attribute is set unless a handler opts out.
        /// </summary>
        private bool m_cancel;

        internal SetAttributeEventArgs(XmlElement element, string name, string value)
        {
            m_element = element;
            m_name = name;
            m_value = value;
        }

	    /// <summary>
	    /// Gets the element that the new attribute value is going to be set in.
	    /// </summary>
	    /// <value>The element that the new attribute value is going to be set.</value>
        public XmlElement Element
        {
            get { return m_element; }
        }

	    /// <summary>
	    /// Gets or sets the name of the attribute that is going to be changed.
	    /// </summary>
	    /// <value>The name of the attribute that is going to be changed.</value>
        public string AttributeName
        {
            get { return m_name; }
            set { m_name = value; }
        }

	    /// <summary>
	    /// Gets or sets the new value of the attribute that is going to be changed.
	    /// </summary>
	    /// <value>The new value of the attribute that is going to be changed.</value>
        public string AttributeValue
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Gets or sets if this set attribute event should be cancelled.
        /// </summary>
        /// <value><c>true</c> to cancel setting the attribute; otherwise, <c>false</c>.</value>
        public bool Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value; }
        }
    }
}
