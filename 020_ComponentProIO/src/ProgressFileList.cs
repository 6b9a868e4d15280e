using System;
using System.Threading;
using System.Collections.Generic;

namespace ComponentPro.IO
{
	/// <summary>
	/// Represents a list to add and remove <see cref="ComponentPro.IO.ProgressFileItem">ProgressFileItem</see> s.
	/// It has to be locked to read and write to the list because it is processed in an itterative function.
	/// </summary>
	public partial class ProgressFileList : IList<ProgressFileItem>
	{
		private List<ProgressFileItem> _list = new List<ProgressFileItem>();
		internal FileSystemTransferStatistics _Statistics;
		private Action<ProgressFileItem> _ItemAdded;
		private Action<ProgressFileItem> _ItemRemoved;
		private int _OperationIndex;
		internal bool _Sorted;
		internal object _LockObject;

		/// <summary>
		/// A new element has been added to the list
		/// </summary>
		public event Action<ProgressFileItem> ItemAdded
		{
			add
			{
				Action<ProgressFileItem> oldHandler, newHandler;
				do
				{
					oldHandler = this._ItemAdded;
					newHandler = oldHandler + value;
				}
				while ( Interlocked.CompareExchange( ref this._ItemAdded, newHandler, oldHandler ) != oldHandler );
			}
			remove
			{
				Action<ProgressFileItem> oldHandler, newHandler;
				do
				{
					oldHandler = this._ItemAdded;
					newHandler = oldHandler - value;
				}
				while ( Interlocked.CompareExchange( ref this._ItemAdded, newHandler, oldHandler ) != oldHandler );
			}
		}

		/// <summary>
		/// An element has been removed from the list
		/// </summary>
		public event Action<ProgressFileItem> ItemRemoved
		{
			add
			{
				Action<ProgressFileItem> oldHandler, newHandler;
				do
				{
					oldHandler = this._ItemRemoved;
					newHandler = oldHandler + value;
				}
				while ( Interlocked.CompareExchange( ref this._ItemRemoved, newHandler, oldHandler ) != oldHandler );
			}
			remove
			{
				Action<ProgressFileItem> oldHandler, newHandler;
				do
				{
					oldHandler = this._ItemRemoved;
					newHandler = oldHandler - value;
				}
				while ( Interlocked.CompareExchange( ref this._ItemRemoved, newHandler, oldHandler ) != oldHandler );
			}
		}

		internal ProgressFileList( FileSystemTransferStatistics statistics )
		{
			this._Statistics = statistics;
		}

		internal void ResetIndex( )
		{
			lock ( _list )
				this._OperationIndex = 0;
		}

		/// <summary>
		/// Read without taking the lock, so the result may be out of date against a concurrent
		/// change.
		/// </summary>
		internal bool ListIterationCompleted( )
		{
			return this._OperationIndex >= _list.Count;
		}

		internal ProgressFileItem GetNonNullItem( )
		{
			lock ( _list )
				return GetNonNullItemInternal( );
		}

		/// <summary>
		/// Caller must hold the lock on _list. The method advances the shared cursor past null
		/// slots and items in other states. It returns the next item that is waiting, canceled or
		/// part of directory building, or null at the end. It records the item's index for
		/// MarkAsRemoved.
		/// </summary>
		internal ProgressFileItem GetNonNullItemInternal( )
		{
			while ( true )
			{
				if ( _OperationIndex >= _list.Count )
					return null;

				int index = _OperationIndex;
				ProgressFileItem result = _list[index];

				_OperationIndex++;

				if ( result != null )
				{
					result._List_Index = index;
					if ( result.State == TransferState.WaitingForCopy ||
						result.State == TransferState.Canceled ||
						result.State == TransferState.DirectoryStructureBuilt ||
						result.State == TransferState.BuildingDirectoryStructure )
						return result;
				}
			}
		}

