/*
 * Keeps the byte-level connection for a POP3 client. Pop3Control opens a socket from a cloned
 * factory and can wrap it in TLS, and every later read and write goes through whichever of the two
 * is active. Replies land in a shared 4096-byte buffer: ReceiveLine cuts one CRLF-terminated line
 * from it and keeps any extra bytes, and ReceiveData passes those bytes to a destuffing stream
 * before it reads from the network again. Connect must run first, because the reading, sending and
 * upgrade methods use the Pop3 and socket it stores. MXRecord orders mail-exchanger entries by
 * preference.
 */
#region Using directives

using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

#endregion

namespace ComponentPro.Net.Mail
{
  internal class MXRecord : IComparable
  {
    #region Private Fields

    private string exchange;
    private int preference;

    #endregion

    #region Construction

    public MXRecord(int preference, string exchange)
    {
      if (exchange == null)
      {
        throw new ArgumentNullException("exchange");
      }

      this.preference = preference;
      this.exchange = exchange;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Compares by preference alone, so an ascending sort puts preference 10 before 20. A null or
    /// non-MXRecord argument returns -1, which ranks this record first.
    /// </summary>
    public int CompareTo(object obj)
    {
      MXRecord mx = obj as MXRecord;
      if (mx == null)
      {
        return -1;
      }

      return preference.CompareTo(mx.Preference);
    }

    public override string ToString()
    {
      return string.Format("{0} ({1})", exchange, preference);
    }

    #endregion

    #region Public Properties

    public string Exchange
    {
      get { return exchange; }
    }

    public int Preference
    {
      get { return preference; }
    }

    #endregion
  }

  internal sealed class Pop3Strings
  {
    #region Construction

    private Pop3Strings()
    {
    }

    #endregion
  }

  internal class Pop3Control
  {
    #region Private Fields

    private int _bufferLength;
    private bool _disposed;
    /// <summary>
    /// Holds received bytes that ReceiveLine has not yet consumed, counted from index 0 by
    /// _bufferLength. Its size also caps a reply line: a line that fills the whole buffer without a
    /// CRLF throws.
    /// </summary>
    private byte[] _buffer = new byte[4096];
    private Pop3 _pop3;
    private ISocket _socket;
    private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Debug;
    private TlsSocket _tls;

    #endregion

    #region Construction

    public Pop3Control()
    {
    }

    #endregion
    #region Public Methods

    public void Connect(Pop3 pop3, ISocketFactory factory, string serverName, int serverPort)
    {
      factory = SocketUtil.Clone(factory);
      _pop3 = pop3;
      ISocket socket = factory.CreateSocket();
      socket.Timeout = _pop3.Timeout;

      _socket = socket;
      socket.Connect(serverName, serverPort);
      _pop3.Log(TraceEventType.Stream, LogCategory.Send, "Connection established.");
    }

