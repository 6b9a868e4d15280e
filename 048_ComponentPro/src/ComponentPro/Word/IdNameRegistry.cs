/*
 * Keeps per-thread maps from integer ids to names, split into a primary and a secondary set, and
 * can test whether a name appears among the primary values.
 */
namespace ComponentPro.Word
{
    using System;
    using System.Collections.Generic;

    class IdNameRegistry
    {
        /// <summary>
        /// ThreadStatic gives each thread its own instance, so entries registered on one thread are
        /// not seen by another.
        /// </summary>
        [ThreadStatic]
        private static IdNameRegistry instance;
        private Dictionary<int, string> primaryNames;
        private Dictionary<int, string> secondaryNames;

        private IdNameRegistry()
        {
            this.primaryNames = new Dictionary<int, string>();
            this.secondaryNames = new Dictionary<int, string>();
        }

        internal static IdNameRegistry Current
        {
            get
            {
                // The instance is created lazily on the first read of Current within each thread.
                if (instance == null)
                {
                    instance = new IdNameRegistry();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the live map rather than a copy, so callers add and remove entries directly.
        /// </summary>
        internal Dictionary<int, string> PrimaryNames
        {
            get
            {
                return this.primaryNames;
            }
        }

        internal Dictionary<int, string> SecondaryNames
        {
            get
            {
                return this.secondaryNames;
            }
        }

        /// <summary>
        /// Scans the values, not the keys, one by one with case-sensitive ordinal comparison; an
        /// empty map yields false.
        /// </summary>
        internal bool ContainsPrimaryName(string name)
        {
            bool flag = false;
            System.Collections.IDictionaryEnumerator enumerator = (System.Collections.IDictionaryEnumerator)this.primaryNames.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((string)enumerator.Value).Equals(name))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
    }

}
