/*
 * Two codes, 0 and 1; IWidgetLayoutInfo exposes one of them.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_Q3A
    {
        A = 0,
        B = 1,
    }
}
