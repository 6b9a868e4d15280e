/*
 * Declares an abstract list of objects with index-based access: add, clear, remove by position,
 * enumeration, a count and a read-write indexer, all left to subclasses.
 */
namespace ComponentPro
{
    using System.Collections;
    using System.Runtime.CompilerServices;

    internal abstract class ObjectListBase
    {
        protected ObjectListBase()
        {
        }

        public abstract int Add(object value);
        public abstract void Clear();
        public abstract IEnumerator GetEnumerator();
        public abstract void RemoveAt(int index);

        public abstract int Count { get; }

        /// <summary>
        /// Because the indexer has a setter, subclasses must support replacing an item in place at
        /// a valid index.
        /// </summary>
        public abstract object this[int index] { get; set; }
    }
}
