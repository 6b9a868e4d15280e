using System;
using ComponentPro.ASN;

namespace ComponentPro.Net.Security.Internals
{
	/// <summary>
	/// Represents a collection of <see cref="CertificateRevoked"/> objects.
	/// </summary>
	internal class CertificateRevokeds : ASNSequenceOf, ASNSequence
	{
		public CertificateRevokeds() : base(IO.Primitives.IPrimitive.Sequence)
		{
		}

		/// <summary>
		/// Every child element of this sequence becomes a new revoked entry. The entry is appended
		/// before it is filled, so entries keep the order they were read in.
		/// </summary>
		ASNSequence ASNSequence.CreateSequence(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			ASNSequence sequence = new CertificateRevoked();
			Add(sequence);
			return sequence;
		}

		/// <summary>
		/// Adds a new certificate revocation.
		/// </summary>
		/// <param name="certificate"><see cref="CertificateRevoked"/> instance to add.</param>
		public void Add(CertificateRevoked certificate)
		{
			// Null entries are refused because WriteTo and the indexer cast each item without
			// checking it.
			if (certificate == null)
				throw new ArgumentNullException("certificate");

			base.Add(certificate);
		}

		/// <summary>
		/// Inserts an element into the <see cref="CertificateRevokeds"></see>.
		/// </summary>
		/// <param name="certificate"><see cref="CertificateRevoked"/> instance to insert.</param>
		public void Insert(CertificateRevoked certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			base.Insert(certificate);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			base.ClearList();
		}

		/// <summary>
		/// Gets the <see cref="CertificateRevoked"/> object at the specified index.
		/// </summary>
		/// <param name="index">Index of item in collection.</param>
		/// <returns>Returns <see cref="CertificateRevoked"/> object at specified index.</returns>
		new public CertificateRevoked this[int index]
		{
			get
			{
				// This cast assumes every item is a CertificateRevoked. The typed Add and
				// CreateSequence are the only adders shown here.
				CertificateRevoked builder = (CertificateRevoked)base[index];
				return builder;
			}
		}

		/// <summary>
		/// Copies this collection items starting at the specified target index.
		/// </summary>
		/// <param name="list">Array to copy items into.</param>
		/// <param name="index">Start index on <paramref name="list"/>.</param>
		public void CopyTo(CertificateRevoked[] list, int index)
		{
			base.CopyTo(list, index);

		}
	}
}
