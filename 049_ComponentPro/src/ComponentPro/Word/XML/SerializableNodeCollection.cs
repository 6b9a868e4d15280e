using ComponentPro.Word.XML;


namespace ComponentPro.Word.XML
{
    /// <summary>
    /// Represent the abstract class of serializable collection.
    /// </summary>
    public abstract class SerializableNodeCollection : CollectionImpl
    {
        /// <summary>
        /// Each subclass supplies its element name and its item factory.
        /// </summary>
        internal abstract override string GetElementName();
        internal abstract override ComponentPro.Word.OwnerHolder CreateSerializingElement(ReadingContext context);

        /// <summary>
        /// Constructs serializable node collection
        /// </summary>
        /// <param name="doc">document.</param>
        /// <param name="owner">owner that define shared behavior to builtIn style and latent style.</param>
        protected SerializableNodeCollection(ComponentPro.Word.WordDocument doc, ComponentPro.Word.OwnerHolder owner) 
            : base(doc, owner)
        {
        }

        /// <summary>
        /// Add or load node to current collection from store.
        /// </summary>
        /// <param name="reader">XML Reader.</param>
        /// <returns>Returns node that loaded from store file.</returns>
        internal SerializableNode LoadItem(ReadingContext reader)
        {
            // CreateItem may return null. Then nothing is added and null is returned.
            ComponentPro.Word.OwnerHolder node = this.CreateSerializingElement(reader);

            if (node != null)
            {
                this.InnerList.Add(node);
                // Items take the collection's owner, not the collection itself.
                node.c_DNW(this.OwnerObject);
            }
            // A node that is not a SerializableNode is still added, but the caller gets null.
            return node as SerializableNode;
        }

        /// <summary>
        /// Gets tag name for store xml.
        /// </summary>
        public string TagItemName
        {
            get
            {
                return this.GetElementName();
            }
        }

        internal virtual void CloneItemsTo(CollectionImpl toObject)
        {
            foreach (SerializableNode node in InnerList)
            {
                // Clones go straight into the target's inner list. Their owner is not set here.
                toObject.InnerList.Add(node.c_PR3());
            }
        }
    }
}
