using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net.Mail
{
    /// <summary>Represents an collection of IMAP folders.</summary>
    public sealed class FolderCollection : IEnumerable<Folder>
    {
        /// <summary>
        /// The list keeps order while the hashtable indexes folders by name; both must change
        /// together.
        /// </summary>
        private readonly ArrayList list;
        private readonly Hashtable hashtable;

        /// <summary>Initializes an instance of the FolderCollection class.</summary>
        public FolderCollection()
            : this(new ArrayList(), new Hashtable())
        {
        }

        private FolderCollection(ArrayList list, Hashtable hashtable)
        {
            this.hashtable = hashtable;
            this.list = list;
        }

        /// <summary>Adds a folder to a collection of folders.</summary>
        /// <param name="item">A folder to be added.</param>
        public void Add(Folder item)
        {
            // The list doubles as SyncRoot, so callers locking SyncRoot are serialized with these
            // changes.
            lock (list)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                // Folders with a null name are not indexed, so duplicates of them are allowed.
                if (item.Name != null)
                {
                    if (hashtable.ContainsKey(item.Name))
                    {
                        throw new ArgumentException(string.Format("FolderCollection already contains folder '{0}'.", item.Name), "item");
                    }
                    hashtable.Add(item.Name, item);
                }
                list.Add(item);
            }
        }

        /// <summary>
        /// Unlike Add, this skips duplicate names silently and takes no lock.
        /// </summary>
        internal void AddIfNotSame(Folder item)
        {
            if (item.Name != null)
            {
                if (hashtable.ContainsKey(item.Name))
                {
                    return;
                }
                hashtable.Add(item.Name, item);
            }
            list.Add(item);
        }

        /// <summary>Removes all copies of a specified folder from a collection of folders.</summary>
        /// <param name="index">An index of a folder to be removed.</param>
        public void RemoveAt(int index)
        {
            lock (list)
            {
                if (index < 0 || index >= list.Count)
                {
                    throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
                }
                Folder f = (Folder)list[index];
                list.RemoveAt(index);

                if (f.Name != null)
                {
                    hashtable.Remove(f.Name);
                }
            }
        }

        /// <summary>Gets a number of folders in a collection.</summary>
        /// <returns>A number of folders in a collection.</returns>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>Gets a folder at a specified index in a folder collection.</summary>
        /// <param name="index">An index of a folder in a folder collection.</param>
        /// <returns>A folder at specified index.</returns>
        /// <exception cref="IndexOutOfRangeException"><i>index</i> is less than zero.
        /// <p>-or-</p>
        /// <p><i>index</i> is equal to or greater than Count.</p> 
        /// </exception>
        /// <remarks>
        /// <p>Folders are indexed from zero to Count met one.</p>
        /// </remarks>
        public Folder this[int index]
        {
            get { return (Folder)list[index]; }
        }

        /// <summary>Gets an object that can be used to synchronize access to collection.</summary>
        /// <returns>An object that can be used to synchronize access to collection.</returns>
        public object SyncRoot
        {
            get { return list; }
        }

        /// <summary>Makes a copy of a folder collection.</summary>
        /// <returns>A copy of a folder collection</returns>
        public FolderCollection Clone()
        {
            // A shallow copy: both collections share the same Folder objects.
            return new FolderCollection((ArrayList)list.Clone(), (Hashtable)hashtable.Clone());
        }

        /// <summary>Returns an enumerator that iterates a folder collection.</summary>
        /// <remarks>
        /// <p>Reset method is disabled for IEnumerator object.</p>
        /// </remarks>
        public IEnumerator<Folder> GetEnumerator()
        {
            return EnumeratorHelper.Cast<Folder>(((IEnumerable)this).GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
