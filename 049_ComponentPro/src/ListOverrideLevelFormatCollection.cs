using ComponentPro.Word;
using ComponentPro.Word.XML;

internal partial class ListOverrideLevelFormatCollection : ComponentPro.Word.XML.SerializableNodeCollection
{
    /// <summary>
    /// Returns current override level as specified index.
    /// </summary>
    /// <param name="index">the specified index.</param>
    /// <returns>override level.</returns>
    public ComponentPro.Word.OverrideLevelFormat this[int index]
    {
        get
        {
            return (ComponentPro.Word.OverrideLevelFormat)this.InnerList[index];
        }
    }

    #region Properties

    /// <summary>
    /// Gets the owner of this collection.
    /// </summary>
    private ListOverrideStyle OwnerStyle
    {
        get
        {
            // The constructor sets the document as owner, so with that owner this cast yields
            // null.
            return OwnerObject as ListOverrideStyle;
        }
    }
    #endregion

    /// <summary>
    /// Construcs the node collection.
    /// </summary>
    /// <param name="doc">document object.</param>
    internal ListOverrideLevelFormatCollection(ComponentPro.Word.WordDocument doc) : base(doc, doc) {  }

    /// <summary>
    /// Add list override level to current collection.
    /// </summary>
    /// <param name="overrideLevelFormat">list override level.</param>
    /// <returns>returns position of override level.</returns>
    internal int Add(ComponentPro.Word.OverrideLevelFormat overrideLevelFormat)
    {
        // Levels are given OwnerStyle, which may be null, rather than the owner that LoadItem
        // uses.
        overrideLevelFormat.SetOwner(this.OwnerStyle);
        return this.InnerList.Add(overrideLevelFormat);
    }

    internal override ComponentPro.Word.OwnerHolder CreateSerializingElement(ComponentPro.Word.ReadingContext context)
    {
        // The reader is not used. Each new item is tied only to the document.
        return new OverrideLevelFormat(Document);
    }

    internal override string GetElementName()
    {
        // Element name used for each override level when stored.
        return "override-level";  
    }
}