		/// <summary>
		/// The _Removed flag keeps the counts from being decremented twice. When the statistics
		/// belong to a different list, removal is forwarded to that list, which updates the
		/// statistics and raises ItemRemoved itself. A slot that MarkAsRemoved nulled has nothing
		/// left to update. An item without SourceFileInfo, which Add left out of the statistics,
		/// leaves them as they are.
		/// </summary>
		private void UpdateListOnRemoval( ProgressFileItem value )
		{
			if ( value != null && value._Removed == false )
			{
				if ( _Statistics.FileList != this && _Statistics.FileList != null )
					_Statistics.FileList.Remove( value );
				else
				{
					if ( value.Parent != null )
						value.Parent.ChildrenCount--;
					value._Removed = true;

					if ( value.SourceFileInfo != null )
					{
						if ( value.SourceFileInfo.IsDirectory )
							_Statistics.UpdateOnSkipingDirectory2( value );
						else
							_Statistics.UpdateOnSkipingDirectory( value );
					}

					if ( _ItemRemoved != null )
						_ItemRemoved( value );
				}
			}
		}

		/// <summary>Sorts the list by priority</summary>
		/// <param name="ascending">if set to <c>true</c> elements with the lowest priority will be processed first, otherwise elements with the highest Priority will be processed first.</param>
		public void Sort( bool ascending )
		{
			Sort( new FileProcessingPriorityComparer( ascending ) );
		}

		/// <summary>Sorts the list by the specified priority</summary>
		/// <param name="comparer">The comparer providing the desired order</param>
		public void Sort( IComparer<ProgressFileItem> comparer )
		{
			lock ( _list )
			{
				// Sorting reorders items, so the iteration cursor restarts from the beginning.
				_list.Sort( comparer );
				this._OperationIndex = 0;
			}
		}

		/// <summary>Removes the item that is at the specified index</summary>
		/// <param name="index">The index.</param>
		public void RemoveAt( int index )
		{
			lock ( _list )
			{
				if ( index < 0 || index > _list.Count - 1 )
					throw new ArgumentOutOfRangeException( "index", "Argument is out of range of valid values." );

				ProgressFileItem item = _list[index];
				_list.RemoveAt( index );
				// Moves the cursor back one place when the removed item came before it, so the
				// next item is not skipped.
				if ( index < _OperationIndex )
					_OperationIndex--;
				UpdateListOnRemoval( item );
			}
		}

		/// <summary>Removes the specified item if existing in the list</summary>
		/// <param name="item">The item to remove</param>
		/// <returns>True if the item exists in the list, otherwise false</returns>
		public bool Remove( ProgressFileItem item )
		{
			lock ( _list )
			{
				int index = _list.IndexOf( item );
				if ( index == -1 )
					return false;

				_list.RemoveAt( index );
				if ( index < _OperationIndex )
					_OperationIndex--;

				UpdateListOnRemoval( item );

				return true;
			}
		}

		/// <summary>
		/// Removes all elements from the list
		/// </summary>
		public void Clear( )
		{
			lock ( _list )
			{
				// Runs before _list.Clear, so each item still updates the statistics and raises
				// ItemRemoved.
				for ( int i = _list.Count - 1; i >= 0; i-- )
				{
					ProgressFileItem item = _list[i];
					UpdateListOnRemoval( item );
				}

				_list.Clear( );
				this._OperationIndex = 0;
			}
		}

		private void UpdateList( ProgressFileItem item )
		{
			item.Owner = this;
			if ( item.SourceFileInfo != null )
			{
				if ( item.SourceFileInfo.IsDirectory )
					_Statistics.UpdateTotalDirectories( );
				else
					_Statistics.ReduceTransferingBytes( item.Length );
			}
			if ( _ItemAdded != null )
				_ItemAdded( item );
		}

