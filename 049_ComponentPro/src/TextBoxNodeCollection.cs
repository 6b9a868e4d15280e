using System;

using ComponentPro.Word;


/// <summary>
/// Represent the node collection that contains text boxes of a document.
/// </summary>
internal class TextBoxNodeCollection : NodeCollection
{
    /// <summary>
    /// Constructs TextBox collection.
    /// </summary>
    /// <param name="doc">document object.</param>
    public TextBoxNodeCollection(WordDocument doc) : base(doc, doc) { }

    /// <summary>
    /// Gets the text box at specified index.
    /// </summary>
    /// <param name="index">specified index.</param>
    /// <returns>the text box at specified index.</returns>
    public TextBox this[int index]
    {
        // Throws InvalidCastException for an item that is not a TextBox.
        get { return (TextBox)this.InnerList[index]; }
    }

    /// <summary>
    /// Return the TextBox type
    /// </summary>
    protected override Type[] TypesOfElement
    {
        get { return elementTypes; }
    }

    public int Add(TextBox textBox)
    {
        // Appends directly to InnerList instead of going through the base Add.
        return this.InnerList.Add(textBox);
    }

    private static readonly Type[] elementTypes = new Type[] { typeof(TextBox) };
}
