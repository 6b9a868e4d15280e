using System.Xml;

using ComponentPro.Saml1;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Declares a SAML assertion subject.
	/// This class is the base type for complete assertion statements that are defined in terms of a subject.
	/// </summary>
	public abstract class SubjectStatement : Statement
	{
		/// <summary>
		/// The statement subject.
		/// </summary>
		private Subject subject = null;

		/// <summary>
		/// Initializes a new instance of the SubjectStatement class.
		/// </summary>
		protected SubjectStatement() : base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SubjectStatement class.
		/// </summary>
		/// <param name="subject">The subject for the statement.</param>
		protected SubjectStatement(Subject subject) : base(null)
		{
			this.subject = subject;
		}

		/// <summary>
		/// Initializes a new instance of the SubjectStatement class.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		protected SubjectStatement(XmlElement xmlElement) : base(xmlElement)
		{
			// Only direct children are scanned, and a later valid Subject replaces an earlier one.
			XmlNodeList children = (xmlElement).ChildNodes;
			foreach (XmlNode childNode in children)
			{
				if (childNode is XmlElement)
				{
					XmlElement childElement = (XmlElement)childNode;
                    if (ComponentPro.Saml1.Subject.IsValid(childElement))
					{
						subject = new ComponentPro.Saml1.Subject(childElement);
					}
				}
			}
		}

		/// <summary>
		/// Converts the subject statement to an XML object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used for creating new nodes.</param>
		/// <returns>Returns the XML.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement parentNode = null;
			// With no subject this returns null instead of an empty element, so callers must check
			// before appending.
			if (subject != null)
			{
				// This returns the Subject element only; derived statements add it under their own
				// element.
				parentNode = subject.GetXml(xmlDocument);
			}
			return parentNode;
		}

		/// <summary>
		/// Gets or sets the statement subject.
		/// </summary>
		/// <value>The statement subject.</value>
		public Subject Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}
	}
}
