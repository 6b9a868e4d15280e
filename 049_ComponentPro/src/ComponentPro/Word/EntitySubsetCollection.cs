/*
 * Presents the nodes of one NodeType inside a shared NodeCollection as a zero-based list of their
 * own, so a body's paragraphs or tables can be read, inserted and removed in place. A subset index
 * is turned into an inner position either by GetRealIndex, which counts from the start, or by
 * walking FindNextIndex from a cached pair of positions. Count is taken once by CalculateCount and
 * then kept current by OnItemsChanged, which the constructor registers on the inner collection.
 * Only Clear and ResetCache clear the cache.
 */
using System;

namespace ComponentPro.Word
{
	/// <summary>
	/// Contains the collection of BodyItems (i.e. Table and Paragraph items)
	/// </summary>
	public abstract class EntitySubsetCollection : INodeCollection, System.Collections.IEnumerable
	{
		#region Private Data Members
		private NodeCollection innerCollection;
		private NodeType entityType;
		/// <summary>
		/// Number of inner nodes of entityType; changed only by CalculateCount, Clear and
		/// OnItemsChanged.
		/// </summary>
		int count = 0;
		/// <summary>
		/// cachedIndex and cachedRealIndex are one pair: the subset index last returned by
		/// GetByIndex and its inner position, with -1 meaning no pair is cached.
		/// </summary>
		int cachedIndex = -1;
		int cachedRealIndex = -1;
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the document.
		/// </summary>
		/// <value>The document.</value>
		public WordDocument Document
		{
			get { return this.innerCollection.Document; }
		}

		/// <summary>
		/// Gets the owner of the collection
		/// </summary>
		public Node Owner
		{
			get { return this.innerCollection.OwnerNode; }
		}

		/// <summary>
		/// Returns the number of elements in the collection
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Find the body item at the specified index
		/// </summary>
		/// <param name="index">an index of Body item</param>
		/// <returns>a Body item</returns>
		public Node this[int index]
		{
			get
			{
				// Only an empty inner collection is caught here; other indexes go straight to
				// GetByIndex.
				if (this.innerCollection.Count < 1)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				return this.GetByIndex(index);
			}
		}
		#endregion

		#region Constructors
		internal EntitySubsetCollection(NodeCollection parentCollection, NodeType nodeType)
		{
			this.innerCollection = parentCollection;
			this.entityType = nodeType;
			this.CalculateCount();
			parentCollection.ChangeItemsHandlers.Add(
				new NodeCollection.ChangeItems(this.OnItemsChanged));
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			this.innerCollection.RemoveAllOfType(this.entityType);
			this.count = 0;
			this.cachedIndex = -1;
			this.cachedRealIndex = -1;
		}

		#region IEnumerable Members
		/// <summary>
		/// Gets the body item enumerator.
		/// </summary>
		/// <returns>Returns enumerator</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new EntitySubsetEnumerator(this);
		}
		#endregion
		#endregion

		#region Internal Methods
		internal Node GetNext(Node entity)
		{
			int index = this.IndexOfEntity(entity);
			// Not found, or last in the subset, gives null: with Count 3, index 2 is past Count -
			// 2 = 1.
			if (index < 0 || index > this.Count - 2)
				return null;

			return this.GetByIndex(index + 1);
		}

		internal Node GetPrevious(Node entity)
		{
			int index = this.IndexOfEntity(entity);
			if (index < 1 || index > this.Count - 1)
				return null;

			return this.GetByIndex(index - 1);
		}

		internal int AddEntity(Node entity)
		{
			this.ValidateEntity(entity);
			this.innerCollection.Add(entity);
			// Relies on the Add notification having already raised count, so count - 1 is the last
			// subset index.
			return this.count - 1;
		}
		internal bool ContainsEntity(Node entity)
		{
			this.ValidateEntity(entity);
			return this.innerCollection.Contains(entity);
		}
		internal int IndexOfEntity(Node entity)
		{
			this.ValidateEntity(entity);
			// Each GetByIndex call steps the cache on from the previous i, so the scan does not
			// recount from the start for every i.
			for (int i = 0; i < this.Count; i++)
			{
				if (this.GetByIndex(i) == entity)
				{
					return i;
				}
			}
			return -1;
		}

