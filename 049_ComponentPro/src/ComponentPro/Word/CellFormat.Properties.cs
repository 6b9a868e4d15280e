// Written from its callers in 048 and 049: the members of CellFormat that its readers, writers and cells use and
// CellFormat.cs does not declare, and the cell merge enum.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class CellFormat
    {
        internal const int HorizontalMergeKey = 9;
        internal const int VerticalMergeKey = 10;
        internal const int TextDirectionKey = 11;
        internal const int FitTextKey = 12;
        internal const int WidthKey = 13;
        internal const int NoWrapKey = 14;
        internal const int SamePaddingsKey = 15;

        internal CellFormat() : base()
        {
        }

        private T GetStored<T>(int key, T defaultValue)
        {
            return HasKey(key) ? (T)this[key] : defaultValue;
        }

        /// <summary>How the cell merges with the cells beside it.</summary>
        internal CellMerge HorizontalMerge
        {
            get { return GetStored(HorizontalMergeKey, CellMerge.None); }
            set { this[HorizontalMergeKey] = value; }
        }

        /// <summary>How the cell merges with the cells above and below it.</summary>
        internal CellMerge VerticalMerge
        {
            get { return GetStored(VerticalMergeKey, CellMerge.None); }
            set { this[VerticalMergeKey] = value; }
        }

        internal TextDirection TextDirection
        {
            get { return GetStored(TextDirectionKey, TextDirection.Horizontal); }
            set { this[TextDirectionKey] = value; }
        }

        /// <summary>True when the text is squeezed to fit the cell's width.</summary>
        internal bool FitText
        {
            get { return GetStored(FitTextKey, false); }
            set { this[FitTextKey] = value; }
        }

        /// <summary>The cell's width in points.</summary>
        internal float c_Q8U
        {
            get { return GetStored(WidthKey, 0f); }
            set { this[WidthKey] = value; }
        }

        internal bool c_GWX
        {
            get { return GetStored(NoWrapKey, false); }
            set { this[NoWrapKey] = value; }
        }

        /// <summary>The colour of the shading pattern.</summary>
        internal Color c_WUN
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        internal TextureStyle c_AWX
        {
            get { return TextureStyle; }
            set { TextureStyle = value; }
        }

        internal TextureStyle ShadingTexture
        {
            get { return TextureStyle; }
            set { TextureStyle = value; }
        }

        /// <summary>
        /// True when the cell takes the table's paddings: as a reader set it, else while the cell sets none of its own.
        /// </summary>
        internal bool SamePaddingsAsTable
        {
            get { return HasKey(SamePaddingsKey) ? (bool)this[SamePaddingsKey] : !HasKey(PaddingsKey) || Paddings.IsEmpty; }
            set { this[SamePaddingsKey] = value; }
        }

        /// <summary>The cell the format belongs to.</summary>
        internal OwnerHolder c_XMW
        {
            get { return c_NLW; }
        }

        internal void c_SN2(int key)
        {
            SetPropUpdateFlag(key);
        }
    }

    /// <summary>How a table cell is merged with its neighbours: not, as the first cell, or as a following one.</summary>
    public enum CellMerge
    {
        None,
        Start,
        Continue
    }
}
