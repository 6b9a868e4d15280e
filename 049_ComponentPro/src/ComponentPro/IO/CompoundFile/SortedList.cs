using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.CompoundFile.DocIO.Net
{
    /// <summary>
    /// A map kept in key order on <see cref="RedBlackTree"/> (CompoundFileStorage holds a storage's children in it). A missing key
    /// reads as the default value.
    /// </summary>
    internal class SortedList<TKey, TValue>
    {
        private readonly RedBlackTree tree;

        public SortedList(IComparer<TKey> comparer)
        {
            tree = new RedBlackTree(new KeyComparer(comparer));
        }

        public void Add(TKey key, TValue value)
        {
            tree.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return tree.ContainsKey(key);
        }

        public void Remove(TKey key)
        {
            if (tree.ContainsKey(key))
                tree.Remove(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                object value = tree[key];
                return value == null ? default(TValue) : (TValue)value;
            }
            set { tree[key] = value; }
        }

        public int Count
        {
            get { return tree.Count; }
        }

        /// <summary>
        /// Gets the values in key order.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                foreach (RedBlackTreeNode node in tree)
                    yield return (TValue)node.NodeValue;
            }
        }

        private class KeyComparer : IComparer
        {
            private readonly IComparer<TKey> comparer;

            public KeyComparer(IComparer<TKey> comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                return comparer.Compare((TKey)x, (TKey)y);
            }
        }
    }
}

namespace ComponentPro.IO.Ex
{
    // File.cs names this namespace in a using directive; none of its classes is in the tree.
}
