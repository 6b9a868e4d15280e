/*
 * Keeps a compound file's sector allocation table in memory as a list indexed by sector id, where
 * each value is the next sector of that chain or a negative marker. The table loads either from a
 * raw table stream or from the sectors that a DifTable lists. It then reads whole chains, and it
 * extends, truncates and frees them, taking pooled free ids before it lengthens the shared data
 * stream. Write saves the table into sectors it first makes sure exist, and WriteTo dumps the
 * table to a memory stream.
 */
namespace ComponentPro.IO.CompoundFile
{using System;
    using System.IO;
    using System.Collections.Generic;
    using ComponentPro.IO.Cfb;

    internal partial class AllocationTable
    {
        /// <summary>
        /// Entry markers: -2 ends a chain, -1 marks a free sector, and -3 marks the sectors that
        /// EnsureFatSectors allocates to hold the table.
        /// </summary>
        private const int EndOfChain = -2;
        private const int UnusedSector = -1;
        private const int FatSectorMark = -3;

        private ushort sectorShift;
        private Stream dataStream;
        /// <summary>
        /// Byte position of sector 0 in dataStream; new sector ids are derived from the stream
        /// length minus this value.
        /// </summary>
        private int dataOffset;
        /// <summary>
        /// The index is a sector id, so entries.Count is the number of sectors the table describes.
        /// </summary>
        private List<int> entries = new List<int>();
        /// <summary>
        /// Ids marked UnusedSector that wait for reuse; ReuseFreeSectors takes them from the front,
        /// while AllocateSector takes them from the back.
        /// </summary>
        private List<int> freeSectors = new List<int>();

        public int SectorSize
        {
            get { return 1 << sectorShift; }
        }

        public AllocationTable(Stream stream, ushort sectorShift, int offset)
        {
            this.dataStream = stream;
            this.sectorShift = sectorShift;
            this.dataOffset = offset;
        }

        /// <summary>
        /// Reads consecutive 4-byte integers from the start of tableStream, in BitConverter's byte
        /// order, until Read returns nothing.
        /// </summary>
        public AllocationTable(Stream stream, ushort sectorShift, Stream tableStream, int offset)
        {
            this.sectorShift = sectorShift;
            this.dataOffset = offset;
            this.dataStream = stream;

            tableStream.Position = 0L;
            byte[] buf = new byte[4];
            while (tableStream.Read(buf, 0, 4) > 0)
            {
                entries.Add(BitConverter.ToInt32(buf, 0));
            }
        }

        /// <summary>
        /// Appends every integer of each sector whose id dif.c_QBW lists, so a 512-byte sector adds
        /// 128 entries; negative ids are skipped.
        /// </summary>
        public AllocationTable(OleCompoundFile file, Stream stream, DifTable dif, CompoundFileHeader header)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            if (stream == null)
                throw new ArgumentNullException("stream");

            dataStream = file.SourceStream;
            List<int> sectIds = dif.c_QBW;

            int sectSize = header.SectorSize;
            sectorShift = header.SectorShift;

            byte[] buf = new byte[sectSize];
            int[] sects = new int[sectSize >> 2];

            dataOffset = 512;

            int cnt = sectIds.Count;
            for (int i = 0; i < cnt; i++)
            {
                int sectId = sectIds[i];
                if (sectId >= 0)
                {
                    file.ReadSector(buf, 0, sectId, header);
                    Buffer.BlockCopy(buf, 0, sects, 0, sectSize);
                    entries.AddRange(sects);
                }
            }
        }

        /// <summary>
        /// Returns null for a negative start. Otherwise it walks entries to EndOfChain, throwing
        /// ApplicationException on an out-of-range id or any other negative id, and then reads one
        /// sector per id into consecutive slices. With shift 9, the chain 3 → 7 → EndOfChain yields
        /// 1024 bytes, with sector 7 in bytes 512–1023.
        /// </summary>
        public byte[] ReadChain(Stream stream, int startSector, OleCompoundFile file)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (file == null)
                throw new ArgumentNullException("file");

            if (startSector < 0)
                return null;

            List<int> l = new List<int>();

            int sectSize = file.c_J5O;
            int id = startSector;
            while (id != EndOfChain)
            {
                if ((id < 0) || (id >= entries.Count))
                {
                    throw new ApplicationException();
                }

                l.Add(id);
                id = entries[id];
            }

            // The ids are collected before any reading so the result can be sized once, as count
            // << sectorShift.
            int cnt = l.Count;
            byte[] ret = new byte[cnt << sectorShift];
            int bsz = 1 << sectorShift;
            int i = 0, pos = 0;
            while (i < cnt)
            {
                long lp = GetSectorOffset(l[i]);
                stream.Position = lp;
                stream.Read(ret, pos, bsz);
                i++;
                pos += bsz;
            }

