using ComponentPro.Word.XML;
using System;




namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of ListLevel objects.
    /// </summary>
    public partial class ListLevelCollection : SerializableNodeCollection
    {
        /// <summary>
        /// Gets the ListLevel at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public ListLevel this[int index]
        {
            get { return (ListLevel)InnerList[index]; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal ListLevelCollection(ListStyle documentListStyle)
            : base(documentListStyle.Document, documentListStyle)
        {
        }
#endif

        /// <summary>
        /// Null is rejected. Otherwise the level is tied to this collection's list style before
        /// being appended, and its index is returned.
        /// </summary>
        internal int AddLevel(ListLevel item)
        {
            if (item == null)
                throw new ArgumentNullException("level");
            item.SetLevelOwner(this.OwnerNode);
            return InnerList.Add(item);
        }

        internal int IndexOfLevel(ListLevel item)
        {
            return InnerList.IndexOf(item);
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal void ClearLevels()
        {
            InnerList.Clear();
        }
#endif

        /// <summary>
        /// Each "level" element read becomes a ListLevel for the owning list style. The style
        /// passed is null when the owner is not a ListStyle.
        /// </summary>
        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new ListLevel(OwnerNode as ListStyle);
        }

        internal override string GetElementName()
        {
            return "level";
        }
    }
}
