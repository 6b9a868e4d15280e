using System;
using ComponentPro.ASN;

#pragma warning disable 0618
namespace ComponentPro.Net.Security.Internals
{
	/// <summary>
	/// Represents a collection of <see cref="CertificateRevocationList"/> objects.
	/// </summary>
	internal class CertificateRevocationLists : ASNSequenceOf, ASNSequence
	{
		/// <summary>
		/// Unlike the revoked table, this collection is encoded as a SET rather than a SEQUENCE.
		/// </summary>
		internal CertificateRevocationLists() : base(IO.Primitives.IPrimitive.Set)
		{
		}

		ASNSequence ASNSequence.CreateSequence(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			ASNSequence sequence = new CertificateRevocationList();
			Add(sequence);
			return sequence;
		}

		/// <summary>
		/// Gets the <see cref="CertificateRevocationList"/> object at the specified index.
		/// </summary>
		/// <param name="index">Index of item in collection.</param>
		new public CertificateRevocationList this[int index]
		{
			get
			{
				return (CertificateRevocationList)base[index];
			}
		}

		/// <summary>
		/// Creates a new collection holding the same items.
		/// </summary>
		internal CertificateRevocationLists Clone()
		{
			// This is a shallow copy. Both collections hold the same list objects, so changes to
			// an item show in both.
			CertificateRevocationLists lists = new CertificateRevocationLists();
			for (int i = 0; i < Count; i++)
			{
				CertificateRevocationList list = this[i];
				lists.Add(list);
			}
			return lists;
		}

		/// <summary>
		/// Validation runs over every contained list in order and stops at the first one whose
		/// Validate throws.
		/// </summary>
		void ASNSequence.CheckIntegrity()
		{
			for (int i = 0; i < Count; i++)
			{
				CertificateRevocationList list = this[i];
				list.Validate();
			}
		}
	}
}
