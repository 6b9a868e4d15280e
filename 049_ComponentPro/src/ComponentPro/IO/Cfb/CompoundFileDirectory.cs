/*
 * Holds the directory as a list of DirectoryEntry records whose list index is each entry's id. The
 * byte constructor cuts a buffer into consecutive c_KCW-byte records. c_JEC puts a new entry into
 * the first type-A slot or appends it, and c_FOB writes every entry back in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.IO.Cfb
{
    internal class CompoundFileDirectory
    {
        private List<DirectoryEntry> _entries = new List<DirectoryEntry>();
        public CompoundFileDirectory()
        {
        }

        /// <summary>
        /// Example: a 512-byte buffer gives four entries with ids 0 to 3, each read at offset id *
        /// c_KCW.
        /// </summary>
        public CompoundFileDirectory(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            var offset = 0;
            var length = data.Length;
            _entries = new List<DirectoryEntry>();
            var realId = 0;
            while (offset < length)
            {
                _entries.Add(new DirectoryEntry(data, offset, realId));
                offset += DirectoryEntry.c_KCW;
                realId++;
            }
        }

        public List<DirectoryEntry> c_O7V { get { return _entries; } }

        /// <summary>
        /// Returns the index of the first entry whose type is A, or -1 when there is none, which
        /// includes an empty list.
        /// </summary>
        public int c_MCW()
        {
            var id = -1;
            for (int i = 0, c = _entries.Count; i < c; i++)
            {
                var item = _entries[i];
                if (item.c_RJA == DirectoryEntry.EntryType.A)
                {
                    id = i;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Only a reused slot gets its c_P7V set; an appended entry keeps the id it was built with.
        /// </summary>
        public void c_JEC(DirectoryEntry entry)
        {
            var id = c_MCW();
            if (id >= 0)
            {
                _entries[id] = entry;
                // ReSharper disable once PossibleNullReferenceException
                entry.c_P7V = id;
                return;
            }

            _entries.Add(entry);
        }

        /// <summary>
        /// Each entry writes one 128-byte record from the current position, so the records land
        /// back to back.
        /// </summary>
        public void c_FOB(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            for (int i = 0, c = _entries.Count; i < c; i++)
            {
                var item = _entries[i];
                item.c_FOB(stream);
            }
        }
    }
}
