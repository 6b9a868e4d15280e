using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Encapsulates the saml:SubjectQuery element.
	/// </summary>
	public class SubjectQuery : Query
	{
		/// <summary>
		/// All constructors are protected, so only subclasses such as AttributeQuery create
		/// instances.
		/// </summary>
		private Subject subject;

		/// <summary>
		/// Initializes a new instance of the <see cref="SubjectQuery"/> class.
		/// </summary>
		protected SubjectQuery()
			:base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SubjectQuery"/> class to a specified subject.
		/// </summary>
		/// <param name="subject">The query object.</param>
		protected SubjectQuery(Subject subject)
			:base(null)
		{
			this.subject = subject;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SubjectQuery"/> class from a specified XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		protected SubjectQuery(XmlElement xmlElement)
			:base(xmlElement)
		{
			// If several Subject children exist, the last one wins. Other children are left to the
			// subclass.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement) 
				{
					XmlElement childElement = (XmlElement)node;
					if (Subject.IsValid(childElement))
						subject = new Subject( childElement );
				}
			}
		}

		/// <summary>
		/// Gets the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XML document instance to be used to create the XML representation.</param>
		/// <returns>The XML representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// Returns the subject element itself rather than a wrapper, or null when there is no
			// subject. Subclasses append it to their own element.
			XmlElement element = null;
			if(subject != null)
				element = subject.GetXml(xmlDocument);
			return element;
		}

		/// <summary>
		/// Gets or sets the subject.
		/// </summary>
		/// <value>The subject.</value>
		public Subject Subject
		{
			get { return subject; }
			set { subject = value; }
		}
	}
}
