/*
 * Keeps a Papx whose sprm list records paragraph-format changes. Most property getters look up
 * their opcode in that list and, when it is missing, take the value of the parent cache, or a
 * fixed default when there is no parent. Setters write the sprm through c_TMG. Helpers filter the
 * list into new SprmLists, read the list and level from sprms placed after a 0x2664 marker, and
 * detach the pending Papx while carrying a filtered copy forward.
 */
using ComponentPro.Word;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;

namespace ComponentPro.DF.DocumentModel.Word.Main
{
    /// <summary>
    /// 段落格式缓存：当EnableRevision=True时，段落格式属性修改将被记录成修订。缓存是指将被按照修订方式记录的段落格式修改集合。
    /// </summary>
    [CLSCompliant(false)]
    internal class ParagraphFormatCache
    {
        internal const int c_MA3 = 6;

        /// <summary>
        /// Getters that fall back recurse up this chain, so it must not loop back on itself, or
        /// they would never return.
        /// </summary>
        private ParagraphFormatCache parent;//Parent object
        /// <summary>
        /// Every property read and write goes through this Papx's sprm list; c_SP6 swaps it for a
        /// new one.
        /// </summary>
        private Papx c_QN6;//fake Papx, used for record change
        /// <summary>
        /// These fields only keep the record last built by the matching getter or setter. c_RN6 is
        /// shared by c_NQH, c_J03, c_M03, c_K03 and c_L03, so it holds whichever of them ran last.
        /// </summary>
        private BorderRecord c_RN6;
        private BorderRecord c_SN6;
        private BorderRecord c_TN6;
        private BorderRecord c_UN6;
        private BorderRecord c_VN6;
        private BorderRecord c_WN6;
        /// <summary>
        /// When true, c_SP6 copies most sprms into the fresh Papx it installs.
        /// </summary>
        private bool c_GU5 = true;


        internal ParagraphFormatCache()
        {
            c_QN6 = new Papx();
        }

        /// <summary>
        /// Wraps the given Papx by reference, so changes made through this cache show up in it.
        /// </summary>
        internal ParagraphFormatCache(Papx c_YL6)
        {
            c_QN6 = c_YL6;
        }

        /// <summary>
        /// The parent supplies values for any property this cache has no sprm for.
        /// </summary>
        internal ParagraphFormatCache(Papx c_YL6, ParagraphFormatCache c_XN6)
        {
            c_QN6 = c_YL6;
            this.parent = c_XN6;
        }

        /// <summary>
        /// 父级修改（段落格式缓存）对象
        /// </summary>
        internal ParagraphFormatCache Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// 属性集
        /// </summary>
        internal SprmList PropertySprms
        {
            get
            {
                return c_QN6.Sprms;
            }
        }

        /// <summary>
        /// 包含所有修改的段落格式修改缓存对象
        /// </summary>
        internal Papx Papx
        {
            get
            {
                return c_QN6;
            }
        }

        // The actual properties

        /// <summary>
        /// 对齐方式
        /// </summary>
        internal JustificationCode c_LK2
        {
            get
            {
                // With no parent the fallback is 0. Alignment below uses a different opcode,
                // 0x2461, and a default of 2.
                byte toGet = this.parent != null ? (byte)this.parent.c_LK2 : (byte)0;
                return (JustificationCode)this.PropertySprms.GetByte(0x2403, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2403, (byte)value);
            }
        }

        /// <summary>
        /// Whether the paragraph's lines stay on one page (sprmPFKeep, 0x2405).
        /// </summary>
        internal bool KeepLinesTogether
        {
            get
            {
                // The toggle getters all follow this form: the parent's value, or false at the
                // root, is passed to GetToggle as the result when 0x2405 is absent.
                bool toGet = this.parent != null ? this.parent.KeepLinesTogether : false;
                return this.PropertySprms.GetToggle(0x2405, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2405, value);
            }
        }

