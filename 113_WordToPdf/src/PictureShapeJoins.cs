// Written from 113's renderer: what it reads of a picture's shape (its inline shape object: the .doc picture
// descriptor PICF and the Escher shape container): the descriptor's four borders (BRC, 4 bytes each at offsets
// 46, 50, 54, 58: width in eighths of a point, type, colour index), the container's border colours in its
// placement record (0x039B-0x039E), the picture's crop (Escher properties 256-259, 16.16 fractions of the image)
// and rotation (property 4, 16.16 degrees), and a border style as the dash pattern and compound line of an outline.
using System.Drawing;
using ComponentPro.Word;

internal partial class PictureDescriptor
{
    internal BorderFormat BorderTop { get { return GetBorder(46); } }
    internal BorderFormat BorderLeft { get { return GetBorder(50); } }
    internal BorderFormat BorderBottom { get { return GetBorder(54); } }
    internal BorderFormat BorderRight { get { return GetBorder(58); } }

    /// <summary>The border (a Word 97 BRC) at an offset of the descriptor.</summary>
    private BorderFormat GetBorder(int offset)
    {
        BorderFormat border = new BorderFormat();
        border.LineWidth = data[offset];
        border.BorderLineStyle = (BorderStyle)data[offset + 1];
        border.LineColorExt = DocColors.GetIndexedColor(data[offset + 2]);
        return border;
    }
}

internal partial class TertiaryOptionsRecord
{
    /// <summary>Whether the record holds a value for the property.</summary>
    internal bool Contains(int propertyId)
    {
        return values.ContainsKey((ushort)propertyId);
    }

    /// <summary>The property's value (0 when absent).</summary>
    internal uint GetValue(int propertyId)
    {
        return Get((ushort)propertyId);
    }
}

namespace ComponentPro.Word
{
    /// <summary>A picture's crop: the part cut off each side, in percent of the image (negative: space added).</summary>
    internal class FillOffsets
    {
        internal float LeftOffset;
        internal float TopOffset;
        internal float RightOffset;
        internal float BottomOffset;
    }

    public partial class Picture
    {
        /// <summary>An inline picture: drawn with its descriptor's borders (a floating one with its shape's line).</summary>
        internal bool IsShape
        {
            get { return TextWrappingStyle == TextWrappingStyle.Inline && ShapeFormat != null && ShapeFormat.c_R0W != null; }
        }

        /// <summary>The picture's crop, from its shape's options.</summary>
        internal FillOffsets FillRectangle
        {
            get
            {
                FillOffsets offsets = new FillOffsets();
                offsets.TopOffset = GetShapeFraction(256) * 100f;
                offsets.BottomOffset = GetShapeFraction(257) * 100f;
                offsets.LeftOffset = GetShapeFraction(258) * 100f;
                offsets.RightOffset = GetShapeFraction(259) * 100f;
                return offsets;
            }
        }

        /// <summary>The picture's rotation in whole degrees, from its shape's options.</summary>
        internal int Rotation
        {
            get { return (int)GetShapeFraction(4); }
        }

        /// <summary>A 16.16 fixed-point property of the picture's shape; 0 when it has none.</summary>
        private float GetShapeFraction(int propertyId)
        {
            if (ShapeFormat == null || ShapeFormat.c_J0W == null || ShapeFormat.c_J0W.Options == null)
                return 0f;
            uint value = ShapeFormat.c_J0W.GetPropertyValue(propertyId);
            return value == uint.MaxValue ? 0f : (int)value / 65536f;
        }
    }

    public partial class InlineShapeObject
    {
        /// <summary>Whether the shape's outline is drawn (the fLine bit of its line properties, 511); a picture
        /// without the property has none.</summary>
        internal bool HasLine
        {
            get
            {
                if (c_J0W == null || c_J0W.Options == null)
                    return false;
                uint value = c_J0W.GetPropertyValue(511);
                return value != uint.MaxValue && (value & 0x8) != 0;
            }
        }

        /// <summary>The dash pattern of a border style; a compound style sets the outline's compound line.</summary>
        internal LineDashing GetLineDashing(BorderStyle style, ref TextBoxLineStyle lineStyle)
        {
            switch (style)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThinSmallGap:
                    lineStyle = TextBoxLineStyle.Double;
                    break;
                case BorderStyle.ThickThinSmallGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThickThinLargeGap:
                    lineStyle = TextBoxLineStyle.ThickThin;
                    break;
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThinThickLargeGap:
                    lineStyle = TextBoxLineStyle.ThinThick;
                    break;
                case BorderStyle.Triple:
                case BorderStyle.ThinThickThinSmallGap:
                case BorderStyle.ThinThickThinMediumGap:
                case BorderStyle.ThinThickThinLargeGap:
                    lineStyle = TextBoxLineStyle.Triple;
                    break;
            }
            switch (style)
            {
                case BorderStyle.Dot:
                    return LineDashing.Dot;
                case BorderStyle.DashSmallGap:
                    return LineDashing.Dash;
                case BorderStyle.DashLargeGap:
                    return LineDashing.LongDashGEL;
                case BorderStyle.DotDash:
                    return LineDashing.DashDotGEL;
                case BorderStyle.DotDotDash:
                    return LineDashing.LongDashDotDotGEL;
                default:
                    return LineDashing.Solid;
            }
        }
    }
}
