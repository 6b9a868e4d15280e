#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Exposes two c_M3A values.
    /// </summary>
    internal interface c_O2A
    {
        c_M3A c_GDY { get; }

        c_M3A c_WJ2 { get; }
    }
}
