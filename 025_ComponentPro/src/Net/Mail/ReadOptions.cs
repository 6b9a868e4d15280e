/*
 * Combinable read flags; Peek|Uid gives 3, and None gives 0.
 */
namespace ComponentPro.Net.Mail
{
[System.Flags]
internal enum ReadOptions : int
{
None = 0,
Peek = 1,
Uid = 2,
}
}
