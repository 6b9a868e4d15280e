// Written from its callers in 048 and 049: names the row format's readers and writers give members that
// RowFormat.Properties.cs declares under other names.
namespace ComponentPro.Word
{
    public partial class RowFormat
    {
        internal TextureStyle TextureStyle
        {
            get { return Texture; }
            set { Texture = value; }
        }

        /// <summary>The row's height in points.</summary>
        internal float c_PYL
        {
            get { return Height; }
            set { Height = value; }
        }

        /// <summary>The row's indent from the left margin in points.</summary>
        internal float TableIndent
        {
            get { return LeftIndent; }
            set { LeftIndent = value; }
        }

        internal TextureStyle c_AWX
        {
            get { return Texture; }
            set { Texture = value; }
        }

        /// <summary>The row's width in percent of the page's (the writers' names).</summary>
        internal float PreferredWidth
        {
            get { return WidthPercent; }
            set { WidthPercent = value; }
        }

        internal float c_TVX
        {
            get { return WidthPercent; }
            set { WidthPercent = value; }
        }

        internal float c_JWX
        {
            get { return WidthPercent; }
            set { WidthPercent = value; }
        }

        internal c_Q1A c_Q1A
        {
            get { return RowInfo; }
            set { RowInfo = value; }
        }

        /// <summary>The node before the row the format belongs to.</summary>
        internal INode PrevRowFormatSiblingNode
        {
            get { return Row == null ? null : Row.PreviousSibling; }
        }

    }

    public partial class TablePositioning
    {
        /// <summary>The row format the positioning belongs to.</summary>
        internal RowFormat c_RR2
        {
            get { return ownerRowFormat; }
        }
    }
}
