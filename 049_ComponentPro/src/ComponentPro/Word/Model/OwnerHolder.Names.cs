// Written from its callers (048/049's text boxes, styles and collections): the owner under the names they call.
namespace ComponentPro.Word
{
    public abstract partial class OwnerHolder
    {
        /// <summary>
        /// The object that holds this one.
        /// </summary>
        internal OwnerHolder ParentHolder
        {
            get { return c_NLW; }
        }

        /// <summary>
        /// Makes the object this one's owner.
        /// </summary>
        internal void SetOwner(OwnerHolder owner)
        {
            c_DNW(owner);
        }
    }

    public partial class SerializableNode
    {
        /// <summary>
        /// The node joins a document under an owner.
        /// </summary>
        internal void InitDocument(WordDocument document, OwnerHolder owner)
        {
            c_WNW(document, owner);
        }
    }
}