    /// <summary>
    /// Closes the TLS wrapper when one exists and otherwise the raw socket. The flag makes any
    /// repeat call do nothing.
    /// </summary>
    public void Dispose()
    {
      if (_disposed == true)
      {
        return;
      }

      if (_tls != null)
      {
        _tls.Close();
      }
      else
      {
        _socket.Close();
      }

      _disposed = true;
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the index just past the first CRLF in the range, or -1 if there is none. Scanning
    /// starts at offset+1 so that buffer[index-1] stays inside the range. For example, "+OK\r\n" at
    /// offset 0 with count 5 returns 5.
    /// </summary>
    private static int FindEnd(byte[] buffer, int offset, int count)
    {
      int iEnd = offset + count;
      for (int index = offset + 1; index < iEnd; ++index)
      {
        if (buffer[index] == 10)
        {
          if (buffer[index - 1] == 13)
          {
            return index + 1;
          }
        }
      }

      return -1;
    }

    internal bool Poll(int microSeconds)
    {
      ISocket socket = _socket;
      if (_tls != null)
      {
        socket = _tls;
      }

      return socket.Poll(microSeconds, SocketSelectMode.SelectRead);
    }

    /// <summary>
    /// Polls in one-second steps and calls CheckTimeout after each empty poll, or before each poll
    /// while aborting. It then reads once. A read of zero bytes means the server closed, and it is
    /// raised as a Pop3Exception.
    /// </summary>
    private int Receive(byte[] buffer, int offset, int count)
    {
      while (true)
      {
        if (_pop3.IsAborting)
        {
          _pop3.CheckTimeout();
        }
        if (Poll(1000000))
        {
          break;
        }
        _pop3.CheckTimeout();
      }

      int nbytes;
      if (_tls != null)
      {
        nbytes = _tls.Receive(buffer, offset, count, SocketFlags.None);
      }
      else
      {
        nbytes = _socket.Receive(buffer, offset, count, SocketFlags.None);
      }

      if (nbytes == 0)
      {
        _pop3.Log(TraceEventType.Stream, LogCategory.Send, "Connection closed.");
        throw new Pop3Exception("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
      }

      _pop3.Log(TraceEventType.Dump, LogCategory.Send, "<= data: ", buffer, offset, nbytes);
      return nbytes;
    }

    /// <summary>
    /// Writes bytes left over from ReceiveLine first, or else one fresh read, into the stream. It
    /// returns how far the stream's Written count grew, not how many bytes were read.
    /// </summary>
    public int ReceiveData(DestuffingStream stream, bool ignoreInvalidEndings)
    {
      int total;
      if (_bufferLength > 0)
      {
        total = _bufferLength;
        _bufferLength = 0;
      }
      else
      {
        total = Receive(_buffer, 0, _buffer.Length);
      }

      long written = stream.Written;
      stream.Write(_buffer, 0, total);
      total = (int)(stream.Written - written);

      // If more data arrives within 10 ms after the end marker, it throws, unless
      // ignoreInvalidEndings is set, in which case the end flag is cleared so reading goes on.
      if (stream.EndSeen)
      {
        if (Poll(10000))
        {
          if (ignoreInvalidEndings == false)
          {
            throw new Pop3Exception("Unexpected data following end of data.", MailClientExceptionStatus.InvalidResponse);
          }

          stream.ResetEndSeen();
        }
      }
      else
      {
        // When endings are ignored, a broken stream with nothing pending within 10 ms is treated
        // as finished.
        if (ignoreInvalidEndings)
        {
          bool poll = Poll(10000);
          if (stream.IsBroken && !poll)
          {
            stream.SetEndSeen();
          }
        }
      }

      return total;
    }

    public string ReceiveLine(out int total)
    {
      // total counts only bytes newly read from the socket, not bytes already in the buffer.
      total = 0;

      int offset = FindEnd(_buffer, 0, _bufferLength);

      while (offset < 0)
      {
        int read = Receive(_buffer, _bufferLength, _buffer.Length - _bufferLength);

        _bufferLength += read;
        total += read;
        offset = FindEnd(_buffer, 0, _bufferLength);

        if (offset >= 0)
        {
          break;
        }

        if (_bufferLength >= _buffer.Length)
        {
          throw new Pop3Exception("POP3 response is too long.", MailClientExceptionStatus.InvalidResponse);
        }
      }

      // offset - 2 drops the CRLF: with offset 5 for "+OK\r\n", three bytes are decoded.
      string line = _pop3.Encoding.GetString(_buffer, 0, offset - 2);

      // Remove from the buffer.

      _bufferLength -= offset;
      // Moves the leftover bytes to the front so the next ReceiveLine or ReceiveData call starts
      // at index 0.
      Array.Copy(_buffer, offset, _buffer, 0, _bufferLength);

      return line;
    }

    /// <summary>
    /// Loops because one send may take fewer bytes than asked. Nothing is appended, so the caller
    /// must include the CRLF.
    /// </summary>
    public void SendLine(byte[] line)
    {
      int offset = 0;
      int remaining = line.Length;
      int nbytes;

      while (remaining > 0)
      {
        if (_tls != null)
        {
          nbytes = _tls.Send(line, offset, remaining, SocketFlags.None);
        }
        else
        {
          nbytes = _socket.Send(line, offset, remaining, SocketFlags.None);
        }

        _pop3.Log(TraceEventType.Dump, LogCategory.Send, "data =>: ", line, offset, nbytes);
        offset += nbytes;
        remaining -= nbytes;
      }
    }

    /// <summary>
    /// Wraps the existing socket. If negotiation fails, the wrapper is closed and cleared before
    /// the rethrow, so Poll, Receive and SendLine go back to the plain socket field.
    /// </summary>
    public void Upgrade(SslConfigBase parameters)
    {
      _pop3.Log(TraceEventType.Stream, LogCategory.Send, "Upgrading to TLS/SSL.");

      _tls = new TlsSocket(_socket);
      _tls.Parameters = parameters;
      _tls.Timeout = _pop3.Timeout;

      try
      {
        _tls.Negotiate();
      }
      catch
      {
        _tls.Close();
        _tls = null;

        throw;
      }

      _pop3.Log(TraceEventType.Stream, LogCategory.Send, "Upgraded to TLS/SSL.");
    }

    private void WaitForCompletion(IAsyncResult result)
    {
      while (result.IsCompleted == false)
      {
        _pop3.CheckTimeout();
        Thread.Sleep(1);
      }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Both endpoints are read from the raw socket, even after a TLS upgrade.
    /// </summary>
    public EndPoint LocalEndPoint
    {
      get { return _socket.LocalEndPoint; }
    }

    public EndPoint RemoteEndPoint
    {
      get { return _socket.RemoteEndPoint; }
    }

    public TlsSocket SecureSocket
    {
      get { return _tls; }
    }

    public ISocket Socket
    {
      get { return _socket; }
    }
    #endregion
  }
}
