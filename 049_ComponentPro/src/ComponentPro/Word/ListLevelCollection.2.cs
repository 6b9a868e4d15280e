using System.Collections.Generic;

namespace ComponentPro.Word
{
    internal class ListLevelCollection : List<object>
    {
        public ListLevelCollection()
        {
        }

        /// <summary>
        /// Returns null rather than throwing when the stored item is not a ListLevel.
        /// </summary>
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
    }
}
