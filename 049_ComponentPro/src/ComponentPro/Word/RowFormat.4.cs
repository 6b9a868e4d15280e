// Written from its callers in 048 and 049: names the row format's readers and writers give members that
// RowFormat.3.cs declares under other names.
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
    }
}
