// Written from its callers in 048 and 049: a page's gutter, under the names its readers and writers use, which
// MarginsF.cs does not declare.
namespace ComponentPro.Word
{
    public sealed partial class MarginsF
    {
        private float gutter;

        /// <summary>The extra margin kept for binding, in points.</summary>
        public float Gutter
        {
            get { return gutter; }
            set { gutter = value; }
        }

        internal float c_RJY
        {
            get { return gutter; }
            set { gutter = value; }
        }

        internal float m_Gutter
        {
            get { return gutter; }
        }
    }
}
