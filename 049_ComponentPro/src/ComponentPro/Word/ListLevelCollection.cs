using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the collection of list levels
    /// </summary>
    public partial class ListLevelCollection : ComponentPro.Word.XML.SerializableNodeCollection
    {
        #region Properties

        /// <summary>
        /// Returns the list level at the specified position.
        /// </summary>
        /// <param name="index">the position of list level.</param>
        /// <returns>Returns the list level at the specified position.</returns>
        public ListLevel this[int index]
        {
            get
            {
                return (ListLevel)this.InnerList[index];
            }
        }
        #endregion

        /// <summary>
        /// Constructs list level collection.
        /// </summary>
        /// <param name="style">list style.</param>
        internal ListLevelCollection(ListStyle style) : base(style.Document, style) { }

        /// <summary>
        /// Add list level in current collection.
        /// </summary>
        /// <param name="level">list level.</param>
        /// <returns>Returns position of this list level.</returns>
        internal int Add(ListLevel level)
        {
            // Null is rejected before any owner is set, so the list never holds a null level.
            if (level == null)
            {
                throw new ArgumentNullException("level");
            }

            //by default we set serializable node's owner as it's parent collection's owner
            level.SetOwner(this.OwnerObject);

            // Returns the level's position in the list.
            return this.InnerList.Add(level); 
        }

        /// <summary>
        /// Find the position of specified list level.
        /// </summary>
        /// <param name="listLevel">the specified list level.</param>
        /// <returns>index of list level</returns>
        internal int IndexOf(ListLevel listLevel)
        {
            // Returns -1 when the level is not in the collection.
            return this.InnerList.IndexOf(listLevel);
        }
        
       /// <summary>
        /// Clear current collection.
        /// </summary>
        internal void ClearLevels()
        {
            // Removed levels keep the owner they were given in Add.
            this.InnerList.Clear();
        }

#if WORD_DUPLICATE // the same members stand in this class's other copy (048) under the base's names, which are kept
        internal override ComponentPro.Word.OwnerHolder CreateItem(XmlReaderXWPFWrapper reader)
        {
            // The reader is not used. If the owner is not a ListStyle, the level is built with a
            // null style.
            return new ListLevel(this.OwnerObject as ListStyle);
        }

        /// <summary>
        /// Get tag item name.
        /// </summary>
        /// <returns>tag item name.</returns>
        internal override string GetTagItemName()
        {
            // Element name used for each level when stored.
            return "level";  
        }
#endif
    }
}
