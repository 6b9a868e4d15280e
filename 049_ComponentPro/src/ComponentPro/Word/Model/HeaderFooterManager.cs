// Written from its callers (048/049's readers, writers and layout): no part holds it.
using System;
using System.Collections;

namespace ComponentPro.Word
{
    /// <summary>
    /// A section's six headers and footers (HeaderFooterType's order), made when first asked for.
    /// </summary>
    public class HeaderFooterManager : IEnumerable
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

        public HeaderFooter EvenHeader
        {
            get { return this[HeaderFooterType.EvenHeader]; }
        }

        public HeaderFooter OddHeader
        {
            get { return this[HeaderFooterType.OddHeader]; }
        }

        public HeaderFooter EvenFooter
        {
            get { return this[HeaderFooterType.EvenFooter]; }
        }

        public HeaderFooter OddFooter
        {
            get { return this[HeaderFooterType.OddFooter]; }
        }

        public HeaderFooter FirstPageHeader
        {
            get { return this[HeaderFooterType.FirstPageHeader]; }
        }

        public HeaderFooter FirstPageFooter
        {
            get { return this[HeaderFooterType.FirstPageFooter]; }
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        public WordDocument Document
        {
            get { return section.Document; }
        }

        /// <summary>
        /// Gets whether no header or footer holds anything.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (HeaderFooter item in items)
                {
                    if (item != null && item.ChildNodes.Count > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal void c_H41(bool value)
        {
            linkToPrevious = value;
        }

        /// <summary>
        /// A manager of copies of the headers and footers made so far, for a copy of the section.
        /// </summary>
        internal HeaderFooterManager CloneFor(Section owner)
        {
            HeaderFooterManager copy = new HeaderFooterManager(owner);
            copy.linkToPrevious = linkToPrevious;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    copy.items[i] = (HeaderFooter)items[i].c_NV1();
                    copy.items[i].c_DNW(owner);
                }
            }
            return copy;
        }

        /// <summary>
        /// The headers and footers made so far.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<HeaderFooter> Existing()
        {
            foreach (HeaderFooter item in items)
            {
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Enumerates the headers and footers made so far, in HeaderFooterType's order (enumerating makes none).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Existing().GetEnumerator();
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
