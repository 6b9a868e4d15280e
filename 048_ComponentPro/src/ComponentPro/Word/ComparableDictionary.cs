/*
 * Narrows c_HWA to keys that implement IComparable. Each constructor adds no logic of its own: it
 * passes its one argument (none, a key comparer, a capacity or a source dictionary) to the
 * matching base constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlServerCe;

namespace ComponentPro.Word
{
    class ComparableDictionary<TKey, TValue> : c_HWA<TKey, TValue> where TKey : IComparable
    {
        public ComparableDictionary()
            : base()
        { }

        public ComparableDictionary(IComparer<TKey> comparer)
            : base(comparer)
        { }

        public ComparableDictionary(int capacity)
            : base(capacity)
        { }

        public ComparableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        { }
    }
}