		/// <summary>
		/// Adds without counting the item in the statistics, unlike Add.
		/// </summary>
		internal void NoCopyAdd( ProgressFileItem item )
		{
			lock ( _list )
			{
				_list.Add( item );

				item.Owner = this;
				if ( _ItemAdded != null )
					_ItemAdded( item );
			}
		}

		/// <summary>Adds an element to the list</summary>
		/// <param name="item">The item.</param>
		public void Add( ProgressFileItem item )
		{
			lock ( _list )
			{
				_list.Add( item );
				UpdateList( item );
			}
		}

		/// <summary>Inserts an element at the specified index</summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert( int index, ProgressFileItem item )
		{
			lock ( _list )
			{
				_list.Insert( index, item );

				UpdateList( item );

				// An item inserted before the cursor would never be visited, so iteration restarts
				// from the start.
				if ( index < _OperationIndex )
					_OperationIndex = 0;
			}
		}

		internal void AddDestinationList( ProgressFileList list )
		{
			for ( int i = 0; i < list.Count; i++ )
				NoCopyAdd( list[i] );
		}

		// No need to lock because it just calls Add

		/// <summary>Adds the specified range to the end of the list</summary>
		/// <param name="source">The source.</param>
		public void AddRange( ProgressFileList source )
		{
			for ( int i = 0; i < source.Count; i++ )
				Add( source[i] );
		}

		/// <summary>Copies the elements of the list to an array</summary>
		/// <param name="array">The destination array.</param>
		/// <param name="index">The index in the array at which copying begins.</param>
		public void CopyTo( ProgressFileItem[] array, int index )
		{
			this._list.CopyTo( array, index );
		}

		/// <summary>Returns the index of the specified item</summary>
		/// <param name="item">The item.</param>
		/// <returns>The index, or -1 if not found.</returns>
		public int IndexOf( ProgressFileItem item )
		{
			return this._list.IndexOf( item );
		}

		/// <summary>Always <c>false</c></summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>Determines whether the list contains the specified item</summary>
		/// <param name="item">The item.</param>
		/// <returns>True if the item exists in the list, otherwise false</returns>
		public bool Contains( ProgressFileItem item )
		{
			return this._list.Contains( item );
		}

		/// <summary>Number of elements in the list</summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>Gets the element at the specified index. Setting is not supported.</summary>
		/// <param name="index">The index.</param>
		public ProgressFileItem this[int index]
		{
			get
			{
				return this._list[index];
			}
			set
			{
				throw new InvalidOperationException( );
			}
		}

		/// <summary>
		/// Called without the lock. The item's _List_Index must still match its slot, which holds
		/// only if the list was not reordered or shrunk after GetNonNullItemInternal. Nulling the
		/// slot, rather than removing it, keeps later indexes valid.
		/// </summary>
		internal void MarkAsRemoved( ProgressFileItem item )
		{
			int index = item._List_Index;

			this._list[index] = null;

			item.NextSibling = null;

			if ( item.Parent != null && item.Parent.FirstChild == item )
				item.Parent.FirstChild = null;
		}

		IEnumerator<ProgressFileItem> IEnumerable<ProgressFileItem>.GetEnumerator( )
		{
			return this._list.GetEnumerator( );
		}

		/// <summary>Returns an enumerator that iterates through the list</summary>
		/// <returns>The enumerator.</returns>
		public System.Collections.IEnumerator GetEnumerator( )
		{
			return this._list.GetEnumerator( );
		}

		private sealed class FileProcessingPriorityComparer : IComparer<ProgressFileItem>
		{
			private bool _Ascending;

			public FileProcessingPriorityComparer( bool ascending )
			{
				_Ascending = ascending;
			}

			/// <summary>
			/// Subtracting priorities can overflow for extreme int values and give the wrong sign.
			/// </summary>
			public int Compare( ProgressFileItem x, ProgressFileItem y )
			{
				if ( _Ascending )
					return x.Priority - y.Priority;
				else
					return y.Priority - x.Priority;
			}
		}
	}
}
