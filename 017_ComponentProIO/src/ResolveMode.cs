using ComponentPro.IO.LongPath;

namespace ComponentPro.IO
{
    internal enum ResolveMode
    {
        First,
        Second,
        Third
    }
}