		internal int InsertEntity(int bodyItemIndex, Node entity)
		{
			//Calc real index in Body
			int realIndexInBody = this.GetRealIndex(bodyItemIndex);
			// A subset index with no matching entity maps to -1, and the entity is appended.
			// Example: inner [P, T, P] of paragraphs, index 1 maps to position 2, so the new
			// paragraph goes before the second one.
			this.innerCollection.Insert(realIndexInBody < 0 ? this.innerCollection.Count : realIndexInBody, entity);
			realIndexInBody++;

			return realIndexInBody;
		}

		internal void RemoveEntity(Node entity)
		{
			this.ValidateEntity(entity);
			this.innerCollection.Remove(entity);
		}

		internal void RemoveEntityAt(int bodyItemIndex)
		{
			//Calc real index in Body
			int realIndexInBody = this.GetRealIndex(bodyItemIndex);
			this.innerCollection.RemoveAt(realIndexInBody);
		}
		#endregion

		#region Protected Methods
		protected Node GetByIndex(int index)
		{
			// With no cached pair, the position comes from a full count; otherwise the walk moves
			// one matching node at a time. Example: cache (1, 4) and index 3 call FindNextIndex
			// forward twice from position 4.
			if (cachedRealIndex < 0)
			{
				cachedRealIndex = this.GetRealIndex(index);
				cachedIndex = index;
			}
			else
			{
				bool forward = cachedIndex < index;
				while (index != cachedIndex)
				{
					cachedRealIndex = this.innerCollection.FindNextIndex(cachedRealIndex, entityType, forward);
					cachedIndex += forward ? 1 : -1;
				}
			}
			return this.innerCollection[cachedRealIndex];
		}
		#endregion

		#region Private "Get" Methods
		private int GetRealIndex(int index)
		{
			int currIndex = 0;
			// Example: inner [P, T, P, T] with type Table and index 1 returns 3; an index past the
			// last table returns -1.
			for (int i = 0, iter0 = this.innerCollection.Count; i < iter0; i++)
			{
				Node node = ((INodeCollection)this.innerCollection)[i];
				if (node.NodeType == entityType)
				{
					if (currIndex == index)
					{
						return i;
					}
					currIndex++;
				}
			}
			return -1;
		}
		#endregion

		#region Private Methods
		private void CalculateCount()
		{
			int start = -1;
			count = 0;

			while (true)
			{
				start = innerCollection.FindNextIndex(start, entityType, true);
				if (start < 0)
					break;
				count++;
			}
		}

		private void ValidateEntity(Node entity)
		{
			if (entity == null)
				throw new ArgumentNullException("entity");

			if (entity.NodeType != entityType)
				throw new ArgumentException("Invalid entity type");
		}
		#endregion

		#region Event Handlers
		private void OnItemsChanged(NodeCollection.ChangeItemsType changeItemsType, Node item)
		{
			switch (changeItemsType)
			{
				case NodeCollection.ChangeItemsType.Add:
					// Only nodes of this type change count; the cached pair is left as it is.
					if (item.NodeType == entityType)
					{
						count++;
					}
					break;
				case NodeCollection.ChangeItemsType.Remove:
					if (item.NodeType == entityType)
					{
						count--;
					}
					break;
				case NodeCollection.ChangeItemsType.Clear:
					count = 0;
					break;
			}
		}
		#endregion

		#region Internal Methods
		internal void ResetCache()
		{
			this.cachedIndex = -1;
			this.cachedRealIndex = -1;
		}
		#endregion

		#region Enumerator Class
		internal class EntitySubsetEnumerator : System.Collections.IEnumerator
		{
			#region Private Data Members
			private EntitySubsetCollection collection;
			/// <summary>
			/// A position in the inner collection, not a subset index, so the enumerator never uses
			/// or moves the owner's cache.
			/// </summary>
			private int currentIndex = -1;
			#endregion

			#region Constructors
			public EntitySubsetEnumerator(EntitySubsetCollection bodyItemCollection)
			{
				this.collection = bodyItemCollection;
			}
			#endregion

			#region IEnumerator Members

			public object Current
			{
				get
				{
					if (currentIndex < 0)
						return null;

					return this.collection.innerCollection[currentIndex];
				}
			}

			public bool MoveNext()
			{
				int index = collection.innerCollection.FindNextIndex(currentIndex, collection.entityType, true);
				if (index < 0)
					return false;
				currentIndex = index;
				return true;
			}

			public void Reset()
			{
				currentIndex = -1;
			}

			#endregion
		} 
		#endregion
	}
}
