namespace ComponentPro.Net.Mail {
	using ComponentPro.Security.Cryptography.Pkcs;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// Represents the info about a signing certificate or an encryption recipient in a message.
	/// </summary>
	public class SubjectInfo {
		/// <summary>
		/// Identifier, certificate list and digest method are fixed at construction and never
		/// change afterwards.
		/// </summary>
		private readonly SubjectIdentifier id;
		private readonly global::RawCertificateCollection certChain;
		private readonly global::ComponentPro.Security.Certificates.HashAlgorithmType digestAlgorithm;

		/// <summary>
		/// Gets the identifier of the certificate.
		/// </summary>
		/// <value>The identifier of the certificate.</value>
		public SubjectIdentifier Identifier {
			get { return this.id; }
		}

		/// <summary>
		/// Gets the end entity certificate.
		/// </summary>
		/// <value>The end entity certificate.</value>
		public X509Certificate2 Certificate {
			get {
				// Returns null rather than throwing when no certificates came with the entry. Each
				// call builds a new X509Certificate2 from the encoded bytes, so callers get
				// separate objects.
				if (this.certChain == null || this.certChain.Count == 0) return null;
				return new X509Certificate2(this.certChain[0].GetEncoded());
			}
		}

		/// <summary>
		/// Unlike Certificate, this does not check for a null or empty list, so callers must make
		/// sure the list holds at least one entry.
		/// </summary>
		internal global::ComponentPro.Security.Certificates.RawCertificate CertificateRaw {
			get { return this.certChain[0]; }
		}

		/// <summary>
		/// Gets all the certificates included in the message.
		/// </summary>
		/// <value>All the certificates included in the message.</value>
		public X509Certificate2Collection CertificateChain {
			get {
				// Builds a new collection on every call, in stored order, with the end entity
				// certificate first.
				X509Certificate2Collection coll = new X509Certificate2Collection();
				foreach (var certRaw in this.certChain) {
					coll.Add(new X509Certificate2(certRaw.GetEncoded()));
				}
				return coll;
			}
		}

		/// <summary>
		/// Gets the digest algorithm used to compute the signature.
		/// </summary>
		/// <value>The digest algorithm used to compute the signature.</value>
		public global::ComponentPro.Security.Certificates.HashAlgorithmType DigestAlgorithm {
			get { return this.digestAlgorithm; }
		}

		/// <summary>
		/// Encryption recipients have no digest method of their own.
		/// </summary>
		internal SubjectInfo(global::RecipientInfo recipient) {
			this.id = recipient.RecipientIdentifier;
			this.certChain = recipient.Certificates;
			// -1 cast to the enum marks "no digest", so DigestAlgorithm on a recipient entry
			// should not be treated as a real hash type.
			this.digestAlgorithm = (global::ComponentPro.Security.Certificates.HashAlgorithmType)( -1);
		}

		/// <summary>
		/// Signer entries take their digest method from the signer itself.
		/// </summary>
		internal SubjectInfo(SignerInfo signer) {
			this.id = signer.SignerIdentifier;
			this.certChain = signer.Certificates;
			this.digestAlgorithm = signer.GetDigestAlgorithm();
		}
	}

	/// <summary>
	/// Represents a collection of signing certificate or encryption recipient info.
	/// </summary>
	public class SubjectInfoCollection : ICollection, IEnumerable<SubjectInfo> {
		/// <summary>
		/// Holds only SubjectInfo items, so the indexer's cast always succeeds; entries are added
		/// only by the constructors.
		/// </summary>
		private readonly ArrayList list;

		internal SubjectInfoCollection() {
			this.list = new ArrayList();
		}

		internal SubjectInfoCollection(global::RecipientInfoCollection recipients)
			: this() {
			// Entries keep the order of the source collection, so index 0 is its first recipient
			// or signer.
			foreach (global::RecipientInfo recipient in recipients) {
				this.list.Add(new SubjectInfo(recipient));
			}
		}

		internal SubjectInfoCollection(SignerInfoCollection signers)
			: this() {
			foreach (SignerInfo signer in signers) {
				this.list.Add(new SubjectInfo(signer));
			}
		}

		#region ICollection Members

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		/// <value>The number of items in the collection.</value>
		public int Count {
			get { return this.list.Count; }
		}

		/// <summary>
		/// Gets an item at the given index.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">The exception that is thrown when the index is out of the range.</exception>
		public SubjectInfo this[int index] {
			get { return (SubjectInfo)this.list[index]; }
		}

		/// <summary>
		/// Returns an enumerator object.
		/// </summary>
		/// <returns>
		/// An enumerator object.
		/// </returns>
		public IEnumerator GetEnumerator() {
			return this.list.GetEnumerator();
		}

		IEnumerator<SubjectInfo> IEnumerable<SubjectInfo>.GetEnumerator() {
			// Wraps the untyped enumerator, so both enumerators walk the same list in the same
			// order.
			return global::EnumeratorHelper.Cast<SubjectInfo>(GetEnumerator());
		}

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		/// <value>true if access to the collection is synchronized (thread-safe) otherwise, false.</value>
		/// <returns>true if the collection is synchronized; otherwise, false.</returns>
		public bool IsSynchronized {
			// No locking is done; callers sharing an instance across threads must lock on SyncRoot
			// themselves.
			get { return false; }
		}

		/// <summary>
		/// Copies the elements of the collection to a System.Array, starting at a particular System.Array index.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional System.Array that is the destination of the elements copied from the collection. The System.Array must have zero-based indexing.
		/// </param>
		/// <param name="index">
		/// The zero-based index in array at which copying begins.
		/// </param>
		void ICollection.CopyTo(Array array, int index) {
			// ArrayList checks the bounds, so an array too short for Count items from index on
			// throws.
			this.list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the elements of the collection to an array, starting at a particular array index.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional array that is the destination of the elements copied from the collection. The array must have zero-based indexing.
		/// </param>
		/// <param name="index">
		/// The zero-based index in array at which copying begins.
		/// </param>
		public void CopyTo(SubjectInfo[] array, int index) {
			((ICollection) this).CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		/// <value>
		/// An object that can be used to synchronize access to the collection.
		/// </value>
		/// <returns>An object that can be used to synchronize access to the collection.</returns>
		public object SyncRoot {
			get { return this.list.SyncRoot; }
		}

		#endregion
	}
}
