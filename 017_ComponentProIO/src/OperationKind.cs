using ComponentPro.IO.LongPath;

namespace ComponentPro.IO
{
    internal enum OperationKind
    {
        First,
        Second,
        Third
    }
}
