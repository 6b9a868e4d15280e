// Written from its callers (TextRange, Break, bookmarks, the finders): where an item stands in its paragraph's text.
namespace ComponentPro.Word
{
    public abstract partial class ParagraphItem
    {
        /// <summary>
        /// The item's start position in its paragraph's text.
        /// </summary>
        internal int c_DCX
        {
            get { return StartPosition; }
            set { StartPosition = value; }
        }

        /// <summary>
        /// True while the item is in no paragraph.
        /// </summary>
        internal bool c_FJ3
        {
            get { return OwnerParagraph == null; }
        }

        /// <summary>
        /// Marks the item a deleted revision.
        /// </summary>
        internal void SetDeleted(bool value)
        {
            SetDeleteRevision(value);
        }

        /// <summary>
        /// Marks the item an inserted revision.
        /// </summary>
        internal void SetInserted(bool value)
        {
            SetInsertRevision(value);
        }

        /// <summary>
        /// The item's character format, made when first asked for.
        /// </summary>
        internal CharacterFormat c_FLW
        {
            get
            {
                if (CharFormat == null)
                {
                    CharFormat = new CharacterFormat(Document);
                    CharFormat.c_DNW(this);
                }
                return CharFormat;
            }
        }

        /// <summary>
        /// Set on a copy of a shape until it is placed in a document, which then takes the shape's data along.
        /// </summary>
        internal bool c_P1W { get; set; }

        /// <summary>
        /// The node after the item.
        /// </summary>
        internal Node NextNode
        {
            get { return NextSibling as Node; }
        }
    }
}
