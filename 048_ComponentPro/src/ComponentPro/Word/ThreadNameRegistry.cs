/*
 * Gives each thread its own registry of two maps from integer keys to names, created on first
 * access through Current. Callers fill the maps through the exposed dictionaries, and
 * ContainsPrimaryName searches the primary map by name.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ComponentPro.Word
{
    internal class ThreadNameRegistry
    {
        /// <summary>
        /// Each thread sees its own value, starting null, so entries are never shared across
        /// threads. This is why Current creates the instance lazily.
        /// </summary>
        [ThreadStatic]
        private static ThreadNameRegistry current;
        private Dictionary<int, string> primaryNames;
        private Dictionary<int, string> secondaryNames;

        private ThreadNameRegistry()
        {
            primaryNames = new Dictionary<int, string>();
            secondaryNames = new Dictionary<int, string>();
        }

        internal static ThreadNameRegistry Current
        {
            get
            {
                if (current == null)
                    current = new ThreadNameRegistry();

                return current;
            }
        }

        internal Dictionary<int, string> PrimaryNames
        {
            get { return primaryNames; }
        }

        internal Dictionary<int, string> SecondaryNames 
        {
            get { return secondaryNames; }
        }

        internal bool ContainsPrimaryName(string name)
        {
            bool found = false;
            // The search matches values rather than keys, so it walks every entry in turn.
            IDictionaryEnumerator enumerator = primaryNames.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Value.Equals(name))
                {
                    found = true;
                    break;
                }
            }

            return found;

        }
    }
}
