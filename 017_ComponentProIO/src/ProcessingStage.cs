using ComponentPro.IO.LongPath;

namespace ComponentPro.IO
{
    internal enum ProcessingStage
    {
        First,
        Second,
        Third
    }
}
