/*
 * Holds a list of PageImage objects, created empty at construction and exposed through Pages for
 * callers to fill.
 */
using System.Collections.Generic;

namespace ComponentPro.Word
{
    class PageImageCollection
    {
        public PageImageCollection()
        {
            pages = new List<PageImage>();
        }

        private List<PageImage> pages;
        public List<PageImage> Pages
        {
            get { return pages; }
        }
    }
}
