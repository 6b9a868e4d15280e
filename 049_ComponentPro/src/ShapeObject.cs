/// <summary>
/// Base for shape objects. Its constructor calls the abstract CreateFormat, so each subclass
/// supplies its Format during construction.
/// </summary>
[System.CLSCompliant(false)]
internal abstract class ShapeObject
{
    protected ShapeFormat _format;
    internal ShapeFormat Format
    {
        get
        {
            return _format;
        }
    }
    
    internal ShapeObject()
    {
        CreateFormat();
    }
    
    protected internal abstract void CreateFormat();
}
