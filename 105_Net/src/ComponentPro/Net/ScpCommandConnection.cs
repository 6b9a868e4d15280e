/*
 * Runs the SCP exchange over an SSH channel: SendCommand writes status bytes or header lines,
 * ReceiveCommand parses incoming ones, and ReceiveFile and SendFile stream a file body between
 * such exchanges. ReadToken may pull more bytes than one line into the shared buffer, so Receive
 * hands out those buffered bytes before it reads the channel, and file data that arrived with a
 * header is not lost. ReceiveFile takes a File message the caller has already read, copies exactly
 * its length, then expects Ok and answers Ok. SendFile sends its own File header and needs Ok,
 * sends the body, then sends Ok and needs Ok back.
 */
using System.ComponentModel;
using System.IO;
using System;
using ComponentPro.IO;
using ComponentPro.Diagnostics;


namespace ComponentPro.Net
{
  /// <summary>
  /// SCP command connection.
  /// </summary>
  internal class ScpCommandConnection
  {

    /// <summary>
    /// Request/response channel for commands.
    /// </summary>
    private readonly ComponentPro.Net.SecureShellChannel channel;

    private System.ComponentModel.AsyncOperation asyncOperation;
    /// <summary>
    /// Read-ahead store shared by ReadToken and Receive; only the first bufferedCount bytes are
    /// valid and they always sit at the front, since both readers shift the rest down after taking
    /// bytes.
    /// </summary>
    private readonly byte[] buffer;
    private int bufferedCount;
    private readonly ComponentPro.Net.Scp scp;

    /// <summary>
    /// SCP command connection.
    /// </summary>
    /// <param name="channel">Request/response channel for commands.</param>
    public ScpCommandConnection(ComponentPro.Net.Scp scp, ComponentPro.Net.SecureShellChannel channel, AsyncOperation ao)
    {
      this.scp = scp;
      this.channel = channel;
      this.asyncOperation = ao;
      // The 2048-byte size caps a control line: if 2048 bytes are buffered and none is the
      // delimiter, ReadToken throws InvalidResponse.
      this.buffer = new byte[2048];
    }

    public void Close()
    {
      this.channel.Shutdown();
    }

    public void SendCommand(ScpMessage command)
    {
      this.SendCommand(command, false);
    }

    /// <summary>
    /// A blocking method for receiving the file of this download operation.
    /// </summary>
    internal long ReceiveFile(System.ComponentModel.AsyncOperation asyncOperation, ref string fileName, ScpMessage command, System.IO.Stream destination, ProgressFileItem item)
    {
      long received = 0;

      byte[] data = new byte[16384];

      // count carries the previous chunk size into the next progress event, so the first event
      // reports 0; the next line stores the announced length on the item's source info, which must
      // be an ScpFileInfo for the cast to succeed.
      int count = 0;
      ((ScpFileInfo) item.SourceFileInfo)._size = command.FileLength;
      while (true)
      {
        long remaining = command.FileLength - received;

        // Progress is raised before the cancellation check and the end test, so the last event
        // reports the full total; with FileLength 20000 and full reads the events report (0,0),
        // (16384,16384) and (20000,3616).
        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOperation, TransferState.Copying, received, count, item));

        // Cancellation returns the bytes copied so far; the rest of the body and the closing
        // status stay unread on the channel.
        if (item.CheckForCancellation())
          return received;

        // A zero-length file reaches this break on the first pass and goes straight to the status
        // exchange.
        if (remaining == 0)
          break; // done!

        // Never asks for more than remains, so bytes of the next protocol message are not taken as
        // file data; the cast is safe because the value is at most 16384.
        count = (int) Math.Min(remaining, data.Length);

        // Receive may return fewer bytes than asked, and returns only buffered bytes when any are
        // buffered, so the loop adds whatever came back.
        count = this.Receive(data, 0, count);
        // Zero means the channel closed before the announced length arrived.
        if (count == 0)
        {
          this.scp.LogTrace(TraceEventType.Verbose, TraceCategory.General, "Connection has been closed.", new object[0]);
          throw new ComponentPro.Net.ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
        }

        scp.LogTrace(TraceEventType.Transfer, TraceCategory.Received, " {0} bytes", new object[1]
        { count });

        received += count;
        destination.Write(data, 0, count);
      }

      // finally, wait for the status response.
      if (this.ReceiveCommand().Command != ScpMessageType.Ok)
        throw new ComponentPro.Net.ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

