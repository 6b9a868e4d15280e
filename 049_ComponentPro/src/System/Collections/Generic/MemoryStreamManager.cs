/*
 * Keeps header and footnote tables as three maps from container to position-keyed lists: section
 * items, paragraph items and run items. Reading seeks to each offset given by a MemReader, reads a
 * table of positions followed by fixed-size records, and keys each record by its position. Writing
 * emits the lists back one after another from the current stream position and stores each table's
 * new offset and length into the MemReader. A table is its keys, one closing position, then the
 * records. AddItem records the closing positions that the run tables use.
 */
using System.IO;

namespace System.Collections.Generic
{
    [System.CLSCompliantAttribute(false)]
    internal class MemoryStreamManager : DataStream
    {      
        /// <summary>
        /// Set by HeaderDataReader and HeaderDataWriter. Every table read and write below uses it,
        /// so one of those must run first.
        /// </summary>
        private Stream m_Stream;
        private SortedList<TextContainer, SortedList<int, SectionItem>> m_SectionItems;
        private SortedList<TextContainer, SortedList<int, ParaItem>> m_PpItems;
        private SortedList<TextContainer, SortedList<int, Item>> m_RunItems;
        /// <summary>
        /// The latest header start plus 3 from AddItem, written as the closing position of the
        /// header run table. It stays 0 if no header item was added.
        /// </summary>
        private int m_SectionsTableEnd;
        /// <summary>
        /// The latest footnote start plus 3 from AddItem, which closes the footnote run table. It
        /// is 0 until such an item is added.
        /// </summary>
        private int m_ParagraphsTableEnd;

        /// <summary>
        /// Returns null when no header section list exists. After HeaderDataReader the list exists
        /// even if empty, because section reading always installs one.
        /// </summary>
        internal SortedList<int, SectionItem> HeaderSectionItems
        {
            get
            {
                if (m_SectionItems.ContainsKey(TextContainer.Header))
                {
                    return m_SectionItems[TextContainer.Header];
                }
                return null;
            }
        }

        /// <summary>
        /// Null until a header paragraph list is added, or read with a positive length.
        /// </summary>
        internal SortedList<int, ParaItem> HeaderPpItems
        {
            get
            {
                if (m_PpItems.ContainsKey(TextContainer.Header))
                {
                    return m_PpItems[TextContainer.Header];
                }
                return null;
            }
        }

        internal SortedList<int, Item> HeaderRunItems
        {
            get
            {
                if (m_RunItems.ContainsKey(TextContainer.Header)) 
                {
                    return m_RunItems[TextContainer.Header];
                }
                return null;
            }
        }

        internal SortedList<int, SectionItem> FootSectionItems
        {
            get
            {
                if (m_SectionItems.ContainsKey(TextContainer.Footnote))
                {
                    return m_SectionItems[TextContainer.Footnote];
                }
                return null;
            }
        }

        internal SortedList<int, ParaItem> FootPpItems
        {
            get
            {
                if (m_PpItems.ContainsKey(TextContainer.Footnote))
                {
                    return m_PpItems[TextContainer.Footnote];
                }
                return null;
            }
        }

        internal SortedList<int, Item> FootRunItems
        {
            get
            {
                if (m_RunItems.ContainsKey(TextContainer.Footnote))
                {
                    return m_RunItems[TextContainer.Footnote];
                }
                return null;
            }
        }

        /// <summary>
        /// Counts section and paragraph items for both containers; run items are not counted.
        /// Example: 2 header sections, 1 footnote section, 3 footnote paragraphs and 4 header
        /// paragraphs give 10.
        /// </summary>
        internal int TotalHeadersFootersEndNotes
        {
            get
            {
                int content = HeaderSectionItems == null ? 0 : HeaderSectionItems.Count;
                content += FootSectionItems == null ? 0 : FootSectionItems.Count;
                content += FootPpItems == null ? 0 : FootPpItems.Count;
                content += HeaderPpItems == null ? 0 : HeaderPpItems.Count;
                return content;
            }
        }
     
        internal MemoryStreamManager(MemReader mem, Stream stream) : this() 
        {
            HeaderDataReader(stream, mem);
        }  
  
        /// <summary>
        /// Creates empty maps, so every Header and Foot accessor returns null until an item is
        /// added or read.
        /// </summary>
        internal MemoryStreamManager() 
        {
            m_SectionItems = new SortedList<TextContainer, SortedList<int, SectionItem>>();
            m_RunItems = new SortedList<TextContainer, SortedList<int, Item>>();
            m_PpItems = new SortedList<TextContainer, SortedList<int, ParaItem>>();
        }             

