/*
 * Holds one SCP control message; each constructor accepts only the message types whose fields it
 * takes and throws ArgumentException otherwise, so fields for other types keep their defaults.
 * ToString gives the wire text of header messages and GetBytes adds the newline and encodes it.
 * Times are kept as Unix seconds and turned into UTC DateTime values when read.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;

namespace ComponentPro.Net
{
  internal class ScpMessage
  {
    private readonly long accessTimeUnix;
    private readonly long fileLength;
    private readonly string fileName;
    private readonly string message;
    private readonly string mode;
    private readonly long modificationTimeUnix;
    private readonly ScpMessageType command;

    /// <summary>
    /// Only Ok and EndDirectory carry no fields, so only they are accepted here.
    /// </summary>
    public ScpMessage(ScpMessageType command)
    {
      switch (command)
      {
        case ScpMessageType.Ok:
        case ScpMessageType.EndDirectory:
          this.command = command;
          break;
        default:
          throw new System.ArgumentException("Expected value is ScpCommand.SetSuccess or ScpCommand.FinishDirectory", "command");
      }
    }

    public ScpMessage(ScpMessageType command, string message)
    {
      if (command != ScpMessageType.Warning && command != ScpMessageType.Error)
        throw new System.ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");

      // A Warning or Error needs text; null throws.
      if (message == null)
        throw new System.ArgumentNullException("message");

      this.command = command;
      this.message = message;
    }

    public ScpMessage(ScpMessageType command, long modificationTimeUnix, long accessTimeUnix)
    {
      if (command != ScpMessageType.Time)
        throw new System.ArgumentException("Expected value is ScpCommand.SetTime", "command");

      this.command = command;
      this.modificationTimeUnix = modificationTimeUnix;
      this.accessTimeUnix = accessTimeUnix;
    }

    /// <summary>
    /// Mode and name must be non-null; fileSize is stored as given, with no range check.
    /// </summary>
    public ScpMessage(ScpMessageType command, string prsiMode, long fileSize, string fileName)
    {
      if (command != ScpMessageType.File && command != ScpMessageType.Directory)
        throw new System.ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");

      if (prsiMode == null)
        throw new System.ArgumentNullException("mode");

      if (fileName == null)
        throw new System.ArgumentNullException("filename");

      this.command = command;
      this.mode = prsiMode;
      this.fileLength = fileSize;
      this.fileName = fileName;
    }

    public byte[] GetBytes(System.Text.Encoding encoding)
    {
      // With mode 0644, length 5 and name a, a File message encodes C0644 5 a followed by a
      // newline.
      string s = this.ToString() + "\n";
      return encoding.GetBytes(s);
    }

    private static System.DateTime FromUnixTime(long seconds)
    {
      System.DateTime epoc = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

      // Seconds count from the UTC epoch; negative values give earlier times.
      return epoc.AddSeconds(seconds);
    }

    override public string ToString()
    {
      // Directory lines always carry size 0, Time lines write 0 in the second and fourth fields,
      // and types without a wire text here render as X.
      switch (this.command)
      {
        case ScpMessageType.File:
          return "C" + this.mode + " " + this.fileLength + " " + this.fileName;
        case ScpMessageType.Directory:
          return "D" + this.mode + " 0 " + this.fileName;
        case ScpMessageType.EndDirectory:
          return "E";
        case ScpMessageType.Time:
          return "T" + this.modificationTimeUnix + " 0 " + this.accessTimeUnix + " 0";
        default:
          return "X";
      }
    }

    public static string GetCommandName(ScpMessageType command)
    {
      // Byte 0 reads OK, printable ASCII from 33 to 126 shows as its character, for example C, and
      // anything else as two hex digits in parentheses, such as (0A) for a newline.
      if ((byte) command == 0)
        return "OK";
      else if ((byte) command > 32 && (byte) command < 127)
        return string.Format("{0}", (char) (byte) command);
      else
        return string.Format("({0:X2})", (int) (byte) command);
    }

    public ScpMessageType Command
    {
      get
      {
        return this.command;
      }
    }

    public long FileLength
    {
      get
      {
        return this.fileLength;
      }
    }

    public string Filename
    {
      get
      {
        return this.fileName;
      }
    }

    public System.DateTime LastModifiedTimeUtc
    {
      get
      {
        // Built from the access time field of a Time message.
        return FromUnixTime(this.accessTimeUnix);
      }
    }

    public System.DateTime LastWriteTimeUtc
    {
      get
      {
        // Built from the modification time field of a Time message.
        return FromUnixTime(this.modificationTimeUnix);
      }
    }

    public string Message
    {
      get
      {
        return this.message;
      }
    }

    public string Mode
    {
      get
      {
        return this.mode;
      }
    }

  }
}
