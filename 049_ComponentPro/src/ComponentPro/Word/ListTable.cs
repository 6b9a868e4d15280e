/*
 * Keeps a document's list definitions (abstractLists, holding ListDefinitionRecord entries) and
 * the list overrides that refer to them by id (lists, holding ListOverrideRecord entries). Both
 * are read from a stream at offsets taken from the Fib and written back the same way. Overrides
 * are addressed by a 1-based index, which the Add methods return and GetAbstractList expects. New
 * definitions take their ids from nextListId, which reading moves past the highest id found, so a
 * created list does not reuse an id already read.
 */
using System;
using System.IO;
using System.Linq;

namespace ComponentPro.Word
{
    internal class ListTable : BinaryRecord
    {
        private const int DefaultListId = 1720085641;              //项目id  
        private const string BulletSymbol = "\uF0B7";  //项目符号
        private const string BulletCircle = "o";
        private const string BulletSquare = "\uF0A7"; //项目符号
        private const int TwipsPerInch = 1440;
        private c_B5A abstractLists;                               //包括所有定义的列表
        private c_A5A lists;                               //包括所有编号信息
        /// <summary>
        /// Starts at the same value as DefaultListId and only grows.
        /// </summary>
        private int nextListId = 1720085641;
        internal ListTable()
        {
            abstractLists = new c_B5A();
            lists = new c_A5A();
        }

        internal ListTable(Fib fib, Stream stream)
        {
            abstractLists = new c_B5A();
            lists = new c_A5A();

            // Each reader sets stream.Position itself from the Fib; definitions are read before
            // overrides.
            ReadAbstractLists(fib, stream);
            ReadLists(fib, stream);
            ReadListNames(fib, stream);
        }

        internal void ReadAbstractLists(Fib fib, Stream stream)
        {
            // When fib.c_SE6 is zero, nothing is read and the stream position is left unchanged.
            if (fib.c_SE6 == 0)
                return;

            stream.Position = (long)fib.c_RE6;

            int ctAbstractList = BinaryRecord.c_UKE(stream);

            // The count is checked against the bytes left, since each record takes at least one
            // byte.
            if (ctAbstractList < 0 || ctAbstractList > stream.Length - stream.Position)
                throw new EndOfStreamException();

            // The stream holds the records for all definitions first; the second pass then calls
            // c_AM6 on each in the same order. That pass also moves nextListId past the largest
            // id: ids 5 and 9 leave it at 10, unless it was already higher.
            for (int iAbstractList = 0; iAbstractList < ctAbstractList; iAbstractList++)
                abstractLists.Add(new ListDefinitionRecord(stream));

            foreach (ListDefinitionRecord abstractList in abstractLists)
            {
                abstractList.c_AM6(stream);
                if (abstractList.c_E63 >= nextListId)
                    nextListId = abstractList.c_E63 + 1;
            }
        }

        internal void ReadLists(Fib fib, Stream stream)
        {
            if (fib.c_UE6 == 0)
                return;

            stream.Position = (long)fib.c_TE6;

            int ctList = BinaryRecord.c_SKE(stream);

            if (ctList < 0 || ctList > stream.Length - stream.Position)
                throw new EndOfStreamException();

            for (int iCt = 0; iCt < ctList; iCt++)
                lists.Add(new ListOverrideRecord(stream));

            // Same two-pass order as the definitions: first every record, then c_JM6 on each.
            foreach (ListOverrideRecord list in lists)
                list.c_JM6(stream);
        }

        internal void ReadListNames(Fib fib, Stream stream)
        {
            // Only sets the stream position to fib.c_AG6; nothing is parsed.
            stream.Position = (long)fib.c_AG6;
        }

        internal int WriteLists(Stream stream)
        {
            // Returns 0 without writing when there are no overrides; otherwise returns the bytes
            // written, measured from the starting position.
            if (lists.Count == 0)
                return 0;

            int ilfoStart = (int)stream.Position;

            BinaryRecord.c_KRC(stream, lists.Count);

            // Every record's c_FM6 part is written before any c_GM6 part, matching the read order.
            foreach (ListOverrideRecord list in lists)
                list.c_FM6(stream);

            foreach (ListOverrideRecord list in lists)
                list.c_GM6(stream);

            return (int)(stream.Position - ilfoStart);
        }

        internal int WriteAbstractLists(Stream stream)
        {
            if (abstractLists.Count == 0)
                return 0;

            int ilstStart = (int)stream.Position;

            BinaryRecord.c_TKE(stream, (short)abstractLists.Count);

            foreach (ListDefinitionRecord abstractList in abstractLists)
                abstractList.c_BM6(stream);

            // The returned length covers only the count and the c_BM6 parts; the bytes that c_CM6
            // writes afterwards are not included.
            int lstFLen = (int)stream.Position - ilstStart;

            foreach (ListDefinitionRecord abstractList in abstractLists)
                abstractList.c_CM6(stream);

            return lstFLen;
        }

        internal int WriteListNames(Stream stream)
        {
            // The same fixed 8-byte block is written every time, and 8 is returned.
            byte[] nfcLgefLast = new byte[8] { 255, 255, 1, 0, 0, 0, 0, 0 };

            stream.Write(nfcLgefLast, 0, nfcLgefLast.Length);

            return nfcLgefLast.Length;
        }

