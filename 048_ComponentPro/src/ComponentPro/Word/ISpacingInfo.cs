#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Exposes two Spacings values.
    /// </summary>
    internal interface ISpacingInfo
    {
        Spacings Paddings { get; }

        Spacings Margins { get; }
    }
}