        /// <summary>
        /// Creates the container's list on first use. A position already present makes
        /// SortedList.Add throw ArgumentException.
        /// </summary>
        internal void AddItem(SectionItem item, TextContainer tc, int pos) 
        {
            if (!m_SectionItems.ContainsKey(tc))
            {
                SortedList<int, SectionItem> items = new SortedList<int, SectionItem>();
                m_SectionItems.Add(tc, items);
            }
            m_SectionItems[tc].Add(pos, item);
        }
        /// <summary>
        /// The paragraph item and the run item share the same start key in their two lists. For
        /// Header or Footnote, start plus 3 becomes that container's run-table closing position, so
        /// the latest call wins; for example, start 40 gives 43.
        /// </summary>
        internal void AddItem(TextContainer type, ParaItem parItem, Item runItem, int start)
        {
            if (!m_PpItems.ContainsKey(type))
            {
                SortedList<int, ParaItem> items = new SortedList<int, ParaItem>();
                m_PpItems.Add(type, items);
            }
            m_PpItems[type].Add(start, parItem);
            if (!m_RunItems.ContainsKey(type))
            {
                SortedList<int, Item> items = new SortedList<int, Item>();
                m_RunItems.Add(type, items);
            }
            m_RunItems[type].Add(start, runItem);
            if (type == TextContainer.Header) 
            {
                m_SectionsTableEnd = start + 3;
            }
            if (type == TextContainer.Footnote)
            {
                m_ParagraphsTableEnd = start + 3;
            }
        }
        
