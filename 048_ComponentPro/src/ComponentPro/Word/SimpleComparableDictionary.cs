/*
 * Narrows c_HWA to IComparable keys and offers only a parameterless constructor.
 */
using System;

namespace ComponentPro.Word
{
    class SimpleComparableDictionary<TKey, TValue> : c_HWA<TKey, TValue> where TKey : IComparable
    {
        public SimpleComparableDictionary()
            : base()
        { }
    }
}
