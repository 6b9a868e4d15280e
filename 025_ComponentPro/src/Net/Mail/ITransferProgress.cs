/*
 * Contract exposing a read-only transferred byte count and a settable cancel flag.
 */
namespace ComponentPro.Net.Mail
{
internal interface ITransferProgress
{
long BytesTransferred
{
get;
}
bool Cancel
{
get;
set;
}
}
}
