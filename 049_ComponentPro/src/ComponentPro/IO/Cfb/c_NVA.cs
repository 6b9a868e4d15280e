/*
 * Keeps the directory as an ordered list of c_OVA records whose list index is their id. The byte
 * constructor cuts the data into consecutive c_OVA.c_KCW-byte records numbered from 0, c_JEC
 * places a record into the first slot of type A or appends it, and c_FOB writes the records back
 * to back at the stream's current position.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.IO.Cfb
{
    internal class c_NVA
    {
        private List<c_OVA> _entries = new List<c_OVA>();
        public c_NVA()
        {
        }

        public c_NVA(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            var offset = 0;
            var length = data.Length;
            _entries = new List<c_OVA>();
            var realId = 0;
            while (offset < length)
            {
                _entries.Add(new c_OVA(data, offset, realId));
                offset += c_OVA.c_KCW;
                realId++;
            }
        }

        public List<c_OVA> c_O7V { get { return _entries; } }

        /// <summary>
        /// Returns the index of the first record of type A, or -1 when there is none.
        /// </summary>
        public int c_MCW()
        {
            var id = -1;
            for (int i = 0, c = _entries.Count; i < c; i++)
            {
                var item = _entries[i];
                if (item.c_RJA == c_OVA.c_PVA.A)
                {
                    id = i;
                    break;
                }
            }
            return id;
        }

        public void c_JEC(c_OVA entry)
        {
            // A reused slot gives the record that index as its id; an appended record keeps
            // whatever id it was built with.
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
