using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{

	///	<summary>
	/// 	<para> 
	/// 		Represents the abstract SAMLP SubjectQuery type.
	///	</para>
	/// <para>
	/// 		The SubjectQueryAbstractType type is an extension point for defining queries that specify a
	///	 		single SAML subject. New elements can be Derived from this abstract type to define queries.
	///	</para>
	/// <para>
	/// 		The initial extension of this type the <see cref="AttributeQuery" /> element.
	///	</para>
	///	</summary>
	///	

	public abstract class SubjectQuery : RequestAbstractType
	{

		/// <summary>
		/// The subject to retrieve attributes about.
		///</summary>
		Subject m_subject;

		/// <summary>
		/// 	Creates a new instance of the 
		///		<see cref="SubjectQuery" />	class.
		/// </summary>
		protected SubjectQuery()
		{
		}

		/// <summary>
		/// 	Creates a new instance of the 
		///		<see cref="SubjectQuery" />	class with the
		///		<see cref="SubjectQuery.Subject" />.
		/// </summary>
		/// <param name="subject">
		/// 	The value for the <see cref="SubjectQuery.Subject" />.
		/// </param>
		protected SubjectQuery(Subject subject)
		{
			m_subject = subject;
		}

		/// <summary>
		/// 	Creates a new instance of the 
		///		<see cref="SubjectQuery" />	class from the specified xml element.
		/// </summary>
		/// <param name="xmlElement">The xml for the <see cref="SubjectQuery" />.</param>
		/// <exception cref="SamlException">
		///		Thrown if <paramref name="xmlElement"/> is not valid.
		///	</exception>
		protected SubjectQuery(XmlElement xmlElement): base(xmlElement){

			// The base constructor has already read this element. Only an element in the SAML 2.0
			// protocol namespace passes; anything else throws.
			if (!xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol"))
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectQuery);

			// Non-element children are skipped. If several Subject children appear, the last one
			// wins. With none, the subject stays null.
			foreach (XmlNode xmlNode in xmlElement.ChildNodes)
			{
				if (xmlNode is XmlElement)
				{
					XmlElement childElement = (XmlElement)xmlNode;

					//<Subject> element
					if (Subject.IsValid(childElement))
					{
						m_subject = new Subject(	childElement );
					}

				}

			}
		
		
		}

		internal static bool IsValid(XmlElement e)
		{
			// Both comparisons are exact and case-sensitive. The namespace prefix does not matter,
			// only the namespace URI.
			return	e.LocalName.Equals("SubjectQuery")
					&& e.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}


		/// <summary>
		/// Update XML from object.
		/// </summary>
		/// <param name="xmlElement">Xml element</param>
		protected override void UpdateXml(XmlElement xmlElement)
		{
			base.UpdateXml(xmlElement);

			// Appended after the base content so Subject follows it. A null subject writes no
			// element.
			if (m_subject != null) xmlElement.AppendChild(m_subject.GetXml(xmlElement.OwnerDocument));
		}

		/// <summary>
		/// SAMLP Subject element parsed from XML.
		/// </summary>
		public Subject Subject
		{
			get {
				return m_subject;
			}
			set {
				m_subject = value;
			}
		}
	}
}