        internal short AddNumberedList()
        {
            #region 创建 ListDefinitionRecord 序列
            ListDefinitionRecord abs = new ListDefinitionRecord(nextListId);
            nextListId++;

            abstractLists.Add(abs);

            int iLevel = 0;
            // The loop runs for i = 0.5, 2.0 and 3.5 and adds three levels each time, nine in all;
            // the indents passed are 720, 1440, 2160, then 2880, 3600, 4320, then 5040, 5760, 6480
            // twips.
            for (float i = 0.5f; i < 4.5f; i += 1.5f)
            {
                abs.c_H63.Add(CreateNumberLevel((int)(TwipsPerInch * i), iLevel++, ListNumberType.Arabic, ListNumberAlignment.Left));
                abs.c_H63.Add(CreateNumberLevel((int)(TwipsPerInch * (i + 0.5)), iLevel++, ListNumberType.LowercaseLetter, ListNumberAlignment.Right));
                abs.c_H63.Add(CreateNumberLevel((int)(TwipsPerInch * (i + 1)), iLevel++, ListNumberType.LowercaseRoman, ListNumberAlignment.Left));
            }
            #endregion

            #region 创建 ListOverrideRecord 序列
            // The override is linked to the new definition only through the shared id.
            ListOverrideRecord lst = new ListOverrideRecord();

            lst.c_E63 = abs.c_E63;
            lists.Add(lst);
            #endregion

            // The count after adding is the new override's 1-based index; Convert.ToInt16 throws
            // OverflowException once there are more than 32767 overrides.
            return Convert.ToInt16(lists.Count);  // 返回列表对应的下标
        }

        internal ListDefinitionRecord GetAbstractList(int index)
        {
            // Turns the 1-based index back into a position, so index 0 falls outside the list; the
            // definition is then found by the override's id.
            ListOverrideRecord lst = lists[index - 1];  // idx 1 开始，
            return abstractLists.c_MM6(lst.c_E63);
        }

        /// <summary>
        /// 返回克隆对象
        /// </summary>
        internal ListTable Clone()
        {
            // MemberwiseClone copies field references, so both list collections are rebuilt for
            // the clone.
            ListTable cloneList = MemberwiseClone() as ListTable;
            cloneList.abstractLists = new c_B5A();
            // The records themselves are shared, so changing a record through the clone also
            // changes it in the original; nextListId is copied by value.
            foreach (ListDefinitionRecord abstractList in abstractLists)
                cloneList.abstractLists.Add(abstractList);
            cloneList.lists = new c_A5A();
            foreach (ListOverrideRecord list in lists)
                cloneList.lists.Add(list);
            
            return cloneList;
        }


        internal short AddBulletedList()
        {
            #region 创建 ListDefinitionRecord 序列
            ListDefinitionRecord abs = new ListDefinitionRecord(nextListId);
            nextListId++;

            abstractLists.Add(abs);

            // Same nine levels and indents as AddNumberedList, cycling through the three bullet
            // strings on each pass.
            for (float i = 0.5f; i < 4.5f; i += 1.5f)
            {
                abs.c_H63.Add(CreateBulletLevel((int)(TwipsPerInch * i), BulletSymbol));  // 项目符号
                abs.c_H63.Add(CreateBulletLevel((int)(TwipsPerInch * (i + 0.5)), BulletCircle));
                abs.c_H63.Add(CreateBulletLevel((int)(TwipsPerInch * (i + 1)), BulletSquare)); // 项目符号
            }
            #endregion

            #region 创建 ListOverrideRecord 序列
            ListOverrideRecord lst = new ListOverrideRecord();
            lst.c_E63 = abs.c_E63;
            lists.Add(lst);
            #endregion

            return Convert.ToInt16(lists.Count);  // 返回列表对应的下标
        }

        internal short AddList(ListDefinitionRecord abstractList, ListFormat listFormat, StyleSheet node)
        {
            // The definition is added as given, with no new id assigned, and then gets an override
            // of its own.
            abstractLists.Add(abstractList);
            return AddListOverride(abstractList, listFormat, node);
        }

        internal short AddListOverride(ListDefinitionRecord abstractList, ListFormat listFormat, StyleSheet node)
        {
            #region 创建 ListOverrideRecord 序列
            ListOverrideRecord lst = new ListOverrideRecord();

            // When the format has a list key and the document holds an override style for it,
            // c_D0A.c_H83 applies that style to the new override before it is linked by id;
            // otherwise the override carries only the id.
            if (listFormat.c_U9X != null)
            {
                string key = listFormat.c_U9X;
                c_MZA style = listFormat.Document.ListOverrides.FindOverrideStyle(key);

                if (style != null)
                {
                    c_D0A.c_H83(style, lst, node);
                }
            }

            lst.c_E63 = abstractList.c_E63;
            lists.Add(lst);
            #endregion

            return Convert.ToInt16(lists.Count);  // 返回列表对应的下标
        }

        private ListLevelRecord CreateBulletLevel(int indent, string bulletText)
        {
            ListLevelRecord lvl = new ListLevelRecord();
            
            return lvl;
        }
        
        private ListLevelRecord CreateNumberLevel(int indent, int level, ListNumberType numberType, ListNumberAlignment alignment)
        {
            ListLevelRecord lvl = new ListLevelRecord();
            
            return lvl;
        }

        internal c_A5A Lists
        {
            get { return lists; }
        }

        internal c_B5A AbstractLists
        {
            get { return abstractLists; }
        }
    }
}
