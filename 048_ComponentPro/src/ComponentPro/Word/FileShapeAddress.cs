/*
 * Holds one shape's anchor: an id, a bounding rectangle, a packed flag word and a text box count.
 * c_TYB unpacks the flag word into separate fields, and c_FOB packs them back. Between the two,
 * the in-front wrapping style with the below-text bit is mapped to Behind on reading and back
 * again on writing. c_HBC makes a field-by-field copy, and c_U7A adds horizontal and vertical
 * alignment on top.
 */
using System;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// https://docs.microsoft.com/zh-cn/openspecs/office_file_formats/ms-rtf/1781822f-77b2-457b-9e3c-296ce69e23f9
    /// </summary>
    [System.CLSCompliant(false)]
    internal class FileShapeAddress : BinaryRecord
    {
        /// <summary>
        /// c_Z7A passes the same 26 as the item size when it splits anchor tables into positions
        /// and records.
        /// </summary>
        internal const int RecordSize = 26;
        int shapeId;

        internal int ShapeId
        {
            get { return shapeId; }
            set { shapeId = value; }
        }
        int left;

        internal int Left
        {
            get { return left; }
            set { left = value; }
        }
        int top;

        internal int Top
        {
            get { return top; }
            set { top = value; }
        }
        int right;

        internal int Right
        {
            get { return right; }
            set { right = value; }
        }
        int bottom;

        internal int Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
        bool isHeader;

        internal bool IsHeader
        {
            get { return isHeader; }
            set { isHeader = value; }
        }
        int horizontalOrigin;

        internal ComponentPro.Word.HorizontalOrigin HorizontalOrigin
        {
            get { return (ComponentPro.Word.HorizontalOrigin)horizontalOrigin; }
            set { horizontalOrigin = (int)value; }
        }
        int verticalOrigin;

        internal ComponentPro.Word.VerticalOrigin VerticalOrigin
        {
            get { return (ComponentPro.Word.VerticalOrigin)verticalOrigin; }
            set { verticalOrigin = (int)value; }
        }
        int wrappingStyle;

        internal ComponentPro.Word.TextWrappingStyle WrappingStyle
        {
            get { return (ComponentPro.Word.TextWrappingStyle)wrappingStyle; }
            set { wrappingStyle = (int)value; }
        }
        int wrappingType;

        internal ComponentPro.Word.TextWrappingType WrappingType
        {
            get { return (ComponentPro.Word.TextWrappingType)wrappingType; }
            set { wrappingType = (int)value; }
        }
        bool isRcaSimple;

        internal bool IsRcaSimple
        {
            get { return isRcaSimple; }
            set { isRcaSimple = value; }
        }
        bool isBelowText;

        internal bool c_NZW
        {
            get { return isBelowText; }
            set { isBelowText = value; }
        }
        bool isAnchorLocked;

        internal bool IsAnchorLocked
        {
            get { return isAnchorLocked; }
            set { isAnchorLocked = value; }
        }
        int textBoxCount;

        internal int TextBoxCount
        {
            get { return textBoxCount; }
            set { textBoxCount = value; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        internal int c_PYL
        {
            // Height is derived from top and bottom. Setting it moves bottom and keeps top: top
            // 100 with a value of 50 gives bottom 150.
            get { return bottom - top; }
            set { bottom = top + value; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        internal int c_VQH
        {
            // Width is derived in the same way; setting it moves right and keeps left.
            get { return right - left; }
            set { right = left + value; }
        }

        /// <summary>
        /// Reads the whole record at once, so the stream must be positioned at its first byte.
        /// </summary>
        internal FileShapeAddress(Stream stream)
        {
            c_TYB(stream);
        }

        internal FileShapeAddress()
        {
        }

        internal void c_TYB(Stream stream)
        {
            shapeId = c_SKE(stream);
            left = c_SKE(stream);
            top = c_SKE(stream);
            right = c_SKE(stream);
            bottom = c_SKE(stream);
            int flag = c_UKE(stream);
            // Bit layout, low bit first: bit 0 is header, bits 1–2 horizontal origin, 3–4 vertical
            // origin, 5–8 wrapping style, 9–12 wrapping type, and bits 13, 14 and 15 the last
            // three booleans. Example: 0x4061 gives header true, both origins 0, wrapping style 3,
            // wrapping type 0 and isBelowText true.
            isHeader = (flag & 0x1) == 0 ? false : true;
            horizontalOrigin = (flag & 0x6) >> 1;
            verticalOrigin = (flag & 0x18) >> 3;
            wrappingStyle = (flag & 0x1e0) >> 5;
            wrappingType = (flag & 0x1e00) >> 9;
            isRcaSimple = (flag & 0x2000) == 0 ? false : true;
            isBelowText = (flag & 0x4000) == 0 ? false : true;
            isAnchorLocked = (flag & 0x8000) == 0 ? false : true;
            // A shape marked below text with the in-front style is held in memory as Behind; c_FOB
            // reverses this.
            if (isBelowText && WrappingStyle == TextWrappingStyle.InFrontOfText)
            {
                WrappingStyle = TextWrappingStyle.Behind;
            }
            textBoxCount = c_SKE(stream);
        }

        internal void c_FOB(Stream stream)
        {
            c_KRC(stream, shapeId);
            c_KRC(stream, left);
            c_KRC(stream, top);
            c_KRC(stream, right);
            c_KRC(stream, bottom);

            // Reverses the mapping made in c_TYB, so the file gets back the in-front style plus
            // the below-text bit; the new style stays on this object after writing.
            if (WrappingStyle == TextWrappingStyle.Behind && isBelowText)
            {
                WrappingStyle = TextWrappingStyle.InFrontOfText;
            }
            int flag = 0;
            // Fields are shifted in without masks, so each must fit its width (origins 0–3,
            // wrapping values 0–15) or it spills into the next field.
            flag |= isHeader ? 0x1 : 0x0;
            flag |= horizontalOrigin << 1;
            flag |= verticalOrigin << 3;
            flag |= wrappingStyle << 5;
            flag |= wrappingType << 9;
            flag |= isRcaSimple ? 0x2000 : 0x0;
            flag |= isBelowText ? 0x4000 : 0x0;
            flag |= isAnchorLocked ? 0x8000 : 0x0;
            c_TKE(stream, (short)flag);
            c_KRC(stream, textBoxCount);
        }

        internal FileShapeAddress c_HBC()
        {
            // Copies every field of this class. The result is always a plain FileShapeAddress, so
            // the alignment values of a c_U7A are not carried over.
            FileShapeAddress g = new FileShapeAddress();
            g.textBoxCount = textBoxCount;
            g.isAnchorLocked = isAnchorLocked;
            g.isBelowText = isBelowText;
            g.isHeader = isHeader;
            g.isRcaSimple = isRcaSimple;
            g.horizontalOrigin = horizontalOrigin;
            g.verticalOrigin = verticalOrigin;
            g.shapeId = shapeId;
            g.wrappingStyle = wrappingStyle;
            g.wrappingType = wrappingType;
            g.left = left;
            g.right = right;
            g.bottom = bottom;
            g.top = top;
            return g;
        }
    }

    /// <summary>
    /// 定义矩形的位置的结构。基类
    /// </summary>
    [System.CLSCompliant(false)]
    internal class c_U7A : FileShapeAddress
    {
        internal c_U7A()
        {

        }
        protected WordHorizontalAlignment c_WV3;

        internal WordHorizontalAlignment c_PZW
        {
            get { return c_WV3; }
            set { c_WV3 = value; }
        }
        protected WordVerticalAlignment c_FD2;

        internal WordVerticalAlignment c_QZW
        {
            get { return c_FD2; }
            set { c_FD2 = value; }
        }
    }
}
