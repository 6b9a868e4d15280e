/*
 * A transfer is Idle, Transferring or Finished, numbered zero to two.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum TransferState
    {
        Idle = 0,
        Transferring = 1,
        Finished = 2,
    }
}
