using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Globalization;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// This class holds parameters of a single SCP command.
	/// </summary>
	class ScpCommandInfo
	{
		readonly ScpCommand command;
		readonly string mode;
		readonly long size;
		readonly string fileName;
		readonly long accessTime;
		readonly long modificationTime;
		readonly string message;

		/// <summary>
		/// Type of this command.
		/// </summary>
		public ScpCommand Command
		{
			get { return command; }
		}

		/// <summary>
		/// File mode. The data is valid only for the file/directory creation command.
		/// </summary>
		public string Mode
		{
			get { return mode; }
		}

		/// <summary>
		/// Size of a file. The data is valid only for the file creation command.
		/// </summary>
		public long Size
		{
			get { return size; }
		}

		/// <summary>
		/// Name of the file or directory. The data is valid only for the file/directory creation command.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
		}

		/// <summary>
		/// Access time. The data is valid only for the time setting command.
		/// </summary>
		public DateTime AccessTime
		{
			get { return FromUnixTime(accessTime); }
		}

		/// <summary>
		/// Modification time. The data is valid only for the time setting command.
		/// </summary>
		public DateTime ModificationTime
		{
			get { return FromUnixTime(modificationTime); }
		}

		/// <summary>
		/// Message. The data is valid only for the warning or error message.
		/// </summary>
		public string Message
		{
			get { return message; }
		}

		/// <summary>
		/// Initializes new instance of <see cref="ScpCommandInfo"/> class.
		/// </summary>
		/// <param name="command">The command. Valid values are <see cref="ScpCommand.Success"/> and <see cref="ScpCommand.FinishDirectory"/>.</param>
		public ScpCommandInfo(ScpCommand command)
		{
			// Only the two argument-less commands are accepted here, so every other field keeps
			// its default of null or zero.
			switch (command)
			{
				case ScpCommand.Success:
				case ScpCommand.FinishDirectory:
					this.command = command;
					break;
				default:
					throw new ArgumentException("Expected value is ScpCommand.SetSucces or ScpCommand.FinishDirectory", "command");
			}
		}

		/// <summary>
		/// Initializes new instance of <see cref="ScpCommandInfo"/> class.
		/// </summary>
		/// <param name="command">The command. Valid values are <see cref="ScpCommand.Warning"/> and <see cref="ScpCommand.FatalError"/>.</param>
		/// <param name="message">The message</param>
		public ScpCommandInfo(ScpCommand command, string message)
		{
			switch (command)
			{
				case ScpCommand.Warning:
				case ScpCommand.FatalError:
					this.command = command;

					// The null check runs after the command is known to be valid, so a bad command
					// is reported before a missing message.
					if (message == null)
						throw new ArgumentNullException("message");

					this.message = message;
					break;
				default:
					throw new ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");
			}
		}

		/// <summary>
		/// Initializes new instance of <see cref="ScpCommandInfo"/> class.
		/// </summary>
		/// <param name="command">The command. Valid values are <see cref="ScpCommand.CreateFile"/> and <see cref="ScpCommand.CreateDirectory"/>.</param>
		/// <param name="mode">The file mode.</param>
		/// <param name="size">The size of the file. Ignored for <see cref="ScpCommand.CreateDirectory"/>.</param>
		/// <param name="fileName">The name of the file.</param>
		public ScpCommandInfo(ScpCommand command, string mode, long size, string fileName)
		{
			switch (command)
			{
				case ScpCommand.CreateFile:
				case ScpCommand.CreateDirectory:
					// Size is stored for CreateDirectory too, but ToString always writes 0 in its
					// place.
					if (mode == null)
						throw new ArgumentNullException("mode");

					if (fileName == null)
						throw new ArgumentNullException("filename");

					this.command = command;
					this.mode = mode;
					this.size = size;
					this.fileName = fileName;
					break;
				default:
					throw new ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");
			}
		}

		/// <summary>
		/// Initializes new instance of <see cref="ScpCommandInfo"/> class.
		/// </summary>
		/// <param name="command">The command. The only valid value is <see cref="ScpCommand.SetTime"/>.</param>
		/// <param name="accessTime">The new access time - seconds since January 1, 1970.</param>
		/// <param name="modificationTime">The new modification time - seconds since January 1, 1970.</param>
		public ScpCommandInfo(ScpCommand command, long accessTime, long modificationTime)
		{
			// Only SetTime is accepted; the two times are kept as raw Unix seconds and turned into
			// DateTime only when read.
			if (command != ScpCommand.SetTime)
				throw new ArgumentException("Expected value is ScpCommand.SetTime", "command");

			this.command = command;
			this.accessTime = accessTime;
			this.modificationTime = modificationTime;
		}

		/// <summary>
		/// The result is UTC; for example 86400 seconds gives 1970-01-02 00:00 UTC.
		/// </summary>
		static DateTime FromUnixTime(long seconds)
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

			return epoch.AddSeconds(seconds);
		}

		/// <summary>
		/// Each command goes out as its text form ended by a single '\n'.
		/// </summary>
		public byte[] GetBytes(Encoding encoding)
		{
			string text = ToString() + "\n";
			return encoding.GetBytes(text);
		}

		public static string GetCommandName(ScpCommand command)
		{
			switch (command)
			{
				case ScpCommand.Success:
					return "OK";
				default:
					// Codes from 33 to 126 are printable ASCII and are shown as the character
					// itself; any other code is shown as two hex digits, so 0x01 becomes "(01)".
					int code = (byte)command;

					if (code > 32 && code < 127)
						return ((char)command).ToString();

					return string.Format(CultureInfo.InvariantCulture, "({0:X2})", code);
			}
		}

		/// <summary>
		/// Warning, FatalError and Success all fall through to "X", so the message is never part of
		/// this text.
		/// </summary>
		public override string ToString()
		{
			switch (command)
			{
				case ScpCommand.CreateDirectory:
					return "D" + mode + " 0 " + fileName;
				case ScpCommand.CreateFile:
					return "C" + mode + " " + size + " " + fileName;
				case ScpCommand.SetTime:
					// The pattern is "T<mtime> 0 <atime> 0", with zero microsecond fields; access 10
					// and modification 20 give "T20 0 10 0".
					return "T" + modificationTime + " 0 " + accessTime + " 0";
				case ScpCommand.FinishDirectory:
					return "E";
				default:
					return "X";
			}
		}
	}
}
