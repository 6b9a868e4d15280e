using System;
using System.Security.Permissions;

namespace ComponentPro.Word
{
    /// <summary>
    /// An instance of this class represents a
    /// node object that can be serialized. See
    /// <see cref="Node"/> for a list of types of
    /// in-line nodes that can be serialized.
    /// </summary>
    /// <remarks>
    /// This class is primarily designed for internal use and one is 
    /// advised not to use it directly. The properties, methods, and events of 
    /// this class (and its derivatives) may change radically between product
    /// versions. There is no guarantee that your state serialized with one
    /// product version will be deserializeable with another product version.
    /// </remarks>
    public partial class SerializableNode : OwnerHolder
    {
#if WORD_DUPLICATE // the same members stand in this class's other copy (049) under their c_ names (c_K1A, c_PR3, c_WNW, c_NV1, c_EU1, c_GU1, c_XT1, c_JU1, c_LU1, c_JJ2), which are kept
        /// <summary>
        /// Cache built lazily by the SerializableData property. Clones reset it to null so they
        /// never share it with the source node.
        /// </summary>
        SerializableData serializableData;
#endif

        internal SerializableNode(WordDocument document, Node parent) : base(document, (OwnerHolder)parent)
        {
        }

#if WORD_DUPLICATE // the same members stand in this class's other copy (049) under their c_ names (c_K1A, c_PR3, c_WNW, c_NV1, c_EU1, c_GU1, c_XT1, c_JU1, c_LU1, c_JJ2), which are kept
        #region internal metohds

        internal object CloneNode()
        {
            return CloneCore();
        }

        internal virtual void AttachTo(WordDocument document, OwnerHolder parent)
        {
        }

        internal SerializableData SerializableData
        {
            get
            {
                if ( serializableData == null )
                {
                    serializableData = new SerializableData();
                }

                // The flag is cleared before the refresh runs, so a RefreshSerializableData
                // override that reads this property gets the cache back instead of recursing into
                // itself.
                if ( serializableData.NeedsRefresh )
                {
                    serializableData.NeedsRefresh = false;
                    RefreshSerializableData();
                }

                return serializableData;
            }
        }

        #endregion

        #region misc

        internal virtual object CloneCore()
        {
            // MemberwiseClone copies fields shallowly, so the copy would still point at this
            // node's cache and parent. Both are reset below, leaving the copy detached until it is
            // attached again.
            SerializableNode node = (SerializableNode)MemberwiseClone();

            //Remove the cache.
            node.serializableData = null;
            //Remove the parent object.
            node.SetParent(null);

            return node;
        }

        /// <summary>
        /// The base write and read methods only reject a null argument. Overrides add the actual
        /// content.
        /// </summary>
        internal virtual void WriteContent(SerializationWriter writer)
        {
            if ( writer == null )
            {
                throw new ArgumentNullException("writer");
            }
        }

        internal virtual void WriteAttributes(AttributeWriter writer)
        {
            if ( writer == null )
            {
                throw new ArgumentNullException("writer");
            }
        }

        internal virtual void ReadContent(SerializationReader reader)
        {
            if ( reader == null )
            {
                throw new ArgumentNullException("reader");
            }
        }

        internal virtual bool ReadAttribute(AttributeReader reader)
        {
            if ( reader == null )
            {
                throw new ArgumentNullException("reader");
            }

            // The base type reads no attribute, so it always returns false.
            return false;
        }

        // This method is called before returning the
        // cached serialized data in the SerializableData
        // property.
        internal virtual void RefreshSerializableData()
        {
        }

        internal virtual void UpdateReference(string name, int id)
        {
        }

        #endregion
#endif
    }
}
