#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Exposes two Spacings values.
    /// </summary>
    internal interface c_O2A
    {
        Spacings c_GDY { get; }

        Spacings c_WJ2 { get; }
    }
}
