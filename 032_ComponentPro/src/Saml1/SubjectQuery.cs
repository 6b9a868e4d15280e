using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml1;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Specifies the basic information required to make a SAML query about a subject.
    /// This class is the base type for SAML queries that refer to the subject of an assertion using the Subject element.
	/// </summary>
	public class SubjectQuery : Query
	{
		/// <summary>
		/// The assertion query subject.
		/// </summary>
		private Subject subject;

		/// <summary>
		/// Initializes a new instance of the SubjectQuery class.
		/// </summary>
		protected SubjectQuery() : base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SubjectQuery class.
		/// </summary>
		/// <param name="subject">The subject for the query.</param>
		protected SubjectQuery(Subject subject) : base(null)
		{
			this.subject = subject;
		}

		/// <summary>
		/// Initializes a new instance of the SubjectQuery class.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		protected SubjectQuery(XmlElement xmlElement) : base(xmlElement)
		{
			// Only direct children are scanned, so a Subject nested deeper is not picked up.
			XmlNodeList children = (xmlElement).ChildNodes;
			foreach (XmlNode childNode in children)
			{
				if (childNode is XmlElement)
				{
					XmlElement childElement = (XmlElement)childNode;
                    // If several Subject children are present, each one overwrites the last, so
                    // the last one wins.
                    if (ComponentPro.Saml1.Subject.IsValid(childElement))
					{
						subject = new ComponentPro.Saml1.Subject(childElement);
					}
				}
			}
		}

		/// <summary>
		/// Converts the subject query to an XML object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used for creating new nodes.</param>
		/// <returns>Returns the XML.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement parentNode = null;
			// With no subject, GetXml returns null, and a caller appending the result must allow
			// for that.
			if (subject != null)
			{
				// The returned element is the Subject itself, not a wrapping query element.
				// Derived queries are expected to add it to their own element.
				parentNode = subject.GetXml(xmlDocument);
			}
			return parentNode;
		}

		/// <summary>
		/// Gets or sets the subject for the query.
		/// </summary>
		/// <value>The subject for the query.</value>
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
