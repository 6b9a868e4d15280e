// Written from its callers (FormatBase's UpdateSprmOperand, AcceptChanges and RemoveTrailingSprms): a format's sprms in
// order, with a lookup by opcode.
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// The sprms of a format: Items in their order, and a lookup from opcode to sprm that RemoveKey takes an entry out
    /// of while the sprm itself stays in Items.
    /// </summary>
    internal class SprmCollection
    {
        private readonly List<Sprm> items = new List<Sprm>();
        private readonly Dictionary<int, Sprm> lookup = new Dictionary<int, Sprm>();

        internal List<Sprm> Items
        {
            get { return items; }
        }

        internal int Count
        {
            get { return items.Count; }
        }

        // The bytes the sprms take when written.
        internal int Size
        {
            get
            {
                int size = 0;
                foreach (Sprm sprm in items)
                    size += sprm.Length;
                return size;
            }
        }

        // The sprm with the opcode, or null.
        internal Sprm this[int option]
        {
            get
            {
                Sprm sprm;
                return lookup.TryGetValue(option, out sprm) ? sprm : null;
            }
        }

        internal Sprm GetSprmAt(int index)
        {
            return items[index];
        }

        internal void RemoveKey(int option)
        {
            lookup.Remove(option);
        }

        internal void RemoveItem(Sprm sprm)
        {
            items.Remove(sprm);
        }
    }
}