            return ret;
        }

        internal int GetNext(int sector)
        {
            int ret = entries[sector];
            return ret;
        }

        /// <summary>
        /// Ends the chain at sector and frees every later sector. For example, 4 → 8 → 9 →
        /// EndOfChain truncated after 4 leaves 4 → EndOfChain and pools 8 and 9.
        /// </summary>
        internal void TruncateAfter(int sector)
        {
            int cur = entries[sector];
            entries[sector] = EndOfChain;
            while (cur != EndOfChain)
            {
                sector = cur;
                cur = entries[sector];
                entries[sector] = UnusedSector;
                freeSectors.Add(sector);
            }
        }

        /// <summary>
        /// Appends count sectors after lastSector, or starts a new chain when lastSector is
        /// negative, using pooled ids before new ones. It returns lastSector if that was a valid
        /// id, and otherwise the first id of the new chain; a count of zero or less changes
        /// nothing.
        /// </summary>
        internal int ExtendChain(int lastSector, int count)
        {
            if (count <= 0)
            {
                return lastSector;
            }

            int srcCnt = freeSectors.Count;
            int shortCnt = Math.Min(count, srcCnt);
            int missCnt = count - shortCnt;

            int ret = ReuseFreeSectors(ref lastSector, shortCnt);
            if (missCnt > 0)
            {
                int first = AppendNewSectors(ref lastSector, missCnt);
                if (ret < 0)
                {
                    ret = first;
                }
            }
            // Needed when only reused sectors were linked, because the last of them still holds
            // UnusedSector.
            entries[lastSector] = EndOfChain;

            return ret;
        }

        /// <summary>
        /// The last sector in the table is dropped and the stream shortened by one sector; any
        /// other sector is marked unused and pooled, and an out-of-range id throws.
        /// </summary>
        internal void FreeSector(int sector)
        {
            int sectCnt = entries.Count;
            
            if ((sector < 0) || (sector >= sectCnt))
            {
                throw new ArgumentOutOfRangeException("sector");
            }

            if (sector == (sectCnt - 1))
            {
                entries.RemoveAt(sector);
                ShrinkByOneSector();
            }
            else
            {
                entries[sector] = UnusedSector;
                freeSectors.Add(sector);
            }
        }

        private void ShrinkByOneSector()
        {
            long len = Math.Max(0, dataStream.Length - SectorSize);
            dataStream.SetLength(len);
        }

        /// <summary>
        /// Example: lastSector 5, count 3, and a stream holding 10 sectors. Ids 10–12 are added as
        /// 5 → 10 → 11 → 12 → EndOfChain, 5 is returned, and lastSector becomes 12. Each Add lands
        /// at its new id only while entries.Count equals the stream's sector count.
        /// </summary>
        private int AppendNewSectors(ref int lastSector, int count)
        {
            int ret = lastSector;
            int pre = lastSector;
            lastSector = GrowStream(count);
            
            if (ret < 0)
            {
                ret = lastSector;
            }

            int i = 0;
            while (i < count)
            {
                entries.Add(lastSector + 1);
                if (pre >= 0)
                {
                    entries[pre] = lastSector;
                }
                pre = lastSector;
                i++;
                lastSector++;
            }

            lastSector--;
            entries[lastSector] = EndOfChain;

            return ret;
        }

        /// <summary>
        /// Id of the first added sector, e.g. (5632 − 512) &gt;&gt; 9 = 10.
        /// </summary>
        private int GrowStream(int count)
        {
            long len = dataStream.Length;
            long delta = len - dataOffset;
            int ret = (int)(delta >> sectorShift);

            dataStream.SetLength(len + (count << sectorShift));

            return ret;
        }

        /// <summary>
        /// Links pooled ids in pool order. It returns the original lastSector, or the first reused
        /// id when lastSector was negative; the result stays negative when count is zero.
        /// </summary>
        private int ReuseFreeSectors(ref int lastSector, int count)
        {
            int ret = lastSector;
            for (int i = 0; i < count; i++)
            {
                int sectId = freeSectors[i];
                if (lastSector >= 0)
                {
                    entries[lastSector] = sectId;
                }
                else
                {
                    ret = sectId;
                }
                lastSector = sectId;
            }

            freeSectors.RemoveRange(0, count);
            
            return ret;
        }

        /// <summary>
        /// The sector count is ceiling((n(k−1) − 109) / ((k−1)² − 1)) for n entries and k entries
        /// per sector. For example, 1000 entries in 512-byte sectors give ceiling(126891 / 16128) =
        /// 8, which is stored in header.FatSectorCount.
        /// </summary>
        public void Write(Stream stream, DifTable dif, CompoundFileHeader header)
        {
            int idCnt = entries.Count;
            int sectSize = header.SectorSize;
            ushort sectSzBits = header.SectorShift;
            int idsPerSect = SectorSize / 4;
            int div = idsPerSect - 1;
            double dbl1 = (double)div * (double)idCnt - 109.0;
            double dbl2 = (double)div * div - 1.0;
            int cnt = (int)Math.Ceiling(dbl1 / dbl2);
            header.FatSectorCount = cnt;

            byte[] buf = new byte[sectSize];
            // Sectors are allocated before any buffer is filled, so the FatSectorMark entries they
            // add are written too.
            dif.c_E9V(cnt, this);
            EnsureFatSectors(cnt, dif);
            List<int> ids = dif.c_QBW;
            int i = 0, j = 0;
            for(; i < cnt; i++)
            {
                // FillBuffer returns the next unwritten index, so j carries on across sectors.
                j = FillBuffer(j, buf);
                int pos = ids[i];
                long lpos = OleCompoundFile.GetSectorOffset(pos, sectSzBits);

                stream.Seek(lpos, SeekOrigin.Begin);
                stream.Write(buf, 0, sectSize);
            }
        }

        private void EnsureFatSectors(int count, DifTable dif)
        {
            if (dif == null)
                throw new ArgumentNullException("dif");

            List<int> sectIds = dif.c_QBW;
            int idNum = sectIds.Count;
            if (idNum < count)
            {
                for (int i = idNum; i < count; i++)
                {
                    int id = AllocateSector(FatSectorMark);
                    sectIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Returns the next unwritten index. For example, a 512-byte buffer started at index 128 of
        /// 200 entries takes 72 entries and pads 56 slots with UnusedSector.
        /// </summary>
        private int FillBuffer(int startIndex, byte[] buffer)
        {
            int cnt = entries.Count;
            int bufLen = buffer.Length;
            int i = 0;
            for (; i < bufLen && startIndex < cnt; i += 4, startIndex++)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(entries[startIndex]), 0, buffer, i, 4);
            }

            if (i < bufLen)
            {
                byte[] fil = BitConverter.GetBytes(UnusedSector);
                for (; i < bufLen; i += 4)
                {
                    Buffer.BlockCopy(fil, 0, buffer, i, 4);
                }
            }

            return startIndex;
        }

        /// <summary>
        /// Reuses the most recently pooled id, or else grows the stream; in that case the appended
        /// entry matches the new id only if entries.Count equals it.
        /// </summary>
        internal int AllocateSector(int value)
        {
            int ret;
            int cnt = freeSectors.Count;
            if (cnt > 0)
            {
                int idx = cnt - 1;
                ret = freeSectors[idx];
                freeSectors.RemoveAt(idx);
                entries[ret] = value;
            }
            else
            {
                ret = AddSector();
                entries.Add(value);
            }

            return ret;
        }

        /// <summary>
        /// Adds no entry itself. For example, length 2048, offset 512 and shift 9 give id 3.
        /// </summary>
        internal int AddSector()
        {
            long pos = dataStream.Length;
            int sectSize = SectorSize;
            dataStream.SetLength(pos + sectSize);

            long delta = (pos - dataOffset);
            int id = (int)(delta >> sectorShift);
            return id;
        }

        /// <summary>
        /// The block count is ceiling(entries × 4 / sectorSize): 130 entries at 512 bytes make 520
        /// bytes, so two blocks, with the last one padded.
        /// </summary>
        internal void WriteTo(MemoryStream stream, int sectorSize)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (sectorSize <= 0)
                throw new ArgumentOutOfRangeException("sectorSize");

            int sectCnt = entries.Count;
            int sectNum = (int)Math.Ceiling((double)(sectCnt * 4) / sectorSize);
            byte[] buf = new byte[sectorSize];
            int idsPerSect = sectorSize / 4;
            for (int i = 0; i < sectNum; i++)
            {
                int pos = i * idsPerSect;
                FillBuffer(pos, buf);
                stream.Write(buf, 0, sectorSize);
            }
        }

        internal long GetSectorOffset(int sector)
        {
            return OleCompoundFile.GetSectorOffset(sector, sectorShift, dataOffset);
        }

        /// <summary>
        /// Counts the start sector plus each successor until the first negative entry, so 4 → 9 →
        /// EndOfChain gives 2; the start must be a valid index.
        /// </summary>
        internal int GetChainLength(int startSector)
        {
            int ret = 1;
            while ((startSector = GetNext(startSector)) >= 0)
            {
                ret++;
            }
            return ret;
        }
    }
}
