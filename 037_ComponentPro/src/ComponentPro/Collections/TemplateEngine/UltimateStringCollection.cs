using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.Collections.TemplateEngine
{
    /// <summary>
    /// Represents a collection of strings that may contain the wildChards * and ?.
    /// </summary>
    [Serializable]
    public class UltimateStringCollection : IList
    {        
        private Dictionary<string, bool> checkDict = new Dictionary<string, bool>();
        private ArrayList internallist = new ArrayList();

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="value">The object to be added to the end of the collection.</param>
        /// <returns>The collection index of the item.</returns>
        public int Add(string value)
        {
            checkDict.Add(value, true);
            return internallist.Add(value);
        }

        /// <summary>
        /// Adds an array on to the end of this collection.
        /// </summary>
        /// <param name="value">The array of name to add to this collection.</param>
        public void AddRange(string[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            for (int i = 0; i < value.Length; i++)
            {
                Add(value[i]);
            }
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        public void Clear()
        {
            internallist.Clear(); checkDict.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains a specific element.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>true if value is found in the collection; otherwise, false.</returns>
        public bool Contains(string value)
        {
            return checkDict.ContainsKey(value);
        }

        /// <summary>
        /// Checks the wildcards and returns the index of the first wildcard in the collection that matches the given word, or -1 if none matches.
        /// </summary>
        /// <param name="value">The value to check for wildcard</param>
        /// <returns>The collection line that matches with the given wildcard</returns>
        public int CheckWildcards(string value)
        {
            for (int i = 0; i < internallist.Count; i++)
            {
                if (WildChars.Like((string)internallist[i], value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Checks the wildcards and returns the index of the first wildcard in the collection that matches the given word, or -1 if none matches.
        /// </summary>
        /// <param name="value">The value to check for wildcard</param>
        /// <param name="ignoreCase">Indicates whether to ignore the case while checking</param>
        /// <returns>The collection line that matches with the given wildcard</returns>
        public int CheckWildcards(string value, bool ignoreCase)
        {
            for (int i = 0; i < internallist.Count; i++)
            {
                if (WildChars.Like((string)internallist[i], value, ignoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from collection. 
        ///     The System.Array must have zero-based indexing</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(string[] array, int index)
        {
            internallist.CopyTo(array, index);
        }

        /// <summary>
        /// Returns an object that can be used to iterate through the collection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator for the entire collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return internallist.GetEnumerator();
        }

        /// <summary>
        /// Searches for the specified object and returns the index of the first occurrence within the entire collection.
        /// </summary>
        /// <param name="value">The object to locate in the collection. The value can be null.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire collection,if found; otherwise, -1.</returns>
        public int IndexOf(string value)
        {
            return internallist.IndexOf(value);
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The object to insert. The value can be null.</param>
        public void Insert(int index, string value)
        {
            checkDict.Add(value, true); internallist.Insert(index, value);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The object to remove from the collection.</param>
        public void Remove(string value)
        {
            checkDict.Remove(value);
            internallist.Remove(value);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            string st = (string)internallist[index];
            checkDict.Remove(st);
            internallist.RemoveAt(index);
        }

        #region ICollection Members

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from collection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        void ICollection.CopyTo(Array array, int index)
        {
            internallist.CopyTo(array, index);
        }

        /// <summary>
        /// Returns an object that can be used to iterate through the collection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator for the entire collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return internallist.GetEnumerator();
        }

        /// <summary>
        /// Gets the number of elements contained in the System.Collections.ICollection.
        /// </summary>
        public int Count
        {
            get { return internallist.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the ICollection is read-only.
        /// </summary>
        /// <value>true if the ICollection is read-only; otherwise, false.</value>
        /// <remarks>A collection that is read-only does not allow the addition, removal, or modification of elements after the collection is created.
        /// A collection that is read-only is simply a collection with a wrapper that prevents modifying the collection; 
        /// therefore, if changes are made to the underlying collection, the read-only collection reflects those changes.</remarks>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the System.Collections.ICollection is synchronized (thread safe).
        /// </summary>
        /// <value>true if access to the ICollection is synchronized (thread safe); otherwise, false.</value>
        /// <remarks>If IsSynchronized is false, use the System.Collections.ICollection.SyncRoot property to synchronize access to the ICollection.</remarks>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the object at the specified index. In VB, this property is the indexer for the <see cref="UltimateStringCollection"/> class.
        /// </summary>
        public string this[int index]
        {
            get { return (string)internallist[index]; }
            set
            {
                string old = (string)internallist[index];
                if (old != value)
                {
                    checkDict.Add(value, true);
                    checkDict.Remove(old);
                }
                internallist[index] = value;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize the collection.
        /// </summary>
        public object SyncRoot
        {
            get { return (object)internallist.SyncRoot; }
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="value">The object to be added to the end of the collection.</param>
        /// <returns>The collection index of the item.</returns>
        int IList.Add(object value)
        {
            return Add((string)value);
        }

        /// <summary>
        /// Gets a value indicating whether the IList has a fixed size.
        /// </summary>
        /// <value>true if the IList has a fixed size; otherwise, false.</value>
        /// <remarks>A list with a fixed size does not allow the addition or removal of elements after the list is created.
        /// Elements can, however, be modified.</remarks>
        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Determines whether the collection contains a specific element.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>true if value is found in the collection; otherwise, false.</returns>
        bool IList.Contains(object value)
        {
            return Contains((string)value);
        }

        /// <summary>
        /// Gets a value indicating whether the System.Collections.IList is read-only.
        /// </summary>
        /// <value>true if the IList is read-only; otherwise, false.</value>
        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (string)value; }
        }

        /// <summary>
        /// Searches for the specified object and returns the index of the first occurrence within the entire collection.
        /// </summary>
        /// <param name="value">The object to locate in the collection. The value can be null.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire collection,if found; otherwise, -1.</returns>
        int IList.IndexOf(object value)
        {
            return IndexOf((string)value);
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The object to insert. The value can be null.</param>
        void IList.Insert(int index, object value)
        {
            Insert(index, (string)value);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The object to remove from the collection.</param>
        void IList.Remove(object value)
        {
            Remove((string)value);
        }

        #endregion


        /// <summary>
        /// Loads the collection from file.
        /// </summary>
        /// <param name="file">The file.</param>
        public void LoadFromFile(string file)
        {
            StreamReader sr = new StreamReader(file);
            string[] lst = sr.ReadToEnd().Split(new char[] {'\r', '\n', ';', ','});

            sr.Close();
            if (lst != null)
            {
                this.Clear();
                foreach (string name in lst)
                {
                    if (name.Length > 0 && !this.Contains(name))
                    {
                        this.Add(name);
                    }
                }
            }
        }
    }
}
