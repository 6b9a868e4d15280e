#region

using System;
using System.Collections;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     A list whose items can also be looked up by name.
    /// </summary>
    class CollectionEx : ArrayList {
        #region General Properties

        /// <summary>
        /// Linear search using ordinal equality; returns the first item whose name matches, or null
        /// when none does. Every item must be a NamedItem or the cast throws.
        /// </summary>
        public NamedItem this[String value] {
            get {
                foreach (NamedItem item in this)
                    if (item.Name == value)
                        return item;

                return null;
            }
        }

        #endregion
    }
}
