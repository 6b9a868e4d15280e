/*
 * Keeps, for each story, position-keyed tables of shape anchors, text box entries and text box
 * break entries, and moves them to and from the document stream. On disk, each table is n + 1
 * positions followed by n fixed-size records. Reading seeks to offsets and lengths taken from Fib.
 * Writing appends the tables at the current stream position and stores their offsets and lengths
 * back into Fib. Only StoryType.A and StoryType.C tables are read or written; they are exposed
 * through the Main and Header properties. The closing position of each written table comes from
 * the caller or from the last text box added.
 */
using ComponentPro.IO.Word;
using System;
using System.Linq;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/dd926369(v=office.12).aspx
    /// </summary>
    [System.CLSCompliant(false)]
    internal class c_Z7A : BinaryRecord
    {
        /// <summary>
        /// Set by c_TYB or c_FOB and used by every read and write helper, so those helpers work
        /// only after one of these has run.
        /// </summary>
        Stream documentStream;//文档流
        OrderedMap<StoryType, OrderedMap<int, FileShapeAddress>> shapeAnchors;
        OrderedMap<StoryType, OrderedMap<int, TextBoxEntry>> textBoxes;
        OrderedMap<StoryType, OrderedMap<int, c_D4A>> textBoxBreaks;
        /// <summary>
        /// Each of these is the position of the last text box added for that story plus 3; they
        /// close the break tables when writing.
        /// </summary>
        int mainLastPosition;
        int headerLastPosition;
        /// <summary>
        /// Set in c_FOB just before WriteTextBoxes, which reads it as the closing position of the
        /// header table.
        /// </summary>
        int headerTextBoxEnd;

        internal OrderedMap<int, FileShapeAddress> MainShapeAnchors
        {
            get
            {
                // Each story getter returns null when the story has no table. After c_TYB the
                // anchor getters are not null, because ReadShapeAnchors always stores a map; the
                // text box and break getters stay null for empty tables.
                if (shapeAnchors.ContainsKey(StoryType.A))
                {
                    return shapeAnchors[StoryType.A];
                }
                return null;
            }
        }

        internal OrderedMap<int, TextBoxEntry> MainTextBoxes
        {
            get
            {
                if (textBoxes.ContainsKey(StoryType.A))
                {
                    return textBoxes[StoryType.A];
                }
                return null;
            }
        }

        internal OrderedMap<int, c_D4A> MainTextBoxBreaks
        {
            get
            {
                if (textBoxBreaks.ContainsKey(StoryType.A))
                {
                    return textBoxBreaks[StoryType.A];
                }
                return null;
            }
        }

        internal OrderedMap<int, FileShapeAddress> HeaderShapeAnchors
        {
            get
            {
                if (shapeAnchors.ContainsKey(StoryType.C))
                {
                    return shapeAnchors[StoryType.C];
                }
                return null;
            }
        }

        internal OrderedMap<int, TextBoxEntry> HeaderTextBoxes
        {
            get
            {
                if (textBoxes.ContainsKey(StoryType.C))
                {
                    return textBoxes[StoryType.C];
                }
                return null;
            }
        }

        internal OrderedMap<int, c_D4A> HeaderTextBoxBreaks
        {
            get
            {
                if (textBoxBreaks.ContainsKey(StoryType.C))
                {
                    return textBoxBreaks[StoryType.C];
                }
                return null;
            }
        }

        internal int AnchorAndTextBoxCount
        {
            get
            {
                // Missing tables count as zero, and break tables are not counted at all.
                int rs = MainShapeAnchors == null ? 0 : MainShapeAnchors.Count;
                rs += HeaderShapeAnchors == null ? 0 : HeaderShapeAnchors.Count;
                rs += HeaderTextBoxes == null ? 0 : HeaderTextBoxes.Count;
                rs += MainTextBoxes == null ? 0 : MainTextBoxes.Count;
                return rs;
            }
        }

        internal c_Z7A(Fib fib, Stream stream)
            : this()
        {
            c_TYB(stream, fib);
        }

        internal c_Z7A()
        {
            shapeAnchors = new OrderedMap<StoryType, OrderedMap<int, FileShapeAddress>>();
            textBoxBreaks = new OrderedMap<StoryType, OrderedMap<int, c_D4A>>();
            textBoxes = new OrderedMap<StoryType, OrderedMap<int, TextBoxEntry>>();
        }

        #region count
        internal void AddShapeAnchor(FileShapeAddress anchor, StoryType documentPart, int position)
        {
            if (!shapeAnchors.ContainsKey(documentPart))
            {
                OrderedMap<int, FileShapeAddress> shps = new OrderedMap<int, FileShapeAddress>();
                shapeAnchors.Add(documentPart, shps);
            }
            // The story's map is created on first use, and the anchor is then added under its
            // position.
            shapeAnchors[documentPart].Add(position, anchor);
        }

        internal void AddTextBox(StoryType documentPart, TextBoxEntry textBox, c_D4A textBoxBreak, int position)
        {
            if (!textBoxes.ContainsKey(documentPart))
            {
                OrderedMap<int, TextBoxEntry> shps = new OrderedMap<int, TextBoxEntry>();
                textBoxes.Add(documentPart, shps);
            }
            textBoxes[documentPart].Add(position, textBox);
            if (!textBoxBreaks.ContainsKey(documentPart))
            {
                OrderedMap<int, c_D4A> shps = new OrderedMap<int, c_D4A>();
                textBoxBreaks.Add(documentPart, shps);
            }
            textBoxBreaks[documentPart].Add(position, textBoxBreak);
            // Only the last call for each story decides the closing position: adding main text
            // boxes at 100 and then at 120 leaves mainLastPosition at 123.
            if (documentPart == StoryType.A)
            {
                mainLastPosition = position + 3;
            }
            if (documentPart == StoryType.C)
            {
                headerLastPosition = position + 3;
            }
        }
        #endregion

        #region 读取（文档读取时用）
        internal void c_TYB(Stream stream, Fib fib)
        {
            documentStream = stream;
            // Each table read first seeks to its own Fib offset, so none of these six calls
            // depends on where the previous one stopped.
            ReadShapeAnchors(StoryType.A, fib.c_AC6, fib.c_BC6);
            ReadShapeAnchors(StoryType.C, fib.c_CC6, fib.c_DC6);
            ReadTextBoxes(StoryType.A, fib.c_HD6, fib.c_JD6);
            ReadTextBoxes(StoryType.C, fib.c_BD7, fib.c_CD7);
            ReadTextBoxBreaks(StoryType.A, fib.c_VE6, fib.c_WE6);
            ReadTextBoxBreaks(StoryType.C, fib.c_ED7, fib.c_FD7);
        }
        #endregion

        #region 写入
        internal void c_FOB(Stream stream, Fib fib, int mainEnd, int headerEnd)
        {
            documentStream = stream;
            // Tables are written back to back in this order. Each Fib offset is the stream
            // position just before its table, and each length is the number of bytes written.
            WriteShapeAnchors(fib, mainEnd, headerEnd);
            // The main text-box table ends at mainEnd and the header text-box table at headerEnd.
            headerTextBoxEnd = headerEnd;
            WriteTextBoxes(fib, mainEnd);
            WriteTextBoxBreaks(fib);
        }
        #endregion

        internal int GetTextBoxPosition(bool isHeader, int index)
        {
            // An in-range index returns that entry's position. An index equal to the count returns
            // the last position plus 3, the same closing value AddTextBox keeps. Any other index
            // gives -1. With isHeader set but no header table the main table is used, and with
            // neither table 0 is returned.
            if (isHeader && HeaderTextBoxes != null)
            {
                if (index != HeaderTextBoxes.Count)
                {
                    return GetTextBoxKey(HeaderTextBoxes, index);
                }
                return GetTextBoxKey(HeaderTextBoxes, index - 1) + 3;
            }
            if (MainTextBoxes != null)
            {
                if (index != MainTextBoxes.Count)
                {
                    return GetTextBoxKey(MainTextBoxes, index);
                }
                return GetTextBoxKey(MainTextBoxes, index - 1) + 3;
            }
            return 0;
        }
        internal int c_CLX(StoryType documentPart, int index)
        {
            TextBoxEntry textBox;
            // StoryType.F selects the main table and every other value selects the header table.
            // An out-of-range index makes GetTextBox return null, and a missing table fails on its
            // Count; either way the c_A66 access throws NullReferenceException.
            if(documentPart == StoryType.F)
            {
                textBox = GetTextBox(MainTextBoxes, index);
            }
            else
            {
                textBox = GetTextBox(HeaderTextBoxes, index);
            }
            return textBox.c_A66;
        }
        internal FileShapeAddress GetShapeAnchor(StoryType documentPart,int key)
        {
            OrderedMap<int, FileShapeAddress> anchors = shapeAnchors[documentPart];
            FileShapeAddress anchor = anchors[key];
            return anchor;
        }
        private void ReadShapeAnchors(StoryType documentPart, int offset, int length)
        {
            documentStream.Position = offset;
            OrderedMap<int, FileShapeAddress> shps = new OrderedMap<int, FileShapeAddress>();
            // The map is stored even when the length is zero, so a later write emits an anchor
            // table for this story.
            shapeAnchors[documentPart] = shps;
            if (length != 0)
            {
                int[] shpIds = ReadPositions(26, length);
                // The last position read only closes the table and has no record, so the loop
                // stops one short.
                for (int i = 0, len = shpIds.Length - 1; i < len; i++)
                {
                    FileShapeAddress anchor = new FileShapeAddress(documentStream);
                    shps.Add(shpIds[i], anchor);
                }
            }
        }
        private void ReadTextBoxes(StoryType documentPart, int offset, int length)
        {
            if (length > 0)
            {
                OrderedMap<int, TextBoxEntry> items = new OrderedMap<int, TextBoxEntry>();
                textBoxes[documentPart] = items;
                documentStream.Position = offset;
                int[] shpIds = ReadPositions(TextBoxEntry.c_R56, length);
                for (int i = 0; i < shpIds.Length - 1; i++)
                {
                    TextBoxEntry textBox = new TextBoxEntry(documentStream);
                    items.Add(shpIds[i], textBox);
                }
            }
        }
        private void ReadTextBoxBreaks(StoryType documentPart, int offset, int length)
        {
            if (length > 0)
            {
                OrderedMap<int, c_D4A> breaks = new OrderedMap<int, c_D4A>();
                textBoxBreaks[documentPart] = breaks;
                documentStream.Position = offset;
                int[] shpIds = ReadPositions(6, length);
                for (int i = 0; i < shpIds.Length - 1; i++)
                {
                    c_D4A textBoxBreak = new c_D4A(documentStream);
                    breaks.Add(shpIds[i], textBoxBreak);
                }
            }
        }
        private int[] ReadPositions(int itemSize, int length)
        {
            // A negative length, or one running past the end of the stream, throws
            // InvalidDataException; reading Length requires a seekable stream.
            if (length < 0 || length > documentStream.Length - documentStream.Position)
            {
                throw new InvalidDataException("Invalid table length.");
            }
            // Each record comes with one 4-byte position and one extra position closes the list,
            // so length = 4 + n·(itemSize + 4). Example: two 26-byte anchors take 64 bytes, and
            // (64 - 4) / 30 + 1 = 3 positions.
            int len = (length - 4) / (itemSize + 4) + 1;
            int[] shpIds = new int[len];
            for (int i = 0; i < len; i++)
            {
                shpIds[i] = (int)ReadUInt32(documentStream);
            }
            return shpIds;
        }
        private void WriteShapeAnchors(Fib fib, int mainEnd, int headerEnd)
        {
            // A table is written only for a story whose map exists; an empty map still produces a
            // table that holds just the closing position.
            if (MainShapeAnchors != null || HeaderShapeAnchors != null)
            {
                if (MainShapeAnchors != null)
                {
                    fib.c_AC6 = (int)documentStream.Position;
                    WriteAnchorTable(MainShapeAnchors, mainEnd);
                    fib.c_BC6 = (int)(documentStream.Position - fib.c_AC6);
                }
                if (HeaderShapeAnchors != null)
                {
                    fib.c_CC6 = (int)documentStream.Position;
                    WriteAnchorTable(HeaderShapeAnchors, headerEnd);
                    fib.c_DC6 = (int)(documentStream.Position - fib.c_CC6);
                }
            }
        }
        private void WriteTextBoxes(Fib fib, int lastPosition)
        {
            if (MainTextBoxes != null || HeaderTextBoxes != null)
            {
                if (MainTextBoxes != null)
                {
                    fib.c_HD6 = (int)documentStream.Position;
                    WriteTextBoxTable(MainTextBoxes, lastPosition);
                    fib.c_JD6 = (int)(documentStream.Position - fib.c_HD6);
                }
                if (HeaderTextBoxes != null)
                {
                    fib.c_BD7 = (int)documentStream.Position;
                    // The header table takes its closing position from headerTextBoxEnd, which
                    // c_FOB sets first; the main table uses the parameter instead.
                    WriteTextBoxTable(HeaderTextBoxes, headerTextBoxEnd);
                    fib.c_CD7 = (int)(documentStream.Position - fib.c_BD7);
                }
            }
        }
        private void WriteTextBoxBreaks(Fib fib)
        {
            if (MainTextBoxBreaks != null || HeaderTextBoxBreaks != null)
            {
                if (MainTextBoxBreaks != null)
                {
                    fib.c_VE6 = (int)documentStream.Position;
                    // Break tables close with the positions saved by AddTextBox, and those fields
                    // stay 0 when no text box was added.
                    WriteBreakTable(MainTextBoxBreaks, mainLastPosition);
                    fib.c_WE6 = (int)(documentStream.Position - fib.c_VE6);
                }
                if (HeaderTextBoxBreaks != null)
                {
                    fib.c_ED7 = (int)documentStream.Position;
                    WriteBreakTable(HeaderTextBoxBreaks, headerLastPosition);
                    fib.c_FD7 = (int)(documentStream.Position - fib.c_ED7);
                }
            }
        }

        private void WriteBreakTable(OrderedMap<int, c_D4A> items, int lastPosition)
        {
            // Writes the layout ReadPositions expects: every key in map order, then the closing
            // position, then each record in the same order, so keys and records line up by index.
            foreach (int key in items.Keys)
            {
                c_KRC(documentStream, key);
            }
            c_KRC(documentStream, lastPosition);
            foreach (c_D4A obj in items.Values)
            {
                obj.c_FOB(documentStream);
            }
        }
        private void WriteTextBoxTable(OrderedMap<int, TextBoxEntry> items, int lastPosition)
        {
            foreach (int key in items.Keys)
            {
                c_KRC(documentStream, key);
            }
            c_KRC(documentStream, lastPosition);
            foreach (TextBoxEntry obj in items.Values)
            {
                obj.c_FOB(documentStream);
            }
        }

        private void WriteAnchorTable(OrderedMap<int, FileShapeAddress> items, int lastPosition)
        {
            foreach (int key in items.Keys)
            {
                c_KRC(documentStream, key);
            }
            c_KRC(documentStream, lastPosition);
            foreach (FileShapeAddress obj in items.Values)
            {
                obj.c_FOB(documentStream);
            }
        }

        private TextBoxEntry GetTextBox(OrderedMap<int, TextBoxEntry> items, int index)
        {
            // An out-of-range index returns null here, and -1 in GetTextBoxKey, instead of
            // throwing.
            if (index > items.Count - 1 || index < 0)
            {
                return null;
            }
            return items.Values[index];
        }

        private int GetTextBoxKey(OrderedMap<int, TextBoxEntry> items, int index)
        {
            if (index > items.Count - 1 || index < 0)
            {
                return -1;
            }
            return items.Keys[index];
        }
    }
}