      // Warning and Error statuses already threw inside ReceiveCommand, so the check above only
      // rejects a header arriving where Ok belongs; this Ok acknowledges the whole file.
      this.SendCommand(new ScpMessage(ScpMessageType.Ok));
      return received;
    }

    private int Receive(byte[] data, int offset, int count)
    {
      // Called before every read, whether it is served from the buffer or the channel.
      this.scp.EnsureActive();

      // Buffered read-ahead is served first and alone: with 10 bytes buffered and count 4, 4 bytes
      // are copied, the other 6 move to the front and bufferedCount becomes 6; the channel is not
      // read in the same call.
      int available = Math.Min(this.bufferedCount, count);
      if (available > 0)
      {
        Array.Copy(this.buffer, 0, data, offset, available);
        this.bufferedCount -= available;
        Array.Copy(this.buffer, available, this.buffer, 0, this.bufferedCount);
        return available;
      }
      else
        return this.channel.Receive(data, offset, count);
    }

    internal ComponentPro.Net.ScpMessage ReceiveCommand()
    {
      // A closed connection is an error here; the overload with true returns null instead.
      return this.ReceiveCommand(false);
    }

    internal ComponentPro.Net.ScpMessage ReceiveCommand(bool allowClosed)
    {
      byte[] commandByte = new byte[1];

      // The first byte alone decides the message type; any text that follows is read by ReadToken.
      if (Receive(commandByte, 0, 1) == 0)
      {
        this.scp.LogTrace(TraceEventType.Verbose, TraceCategory.General, "Connection has been closed.", new object[0]);

        // This is the only path that returns null, so callers passing true must check for it.
        if (allowClosed) return null;

        throw new ComponentPro.Net.ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
      }

      ScpMessageType command = (ScpMessageType) commandByte[0];

      // Activity is recorded only once a byte has actually arrived.
      this.scp.UpdateActivity();

      switch (command)
      {
        case ScpMessageType.Ok:
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}", new object[1]
          { ScpMessage.GetCommandName(command) });
          return new ScpMessage(command);
        case ScpMessageType.Warning:
        case ScpMessageType.Error:
          // For Warning and Error the rest of the line is the message text; both become a
          // ProtocolError exception, so no caller receives them as messages.
          string errorMessage = ReadToken('\n');
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}{1}", new object[2]
          { ScpMessage.GetCommandName(command), errorMessage });
          throw new ComponentPro.Net.ScpException(errorMessage, ScpExceptionStatus.ProtocolError);

        case ScpMessageType.File:
        case ScpMessageType.Directory:
          // Header after the type byte: for C0644 1234 a.txt ending in a newline the tokens are
          // mode 0644, size 1234 and name a.txt; the name runs to the newline, so it may contain
          // spaces.
          string mode = ReadToken(' ');
          long fileSize;
          if (!long.TryParse(ReadToken(' '), out fileSize))
            throw new ComponentPro.Net.ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);

          string fileName = ReadToken('\n');
          ComponentPro.Net.ScpMessage createMessage = new ComponentPro.Net.ScpMessage(command, mode, fileSize, fileName);
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}", new object[1]
          { createMessage });

          return createMessage;
        case ScpMessageType.EndDirectory:
          // The rest of the E line is read and discarded.
          ReadToken('\n');
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}", new object[1]
          { ScpMessage.GetCommandName(command) });
          return new ScpMessage(command);
        default:
          // Every type not handled above, other than Time, is rejected here.
          if (command != ScpMessageType.Time)
          {
            this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}", new object[1]
            { ScpMessage.GetCommandName(command) });
            throw new System.InvalidOperationException("Invalid command.");
          }
          else
          {
            // Time line fields: for T100 0 200 0 the modification time is 100 and the access time
            // 200; the second and fourth fields are read and dropped.
            string modificationTime = ReadToken(' ');
            ReadToken(' ');
            string accessTime = ReadToken(' ');
            ReadToken('\n');
            long modificationTimeUnix;
            if (!long.TryParse(modificationTime, out modificationTimeUnix))
              throw new ComponentPro.Net.ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);

            long accessTimeUnix;
            if (!long.TryParse(accessTime, out accessTimeUnix))
              throw new ComponentPro.Net.ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);

            ComponentPro.Net.ScpMessage timeMessage = new ComponentPro.Net.ScpMessage(command, modificationTimeUnix, accessTimeUnix);
            this.scp.LogTrace(TraceEventType.Information, TraceCategory.Received, "{0}", new object[1]
            { timeMessage });

            return timeMessage;
          }
      }
    }


    /// <summary>
    /// Gets a line of text from the channel, buffering the text.
    /// </summary>
    private string ReadToken(char delimiter)
    {
      // searchStart lets each pass scan only the bytes that arrived since the previous pass.
      int searchStart = 0;

      while (true)
      {
        // find the delimiter
        for (int indexOfChar = searchStart; indexOfChar < this.bufferedCount; ++indexOfChar)
        {
          // The char delimiter is compared by its numeric value against each byte, so only
          // single-byte delimiters such as space or newline can match.
          if (this.buffer[indexOfChar] == delimiter)
          {
            // found the line within the first indexOfChar number of bytes
            string result = this.scp.Encoding.GetString(this.buffer, 0, indexOfChar);
            // The delimiter counts as consumed but is left out of the result: with 10 bytes
            // buffered and the delimiter at index 4, the result is 4 bytes, 5 bytes are removed
            // and 5 stay.
            ++indexOfChar;

            // point after the first \n/space/etc.
            this.bufferedCount -= indexOfChar;

            // erase the line of text
            Array.Copy(this.buffer, indexOfChar, this.buffer, 0, this.bufferedCount);
            return result;
          }
        }

        // receive more data
        searchStart = this.bufferedCount;
        // New bytes are appended after the valid ones; a full buffer that still holds no delimiter
        // means the line is too long to parse.
        int capacity = this.buffer.Length - this.bufferedCount;

        if (capacity == 0)
          throw new ComponentPro.Net.ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);

        // Reads the channel directly, not through Receive, because the bytes must land in the
        // buffer behind those already held.
        int count = this.channel.Receive(this.buffer, this.bufferedCount, capacity);
        if (count == 0)
          throw new ComponentPro.Net.ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);

        this.bufferedCount += count;
      }
    }

    private void Send(byte[] data, int offset, int count)
    {
      this.channel.Send(data, offset, count);
    }

    public void SendCommand(ComponentPro.Net.ScpMessage message, bool flag)
    {
      scp.EnsureActive();

      try
      {
        var command = message.Command;

        // Types up to Error in the enum's order go out as their single byte value with no line
        // ending; everything else must be one of the four header types.
        if (command <= ScpMessageType.Error)
        {
          this.Send(new byte[1]
          { (byte) message.Command }, 0, 1);
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Sent, ComponentPro.Net.ScpMessage.GetCommandName(message.Command));
        }
        else
        {
          if (command != ScpMessageType.File && command != ScpMessageType.Directory && command != ScpMessageType.EndDirectory && command != ScpMessageType.Time)
            throw new System.InvalidOperationException("Invalid command.");

          // Header types go out as their ToString text plus a newline, encoded with the Scp's
          // encoding, for example C0644 5 a followed by a newline.
          byte[] bytes = message.GetBytes(this.scp.Encoding);
          this.Send(bytes, 0, bytes.Length);
          this.scp.LogTrace(TraceEventType.Information, TraceCategory.Sent, message.ToString());
        }
      }
      catch (ComponentPro.Net.SecureShellException)
      {
        // A SecureShellException is swallowed only when the channel is shutting down and still
        // reports available data; in every other case it propagates.
        if (this.channel.State != SecureShellChannelState.ShuttingDown)
          throw;
        else if (this.channel.Available <= 0)
          throw;
      }
    }

    internal long SendFile(AsyncOperation asyncOperation, string pfsiName, string pfsiPath, Stream source, ProgressFileItem rpFi)
    {
      // Body bytes sent so far, which is also the return value.
      long num = 0;

      byte[] data = new byte[8192];

      // The header needs the size: an item of unknown length announces what its stream holds.
      SendCommand(new ScpMessage(ScpMessageType.File, "0644", rpFi.Length >= 0 ? rpFi.Length : source.Length - source.Position, pfsiName));

      // The server must accept the header with Ok before any body bytes go out.
      if (this.ReceiveCommand().Command != ScpMessageType.Ok)
        throw new ComponentPro.Net.ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

      this.scp.LogTrace(TraceEventType.Information, TraceCategory.General, "Uploading {0} bytes.", new object[1]
      { rpFi.Length });

      int count = 0;
      while (true)
      {
        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOperation, TransferState.Copying, num, count, rpFi));

        // With a known Length each chunk is capped to what remains: Length 10000 gives 8192, then
        // 1808, then 0, which ends the loop without reading; a negative Length reads full chunks
        // until the stream returns 0.
        count = data.Length;
        if (rpFi.Length >= 0)
          count = (int) Math.Min(rpFi.Length - num, count);

        if (count > 0)
        {
          // Cancellation is checked only when a read is about to happen, and returns without
          // sending the closing Ok.
          if (rpFi.CheckForCancellation())
            return num;

          count = source.Read(data, 0, count);
          // A stream that ends early stops the body, so the returned count can be below the size
          // announced in the header.
          if (count == 0)
            break;
        }

        // Reached once a known Length has been fully sent.
        if (count == 0)
          break;

        Send(data, 0, count);
        scp.LogTrace(TraceEventType.Transfer, TraceCategory.Sent, " {0} bytes", new object[1]
        { count });

        num += count;
      }

      // finish with a \0
      SendCommand(new ScpMessage(ScpMessageType.Ok));
      // The transfer is complete only after the server answers the closing Ok with Ok.
      if (this.ReceiveCommand().Command != ScpMessageType.Ok)
        throw new ComponentPro.Net.ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);


      return num;
    }

  }

}
