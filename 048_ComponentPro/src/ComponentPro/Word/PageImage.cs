/*
 * Pairs a page picture with two lists of per-key lookups, one of rectangles and one of
 * HyperlinkArea values, stored and returned as given.
 */
using System.Collections.Generic;

namespace ComponentPro.Word
{
    class PageImage
    {
        /// <summary>
        /// Leaves Picture, Areas and Links null until the setters assign them.
        /// </summary>
        public PageImage()
        {

        }

        /// <summary>
        /// Keeps references to the lists passed in, so later changes the caller makes to them show
        /// through Areas and Links.
        /// </summary>
        public PageImage(System.Drawing.Image picture,
            List<Dictionary<string,
            System.Drawing.RectangleF>>
            pageFontScale, List<Dictionary<string,
            HyperlinkArea>> linkSettings)
        {
            this.picture = picture;
            areas = pageFontScale;
            links = linkSettings;
        }

        private System.Drawing.Image picture;
        public System.Drawing.Image Picture
        {
            get { return picture; }
            set { picture = value; }
        }

        private List<Dictionary<string,
            System.Drawing.RectangleF>> areas;
        public List<Dictionary<string,
            System.Drawing.RectangleF>> Areas
        {
            get { return areas; }
            set { areas = value; }
        }

        private List<Dictionary<string,
            HyperlinkArea>> links;
        public List<Dictionary<string, HyperlinkArea>> Links
        {
            get { return links; }
            set { links = value; }
        }
    }
}
