// Written from its callers (048/049's collections): no part holds it.
using System.Collections;

namespace ComponentPro.Word
{
    /// <summary>
    /// The base of the model's collections: a list of items that belong to one document and one owner.
    /// </summary>
    public abstract class CollectionImpl : OwnerHolder, IEnumerable
    {
        private readonly ArrayList items = new ArrayList();

        internal CollectionImpl(WordDocument doc, OwnerHolder owner) : base(doc, owner)
        {
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        internal ArrayList InnerList
        {
            get { return items; }
        }

        internal ArrayList c_ELW
        {
            get { return items; }
        }

        internal ArrayList c_ULW
        {
            get { return items; }
        }

        /// <summary>
        /// Empties the list (a paragraph's tabs, as the readers clear them).
        /// </summary>
        internal void c_KXB()
        {
            items.Clear();
        }

        internal OwnerHolder OwnerObject
        {
            get { return c_NLW; }
        }

        internal OwnerHolder OwnerNode
        {
            get { return c_NLW; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Copies the items into another collection of the same kind (a clone of this one).
        /// </summary>
        internal virtual void CloneSelf(CollectionImpl newCollection)
        {
            foreach (object item in items)
            {
                SerializableNode node = item as SerializableNode;
                newCollection.items.Add(node != null ? node.c_NV1() : item);
            }
        }

        /// <summary>
        /// The item a reader creates for the collection's element, and the element's name.
        /// </summary>
        internal virtual OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return null;
        }

        internal virtual string GetElementName()
        {
            return null;
        }
    }
}