        /// <summary>
        /// m_Stream must be set first, and each step then seeks to its own offset. The footnote
        /// section table uses HDDOPEndFootnote as its length.
        /// </summary>
        internal void HeaderDataReader(Stream stream, MemReader args)
        {
            m_Stream = stream;
            SectionBeginChange(TextContainer.Header, args.HDDOPHeaderStart, args.HDDOPHeaderLength);
            SectionBeginChange(TextContainer.Footnote, args.HDDOPStartFootnote, args.HDDOPEndFootnote);
            FormatStreamRead(TextContainer.Header, args.HDDOPStartHeaderCount, args.HDDOPEndHeaderCount);
            FormatStreamRead(TextContainer.Footnote, args.HDDOPStartFootnoteCount, args.HDDOPEndFootnoteCount);
            NonFormatStreamRead(TextContainer.Header, args.HDDOPHeaderMarkStart, args.HDDOPHeaderMarkLength);
            NonFormatStreamRead(TextContainer.Footnote, args.HDDOPFootMarkStart, args.HDDOPFootMarkLength);
        }
        /// <summary>
        /// Writes the section, paragraph and run tables back to back from the current position,
        /// overwriting each offset and length in args. Tables whose list is null keep their old
        /// values in args.
        /// </summary>
        internal void HeaderDataWriter(Stream stream, MemReader args, int sectcode, int paracode) 
        {
            m_Stream = stream;
            SectionBeginChange(args, sectcode, paracode);
            FormatWriter(args, sectcode);
            NonFormatWriter(args);
        }
        /// <summary>
        /// Returns the position key at index pos in the footnote list when footnote is true and
        /// that list exists, and otherwise in the header list. A pos equal to the count gives the
        /// last key plus 3. Example: keys 0, 10 and 25 with pos 3 give 28. An out-of-range pos
        /// gives -1, and an empty list with pos 0 gives -1 + 3 = 2. With neither list present the
        /// result is 0.
        /// </summary>
        internal int GetEnNoFootElementcount(bool footnote, int pos) 
        {
            if (footnote && FootPpItems != null) 
            {
                if (pos != FootPpItems.Count)
                {
                    return GetPosition(FootPpItems, pos);
                }
                else 
                {
                    return GetPosition(FootPpItems, pos - 1) + 3;
                }
            }
            if (HeaderPpItems != null) 
            {
                if (pos != HeaderPpItems.Count) 
                {
                    return GetPosition(HeaderPpItems, pos);
                }
                else 
                {
                    return GetPosition(HeaderPpItems, pos - 1) + 3;
                }
            }
            return 0;
        }
        /// <summary>
        /// Footer reads the header paragraph list, and any other container reads the footnote list.
        /// An index outside the list makes FindItemByIndex return null, so reading Start throws
        /// NullReferenceException. A missing list throws the same way.
        /// </summary>
        internal int GetPosition(TextContainer tc, int pos) 
        {
            ParaItem ri;
            if (tc == TextContainer.Footer)
            {
                ri = FindItemByIndex(HeaderPpItems, pos);
            }
            else
            {
                ri = FindItemByIndex(FootPpItems, pos);
            }
            return ri.Start;
        }
        /// <summary>
        /// pos is a key, not an index. A missing container or key makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        internal SectionItem GetItemByPos(TextContainer tc, int pos) 
        {
            SortedList<int, SectionItem> items = m_SectionItems[tc];
            SectionItem item = items[pos];
            return item;
        }
        /// <summary>
        /// Always replaces the container's list, even when the length is 0, so the list exists
        /// afterwards. Records directly follow the position array, and the last position is the
        /// closing one, which gets no record.
        /// </summary>
        private void SectionBeginChange(TextContainer tc, int stHDDOPHeaderTxtCount, int cchHDDOPHeaderTxtCount)
        {
            m_Stream.Position = stHDDOPHeaderTxtCount;
            SortedList<int, SectionItem> itemsS = new SortedList<int, SectionItem>();
            m_SectionItems[tc] = itemsS;
            if (cchHDDOPHeaderTxtCount != 0)
            {
                int[] posHDDOPHeader = this.ReadPlcfDataRead(26, cchHDDOPHeaderTxtCount);
                for (int i = 0; i < posHDDOPHeader.Length - 1; i++)
                {
                    SectionItem ppp = new SectionItem(m_Stream);
                    itemsS.Add(posHDDOPHeader[i], ppp);
                }
            }
        }
        /// <summary>
        /// Unlike the section read, a length of 0 or less leaves any existing list untouched.
        /// Records of ParaItem.DataSize bytes follow the positions, one per position except the
        /// last.
        /// </summary>
        private void FormatStreamRead(TextContainer tc, int stHDDOPHeaderTxtCount, int cchHDDOPHeaderTxtCount)
        {
            if (cchHDDOPHeaderTxtCount > 0)
            {
                SortedList<int, ParaItem> columns = new SortedList<int, ParaItem>();
                m_PpItems[tc] = columns;
                m_Stream.Position = stHDDOPHeaderTxtCount;
                int[] infoArray = ReadPlcfDataRead(ParaItem.DataSize, cchHDDOPHeaderTxtCount);
                for (int i = 0; i < infoArray.Length - 1; i++)
                {
                    ParaItem paraItem = new ParaItem(m_Stream);
                    columns.Add(infoArray[i], paraItem);
                }
            }
        }
        /// <summary>
        /// Same layout with a record size of 6. Keys are the positions, and the final position only
        /// closes the table.
        /// </summary>
        private void NonFormatStreamRead(TextContainer tc, int stHDDOPFootNmark, int cchHDDOPFootNmarkCount)
        {
            if (cchHDDOPFootNmarkCount > 0)
            {
                SortedList<int, Item> items = new SortedList<int, Item>();
                m_RunItems[tc] = items;
                m_Stream.Position = stHDDOPFootNmark;
                int[] posHDDOPFootNmark = this.ReadPlcfDataRead(6, cchHDDOPFootNmarkCount);
                for (int i = 0; i < posHDDOPFootNmark.Length - 1; i++)
                {
                    Item item = new Item(m_Stream);
                    items.Add(posHDDOPFootNmark[i], item);
                }
            }
        }
        /// <summary>
        /// A table of n records takes 4(n+1) + n*DataSize bytes, so its n+1 positions number
        /// (length - 4) / (DataSize + 4) + 1. Example: DataSize 26 and length 64 give 60 / 30 + 1 =
        /// 3 positions and 2 records. The count is clamped to 0 and to the whole 4-byte values left
        /// in the stream, so the position array never extends past the stream's end. Callers create
        /// one record fewer than the positions returned, so a count of 0 or 1 yields no records.
        /// </summary>
        private int[] ReadPlcfDataRead(int DataSize, int length)
        {
            int count = (length - 4) / (DataSize + 4) + 1;
            long maxCount = Math.Max(0L, m_Stream.Length - m_Stream.Position) / 4;
            if (count < 0)
            {
                count = 0;
            }
            else if (count > maxCount)
            {
                count = (int)maxCount;
            }
            int[] posArray = new int[count];
            for (int i = 0; i < count; i++)
            {
                posArray[i] = (int)ReadUInt(m_Stream);
            }
            return posArray;
        }
        /// <summary>
        /// Header sections close with sectcode and footnote sections with paracode. Each start and
        /// length comes from the stream position before and after the write.
        /// </summary>
        private void SectionBeginChange(MemReader args, int sectcode, int paracode)
        {
            if (HeaderSectionItems != null || FootSectionItems != null)
            {
                if (HeaderSectionItems != null) 
                {
                    args.HDDOPHeaderStart = (int)m_Stream.Position;
                    WriteSectionProperties(HeaderSectionItems, sectcode);
                    args.HDDOPHeaderLength = (int)(m_Stream.Position - args.HDDOPHeaderStart);
                }
                if (FootSectionItems != null) 
                {
                    args.HDDOPStartFootnote = (int)m_Stream.Position;
                    WriteSectionProperties(FootSectionItems, paracode);
                    args.HDDOPEndFootnote = (int)(m_Stream.Position - args.HDDOPStartFootnote);
                }
            }
        }
        /// <summary>
        /// Both paragraph tables close with the same code.
        /// </summary>
        private void FormatWriter(MemReader mem, int code) 
        {
            if (HeaderPpItems != null || FootPpItems != null) 
            {
                if (HeaderPpItems != null) 
                {
                    mem.HDDOPStartHeaderCount = (int)m_Stream.Position;
                    WritePpProperties(HeaderPpItems, code);
                    mem.HDDOPEndHeaderCount = (int)(m_Stream.Position - mem.HDDOPStartHeaderCount);
                }
                if (FootPpItems != null)
                {
                    mem.HDDOPStartFootnoteCount = (int)m_Stream.Position;
                    WritePpProperties(FootPpItems, code);
                    mem.HDDOPEndFootnoteCount = (int)(m_Stream.Position - mem.HDDOPStartFootnoteCount);
                }
            }
        }
        /// <summary>
        /// Run tables close with the end positions saved by AddItem, so they are 0 unless AddItem
        /// ran for that container.
        /// </summary>
        private void NonFormatWriter(MemReader mem) 
        {
            if (HeaderRunItems != null || FootRunItems != null)
            {
                if (HeaderRunItems != null)
                {
                    mem.HDDOPHeaderMarkStart = (int)m_Stream.Position;
                    WriteRunProperties(HeaderRunItems, m_SectionsTableEnd);
                    mem.HDDOPHeaderMarkLength = (int)(m_Stream.Position - mem.HDDOPHeaderMarkStart);
                }
                if (FootRunItems != null)
                {
                    mem.HDDOPFootMarkStart = (int)m_Stream.Position;
                    WriteRunProperties(FootRunItems, m_ParagraphsTableEnd);
                    mem.HDDOPFootMarkLength = (int)(m_Stream.Position - mem.HDDOPFootMarkStart);
                }
            }
        }
        /// <summary>
        /// SortedList enumerates keys in ascending order, so the keys come first, then the closing
        /// position, then each record in the same order, which is the layout the read side expects.
        /// </summary>
        private void WriteRunProperties(SortedList<int, Item> prop, int stFcHDDOPPpl)
        {
            foreach (int i in prop.Keys)
            {
                WriteInt(m_Stream, i);
            }
            WriteInt(m_Stream, stFcHDDOPPpl);
            foreach (Item item in prop.Values)
            {
                item.Write(m_Stream);
            }
        }
        private void WritePpProperties(SortedList<int, ParaItem> prop, int stFcHDDOPPpl)
        {
            foreach (int i in prop.Keys)
            {
                WriteInt(m_Stream, i);
            }
            WriteInt(m_Stream, stFcHDDOPPpl);
            foreach (ParaItem item in prop.Values)
            {
                item.Write(m_Stream);
            }
        }
        private void WriteSectionProperties(SortedList<int, SectionItem> prop, int stFcHDDOPPpl)
        {
            foreach (int i in prop.Keys)
            {
                WriteInt(m_Stream, i);
            }
            WriteInt(m_Stream, stFcHDDOPPpl);
            foreach (SectionItem item in prop.Values)
            {
                item.Write(m_Stream);
            }
        }
        /// <summary>
        /// Returns null for an index outside 0..Count-1. The index counts entries in key order, not
        /// positions.
        /// </summary>
        private ParaItem FindItemByIndex(SortedList<int, ParaItem> items, int index)
        {
            if (index > items.Count - 1 || index < 0)
            {
                return null;
            }
            return items.Values[index];
        }
        /// <summary>
        /// Returns the key at that index, or -1 when the index is out of range;
        /// GetEnNoFootElementcount relies on this -1.
        /// </summary>
        private int GetPosition(SortedList<int, ParaItem> items, int index)
        {
            if (index > items.Count - 1 || index < 0)
            {
                return -1;
            }
            return items.Keys[index];
        }
    }
}
