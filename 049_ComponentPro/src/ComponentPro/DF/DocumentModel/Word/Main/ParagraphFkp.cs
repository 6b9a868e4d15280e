/*
 * Converts a 512-byte paragraph page between its c_P6A byte form and three parallel arrays:
 * count+1 uint offsets, 13-byte c_M6A entries and FkpParagraphProperties records. Reading copies
 * the offset array from the start of the bytes, reads the entries just after it, and decodes each
 * property record at twice its entry's c_YSO. Writing, through c_CBC or c_BX5, lays out the
 * offsets and entries the same way and packs the property data downward from word 0xff. Because of
 * this, the arrays must be sized together, by c_UW5 or the reading constructor, before a write.
 */
using ComponentPro.Win32;
using System;
using System.IO;

namespace ComponentPro.DF.DocumentModel.Word.Main
{
    [CLSCompliant(false)]
    internal class ParagraphFkp : BinaryRecord
    {
        #region 字段成员

        /// <summary>
        /// FKP头偏移
        /// </summary>
        private const int c_SW5 = 4;

        private uint[] c_BQ5;              // 后半段偏移的地址
        private c_M6A[] c_UP6;             //  rgbx 表
        private FkpParagraphProperties[] c_VP6;             // 表

        #endregion

        #region 属性

        internal uint[] c_TW5
        {
            get
            {
                return c_BQ5;
            }
        }

        internal c_M6A[] c_WP6
        {
            get
            {
                return c_UP6;
            }
        }

        internal FkpParagraphProperties[] c_H5A
        {
            get
            {
                return c_VP6;
            }
        }

        /// <summary>
        /// 获取或设置 段落FKP项数量
        /// </summary>
        internal Int32 c_UW5
        {
            get
            {
                if (c_VP6 == null) return 0;
                return c_VP6.Length;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("RunsCount");
                }
                // A changed count replaces all three arrays, dropping existing entries; the offset
                // array gets one slot more than the entries, matching the read path.
                if (c_UW5 != value)
                {
                    c_VP6 = new FkpParagraphProperties[value];
                    c_BQ5 = new UInt32[value + 1];
                    c_UP6 = new c_M6A[value];
                }
            }
        }

        /// <summary>
        /// 每一Fkp页面前部的数据都是这个值
        /// </summary>
        internal override int c_QYB
        {
            get
            {
                return 0x200;
            }
        }
        #endregion

        #region 构造函数

        internal ParagraphFkp()
        {

        }
        internal ParagraphFkp(c_P6A c_A0O)
        {
            c_ZCC(c_A0O);
        }

        /// <summary>
        /// 从Fkp结构体转换到段落属性Bin类对象
        /// </summary>
        private void c_ZCC(c_P6A c_A0O)
        {
            Byte[] value = c_A0O.c_VW5;
            // For a count of 3, four offsets are copied, which is 16 bytes, so the 13-byte entries
            // begin at byte 16.
            c_BQ5 = new UInt32[c_A0O.c_WLC + 1];
            Int32 index = ((c_A0O.c_WLC + 1) * 4);
            System.Buffer.BlockCopy(value, 0, c_BQ5, 0, index);
            c_VP6 = new FkpParagraphProperties[c_A0O.c_WLC];
            c_UP6 = new c_M6A[c_A0O.c_WLC];

            Int32 rgb = index;
            for (int i = 0; i < c_A0O.c_WLC; i++)
            {
                c_UP6[i] = new c_M6A();
                c_UP6[i].c_ZCC(value, rgb);
                rgb += 13;
            }

            int offset;
            for (int i = 0; i < c_A0O.c_WLC; i++)
            {
                // c_YSO counts 2-byte words, so an entry value of 240 points at byte 480 of the
                // page.
                offset = c_UP6[i].c_YSO * 2;
                c_VP6[i] = new FkpParagraphProperties();
                c_VP6[i].c_ZCC(value, offset);
            }
        }
        #endregion

        #region 方法
        internal c_P6A c_CBC()
        {
            c_P6A c_A0O = new c_P6A();

            Int32 length = c_UW5;
            Int32 index = ((c_BQ5.Length) * 4);
            // The count is stored as a single byte; page byte 0x1FF holds it in the stream form.
            c_A0O.c_WLC = (byte)length;
            System.Buffer.BlockCopy(c_BQ5, 0, c_A0O.c_VW5, 0, index);

            Int32 rgb = index;  // rgb 链表的起始位置

            int offset;
            byte value = 0xff;
            for (int j = 0; j < length; j++)
            {
                // Null entries keep their rgbx slot, left empty (offset 0), so each slot stays at
                // its entry's position.
                if (c_VP6[j] != null)
                {
                    // Data is packed from the top down: starting at 0xff, a 20-byte record gives
                    // 245 (byte 490), and a following 10-byte record gives 240 (byte 480).
                    value -= (byte)(c_VP6[j].c_QYB / 2);
                    if (c_UP6[j] == null) c_UP6[j] = new c_M6A();
                    c_M6A obj = c_UP6[j];
                    obj.c_YSO = value;
                    obj.c_CBC(c_A0O.c_VW5, rgb);

                    offset = (obj.c_YSO << 1);
                    c_VP6[j].c_CBC(c_A0O.c_VW5, offset);

                }
                rgb += 13;
            }
            return c_A0O;
        }

        internal override Int32 c_CBC(Byte[] c_CVM, Int32 c_E6V)
        {
            if (c_CVM == null)
            {
                throw new ArgumentNullException("arrData");
            }
            // The whole 512-byte window must fit inside the array before anything is written.
            if (c_E6V < 0 || c_E6V + 0x200 > c_CVM.Length)
            {
                throw new ArgumentOutOfRangeException("iOffset");
            }
            c_P6A fkpStruct = this.c_CBC();
            fkpStruct.c_CBC(c_CVM, c_E6V);
            return 0x200;
        }

        internal void c_BX5(BinaryWriter c_HHC, Stream c_OUB)
        {
            // All seeks below are relative to this start, so the stream must support seeking; on
            // return it is positioned just after the page.
            Int64 position = c_OUB.Position;

            Int32 length = c_UW5;
            Int32 index = ((c_BQ5.Length) * 4);

            for (int i = 0, j = c_BQ5.Length; i < j; i++)
            {
                c_HHC.Write(c_BQ5[i]);
            }

            Int32 rgb = index;  // rgb 链表的起始位置

            int offset;
            byte value = 0xff;
            for (int j = 0; j < length; j++)
            {
                if (c_VP6[j] != null)
                {
                    value -= (byte)(c_VP6[j].c_QYB / 2);
                    if (c_UP6[j] == null) c_UP6[j] = new c_M6A();
                    c_M6A obj = c_UP6[j];
                    obj.c_YSO = value;

                    c_OUB.Position = position + rgb;
                    obj.c_CBC(c_HHC);

                    offset = (obj.c_YSO << 1);
                    c_OUB.Position = position + offset;//Fkp中的偏移是按2个字节
                    c_VP6[j].c_CBC(c_HHC, c_OUB);
                }
                rgb += 13;
            }

            c_OUB.Position = position + 0x1FF; //Offset the last FKP location to the end.
            c_OUB.WriteByte((byte)length);
        }

        #endregion
    }
}
