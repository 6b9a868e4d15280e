/*
 * Lists the hops of one trace. Only the internal Add fills the list, while the public
 * ICollection<T> Add and Remove throw NotSupportedException. The public Clear still empties it.
 * Items are kept in an untyped ArrayList, and the indexer casts them back to TraceRouteReply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ComponentPro.Net
{
    public partial class TraceRouteReplyCollection 
                 : ICollection<TraceRouteReply>, ICollection
    {
        /// <summary>
        /// Only Add can put items here and it takes only TraceRouteReply, so the cast in the
        /// indexer always holds.
        /// </summary>
        private readonly ArrayList list = new ArrayList();

        internal void Add(TraceRouteReply value)
        {
            list.Add(value);
        }

        void ICollection<TraceRouteReply>.Add(TraceRouteReply item)
        {
            throw new NotSupportedException(
                "TraceRouteReplyCollection does not support this method.");
        }

        public void CopyTo(TraceRouteReply[] array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Items come out typed as object, so a foreach with a TraceRouteReply variable casts each
        /// one.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Matches by Equals, which TraceRouteReply does not override, so only the same instance is
        /// found. The result is -1 when the item is absent.
        /// </summary>
        public int IndexOf(TraceRouteReply value)
        {
            return list.IndexOf(value);
        }

        #region ICollection Members

        /// <summary>
        /// ArrayList.CopyTo throws if the target array's element type cannot hold a TraceRouteReply
        /// or if the array lacks room after index.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        #endregion

        #region ICollection<TraceRouteReply> Members

        public void Clear()
        {
            list.Clear();
        }

        bool ICollection<TraceRouteReply>.Remove(TraceRouteReply item)
        {
            throw new NotSupportedException(
                "ReadonlyCollection does not support this method.");
        }

        #endregion

        #region List Members

        public bool Contains(TraceRouteReply item)
        {
            return list.Contains(item);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region ICollection<TraceRouteReply> Members


        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Reports true, and ICollection&lt;T&gt; Add and Remove throw to match, while Clear and
        /// the internal Add still change the contents.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region ICollection Members

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        #endregion
        #region List Members

        public TraceRouteReply this[int index]
        {
            get
            {
                return (TraceRouteReply)list[index];
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Returns the ArrayList's own root, so locking on it locks the same object that the list
        /// would use.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return list.SyncRoot;
            }
        }

        #endregion

        #region List Members

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Serialization Members

        /// <summary>
        /// Writes the whole ArrayList under the name "list" and rejects a null info.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("list", list);
        }

        #endregion
    }
}
