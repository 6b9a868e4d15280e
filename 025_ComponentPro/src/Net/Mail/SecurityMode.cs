/*
 * Security modes as integers, with None at zero as the default.
 */
namespace ComponentPro.Net.Mail
{
internal enum SecurityMode : int
{
None = 0,
Implicit = 1,
Explicit = 2,
}
}
