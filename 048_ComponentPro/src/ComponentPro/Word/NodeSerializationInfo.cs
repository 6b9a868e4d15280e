/*
 * Holds the serialization state of one node in two name-keyed dictionaries. store holds values
 * owned by the node (nested nodes, collections or plain values) that are written in full, and
 * externalStore holds references to other nodes that are written as ref ids. For writing,
 * PrepareForWrite numbers collection items recursively and WriteStores emits both stores. For
 * reading, entries must be registered beforehand: ReadStoreElement fills only names that already
 * exist, replacing external entries with int ids. ResolveReferences then passes each id to the
 * owner and clears the state.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ComponentPro.Word
{
    /// <summary>
    /// Stores information of 'SerializableNode' property.
    /// </summary>
    class NodeSerializationInfo
	{
        #region Fields & Properties

        /// <summary>
        /// Maps an element name to an object the node owns; when reading, that same instance is
        /// filled in place.
        /// </summary>
        Dictionary<string, object> store;
        /// <summary>
        /// When writing, maps a name to the referenced SerializableNode; after reading, the same
        /// key holds that node's int ref id, or -1 if the element had no "ref".
        /// </summary>
        Dictionary<string, object> externalStore;
        bool writeId;
        bool ignored;

        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// Stays -1 until it is assigned by PrepareForWrite numbering or by an "id" attribute while
        /// reading.
        /// </summary>
        int id = -1;

        public bool Cleared
        {
            get { return this.cleared; }

            set
            {
                // Setting the current value does nothing. Setting true empties both stores through
                // Clear, and setting false only drops the flag.
                if (value != this.cleared)
                {
                    if (value)
                    {
                        this.Clear();
                    }
                    else
                    {
                        this.cleared = false;
                    }

                }
            }
        }
        bool cleared = true;

        public bool WriteId
        {
            get { return this.writeId; }
            set { this.writeId = value; }
        }

        public bool Ignored
        {
            get { return this.ignored; }
            set { this.ignored = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The dictionary is created on first use, and a repeated name overwrites the earlier
        /// value.
        /// </summary>
        public void SetStoreValue(string name, object value)
        {
            if (store == null)
            {
                store = new Dictionary<string, object>();
            }
            store[name] = value;
        }
        public void SetExternalValue(string name, object value)
        {
            if (externalStore == null)
            {
                externalStore = new Dictionary<string, object>();
            }

            externalStore[name] = value;
        }
        /// <summary>
        /// Writes every store entry with WriteObject, then writes a reference element for each
        /// external entry; external values that are not SerializableNode are not written.
        /// </summary>
        internal void WriteStores(INodeWriterInternal writer)
        {
            // Write Store
            if (store != null)
            {
                foreach (string name in store.Keys)
                {
                    writer.WriteObject(name, store[name]);
                }
            }

            // Write ExtStore
            if (externalStore != null)
            {
                foreach (string name in externalStore.Keys)
                {
                    if (externalStore[name] is SerializableNode)
                    {
                        // Writes the target's current Id, so a collection item's number from
                        // PrepareForWrite is what ends up in the XML.
                        writer.WriteReference(name, ((SerializableNode)externalStore[name]).c_K1A.Id);
                    }
                }
            }
        }
        /// <summary>
        /// Handles the current element only if its name was registered beforehand. A non-null store
        /// value is read in place and ReadObject's result is returned; a null store value falls
        /// through to the external check.
        /// </summary>
        internal bool ReadStoreElement(INodeReaderInternal reader)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.LocalName;

                if (store != null && store.ContainsKey(name))
                {
                    object value = store[name];
                    if (value != null)
                    {
                        return reader.ReadObject(value);
                    }
                }
                if (externalStore != null && externalStore.ContainsKey(name))
                {
                    String refValue = reader.GetAttribute("ref");

                    if (refValue == null)
                    {
                        // The referenced node is replaced by its id; a missing "ref" attribute is
                        // recorded as -1.
                        externalStore[name] = -1;
                    }
                    else
                    {
                        externalStore[name] = XmlConvert.ToInt32(refValue);
                    }

                    // Returns false even though the id was recorded, because the element itself is
                    // not consumed here.
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves child nodes and collection items first, then passes each external name and id
        /// to owner.c_JJ2, and finally clears both stores, so a second call has nothing left to
        /// resolve.
        /// </summary>
        public void ResolveReferences(SerializableNode owner)
        {
            // Store list
            if (store != null)
            {
                foreach (string name in store.Keys)
                {
                    SerializableNode value = store[name] as SerializableNode;

                    if (value != null)
                    {
                        // Parent
                        value.c_K1A.ResolveReferences(value);
                    }
                    else
                    {
                        // List
                        ComponentPro.Word.XML.SerializableNodeCollection collection = store[name] as Word.XML.SerializableNodeCollection;
                        if (collection != null)
                        {
                            foreach (SerializableNode item in collection)
                            {
                                if (item != null)
                                {
                                    item.c_K1A.ResolveReferences(item);
                                }
                            }
                        }
                    }
                }
            }

            // ExtStore
            if (externalStore != null)
            {
                foreach (string name in externalStore.Keys)
                {
                    int refId = -1;
                    if (externalStore[name] != null)
                    {
                        // A null entry gives -1; otherwise the value is taken to be the int that
                        // ReadStoreElement stored.
                        refId = (int)externalStore[name];
                    }
                    owner.c_JJ2(name, refId);
                }
            }

            Clear();
        }
        /// <summary>
        /// Walks the store recursively, setting Cleared on each child and giving collection items
        /// sequential ids before their own preparation.
        /// </summary>
        public void PrepareForWrite()
        {
            // Store
            if (store != null)
            {
                foreach (string name in store.Keys)
                {
                    SerializableNode value = store[name] as SerializableNode;

                    if (value != null)
                    {
                        // Parent
                        value.c_K1A.Cleared = true;
                        value.c_K1A.PrepareForWrite();
                    }
                    else
                    {
                        // List
                        ComponentPro.Word.XML.SerializableNodeCollection collection = store[name] as Word.XML.SerializableNodeCollection;
                        if (collection != null)
                        {
                            // Numbering restarts at 0 for each collection and skips nulls, so [a,
                            // null, b] gives a=0 and b=1, matching the items WriteCollection
                            // writes.
                            int index = 0;
                            foreach (SerializableNode item in collection)
                            {
                                if (item != null)
                                {
                                    item.c_K1A.Cleared = true;
                                    item.c_K1A.Id = index;
                                    item.c_K1A.PrepareForWrite();
                                    index++;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Empties both dictionaries but keeps them allocated, and sets the cleared flag.
        /// </summary>
        void Clear()
        {
            if (store != null)
            {
                store.Clear();
            }
            if (externalStore != null)
            {
                externalStore.Clear();
            }
            cleared = true;
        }

        #endregion
    }
}
