// Written from its callers (048/049's readers, writers and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A section's six headers and footers (HeaderFooterType's order), made when first asked for.
    /// </summary>
    public class HeaderFooterManager
    {
        private readonly Section section;
        private readonly HeaderFooter[] items = new HeaderFooter[6];
        private bool linkToPrevious;

        internal HeaderFooterManager(Section section)
        {
            this.section = section;
        }

        /// <summary>
        /// Gets or sets the header or footer of the type.
        /// </summary>
        public HeaderFooter this[HeaderFooterType type]
        {
            get
            {
                int index = (int)type;
                if (items[index] == null)
                {
                    items[index] = new HeaderFooter(section, type);
                }
                return items[index];
            }
            set { items[(int)type] = value; }
        }

        /// <summary>
        /// Gets the header or footer at the index (HeaderFooterType's order).
        /// </summary>
        public HeaderFooter this[int index]
        {
            get { return this[(HeaderFooterType)index]; }
        }

        /// <summary>
        /// Gets the number of headers and footers.
        /// </summary>
        public int Count
        {
            get { return items.Length; }
        }

        /// <summary>
        /// Gets or sets whether the section takes the previous section's headers and footers.
        /// </summary>
        public bool LinkToPrevious
        {
            get { return linkToPrevious; }
            set { linkToPrevious = value; }
        }
    }
}
