/// <summary>
/// Shape object whose format is a TextBoxData; the TextBoxData property returns that format cast,
/// or null.
/// </summary>
[System.CLSCompliant(false)]
internal class TextBoxObject : ShapeObject
{
    internal TextBoxObject()
    {
    }

    internal TextBoxData TextBoxData
    {
        get
        {
            return Format as TextBoxData;
        }
    }

    protected internal override void CreateFormat()
    {
        _format = new TextBoxData();
    }
}
