/*
 * Each font style value has its own bit: 1, 2, 4 and 8.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum FontStyleKind
    {
        Normal = 1,
        Bold = 2,
        Italic = 4,
        Underline = 8,
    }
}
