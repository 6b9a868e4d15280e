using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Collections.BounceInspector
{

	/// <summary>
	/// Represents a collection whose items can only be added by the component.
	/// </summary>
	public class ReadonlyCollection<TValue> : ICollection, IEnumerable, ICollection<TValue>, IEnumerable<TValue>
	{

		/// <summary>
		/// Items are kept in a non-generic ArrayList, so the indexer and the generic enumerator
		/// cast back to TValue on every read.
		/// </summary>
		private readonly ArrayList _list = new ArrayList();

		/// <summary>
		/// The only way to add items; it is internal, so outside code cannot grow the collection.
		/// </summary>
		internal void AddItem(TValue item)
		{
			_list.Add(item);
		} // AddItem

		/// <summary>
		/// The generic Add is hidden behind explicit implementation and always throws, so
		/// ICollection&lt;TValue&gt; callers cannot add.
		/// </summary>
		void ICollection<TValue>.Add(TValue item)
		{
			throw new NotSupportedException("ReadonlyCollection does not support this method.");
		}

		/// <summary>
		/// Copies the items to an array, starting at the specified index.
		/// </summary>
		public void CopyTo(TValue[] array, int index)
		{
			_list.CopyTo(array, index);
		} // CopyTo

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// The public GetEnumerator is non-generic; foreach over this type yields object unless
			// the variable is typed or the collection is seen as IEnumerable<TValue>.
			return _list.GetEnumerator();
		} // GetEnumerator

		IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
		{
			// Wraps the non-generic enumerator so IEnumerable<TValue> callers such as LINQ receive
			// typed items.
			return EnumeratorHelper.Cast<TValue>(GetEnumerator());
		}

		/// <summary>
		/// Returns the 0-based index of the specified item, or -1 if it is not found.
		/// </summary>
		public int IndexOf(TValue value)
		{
			// Uses Equals on the stored items; for reference types without an override this means
			// reference identity.
			return _list.IndexOf(value);
		} // IndexOf

		void ICollection.CopyTo(Array array, int index)
		{
			_list.CopyTo(array, index);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear()
		{
			// Clear stays public even though IsReadOnly returns true, so holders of the collection
			// can empty it while still being unable to add or remove single items.
			_list.Clear();
		} // Clear

		bool ICollection<TValue>.Remove(TValue item)
		{
			// Removing one item through the generic interface always throws, which matches
			// IsReadOnly.
			throw new NotSupportedException("ReadonlyCollection does not support this method.");
		}

		/// <summary>
		/// Determines whether the collection contains the specified item.
		/// </summary>
		public bool Contains(TValue item)
		{
			return _list.Contains(item);
		} // Contains

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		} // Count

		/// <summary>
		/// Always returns <c>true</c>.
		/// </summary>
		public bool IsReadOnly
		{
			// Always true, even though the component adds items and Clear still works.
			get { return true; }
		} // IsReadOnly

		/// <summary>
		/// Always returns <c>false</c>.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		} // IsSynchronized

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		public TValue this[int index]
		{
			// A read-only indexer; an index outside 0..Count-1 throws ArgumentOutOfRangeException
			// from ArrayList.
			get { return (TValue)_list[index]; }
		} // Item

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot
		{
			get { return _list.SyncRoot; }
		} // SyncRoot

		/// <summary>
		/// Always returns <c>false</c>.
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		} // IsFixedSize

	} // class ReadonlyCollection

} // namespace ComponentPro.Collections.BounceInspector
