#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values are implicit, 0 to 3, so inserting a member renumbers those after it.
    /// </summary>
    internal enum c_Q7A
    {
        A,
        B,
        C,
        D,
    }
}
