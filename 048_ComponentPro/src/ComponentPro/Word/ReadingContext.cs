// Written from its callers (the collections' CreateSerializingElement and the node XML reader that hands itself to
// them): the reader positioned on a collection item's element, before the item is created.
namespace ComponentPro.Word
{
    /// <summary>
    /// What a collection sees of the reader when it creates the item for the element the reader stands on.
    /// </summary>
    internal interface ReadingContext
    {
        string GetAttribute(string name);
    }
}
