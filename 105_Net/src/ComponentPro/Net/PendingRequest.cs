/*
 * Pairs an SFTP request packet with the ReadOperation it serves and a Response field that starts
 * null.
 */
namespace ComponentPro.Net
{
  internal class PendingRequest
  {
    public readonly ReadOperation Operation;
    public readonly SftpPacket Request;
    public SftpPacket Response;

    public PendingRequest(SftpPacket request, ReadOperation operation)
    {
      Request = request;
      Operation = operation;
    }
  }
}
