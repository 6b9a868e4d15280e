#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Exposes two Spacings values.
    /// </summary>
    internal interface c_O2A
    {
        Spacings Paddings { get; }

        Spacings Margins { get; }
    }
}
