/// <summary>
/// Abstract element that makes each subclass report its last paragraph.
/// </summary>
internal abstract class Bookmark : BaseElement {
    public abstract Paragraph LastParagraph();
    public Bookmark(ElementContainer parent, ConvertedContainer convertedParent) : base(parent, convertedParent) { }
}
