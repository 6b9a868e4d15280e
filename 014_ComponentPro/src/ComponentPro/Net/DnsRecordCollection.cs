/*
 * Holds a list of c_DF records, filled only through AddInternal. The generic Add and Remove throw,
 * and IsReadOnly reports true, but Clear still empties the list. Typed access casts from an
 * untyped ArrayList, so storing a c_DF there is what keeps the indexer and typed enumerator from
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Runtime.Serialization;

namespace ComponentPro.Net {
	internal class DnsRecordCollection : ICollection, ICollection<c_DF>, ISerializable {
		public bool IsFixedSize {
			get {
				return false;
			}
		}
		readonly ArrayList list = new ArrayList ();
		/// <summary>
		/// This is the only way to add records, since the generic Add throws.
		/// </summary>
		internal void AddInternal (c_DF item)
		{
			list.Add (item);
		}

		#region ICollection<T> Members

		void ICollection<c_DF>.Add (c_DF item)
		{
			throw new NotSupportedException ("ReadonlyCollection does not support this method.");
		}

		public void CopyTo (c_DF[] array, int index)
		{
			list.CopyTo (array, index);
		}

		public IEnumerator GetEnumerator ()
		{
			return list.GetEnumerator ();
		}

		/// <summary>
		/// Adapts the untyped list enumerator to the typed interface.
		/// </summary>
		IEnumerator<c_DF> IEnumerable<c_DF>.GetEnumerator ()
		{
			return EnumeratorHelper.Cast<c_DF> (GetEnumerator ());
		}

		public int IndexOf (c_DF item)
		{
			return list.IndexOf (item);
		}

		#endregion

		#region ICollection Members

		void System.Collections.ICollection.CopyTo (Array array, int index)
		{
			list.CopyTo (array, index);
		}

		public void Clear ()
		{
			list.Clear ();
		}

		bool ICollection<c_DF>.Remove (c_DF item)
		{
			throw new NotSupportedException ("ReadonlyCollection does not support this method.");
		}

		public bool Contains (c_DF item)
		{
			return list.Contains (item);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return list.GetEnumerator ();
		}

		public int Count {
			get {
				return list.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return true;
			}
		}

		public bool IsSynchronized {
			get {
				return false;
			}
		}

		/// <summary>
		/// Casts each element, so an out-of-range index throws as the ArrayList does.
		/// </summary>
		public c_DF this[int index] {
			get {
				return (c_DF)list[index];
			}
		}

		public object SyncRoot {
			get {
				return list.SyncRoot;
			}
		}

		#endregion

		#region ISerializable Members

		[SecurityCritical]
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			if (info == null) {
				throw new ArgumentNullException ("info");
			}

			// Serializes the whole backing list under the key "list".
			info.AddValue ("list", list);
		}

		#endregion
	}
}