        /// <summary>
        /// Whether the paragraph stays on the page of the next one (sprmPFKeepFollow, 0x2406).
        /// </summary>
        internal bool KeepWithNext
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.KeepWithNext : false;
                return this.PropertySprms.GetToggle(0x2406, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2406, value);
            }
        }

        /// <summary>
        /// Whether the paragraph starts a new page (sprmPFPageBreakBefore, 0x2407).
        /// </summary>
        internal bool PageBreakBefore
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.PageBreakBefore : false;
                return this.PropertySprms.GetToggle(0x2407, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2407, value);
            }
        }

        /// <summary>
        /// The first line's indent in twips, Word 97 form (sprmPDxaLeft180, 0x8411).
        /// </summary>
        internal Int16 FirstLineIndent80
        {
            get
            {
                // A value set on this cache hides the parent's value; an unset one inherits it,
                // down to 0 at the root.
                Int16 toGet = this.parent != null ? this.parent.FirstLineIndent80 : (Int16)0;
                return this.PropertySprms.GetInt16(0x8411, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x8411, @Current);
            }
        }

        /// <summary>
        /// The left indent in twips, Word 97 form (sprmPDxaLeft80, 0x840F).
        /// </summary>
        internal Int16 LeftIndent80
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.LeftIndent80 : (Int16)0;
                return this.PropertySprms.GetInt16(0x840f, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x840f, @Current);
            }
        }

        /// <summary>
        /// The right indent in twips, Word 97 form (sprmPDxaRight80, 0x840E).
        /// </summary>
        internal Int16 RightIndent80
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.RightIndent80 : (Int16)0;
                Int16 result = this.PropertySprms.GetInt16(0x840e, toGet);
                return result;
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x840e, @Current);
            }
        }

        /// <summary>
        /// The space before the paragraph in twips (sprmPDyaBefore, 0xA413).
        /// </summary>
        internal UInt16 SpaceBefore
        {
            get
            {
                // Unsigned, so the parent's value and the 0 default travel as UInt16.
                UInt16 toGet = this.parent != null ? this.parent.SpaceBefore : (UInt16)0;
                return this.PropertySprms.GetUInt16(0xa413, toGet);
            }
            set
            {
                UInt16 @Current = value; this.PropertySprms.c_TMG(0xa413, @Current);
            }
        }

        /// <summary>
        /// The space after the paragraph in twips (sprmPDyaAfter, 0xA414).
        /// </summary>
        internal UInt16 SpaceAfter
        {
            get
            {
                UInt16 toGet = this.parent != null ? this.parent.SpaceAfter : (UInt16)0;
                return this.PropertySprms.GetUInt16(0xa414, toGet);
            }
            set
            {
                UInt16 @Current = value; this.PropertySprms.c_TMG(0xa414, @Current);
            }
        }

        /// <summary>
        /// 首行缩进（单位: Twip）
        /// </summary>
        internal Int16 c_W92
        {
            get
            {
                // Read-only; it is written through c_OWR, which stores the same 0x442d opcode.
                Int16 toGet = this.parent != null ? this.parent.c_W92 : (Int16)0;
                return this.PropertySprms.GetInt16(0x442d, toGet);
            }
        }

        /// <summary>
        /// 首行缩进
        /// </summary>
        internal ShadingDescriptor c_OWR
        {
            get
            {
                // Built from c_W92, so it inherits the parent's value as well; the setter reduces
                // the descriptor to a short with c_CBC.
                Int16 toGet = this.c_W92;
                return new ShadingDescriptor(toGet);
            }
            set
            {
                //将缩进转换成short
                Int16 @Current = value.c_CBC(); this.PropertySprms.c_TMG(0x442d, @Current);
            }
        }

        /// <summary>
        /// 完整边框描述，依次为（Top，Left，Bottom，Right，Between, Bar）
        /// </summary>
        internal Byte[] c_U92
        {
            get
            {
                // This cache's own operand wins; otherwise the parent's bytes are returned, which
                // are null at the root when nothing is set.
                Byte[] toGet = this.parent != null ? this.parent.c_U92 : null;
                Byte[] result = this.PropertySprms.GetOperand(0xc64d);
                if (result == null)
                {
                    return toGet;
                }
                return result;
            }
        }

        /// <summary>
        /// 完整边框描述
        /// </summary>
        internal ShadingDescriptor c_V92
        {
            get
            {
                // With no bytes anywhere in the chain, a default descriptor comes back rather than
                // null.
                Byte[] arr = this.c_U92;
                ShadingDescriptor d = new ShadingDescriptor();
                if (arr != null)
                {
                    d.c_DV5(arr, 0);
                }
                return d;
            }
            set
            {
                Byte[] arr = value.ToBytes();
                this.PropertySprms.c_TMG(0xc64d, arr);
            }
        }

        /// <summary>
        /// Whether widow and orphan control is on (sprmPFWidowControl, 0x2431).
        /// </summary>
        internal bool WidowControl
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.WidowControl : false;
                return this.PropertySprms.GetToggle(0x2431, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2431, value);
            }
        }

        /// <summary>
        /// 是否支持Style属性
        /// </summary>
        internal bool c_NTW
        {
            get
            {
                return c_GU5;
            }
            set
            {
                c_GU5 = value;
            }
        }

        /// <summary>
        /// The index of the paragraph's list override (sprmPIlfo, 0x460B).
        /// </summary>
        internal Int16 ListOverrideIndex
        {
            get
            {
                // The root default of -1 fails the IsInList test in the same way as 0.
                Int16 toGet = this.parent != null ? this.parent.ListOverrideIndex : (Int16)(-1);
                return this.PropertySprms.GetInt16(0x460b, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x460b, @Current);
            }
        }

        /// <summary>
        /// 列表索引
        /// </summary>
        internal Int16 c_T63
        {
            get
            {
                // Unlike ListOverrideIndex, this reads only sprms placed after the 0x2664 marker
                // and ignores the parent. It returns 32767 when there is no marker or no 0x460b
                // after it.
                c_Y5A sprmRawValue = this.c_WY3(0x460b);
                if (sprmRawValue == null)
                    return 32767;
                return sprmRawValue.ShortValue;
            }
        }

        /// <summary>
        /// 段落所属的级别[Sprm:9792 BYTE]
        /// </summary>
        internal byte c_YN6
        {
            get
            {
                // Uses the same 0x2640 opcode and 255 default as OutlineLevel, but has no setter.
                byte toGet = this.parent != null ? this.parent.c_YN6 : (byte)255;
                return this.PropertySprms.GetByte(0x2640, toGet);
            }
        }

        /// <summary>
        /// The paragraph's list level (sprmPIlvl, 0x260A).
        /// </summary>
        internal byte ListLevel
        {
            get
            {
                byte toGet = this.parent != null ? this.parent.ListLevel : (byte)0;
                return this.PropertySprms.GetByte(0x260a, toGet);
            }
            set
            {
                Byte @Current = value; this.PropertySprms.c_TMG(0x260a, @Current);
            }
        }

        /// <summary>
        /// 列表索引
        /// </summary>
        internal byte c_V63
        {
            get
            {
                // Returns 255 when there is no 0x2664 marker or no 0x260a after it.
                c_Y5A sprmRawValue = this.c_WY3(0x260a);
                if (sprmRawValue == null)
                    return 255;
                return sprmRawValue.ByteValue;
            }
        }

        /// <summary>
        /// 判断该段落格式缓存的段落是否属于某个编号列表
        /// </summary>
        /// <returns>true - 属于某个编号列表; false - 不属于某个编号列表</returns>
        internal bool IsInList
        {
            get
            {
                // Because ListLevel is a byte, the second test always holds, so membership depends
                // only on a list index above 0; 0 and the -1 default both count as "not in a
                // list".
                return this.ListOverrideIndex > 0 && this.ListLevel >= 0;
            }
        }

        /// <summary>
        /// 精确制表符起始位置集
        /// </summary>
        internal Byte[] c_ZN6
        {
            get
            {
                // Returns the raw operand, or null when absent, with no parent fallback; the
                // setter replaces the whole operand.
                return this.PropertySprms.GetOperand(0xc60d);
            }
            set
            {
                this.PropertySprms.c_TMG(0xc60d, value);
            }
        }

        /// <summary>
        /// 精确制表符结束位置集
        /// </summary>
        internal Byte[] c_AO6
        {
            get
            {
                return this.PropertySprms.GetOperand(0xc615);
            }
            set
            {
                this.PropertySprms.c_TMG(0xc615, value);
            }
        }

        /// <summary>
        /// 精确制表符起始位置集合
        /// </summary>
        internal TabStopChanges TabStopChanges
        {
            get
            {
                // Each read builds a new wrapper over the live sprm list and opcode 0xc60d; the
                // setter writes the changes back through c_CBC.
                return new TabStopChanges(PropertySprms, 0xc60d);
            }
            set
            {
                value.c_CBC(PropertySprms, 0xc60d);
            }
        }

        /// <summary>
        /// 精确制表符结束位置集合
        /// </summary>
        internal TabStopChanges c_DZA
        {
            get
            {
                // Read-only counterpart for opcode 0xc615.
                return new TabStopChanges(PropertySprms, 0xc615);
            }
        }

        /// <summary>
        /// 边框和线描述
        /// </summary>
        internal LineSpacingDescriptor LineSpacingDescriptor
        {
            get
            {
                // No parent fallback; a missing 0x6412 gives a default descriptor.
                Byte[] arr = this.PropertySprms.GetOperand(0x6412);
                LineSpacingDescriptor d = new LineSpacingDescriptor();
                if (arr != null)
                {
                    d.c_ZCC(arr);
                }
                return d;
            }
            set
            {
                Byte[] arr = value.c_CBC();
                this.PropertySprms.c_TMG(0x6412, arr);
            }
        }

        /// <summary>
        /// Whether the space before is automatic (sprmPFDyaBeforeAuto, 0x245B).
        /// </summary>
        internal byte SpaceBeforeAuto
        {
            get
            {
                byte toGet = this.parent != null ? this.parent.SpaceBeforeAuto : (byte)0;
                return this.PropertySprms.GetByte(0x245b, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x245b, value);
            }
        }

        /// <summary>
        /// Whether the space after is automatic (sprmPFDyaAfterAuto, 0x245C).
        /// </summary>
        internal byte SpaceAfterAuto
        {
            get
            {
                byte toGet = this.parent != null ? this.parent.SpaceAfterAuto : (byte)0;
                return this.PropertySprms.GetByte(0x245c, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x245c, value);
            }
        }

        /// <summary>
        /// 大纲级别[Sprm:9792 BYTE]
        /// </summary>
        internal byte OutlineLevel
        {
            get
            {
                byte toGet = this.parent != null ? this.parent.OutlineLevel : (byte)255;
                return this.PropertySprms.GetByte(0x2640, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2640, value);
            }
        }

        /// <summary>
        /// 表格行内容与行尾标记分隔符( [ TableDefinition | TableRowStart | TableRow | ParagraphSelector | SectionMark ] [...] ) 
        /// </summary>
        internal bool c_ZEY
        {
            get
            {
                // 0xc63f is checked first and 0xc66f only when it is absent; the result is true
                // when the first operand byte is 0x01.
                byte[] arr = this.PropertySprms.GetOperand(0xc63f);
                if (arr == null)
                {
                    arr = this.PropertySprms.GetOperand(0xc66f);
                }
                return (arr != null && (arr[0] == 0x01));
            }
            set
            {
                // The setter always writes a 7-byte operand under 0xc66f, whose first byte is 0x01
                // and whose other bytes are zero.
                Byte[] arr = new Byte[7];
                arr[0] = 0x01;
                this.PropertySprms.c_TMG(0xc66f, arr);
            }
        }

        /// <summary>
        /// 当该段落与下一段属于同一INK讲（InkInterpretation）时，两段是否被合并
        /// </summary>
        internal bool c_YFY
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.c_YFY : false;
                return this.PropertySprms.GetToggle(0x246d, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x246d, value);
            }
        }

        /// <summary>
        /// 当该段落处于一个表格中时，该段落是否为表格的最后一段
        /// </summary>
        internal bool c_OF1
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.c_OF1 : false;
                return this.PropertySprms.GetToggle(0x2441, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2441, value);
            }
        }

        /// <summary>
        /// The paragraph's alignment (sprmPJc, 0x2461).
        /// </summary>
        internal JustificationCode Alignment
        {
            get
            {
                // At the root the default is 2, not the 0 used by c_LK2.
                byte toGet = this.parent != null ? (byte)this.parent.Alignment : (byte)2;
                return (JustificationCode)this.PropertySprms.GetByte(0x2461, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2461, (byte)value);
            }
        }

        /// <summary>
        /// The first line's indent in twips (sprmPDxaLeft1, 0x8460).
        /// </summary>
        internal Int16 FirstLineIndent
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.FirstLineIndent : (Int16)0;
                return this.PropertySprms.GetInt16(0x8460, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x8460, @Current);
            }
        }

        /// <summary>
        /// The left indent in twips (sprmPDxaLeft, 0x845E).
        /// </summary>
        internal Int16 LeftIndent
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.LeftIndent : (Int16)0;
                return this.PropertySprms.GetInt16(0x845e, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x845e, @Current);
            }
        }

        /// <summary>
        /// The right indent in twips (sprmPDxaRight, 0x845D).
        /// </summary>
        internal Int16 RightIndent
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.RightIndent : (Int16)0;
                Int16 result = this.PropertySprms.GetInt16(0x845d, toGet);
                return result;
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x845d, @Current);
            }
        }

        #region 缩进
        /// <summary>
        /// 左缩进 “0x6424”
        /// </summary>
        internal BorderRecord c_NQH
        {
            get
            {
                // Decodes the 4-byte 0x6424 operand with the short BorderRecord constructor; a
                // missing operand yields a default record. Either way the result is kept in c_RN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6424);     //“0x6424”
                if (value != null)
                {
                    c_RN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_RN6 = new BorderRecord();
                }
                return c_RN6;
            }
            set
            {
                // A null value is ignored; otherwise the record is written as 4 bytes through
                // c_CBC and stored under 0x6424.
                if (value != null)
                {
                    c_RN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6424, toSet);//“0x6424”
                }
            }
        }

        /// <summary>
        /// 右缩进 “0x6428”
        /// </summary>
        internal BorderRecord c_N03
        {
            get
            {
                // Same pattern as c_NQH, with opcode 0x6428 and field c_VN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6428);      // “0x6428”
                if (value != null)
                {
                    c_VN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_VN6 = new BorderRecord();
                }
                return c_VN6;
            }
            set
            {
                if (value != null)
                {
                    c_VN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6428, toSet);// “0x6428”
                }
            }
        }

        /// <summary>
        /// 首行缩进 “0x6629”
        /// </summary>
        internal BorderRecord c_O03
        {
            get
            {
                // Same pattern, with opcode 0x6629 and field c_WN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6629); // “0x6629”
                if (value != null)
                {
                    c_WN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_WN6 = new BorderRecord();
                }
                return c_WN6;
            }
            set
            {
                if (value != null)
                {
                    c_WN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6629, toSet);// “0x6629”
                }
            }
        }

        /// <summary>
        /// 左缩进偏移 “0x6426”
        /// </summary>
        internal BorderRecord c_PQH
        {
            get
            {
                // Same pattern, with opcode 0x6426 and field c_TN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6426);// “0x6426”
                if (value != null)
                {
                    c_TN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_TN6 = new BorderRecord();
                }
                return c_TN6;
            }
            set
            {
                if (value != null)
                {
                    c_TN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6426, toSet); // “0x6426”
                }
            }
        }

        /// <summary>
        /// 右缩进偏移 “0x6425”
        /// </summary>
        internal BorderRecord c_QQH
        {
            get
            {
                // Same pattern, with opcode 0x6425 and field c_SN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6425); // “0x6425”
                if (value != null)
                {
                    c_SN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_SN6 = new BorderRecord();
                }
                return c_SN6;
            }
            set
            {
                if (value != null)
                {
                    c_SN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6425, toSet); // “0x6425”
                }
            }
        }

        /// <summary>
        /// 首行缩进偏移   “0x6427”
        /// </summary>
        internal BorderRecord c_OQH
        {
            get
            {
                // Same pattern, with opcode 0x6427 and field c_UN6.
                Byte[] value = new Byte[4];//,Int->4
                value = this.PropertySprms.GetOperand(0x6427);   // “0x6427”
                if (value != null)
                {
                    c_UN6 = new BorderRecord(value, 0);
                }
                else
                {
                    c_UN6 = new BorderRecord();
                }
                return c_UN6;
            }
            set
            {
                if (value != null)
                {
                    c_UN6 = value;
                    Byte[] toSet = new Byte[4];
                    value.c_CBC(toSet, 0);
                    this.PropertySprms.c_TMG(0x6427, toSet); // “0x6427”
                }
            }
        }

        /// <summary>
        /// 左缩进 “0xC64E”
        /// </summary>
        internal BorderRecord c_J03
        {
            get
            {
                // The 0xC64E to 0xC651 group uses the 8-byte Brc form, read with ReadBrc and
                // written with WriteBrc, rather than the 4-byte constructor.
                Byte[] value = this.PropertySprms.GetOperand(0xc64e); // “0xC64E”
                if (value != null)
                {
                    c_RN6 = new BorderRecord();
                    c_RN6.ReadBrc(value, 0);
                }
                else
                {
                    c_RN6 = new BorderRecord();
                }
                return c_RN6;
            }
            set
            {
                if (value != null)
                {
                    c_RN6 = value;
                    // Eight bytes, matching the size WriteBrc fills here and ReadBrc reads in the
                    // getter.
                    Byte[] toSet = new byte[8];
                    value.WriteBrc(toSet, 0);
                    this.PropertySprms.c_TMG(0xc64e, toSet); //“0xC64E”
                }
            }
        }

        /// <summary>
        /// 右缩进 “0xC650”
        /// </summary>
        internal BorderRecord c_M03
        {
            get
            {
                // Shares c_RN6 with c_J03, so reading one replaces the record the other stored.
                Byte[] value = this.PropertySprms.GetOperand(0xc650); //“0xC650”
                if (value != null)
                {
                    c_RN6 = new BorderRecord();
                    c_RN6.ReadBrc(value, 0);
                }
                else
                {
                    c_RN6 = new BorderRecord();
                }
                return c_RN6;
            }
            set
            {
                if (value != null)
                {
                    c_RN6 = value;
                    Byte[] toSet = new byte[8];
                    value.WriteBrc(toSet, 0);
                    this.PropertySprms.c_TMG(0xc650, toSet); //“0xC650”
                }
            }
        }

        /// <summary>
        /// 首行缩进 “0xC64F”
        /// </summary>
        internal BorderRecord c_K03
        {
            get
            {
                Byte[] value = this.PropertySprms.GetOperand(0xc64f); // "0xC64F"
                if (value != null)
                {
                    c_RN6 = new BorderRecord();
                    c_RN6.ReadBrc(value, 0);
                }
                else
                {
                    c_RN6 = new BorderRecord();
                }
                return c_RN6;
            }
            set
            {
                if (value != null)
                {
                    c_RN6 = value;
                    Byte[] toSet = new byte[8];
                    value.WriteBrc(toSet, 0);
                    this.PropertySprms.c_TMG(0xc64f, toSet); // "0xC64F"
                }
            }
        }

        /// <summary>
        /// 左右缩进偏移 “0xC651”
        /// </summary>
        internal BorderRecord c_L03
        {
            get
            {
                Byte[] value = this.PropertySprms.GetOperand(0xc651);   // "0xC651"
                if (value != null)
                {
                    c_RN6 = new BorderRecord();
                    c_RN6.ReadBrc(value, 0);
                }
                else
                {
                    c_RN6 = new BorderRecord();
                }
                return c_RN6;
            }
            set
            {
                if (value != null)
                {
                    c_RN6 = value;
                    Byte[] toSet = new byte[8];
                    value.WriteBrc(toSet, 0);
                    this.PropertySprms.c_TMG(0xc651, toSet); // "0xC651"
                }
            }
        }
        #endregion

        /// <summary>
        /// Whether the paragraph is in a table (sprmPFInTable, 0x2416).
        /// </summary>
        internal bool InTable
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.InTable : false;
                return this.PropertySprms.GetToggle(0x2416, toGet);
            }
            set
            {
                // False removes the sprm instead of storing false, so the getter then falls back
                // to the parent's value again.
                if (value == true)
                    this.PropertySprms.c_TMG(0x2416, value);// value == True 时，才增加一个修改
                else
                    this.PropertySprms.c_K4W(0x2416);
            }
        }

        /// <summary>
        /// Whether the paragraph ends a table row (sprmPFTtp, 0x2417, with 0x2416).
        /// </summary>
        internal bool IsTableRowEnd
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.IsTableRowEnd : false;
                // Both 0x2417 and 0x2416 must read true, and the same parent fallback serves as
                // the default for each.
                return this.PropertySprms.GetToggle(0x2417, toGet) && this.PropertySprms.GetToggle(0x2416, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x2417, value);
            }
        }

        /// <summary>
        /// the add-space space above space between
        /// </summary>
        internal UInt16 c_EO6
        {
            get
            {
                UInt16 toGet = this.parent != null ? this.parent.c_EO6 : (UInt16)0;
                return this.PropertySprms.GetUInt16(0x9601, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x9601, value);
            }
        }

        /// <summary>
        /// 制表位的距离位置
        /// </summary>
        internal UInt16 c_TZ3
        {
            get
            {
                UInt16 toGet = this.parent != null ? this.parent.c_TZ3 : (UInt16)0;
                // The stored word is read as signed and its magnitude returned; for example,
                // 0xFFF6 is -10 and comes back as 10.
                Int16 result = (Int16)this.PropertySprms.GetUInt16(0x9407, toGet);
                return (UInt16)((result < 0) ? (-result) : (result));
            }
            set
            {
                this.PropertySprms.c_TMG(0x9407, value);
            }
        }

        /// <summary>
        /// the add-space space below space between
        /// </summary>
        internal UInt16 c_GO6
        {
            get
            {
                UInt16 toGet = this.parent != null ? this.parent.c_GO6 : (UInt16)0;
                return this.PropertySprms.GetUInt16(0x9602, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x9602, value);
            }
        }

        /// <summary>
        /// pointer to 6 bytes of tap descriptor, in essence an array[0..5] of dup in rgdxaTab
        /// </summary>
        internal BorderSet BorderSet
        {
            get
            {
                return new BorderSet(this.PropertySprms);
            }
            set
            {
                // Six 4-byte records in a 24-byte operand under 0xd605; record i goes to byte i*4,
                // so record 2 starts at byte 8.
                Byte[] toSet = new Byte[6 * 4];
                BorderSet src = value;
                for (int i = 0; i < 6; i++)
                {
                    src[i].c_CBC(toSet, i * 4);
                }
                this.PropertySprms.c_TMG(0xd605, toSet);
            }
        }

        /// <summary>
        /// Tab properties.
        /// </summary>
        internal BorderSet c_L3W
        {
            get
            {
                // Six 8-byte records under 0xd613; record i is read from byte i*8. When the opcode
                // is missing, a zero-filled 48-byte buffer is decoded instead.
                Byte[] src = this.PropertySprms.GetOperand(0xd613);
                BorderSet toGet = new BorderSet();
                if (src == null)
                {
                    src = new Byte[6 * 8];
                }
                for (int i = 0; i < 6; i++)
                {
                    toGet[i] = new BorderRecord();
                    toGet[i].ReadBrc(src, i * 8);
                }
                return toGet;
            }
            set
            {
                Byte[] toSet = new Byte[6 * 8];
                BorderSet src = value;
                for (int i = 0; i < 6; i++)
                {
                    src[i].WriteBrc(toSet, i * 8);
                }
                this.PropertySprms.c_TMG(0xd613, toSet);
            }
        }

        internal TableRowProperties c_N3W
        {
            get
            {
                return this.PropertySprms.GetTableRowProperties();
            }
            set
            {
                this.PropertySprms.SetTableRowProperties(value);
            }
        }

        /// <summary>
        /// The table nesting depth (sprmPItap, 0x6649); 1 when not set.
        /// </summary>
        internal int TableDepth
        {
            get
            {
                // No parent fallback; 1 is reported when 0x6649 is absent.
                int toGet = (int)1;
                return this.PropertySprms.GetInt32(0x6649, toGet);
            }
            set
            {
                // Zero or a negative value removes the sprm, so the getter reports 1 again.
                if (value > 0)
                    this.PropertySprms.c_TMG(0x6649, value);
                else
                    this.PropertySprms.c_K4W(0x6649);
            }
        }

        /// <summary>
        /// Whether the paragraph is in a nested table's cell (sprmPFInnerTableCell, 0x244B).
        /// </summary>
        internal bool InInnerTableCell
        {
            get
            {
                // Only a stored byte of exactly 1 counts as true; there is no parent fallback.
                byte toGet = (byte)0;
                return this.PropertySprms.GetByte(0x244b, toGet) == (byte)1;
            }
            set
            {
                this.PropertySprms.c_TMG(0x244b, value);
            }
        }

        /// <summary>
        /// Whether the paragraph ends a nested table's row (sprmPFInnerTtp, 0x244C).
        /// </summary>
        internal bool IsInnerTableRowEnd
        {
            get
            {
                // Defaults to false and does not consult the parent.
                return this.PropertySprms.GetToggle(0x244c, false);
            }
            set
            {
                this.PropertySprms.c_TMG(0x244c, value);
            }
        }

        /// <summary>
        /// Bidi property applies to the remainder of the paragraph
        /// </summary>
        internal bool c_VZ3
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.c_VZ3 : false;
                return this.PropertySprms.GetToggle(0x3403, toGet);
            }

            set
            {
                this.PropertySprms.c_TMG(0x3403, value);
            }
        }

        /// <summary>
        /// implementation defined hyphenation
        /// </summary>
        internal bool c_WZ3
        {
            get
            {
                bool toGet = this.parent != null ? this.parent.c_WZ3 : false;
                return this.PropertySprms.GetToggle(0x3466, toGet);
            }

            set
            {
                this.PropertySprms.c_TMG(0x3466, value);
            }
        }

        /// <summary>
        /// Text flow (direction) in paragraph
        /// </summary>
        internal JustificationCode c_UZ3
        {
            get
            {
                // The parent's enum value is narrowed to Int16 as the fallback; the stored word is
                // cast straight back to JustificationCode.
                Int16 toGet = (Int16)(this.parent != null ? (int)this.parent.c_UZ3 : 0);
                return (JustificationCode)this.PropertySprms.GetInt16(0x5400, toGet);
            }
            set
            {
                this.PropertySprms.c_TMG(0x5400, (Int16)value);
            }
        }

        /// <summary>
        /// Temporary property used by layouter to output SplitMark
        /// </summary>
        internal Int16 c_XZ3
        {
            get
            {
                Int16 toGet = (Int16)0;
                Byte[] sprmRawValue = this.PropertySprms.GetOperand(0xf661);
                // Only a 3-byte operand counts; bytes 1 and 2 hold the value. Any other length
                // falls back to the parent, then to 0.
                if ((sprmRawValue != null) && (sprmRawValue.Length == 3))
                    return BitConverter.ToInt16(sprmRawValue, 1);
                else
                {
                    if (this.parent != null)
                        return this.parent.c_XZ3;
                    return toGet;
                }

            }
            set
            {
                Byte[] sprmRawValue = new byte[2];
                sprmRawValue = BitConverter.GetBytes(value);
                // The operand is laid out as a leading byte 3 followed by the two BitConverter
                // bytes of the value; on a little-endian machine 0x0102 becomes 3, 0x02, 0x01.
                Byte[] @Current = new Byte[3];
                @Current[0] = (Byte)3;
                @Current[1] = sprmRawValue[0];
                @Current[2] = sprmRawValue[1];
                this.PropertySprms.c_TMG(0xf661, @Current);
            }
        }

        /// <summary>
        /// The frame's horizontal position (sprmPDxaAbs, 0x8418).
        /// </summary>
        internal Int16 FrameX
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.FrameX : (Int16)0;
                return this.PropertySprms.GetInt16(0x8418, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x8418, @Current);
            }
        }

        /// <summary>
        /// The frame's vertical position (sprmPDyaAbs, 0x8419).
        /// </summary>
        internal Int16 FrameY
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.FrameY : (Int16)0;
                return this.PropertySprms.GetInt16(0x8419, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x8419, @Current);
            }
        }

        /// <summary>
        /// The frame's width (sprmPDxaWidth, 0x841A).
        /// </summary>
        internal Int16 FrameWidth
        {
            get
            {
                Int16 toGet = this.parent != null ? this.parent.FrameWidth : (Int16)0;
                return this.PropertySprms.GetInt16(0x841a, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x841a, @Current);
            }
        }

        /// <summary>
        /// What the frame's position is measured from (sprmPPc, 0x261B).
        /// </summary>
        internal byte FramePositionCode
        {
            get
            {
                byte toGet = this.parent != null ? this.parent.FramePositionCode : (byte)0;
                return this.PropertySprms.GetByte(0x261b, toGet);
            }
            set
            {
                Byte @Current = value; this.PropertySprms.c_TMG(0x261b, @Current);
            }
        }

        /// <summary>
        /// joinBorders options.
        /// </summary>
        internal byte c_HGY
        {
            get
            {
                Byte result = this.FramePositionCode;
                // Bits 4 and 5 of FramePositionCode: for example, 0x35 shifted right by 4 gives 3,
                // and masking with 3 keeps 3.
                return (byte)((result >> 4) & 0x3);
            }
            set
            {
                Byte result = this.FramePositionCode;
                Byte receive = (byte)(value << 4);
                // The shifted value is combined into the current code with a bitwise OR before it
                // is written back.
                this.FramePositionCode = (byte)(result | receive);
            }
        }

        /// <summary>
        /// JoinTable options.
        /// </summary>
        internal byte c_FGY
        {
            get
            {
                Byte result = this.FramePositionCode;
                // The top two bits of FramePositionCode: for example, 0xC0 shifted right by 6
                // gives 3.
                return (byte)(result >> 6);
            }
            set
            {
                Byte result = this.FramePositionCode;
                Byte receive = (byte)(value << 6);
                this.FramePositionCode = (byte)(result | receive);
            }
        }

        /// <summary>
        /// Table properties not set explicitly in properties to follow were set at the the last look (TLP).
        /// </summary>
        internal bool c_AGY
        {
            get
            {
                byte toGet = (byte)0;
                // Only a stored byte of 2 reads as true; the setter stores 2 or 0.
                return (this.PropertySprms.GetByte(0x2423, toGet) == (byte)2);
            }
            set
            {
                byte toSet = (value) ? (byte)2 : (byte)0;
                this.PropertySprms.c_TMG(0x2423, toSet);
            }
        }

        /// <summary>
        /// The frame's height (sprmPWHeightAbs, 0x442B).
        /// </summary>
        internal short FrameHeight
        {
            get
            {
                short toGet = this.parent != null ? this.parent.FrameHeight : (short)0;
                return this.PropertySprms.GetInt16(0x442b, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x442b, @Current);
            }
        }

        /// <summary>
        /// The frame's horizontal distance from the text (sprmPDxaFromText, 0x842F).
        /// </summary>
        internal short FrameHorizontalDistance
        {
            get
            {
                short toGet = this.parent != null ? this.parent.FrameHorizontalDistance : (short)0;
                return this.PropertySprms.GetInt16(0x842f, toGet);
            }
            set
            {
                Int16 @Current = value; this.PropertySprms.c_TMG(0x842f, @Current);
            }
        }

        /// <summary>
        /// The paragraph style's index (sprmPIstd, 0x4600).
        /// </summary>
        internal ushort StyleIndex
        {
            get
            {
                // Reads 0x4600 with a default of 0 and does not consult the parent.
                return this.PropertySprms.GetUInt16(0x4600, 0);

            }
            set
            {
                ushort n = StyleIndex;
            }
        }

        /// <summary>
        /// Returns true if this document contain any HugeSPRM1 sprm.
        /// </summary>
        internal bool c_AP6
        {
            get
            {
                // The indexer yields null for an opcode that is not in the list, so this and c_CP6
                // are presence tests.
                return this.PropertySprms[0xd608] != null;
            }
        }

        /// <summary>
        /// Return true if the RGSTAB 6 SPRM is exist to this paragraph.
        /// </summary>
        internal bool c_CP6
        {
            get
            {
                return this.PropertySprms[0xd605] != null;
            }
        }

        /// <summary>
        /// Return the PROPRMODIFY.HugePapxOffset SPRM value.
        /// If non existed return int.MaxValue. 
        /// </summary>
        internal int c_DP6
        {
            get
            {
                // int.MaxValue means the opcode is absent, so the setter refuses to store that
                // value, which would look like no value at all.
                return this.PropertySprms.GetInt32(0x646b, int.MaxValue);
            }
            set
            {
                if (value == int.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("HugePapx3 value is Max.");
                }
                this.PropertySprms.c_TMG(0x646b, value);
            }
        }

        /// <summary>
        /// 属性是否存在
        /// </summary>
        /// <param name="c_ZGC">属性值</param>
        internal bool c_QZ3(int c_ZGC)
        {
            return this.PropertySprms[c_ZGC] != null;
        }

        /// <summary>
        /// 返回一个不含时间关系（修订历史）的属性集
        /// </summary>
        internal SprmList c_R23()
        {
            // Copies the sprm objects themselves into a new list, skipping each opcode named
            // below. Changes made to an entry of the result therefore reach this cache too.
            SprmList result = new SprmList();
            for (int k = 0, i = this.PropertySprms.c_XTY.Count; k < i; k++)
            {
                c_Y5A s = this.PropertySprms.c_VTY(k);
                int sprmId = s.OpcodeValue;
                if (sprmId != 0x2416 && sprmId != 0x2417 && sprmId != 0x4600 && sprmId != 0xd608 && sprmId != 0xd613 && sprmId != 0xd605 &&
                    sprmId != 0xd609 && sprmId != 0x9407 && sprmId != 0xd632 && sprmId != 0xd634 && sprmId != 0xc60d &&
                    sprmId != 0xd61a && sprmId != 0xd61b && sprmId != 0xd61c && sprmId != 0xd61d && sprmId != 0x6467 && sprmId != 0 &&
                    sprmId != 0xa413 && sprmId != 0xa414 && sprmId != 0x4458 && sprmId != 0x4459 && sprmId != 0x2403 &&
                    sprmId != 0x6649 && sprmId != 0x244b && sprmId != 0x840e && sprmId != 0xf204)
                    result.c_XTY.Add(s);
            }
            return result;
        }

        /// <summary>
        /// 返回一个不含时间关系（修订历史），并且值不相同的属性集
        /// </summary>
        internal SprmList c_OP6()
        {
            SprmList result = new SprmList();
            for (int k = 0, i = this.PropertySprms.c_XTY.Count; k < i; k++)
            {
                c_Y5A s = this.PropertySprms.c_VTY(k);
                int sprmId = s.OpcodeValue;
                // Keeps only sprms whose c_PP6 equals c_M7A.E. Its excluded set differs from
                // c_R23: for example, it keeps 0xa413 and 0x2403 but drops 0x3403 and 0x3615.
                if (s.c_PP6 == c_M7A.E)//sprmValueSame有效
                    if (sprmId != 0x2416 && sprmId != 0x2417 && sprmId != 0x4600 && sprmId != 0xd608 && sprmId != 0xd613 && sprmId != 0xd605 &&
                        sprmId != 0xd609 && sprmId != 0x9407 && sprmId != 0xd632 && sprmId != 0xd634 &&
                        sprmId != 0xd61a && sprmId != 0xd61b && sprmId != 0xd61c && sprmId != 0xd61d && sprmId != 0x6467 && sprmId != 0 &&
                        sprmId != 0xd670 && sprmId != 0xd633 &&
                        sprmId != 0x6649 && sprmId != 0x3403 && sprmId != 0x244b && sprmId != 0x3615)
                        result.c_XTY.Add(s);
            }
            return result;
        }

        /// <summary>
        /// 将属性转换到属性集合
        /// </summary>
        /// <param name="c_G4H">属性值</param>
        internal TabStopChanges c_RP6(c_Y5A c_G4H)
        {
            return new TabStopChanges(c_G4H);
        }


        /// <summary>
        /// 将属性转换到精确制表符起始位置集合
        /// </summary>
        /// <param name="c_G4H">属性</param>
        internal BorderRecord c_FQQ(c_Y5A c_G4H)
        {
            BorderRecord toGet;
            Byte[] sprmValue = c_G4H.Operand;
            // A 4-byte value uses the short constructor; any other length is decoded through
            // ReadBrc.
            if (sprmValue.Length == 4)
            {

                toGet = new BorderRecord(c_G4H.Operand, 0);
            }
            else
            {
                toGet = new BorderRecord();
                toGet.ReadBrc(sprmValue, 0);
            }
            return toGet;
        }

        /// <summary>
        /// 将属性转换到缩进
        /// </summary>
        /// <param name="c_G4H">属性</param>
        internal ShadingDescriptor c_G42(c_Y5A c_G4H)
        {
            ShadingDescriptor toGet;
            Byte[] sprmValue = c_G4H.Operand;
            // A 2-byte operand goes through the short constructor; any other length is decoded
            // with c_DV5 from offset 0.
            if (sprmValue.Length == 2)
            {
                toGet = new ShadingDescriptor(c_G4H.ShortValue);
            }
            else
            {

                toGet = new ShadingDescriptor();
                toGet.c_DV5(sprmValue, 0);
            }
            return toGet;
        }

        /// <summary>
        /// 将属性转换到边框描述集合
        /// </summary>
        /// <param name="c_G4H">属性</param>
        internal LineSpacingDescriptor c_O92(c_Y5A c_G4H)
        {
            Byte[] arr = c_G4H.Operand;
            LineSpacingDescriptor d = new LineSpacingDescriptor();
            // A null operand gives a default descriptor.
            if (arr != null)
            {
                d.c_ZCC(arr);
            }
            return d;
        }

        /// <summary>
        /// 删除寄存器属性（0x460B和0x260A）
        /// </summary>
        internal void RemoveListNumbering()
        {
            // After a removal, both i and j are stepped back so the entry that moves into slot i
            // is checked. For example, with [0x460b, X], slot 0 is removed, i becomes -1, then 0,
            // and X is checked.
            for (int j = this.PropertySprms.c_XTY.Count, i = 0; i < j; i++)
            {
                c_Y5A c_G4H = this.PropertySprms.c_XTY[i];
                if (c_G4H.OpcodeValue == 0x460b || c_G4H.OpcodeValue == 0x260a)
                {
                    this.PropertySprms.c_XTY.Remove(c_G4H);
                    j--;
                    i--;
                }
            }
        }

        /// <summary>
        /// 强制设置“有序列表，无级别”属性
        /// </summary>
        internal void SetNoListNumbering()
        {
            // Reuses an existing entry or appends a new one, so each opcode appears at most once
            // after this call.
            c_Y5A sprmR = this.PropertySprms[0x460b];
            if (sprmR == null)
            {
                sprmR = new c_Y5A(0x460B);
                this.PropertySprms.c_XTY.Add(sprmR);
            }
            // The list index and list level are both set to 0, creating the entries if needed; 0
            // fails the IsInList test, so the paragraph then reads as not belonging to a numbered
            // list.
            sprmR.ShortValue = 0;
            sprmR = this.PropertySprms[0x260a];
            if (sprmR == null)
            {
                sprmR = new c_Y5A(0x260A);
                this.PropertySprms.c_XTY.Add(sprmR);
            }
            sprmR.ShortValue = 0;
        }

        /// <summary>
        /// 将当前出于修改状态的修改缓存剪切下来
        /// </summary>
        internal Papx c_SP6()
        {
            Papx result = this.c_QN6;
            // The current Papx is detached and returned; the cache continues with a fresh one.
            this.c_QN6 = new Papx();
            // When c_NTW is true, clones from c_HBC of every sprm not excluded below are added to
            // the new Papx through c_JEC, and null clones are skipped. When it is false, the new
            // Papx starts empty.
            if (c_NTW && result != null)
            {
                //属性缓存中不包含以下属性：
                for (int j = 0, i = result.c_JW5; j < i; j++)
                {
                    c_Y5A c_G4H = result.Sprms.c_VTY(j);
                    if (c_G4H.OpcodeValue != 0xd608 && c_G4H.OpcodeValue != 0xd605
                        && c_G4H.OpcodeValue != 0x9602 && c_G4H.OpcodeValue != 0x9601 && c_G4H.OpcodeValue != 0x9407
                        && c_G4H.OpcodeValue != 0x2417 && c_G4H.OpcodeValue != 0x244b && c_G4H.OpcodeValue != 0x244c)
                    {
                        c_Y5A toAdd = result.Sprms.c_VTY(j).c_HBC();
                        if (toAdd != null)
                        {
                            this.c_QN6.Sprms.c_JEC(toAdd);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 返回某个段落修改属性是否存在（时间可逆）
        /// </summary>
        /// <param name="c_HKV">段落属性</param>
        internal bool IsSet(int c_HKV)
        {
            // The parent is asked before this cache's own list is checked. The result is true when
            // this cache or any ancestor holds the opcode.
            bool toGet = this.parent != null ? this.parent.IsSet(c_HKV) : false;
            if (this.PropertySprms[c_HKV] == null)
            {
                return toGet;
            }
            return true;
        }

        /// <summary>
        /// 根据属性ID获得属性信息
        /// </summary>
        /// <param name="c_HKV">属性ID</param>
        private c_Y5A c_WY3(int c_HKV)
        {
            c_Y5A cur = null;
            int first = c_MW5();
            // Without the 0x2664 marker there is nothing to search, and null is returned.
            if (first == -1) return cur;
            // Only entries after the marker are scanned, and the first one with a matching opcode
            // is returned.
            for (int i = first, j = c_QN6.c_JW5; i < j; ++i)
            {
                cur = c_QN6.Sprms.c_VTY(i);
                if (cur.OpcodeValue == c_HKV)
                {
                    return cur;
                }
            }
            return null;
        }

        /// <summary>
        /// 取得属性0x2664之后的修改起始索引
        /// </summary>
        private int c_MW5()
        {
            // Returns the index just past the 0x2664 entry, or -1 when it is absent; c_WY3 starts
            // its scan there.
            c_Y5A cur = c_QN6.Sprms[0x2664];
            if (cur != null)
            {
                // 后面是开始
                return c_QN6.Sprms.c_XTY.IndexOf(cur) + 1;
            }
            return -1;
        }



        //C#.NET Specific
        public override string ToString()
        {
            return base.ToString();
        }


    }
}
