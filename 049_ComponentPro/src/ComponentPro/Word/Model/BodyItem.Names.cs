// Written from its callers (048/049's readers and finders): BodyItem's members under the names they call.
namespace ComponentPro.Word
{
    public abstract partial class BodyItem
    {
        /// <summary>
        /// The next body item (in the next section where this is the last).
        /// </summary>
        internal BodyItem c_N21
        {
            get { return NextItem; }
        }

        /// <summary>
        /// Marks the item a deleted revision.
        /// </summary>
        internal void c_HXX(bool value)
        {
            SetDeleteRevision(value);
        }

        /// <summary>
        /// Marks the item an inserted revision.
        /// </summary>
        internal void c_JXX(bool value)
        {
            SetInsertRevision(value);
        }
    }
}
