using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// Base for nodes that can be cloned and serialized. Overrides of the hooks call base first so
    /// that null readers and writers are rejected.
    /// </summary>
    public partial class SerializableNode : OwnerHolder
    {
        #region Constructors

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal SerializableNode(WordDocument document, Node owner) : base(document, owner)
        {
        }
#endif

        #endregion

        #region Events

        #endregion

        #region Properties

        internal c_K1A c_K1A
        {
            get
            {
                if (storage == null)
                {
                    storage = new c_K1A();
                }
                // The flag is cleared before c_LU1 runs. c_LU1 may read this property again, as
                // Background does, and clearing the flag first stops that from recursing.
                if (storage.Cleared)
                {
                    storage.Cleared = false;
                    c_LU1();
                }

                return storage;
            }
        }

        #endregion

        #region Public Methods

        #endregion

        #region Internal Methods

        internal object c_PR3()
        {
            return c_NV1();
        }

        internal virtual void c_WNW(WordDocument document, OwnerHolder owner)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 获取该结点的副本。
        /// </summary>
        /// <returns> 该结点的副本。 </returns>
        internal virtual object c_NV1()
        {
            // MemberwiseClone copies fields shallowly. Storage is reset so the clone does not
            // share it with the original.
            SerializableNode converter = (SerializableNode)MemberwiseClone();
            converter.storage = null;
            converter.c_DNW(null);
            return converter;
        }

        internal virtual void c_EU1(INodeAttributeWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
        }

        internal virtual void c_GU1(INodeElementWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
        }

        internal virtual void c_XT1(INodeAttributeReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
        }

        internal virtual bool c_JU1(INodeXmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // The base handles no entry, so overrides start from false.
            return false;
        }

        internal virtual void c_LU1()
        {
        }

        internal virtual void c_JJ2(string name, int value)
        {
        }

        #endregion

        #region Fields

        private c_K1A storage;

        #endregion 
    }
}
