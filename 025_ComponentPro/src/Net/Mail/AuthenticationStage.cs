/*
 * Authentication stages as integers, ordered from None at zero to Completed at three.
 */
namespace ComponentPro.Net.Mail
{
internal enum AuthenticationStage : int
{
None = 0,
Started = 1,
Challenge = 2,
Completed = 3,
}
}
