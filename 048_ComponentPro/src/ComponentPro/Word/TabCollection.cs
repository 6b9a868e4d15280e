using ComponentPro.Word.XML;




namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of single-line tabs for a paragraph.
    /// </summary>
    public partial class TabCollection : SerializableNodeCollection
    {
        /// <summary>
        /// While true, UpdateContext does nothing. Changes reach the owner only through a later
        /// UpdateContext call made while unlocked.
        /// </summary>
        private bool locked = false;

        /// <summary>
        /// Gets the Tab item at the specified index.
        /// </summary>
        public Tab this[int index]
        {
            get { return (Tab)InnerList[index]; }
        }

        internal bool Locked
        {
            set { locked = value; }
            get { return locked; }
        }

        internal TabCollection(WordDocument doc)
            : base(doc, null)
        {
        }

        internal TabCollection(WordDocument doc, FormatBase formatBase)
            : this(doc)
        {
            // Only a ParagraphFormat owner receives tab updates; any other owner is stored but
            // never updated.
            SetOwner(formatBase);
        }

        /// <summary>
        /// Adds a Tab item at the end of the collection while the settings are the same with an unsigned without tab.
        /// </summary>
        /// <returns>The added Tab.</returns>
        public Tab AddTab()
        {
            // Tab at position 0 with left justification and no leader.
            return AddTab(0, TabJustification.Left, TabLeader.NoLeader);
        }

        /// <summary>
        /// Adds a Tab item to the end of the collection.
        /// </summary>
        /// <param name="position">The measurement in points from the Document Origin
        /// "start margin" at which this tab stop is defined.</param>
        /// <param name="justification">Specifies the alignment for any text that is anchored at this tab.</param>
        /// <param name="leader">Specifies the character filling any space which has been added via a positioning tab.</param>
        /// <returns>The added Tab.</returns>
        public Tab AddTab(float position, TabJustification justification, TabLeader leader)
        {
            // The position is not checked, and repeated positions are kept as separate tabs. The
            // tab is appended and owned by this collection, and then the whole collection is
            // pushed to the owner.
            Tab tab = new Tab(Document, position, justification, leader);
            InnerList.Add(tab);
            tab.SetOwner(this);
            UpdateContext();
            return tab;
        }

        /// <summary>
        /// Adds a Tab item at the end of the collection while the other settings are the same.
        /// </summary>
        /// <param name="position">The measurement in points from the Document Origin
        /// "start margin" at which this tab stop is defined.</param>
        /// <returns>The added Tab.</returns>
        public Tab AddTab(float position)
        {
            return AddTab(position, TabJustification.Left, TabLeader.NoLeader);
        }

        internal void ClearItems()
        {
            InnerList.Clear();

            // Clearing is pushed to the owner as well, so the paragraph format sees an empty tab
            // set unless locked.
            UpdateContext();
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new Tab(Document);
        }

        internal override string GetElementName()
        {
            return "Tab";
        }

        /// <summary>
        /// Pushes this collection to the owning ParagraphFormat. Does nothing when locked or when
        /// the owner is anything else.
        /// </summary>
        internal void UpdateContext()
        {
            if (Locked == true)
                return;

            if (OwnerNode != null && OwnerNode is ParagraphFormat)
                ((ParagraphFormat)OwnerNode).SetTabs(this);
        }
    }
}
