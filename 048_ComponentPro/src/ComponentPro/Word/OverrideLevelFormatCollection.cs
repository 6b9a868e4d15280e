/*
 * Holds the level overrides of an override list style: items are appended through
 * AddLevelOverride, and when the collection is read back each "override-level" element becomes a
 * new OverrideLevelFormat for the document.
 */
using ComponentPro.Word.XML;



namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the collection of level overrides of an override list style.
    /// </summary>
    internal class OverrideLevelFormatCollection : SerializableNodeCollection
    {
        public OverrideLevelFormat this[int index]
        {
            get { return (OverrideLevelFormat)InnerList[index]; }
        }
        
        private OverrideListStyle ParentListStyle
        {
            get { return OwnerNode as OverrideListStyle; }
        }

        internal OverrideLevelFormatCollection(WordDocument parent)
            : base(parent, parent)
        {
        }
         
        internal int AddLevelOverride(OverrideLevelFormat item)
        {
            // The level is tied to ParentListStyle before it is appended, and null is passed when
            // the owner node is not an OverrideListStyle.
            item.SetLevelOwner(ParentListStyle);
            return InnerList.Add(item);
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new OverrideLevelFormat(Document);
        }

        internal override string GetElementName()
        {
            return "override-level";
        }
    }
}
