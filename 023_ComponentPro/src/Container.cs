/// <summary>
/// Abstract bookmark that answers its last paragraph from its inner text paragraph.
/// </summary>
internal abstract class Container : Bookmark {
    public abstract Paragraph InnerTextParagraph { get; }

    public Container(ElementContainer parent, ConvertedContainer convertedParent) : base(parent, convertedParent) { }
    /// <summary>
    /// Subclasses need only supply InnerTextParagraph to satisfy this.
    /// </summary>
    public override Paragraph LastParagraph() {
        return InnerTextParagraph;
    }
}
