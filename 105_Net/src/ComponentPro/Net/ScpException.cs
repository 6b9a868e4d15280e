/*
 * Represents SCP and SFTP failures, keeping an SCP status and a transferred-byte count in the
 * exception's Data dictionary under ScpStatus and ScpTransferred. Setting Status also maps it onto
 * the base NetworkException status through UpdateNetworkStatus, so both views stay in step.
 * Constructors cover plain messages, copying another ScpException, translating a
 * SecureShellException and wrapping a SocketException.
 */
using System;
using System.Net.Sockets;


namespace ComponentPro.Net
{
  /// <summary>
  /// The exception that is thrown when an error relating to the SCP/SFTP network operation occurs.
  /// </summary>
  public class ScpException : NetworkException
  {
    /// <summary>
    /// Constructors given no status use UnknownError.
    /// </summary>
    public ScpException()
      : this("Unclassifiable SCP error.", (System.Exception) null, ScpExceptionStatus.UnknownError)
    {
    }

    public ScpException(string message)
      : this(message, (System.Exception) null, ScpExceptionStatus.UnknownError)
    {
    }

    /// <summary>
    /// Status and Transferred are copied first; setting Status has already rewritten the base
    /// status from the mapping, so the last line restores the other exception's base status
    /// unchanged.
    /// </summary>
    internal ScpException(ScpException other)
      : base(other.Message, other)
    {
      this.Status = other.Status;
      this.Transferred = other.Transferred;
      base.Status = ((NetworkException) other).Status;
    }

    internal ScpException(SecureShellException e)
      : base(e.Message, e)
    {
      // Only ConnectionFailed and Timeout keep their meaning; every other SSH status becomes
      // ConnectionClosed.
      switch (e.Status)
      {
        case SecureShellExceptionStatus.ConnectionFailed:
          Status = ScpExceptionStatus.ConnectionFailed;
          break;
        case SecureShellExceptionStatus.Timeout:
          Status = ScpExceptionStatus.Timeout;
          break;
        default:
          Status = ScpExceptionStatus.ConnectionClosed;
          break;
      }
    }

    public ScpException(string message, ScpExceptionStatus status)
      : this(message, (System.Exception) null, status)
    {
    }

    public ScpException(string message, System.Exception innerException)
      : this(message, innerException, ScpExceptionStatus.UnknownError)
    {
    }

    /// <summary>
    /// The message text comes from SocketErrors for the given socket exception, which is kept as
    /// the inner exception.
    /// </summary>
    internal ScpException(System.Net.Sockets.SocketException socketException, ScpExceptionStatus status)
      : this(SocketErrors.GetMessage(socketException), socketException, status)
    {
    }

    public ScpException(string message, System.Exception innerException, ScpExceptionStatus status)
      : base(message, innerException)
    {
      this.Status = status;
    }

    internal ScpException(string message, ScpException innerException, ScpExceptionStatus status, long transferred)
      : this(message, (System.Exception) innerException, status)
    {
      // Transferred stays 0 unless this constructor or the copying one sets it.
      this.Transferred = transferred;
    }

    /// <summary>
    /// UnknownHost and UnknownProxyHost both map to UnknownHost; any status not listed maps to
    /// UnknownError.
    /// </summary>
    private void UpdateNetworkStatus()
    {
      NetworkExceptionStatus status;
      switch (this.Status)
      {
        case ScpExceptionStatus.ConnectionFailed:
          status = NetworkExceptionStatus.ConnectionFailed;
          break;
        case ScpExceptionStatus.ConnectionClosed:
          status = NetworkExceptionStatus.ConnectionClosed;
          break;
        case ScpExceptionStatus.SocketError:
          status = NetworkExceptionStatus.SocketError;
          break;
        case ScpExceptionStatus.UnknownHost:
        case ScpExceptionStatus.UnknownProxyHost:
          status = NetworkExceptionStatus.UnknownHost;
          break;
        case ScpExceptionStatus.ProtocolError:
          status = NetworkExceptionStatus.ProtocolError;
          break;
        case ScpExceptionStatus.UnknownError:
          status = NetworkExceptionStatus.UnknownError;
          break;
        case ScpExceptionStatus.InvalidResponse:
          status = NetworkExceptionStatus.InvalidResponse;
          break;
        case ScpExceptionStatus.Timeout:
          status = NetworkExceptionStatus.Timeout;
          break;
        case ScpExceptionStatus.AsyncError:
          status = NetworkExceptionStatus.AsyncError;
          break;
        case ScpExceptionStatus.OperationFailed:
          status = NetworkExceptionStatus.OperationFailed;
          break;
        default:
          status = NetworkExceptionStatus.UnknownError;
          break;
      }
      base.Status = status;
    }

    public ScpExceptionStatus Status
    {
      get
      {
        // A missing entry, or one of another type, reads as UnknownError.
        object x = this.Data["ScpStatus"];
        return x is ScpExceptionStatus ? (ScpExceptionStatus) x : ScpExceptionStatus.UnknownError;
      }
      private set
      {
        this.Data["ScpStatus"] = value;
        this.UpdateNetworkStatus();
      }
    }

    public long Transferred
    {
      get
      {
        object x = this.Data["ScpTransferred"];
        // A missing entry reads as 0.
        return x is long ? (long) x : 0L;
      }
      private set
      {
        this.Data["ScpTransferred"] = value;
      }
    }
  }
}
