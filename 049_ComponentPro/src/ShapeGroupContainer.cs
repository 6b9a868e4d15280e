/// <summary>
/// A group container whose Options come from its first child when that child is a ShapeContainer,
/// and are null otherwise.
/// </summary>
internal class ShapeGroupContainer : ContainerRecord
{
    internal ShapeOptionsRecord Options
    {
        get
        {
            ShapeContainer shape = base.Children[0] as ShapeContainer;
            if (shape != null)
            {
                return shape.Options;
            }
            return null;
        }
    }
    
    internal ShapeGroupContainer()
        : base(RecordType.D)
    {
    }
}
