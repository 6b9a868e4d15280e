/*
 * Keeps a flat list of int sector ids. The first c_MBW ids live in the header's c_LBW array, and
 * the rest are spread over a chain of extra sectors. Each chain sector holds sectorSize / 4 - 1
 * ids plus a 4-byte link to the next one. The stream constructor follows that chain to rebuild the
 * list and records the chain's sector ids. c_E9V sizes the chain through the allocation table, and
 * c_FOB writes the header array and every chain sector back.
 */
using System;
using ComponentPro.IO.CompoundFile;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.IO.Cfb
{
    internal class DifTable
    {
        /// <summary>
        /// Count of ids held in the header array; ids from this index on go into chain sectors.
        /// </summary>
        public const int c_MBW = 109;
        private List<int> _difat;
        /// <summary>
        /// Chain sector ids in link order; their first element and their count are copied to the
        /// header on write.
        /// </summary>
        private List<int> _difatSectors = new List<int>();

        public DifTable()
        {
            _difat = new List<int>();
        }
        public DifTable(Stream stream, ICompoundFileHeader header)
        {
            int numSectors = header.c_KBW;
            int sectorSize = header.c_YAG;
            ushort alignment = header.c_M8V;

            // Caps the header's chain length at the number of sectors the stream can hold, which
            // bounds both the capacity and the read loop; a zero sector size skips the cap and the
            // division.
            if (sectorSize > 0)
            {
                long maxSectors = stream.Length / sectorSize;
                if (numSectors > maxSectors)
                    numSectors = (int)maxSectors;
            }

            // Capacity example: with 512-byte sectors and two chain sectors, 109 + 2 * 508 / 4 =
            // 363.
            int size = c_MBW + (int)((long)Math.Max(numSectors, 0) * Math.Max(sectorSize - 4, 0) / 4);
            _difat = new List<int>(size);
            _difat.AddRange(header.c_LBW);

            if (numSectors > 0)
            {
                int nextSector = header.c_OBW;
                var rawSector = new byte[sectorSize];
                var buffer = new int[((sectorSize) / 4) - 1];

                // Stops on a negative link or after numSectors sectors, which also ends a chain
                // that loops back on itself.
                while (nextSector >= 0 && _difatSectors.Count < numSectors)
                {
                    long offset = OleCompoundFile.GetSectorOffset(nextSector, alignment);
                    _difatSectors.Add(nextSector);

                    stream.Position = offset;
                    stream.Read(rawSector, 0, sectorSize);

                    // The last 4 bytes hold the link, so only sectorSize - 4 bytes fill the ints;
                    // the buffer can be reused because AddRange copies its values.
                    Buffer.BlockCopy(rawSector, 0, buffer, 0, sectorSize - 4);
                    _difat.AddRange(buffer);

                    nextSector = BitConverter.ToInt32(rawSector, sectorSize - 4);
                }
            }
        }

        public List<int> c_QBW
        {
            get { return _difat; }
        }

        internal void c_FOB(Stream stream, ICompoundFileHeader header)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            int count = _difat.Count;
            var list = header.c_LBW;
            //write difat sector into header
            for (var i = 0; i < count && i < DifTable.c_MBW; i++)
            {
                list[i] = _difat[i];
            }
            // Pads the unused header slots with -1; the loops expect c_LBW to already hold c_MBW
            // elements.
            for (var i = count; i < c_MBW; i++)
            {
                list[i] = -1;
            }
            // With no chain sectors, the header's chain start and count are left as they are.
            if (_difatSectors.Count > 0)
            {
                header.c_OBW = _difatSectors[0];
                header.c_KBW = _difatSectors.Count;
            }

            var sector = new byte[header.c_YAG];
            int sectorSize = header.c_YAG;
            int bufferCount = (sectorSize / 4) - 1;
            var index = c_MBW;
            // Example with 512-byte sectors and 200 ids: the header gets ids 0 to 108. The one
            // chain sector gets ids 109 to 199, then 36 slots of -1, and its link is -2 because it
            // is the last.
            for (int i = 0, c = _difatSectors.Count; i < c; i++)
            {
                int nextId = _difatSectors[i];
                long offset = header.GetSectorOffset(nextId);
                int j = 0;
                int copyOffset = 0;
                while (j < bufferCount)
                {
                    var sectorId = ((index < count) ? _difat[index] : -1);
                    var sectorBytes = BitConverter.GetBytes(sectorId);
                    Buffer.BlockCopy(sectorBytes, 0, sector, copyOffset, 4);
                    j++;
                    index++;
                    copyOffset += 4;
                }
                int nextSector = (i == c - 1) ? -2 : _difatSectors[i + 1];
                var nextSectorByte = BitConverter.GetBytes(nextSector);
                Buffer.BlockCopy(nextSectorByte, 0, sector, sectorSize - 4, 4);

                stream.Position = offset;
                stream.Write(sector, 0, sectorSize);
            }
        }

        /// <summary>
        /// Computes how many chain sectors are needed for the ids beyond the header array. Example:
        /// 300 ids with 512-byte sectors leave 191 extra, and 764 / 508 rounds up to 2 sectors.
        /// With 109 or fewer ids, nothing is resized.
        /// </summary>
        internal void c_E9V(int fatSectorCount, ISectorAllocationTable fat)
        {
            var difatCount = fatSectorCount - c_MBW;
            if (difatCount > 0)
            {
                var difatSectorCount = (int)Math.Ceiling((difatCount * 4) / (double)(fat.c_YAG - 4));
                ResizeDifatSectors(difatSectorCount, fat);
            }
        }

        private void ResizeDifatSectors(int count, ISectorAllocationTable fat)
        {
            var sectorCount = _difatSectors.Count;
            if (sectorCount == count) return;

            if (sectorCount > count)
            {
                RemoveDifatSectors(sectorCount - count, fat);
            }
            else
            {
                AddDifatSectors(count - sectorCount, fat);
            }
        }

        /// <summary>
        /// Frees sectors from the end of the chain through fat.c_LAG and then drops them from the
        /// list, so the rest of the chain keeps its order.
        /// </summary>
        private void RemoveDifatSectors(int sectorCount, ISectorAllocationTable fat)
        {
            if (sectorCount < 0) throw new ArgumentOutOfRangeException("sectorCount");
            if (sectorCount == 0) return;
            if (fat == null) throw new ArgumentNullException("fat");

            var removedCount = 0;
            var sectorIndex = _difatSectors.Count - 1;
            while (removedCount < sectorCount)
            {
                int sectorId = _difatSectors[sectorIndex];
                fat.c_LAG(sectorId);
                removedCount++;
                sectorIndex--;
            }
            _difatSectors.RemoveRange(_difatSectors.Count - sectorCount, sectorCount);
        }

        /// <summary>
        /// Each new sector comes from fat.c_ZEG(-4) and is appended, so the chain follows
        /// allocation order; the id list itself is left unchanged.
        /// </summary>
        private void AddDifatSectors(int sectorCount, ISectorAllocationTable fat)
        {
            if (sectorCount < 0) throw new ArgumentOutOfRangeException("sectorCount");
            if (fat == null) throw new ArgumentNullException("fat");

            for (var i = 0; i < sectorCount; i++)
            {
                var sectorId = fat.c_ZEG(-4);
                _difatSectors.Add(sectorId);
            }
        }
    }
}
