/// <summary>
/// Abstract c_OEJ subclass whose concrete subclasses must implement Build, returning a c_ADJ.
/// </summary>
abstract internal class ChildComponent : c_OEJ
{
    public abstract c_ADJ Build();

    public ChildComponent(c_H7H owner, c_HBJ context)
        : base(owner, context)
    {
    }
}
