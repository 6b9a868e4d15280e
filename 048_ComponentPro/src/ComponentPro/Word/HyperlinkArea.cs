/*
 * Holds two rectangles, each with a page index, and a target string as plain settable properties,
 * with no behaviour of its own.
 */
using System.Drawing;

namespace ComponentPro.Word
{
    class HyperlinkArea
    {
        /// <summary>
        /// Starts with empty rectangles, both page indexes at 0 and Target as an empty string
        /// rather than null, so reading Target before it is set needs no null check.
        /// </summary>
        public HyperlinkArea()
        {
            Bounds = new RectangleF();
            TargetBounds = new RectangleF();
            PageIndex = 0;
            TargetPageIndex = 0;
            Target = string.Empty;
        }

        private RectangleF bounds;
        public RectangleF Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        private RectangleF targetBounds;
        public RectangleF TargetBounds
        {
            get { return targetBounds; }
            set { targetBounds = value; }
        }

        private int pageIndex;
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        private int targetPageIndex;
        public int TargetPageIndex
        {
            get { return targetPageIndex; }
            set { targetPageIndex = value; }
        }

        private string target;
        public string Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
