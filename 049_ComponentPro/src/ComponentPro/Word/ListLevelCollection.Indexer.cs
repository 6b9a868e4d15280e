using System.Collections.Generic;

namespace ComponentPro.Word
{
    public partial class ListLevelCollection // one class with 048's and ListLevelCollection.cs's (base SerializableNodeCollection); this copy named List<object>
    {
#if WORD_DUPLICATE // the constructor of this list-based copy (whose callers, ListDefinition and ListOverride, are not built); the class's kept constructor is ListLevelCollection(ListStyle)
        public ListLevelCollection()
        {
        }
#endif

        /// <summary>
        /// Returns null rather than throwing when the stored item is not a ListLevel.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal ListLevel this[int index]
        {
            get
            {
                return base[index] as ListLevel;
            }

            set
            {
                base[index] = value;
            }
        }
#endif
    }
}
