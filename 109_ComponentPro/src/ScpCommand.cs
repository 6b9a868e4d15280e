/*
 * Runs the server side of an SCP transfer as a shell process. Run reads the -t, -f, -p, -d and -r
 * options and resolves the single path argument against the shell's current directory. It then
 * either acts as the sink or as the source. As the sink it reads C, D, E and T control lines and
 * creates directories and files. As the source it walks a file or directory tree and writes those
 * same lines, followed by the file data. Each line or data block the source sends waits for a
 * one-byte reply from the peer, and each line the sink receives is answered through SendStatus.
 */
using System;

internal partial class ScpCommand : ShellProcess
{
	/// <summary>
	/// Marks the session as WinSCP when the SSH_CLIENT environment variable starts with that text;
	/// the flag later shifts transferred timestamps by an hour during local daylight saving time.
	/// </summary>
	public ScpCommand(IShellManager shellManager, ShellCommandOptions options) : base(shellManager)
	{
		this.operationCore = shellManager.OperationCore;
		this.pathProvider = this.operationCore.GetPathProvider();
		this.currentPath = shellManager.CurrentDirectory;
		// One 8 KB buffer is reused for every file sent, both for the file data and for any zero
		// padding.
		this.buffer = new byte[8192];
		this.options = options;
		string client;
		shellManager.EnvironmentVariables.TryGetValue("SSH_CLIENT", out client);
		if (client != null)
		{
			if (client.StartsWith("WinSCP"))
			{
				this.isWinScp = true;
			}
		}
		this.directorySeparators = new char[]
		{
			this.pathProvider.DirectorySeparatorChar,
			this.pathProvider.AltDirectorySeparatorChar
		};
		this.invalidPathChars = this.pathProvider.GetInvalidPathChars();
		this.wildcardChars = new char[]
		{
			'?',
			'*'
		};
	}
	/// <summary>
	/// Writes the status byte first; 0 is a bare acknowledgement, and a nonzero code is followed by
	/// a text line. For example, code 2 with path "/a" and message "No such file or directory."
	/// writes "scp: /a: No such file or directory", with the trailing period trimmed. Callers use
	/// code 1 where the transfer goes on and code 2 where it stops.
	/// </summary>
	private void SendStatus(byte code, string path, string message)
	{
		this.WriteStream.WriteByte(code);
		if (code != 0)
		{
			if (message == null)
			{
				message = "Internal error";
			}
			else
			{
				message = message.TrimEnd(new char[]
				{
					'.'
				});
			}
			if (path != null)
			{
				this.WriteLine("scp: {0}: {1}", new object[]
				{
					path,
					message
				});
				return;
			}
			this.WriteLine("scp: {0}", new object[]
			{
				message
			});
		}
	}
	private void RunSink()
	{
		// The opening zero byte tells the source to start; control lines are then handled one at a
		// time until input ends or ProcessCommand returns false.
		this.SendStatus(0, null, null);
		string line;
		while (true)
		{
			line = this.ReadLine();
			if (line == null)
			{
				break;
			}
			if (!this.ProcessCommand(line))
			{
				return;
			}
		}
	}
	/// <summary>
	/// Reads the peer's one-byte reply; a nonzero byte is followed by a message line and becomes
	/// ScpFailureException, which RunSource catches to end the whole transfer.
	/// </summary>
	private void ReadAcknowledgement()
	{
		int status = this.ReadStream.ReadByte();
		if (status != 0)
		{
			string message = this.ReadLine();
			object[] args = new object[]
			{
				status,
				message
			};
			throw new ScpCommand.ScpFailureException(string.Format("Error {0} reported by the SCP sink ({1}).", args));
		}
	}
	/// <summary>
	/// Sends nothing until the sink's opening zero byte arrives. A -d target that is not a
	/// directory is sent as a single item with recursion turned off. Without -d, anything other
	/// than a regular file is refused unless -r was given.
	/// </summary>
	private void RunSource()
	{
		try
		{
			this.ReadAcknowledgement();
			FileItem item;
			try
			{
				item = this.operationCore.GetItem(this.currentPath);
			}
			catch (ServerException serverException)
			{
				this.SendStatus(2, this.currentPath, serverException.Message);
				return;
			}
			if (item == null)
			{
				this.SendStatus(2, this.currentPath, "No such file or directory.");
			}
			else
			{
				if (this.targetIsDirectory)
				{
					if (item.ItemType != FileItemType.Directory)
					{
						this.targetIsDirectory = false;
						this.recursive = false;
					}
				}
				else if (item.ItemType != FileItemType.File && !this.recursive)
				{
					this.SendStatus(2, this.currentPath, "Not a regular file.");
					return;
				}
				this.SendItem(item, this.currentPath, this.pattern, this.pattern != null);
			}
		}
		catch (ScpCommand.ScpFailureException scpFailureException)
		{
			this.ReportException(scpFailureException);
		}
	}
	private bool SendFile(FileItem item, string path)
	{
		bool result;
		try
		{
			// With -p, a T line with both times in Unix seconds is sent and acknowledged before
			// the C line. For WinSCP each time is moved back one hour when it falls in local
			// daylight saving time, the reverse of the shift that ProcessCommand applies to
			// received T lines.
			if (this.preserveTimes)
			{
				this.modificationTime = item.LastWriteTime;
				this.accessTime = item.LastAccessTime;
				if (this.isWinScp)
				{
					if (this.modificationTime.ToLocalTime().IsDaylightSavingTime())
					{
						this.modificationTime = this.modificationTime.AddHours(-1.0);
					}
					if (this.accessTime.ToLocalTime().IsDaylightSavingTime())
					{
						this.accessTime = this.accessTime.AddHours(-1.0);
					}
				}
				this.WriteLine("T{0} 0 {1} 0", new object[]
				{
					UnixTimeUtilities.ToUnixTime(this.modificationTime),
					UnixTimeUtilities.ToUnixTime(this.accessTime)
				});
				this.ReadAcknowledgement();
			}
			IFileHandle file = this.operationCore.OpenFile(path, FileOpenMode.Open, FileAccessMode.Read);
			bool success = false;
			long remaining;
			try
			{
				remaining = item.Length;
				// The C line always advertises mode 0700, then the item's length and bare name,
				// for example "C0700 12 a.txt".
				this.WriteLine("C0700 {0} {1}", new object[]
				{
					remaining,
					item.Name
				});
				this.ReadAcknowledgement();
				while (remaining > 0L)
				{
					this.ThrowIfKilled();
					int count = (int)Math.Min(remaining, (long)this.buffer.Length);
					// A zero-byte read ends the loop early with remaining still positive; a kill
					// is checked before each block.
					count = file.Read(this.buffer, 0, count);
					if (count == 0)
					{
						break;
					}
					this.WriteStream.Write(this.buffer, 0, count);
					remaining -= (long)count;
				}
				success = true;
			}
			finally
			{
				file.Close(success);
			}
			// If the file yielded fewer bytes than item.Length, the rest is sent as zeros so the
			// sink still gets the advertised count. For example, a 20000-byte item that reads only
			// 9000 bytes gets 11000 zeros, sent as 8192 and then 2808.
			Array.Clear(this.buffer, 0, this.buffer.Length);
			while (remaining > 0L)
			{
				this.ThrowIfKilled();
				int count = (int)Math.Min(remaining, (long)this.buffer.Length);
				this.WriteStream.Write(this.buffer, 0, count);
				remaining -= (long)count;
			}
			// A zero byte ends the data, and the sink's reply confirms the file before the next
			// item is sent.
			this.WriteStream.WriteByte(0);
			this.ReadAcknowledgement();
			result = true;
		}
		catch (ServerException serverException)
		{
			this.SendStatus(2, path, serverException.Message);
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Returns false only after a ServerException has been reported with status 2, which also stops
	/// the caller's listing loop. Empty names, "." and ".." count as successes without sending
	/// anything, and so do item types other than file and directory.
	/// </summary>
	private bool SendItem(FileItem item, string path, string pattern, bool skipDirectoryHeader)
	{
		bool result;
		try
		{
			if (item.Name.Length == 0)
			{
				result = true;
			}
			else
			{
				if (item.Name[0] == '.')
				{
					if (item.Name.Length == 1)
					{
						result = true;
						return result;
					}
					if (item.Name == "..")
					{
						result = true;
						return result;
					}
				}
				switch (item.ItemType)
				{
				case FileItemType.File:
					result = this.SendFile(item, path);
					break;
				case FileItemType.Directory:
					if (!skipDirectoryHeader)
					{
						// A source path ending in "/." is announced with the name ".", which this
						// class's sink side accepts for D lines.
						string directoryName = path.EndsWith("/.") ? "." : item.Name;
						// Counts D lines sent and not yet closed; the matching E below decrements
						// it.
						this.directoryDepth++;
						this.WriteLine("D0700 0 {0}", new object[]
						{
							directoryName
						});
						this.ReadAcknowledgement();
					}
					if (pattern == null)
					{
						pattern = "*";
					}
					// Without -r, a directory still gets its D/E header but none of its contents
					// are sent; a wildcard's folder (no header) sends its matching entries.
					if (this.recursive || skipDirectoryHeader)
					{
						IDirectoryListing listing = this.operationCore.ListDirectory(path, pattern);
						try
						{
							while (true)
							{
								item = listing.ReadNext();
								if (item == null)
								{
									break;
								}
								if (((int)item.Attributes & 1028) == 0)
								{
									// Children get a null pattern, so nested directories are
									// listed with "*".
									if (!this.SendItem(item, this.pathProvider.Combine(path, item.Name), null, false))
									{
										result = false;
										return result;
									}
								}
							}
						}
						finally
						{
							listing.Close(true);
						}
					}
					if (!skipDirectoryHeader)
					{
						this.WriteLine("E", new object[0]);
						this.ReadAcknowledgement();
						this.directoryDepth--;
					}
					result = true;
					break;
				default:
					result = true;
					break;
				}
			}
		}
		catch (ServerException serverException)
		{
			this.SendStatus(2, path, serverException.Message);
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Handles one control line received as the sink and returns whether RunSink should keep
	/// reading. A ServerException during any command is reported as warning 1 for the path in use,
	/// and the session continues.
	/// </summary>
	private bool ProcessCommand(string line)
	{
		if (line.Length == 0)
		{
			this.SendStatus(2, null, "Invalid line received.");
			return false;
		}
		char command = line[0];
		string path = this.currentPath;
		bool result;
		try
		{
			switch (command)
			{
			case 'C':
			{
				// A line such as "C0644 12 a.txt" is split into mode, length and name. The mode is
				// not used, and the name must be a single path component. An existing directory
				// with that name is refused as a warning before ReceiveFile reads the data.
				string[] parts = this.ParseCommand(line);
				if (parts == null)
				{
					result = false;
				}
				else
				{
					long length;
					if (long.TryParse(parts[1], out length) && length >= 0L)
					{
						string fileName = parts[2];
						if (!this.IsValidName(fileName, false))
						{
							this.SendStatus(1, fileName, "Invalid file name.");
							result = true;
						}
						else
						{
							path = this.pathProvider.Combine(this.currentPath, fileName);
							FileItem item = this.operationCore.GetItem(path);
							if (item != null && item.ItemType != FileItemType.File)
							{
								this.SendStatus(1, path, "Cannot create a file because a directory with an identical name already exists.");
								result = true;
							}
							else
							{
								result = this.ReceiveFile(path, length);
							}
						}
					}
					else
					{
						this.SendStatus(2, null, "Invalid file length.");
						result = false;
					}
				}
				break;
			}
			case 'D':
			{
				string[] parts = this.ParseCommand(line);
				if (parts == null)
				{
					result = false;
				}
				else
				{
					string directoryName = parts[2];
					if (!this.IsValidName(directoryName, true))
					{
						this.SendStatus(1, directoryName, "Invalid directory name.");
						result = true;
					}
					else
					{
						// currentPath and directoryDepth move into the directory only after it
						// exists or has been created, so a later E line steps back out of the
						// right level.
						path = this.pathProvider.Combine(this.currentPath, directoryName);
						FileItem item = this.operationCore.GetItem(path);
						if (item == null)
						{
							this.operationCore.CreateDirectory(path);
						}
						else if (item.ItemType != FileItemType.Directory)
						{
							this.SendStatus(1, path, "A file with an identical name already exists.");
							result = true;
							break;
						}
						this.currentPath = path;
						this.directoryDepth++;
						this.SendStatus(0, null, null);
						result = true;
					}
				}
				break;
			}
			case 'E':
				// The E line is acknowledged first. At depth zero it closes the top level and ends
				// the sink loop; otherwise currentPath moves to its parent.
				this.SendStatus(0, null, null);
				if (this.directoryDepth == 0)
				{
					result = false;
				}
				else
				{
					if (this.directoryDepth > 0)
					{
						this.currentPath = this.pathProvider.Combine(this.currentPath, "..");
					}
					this.directoryDepth--;
					result = true;
				}
				break;
			case 'T':
			{
				// The text after T must split into exactly four space-separated fields:
				// modification seconds, 0, access seconds, 0. For WinSCP each time is moved
				// forward one hour when it falls in local daylight saving time.
				string[] parts = line.Substring(1).Split(new char[]{' '});
				if (parts.Length != 4)
				{
					this.SendStatus(2, null, "Invalid number of arguments.");
					result = false;
				}
				else if (UnixTimeUtilities.TryParseUnixTime(parts[0], out this.modificationTime) && UnixTimeUtilities.TryParseUnixTime(parts[2], out this.accessTime))
				{
					if (this.isWinScp)
					{
						if (this.modificationTime.ToLocalTime().IsDaylightSavingTime())
						{
							this.modificationTime = this.modificationTime.AddHours(1.0);
						}
						if (this.accessTime.ToLocalTime().IsDaylightSavingTime())
						{
							this.accessTime = this.accessTime.AddHours(1.0);
						}
					}
					this.timesReceived = true;
					this.SendStatus(0, null, null);
					result = true;
				}
				else
				{
					this.SendStatus(2, null, "Invalid time.");
					result = false;
				}
				break;
			}
			default:
				this.SendStatus(1, null, "Unsupported SCP command.");
				result = true;
				break;
			}
		}
		catch (ServerException serverException)
		{
			this.SendStatus(1, path, serverException.Message);
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Accepts only one non-empty path component. ".." is always refused and "." only when
	/// allowCurrentDirectory is set. Any invalid path character or either separator also rejects
	/// the name, for example "sub/a.txt".
	/// </summary>
	private bool IsValidName(string name, bool allowCurrentDirectory)
	{
		if (name == null || name.Length == 0)
		{
			return false;
		}
		if (name == ".")
		{
			return allowCurrentDirectory;
		}
		return !(name == "..") && name.IndexOfAny(this.invalidPathChars) < 0 && name.IndexOfAny(this.directorySeparators) < 0;
	}
	/// <summary>
	/// Expects a four-character mode at indexes 1 to 4, a space at index 5, then a non-empty length
	/// ending at the next space; the name is everything after that. For "C0700 12 a.txt" it returns
	/// {"0700", "12", "a.txt"}. A missing second space or an empty length sends status 2 and
	/// returns null.
	/// </summary>
	private string[] ParseCommand(string line)
	{
		if (line.Length >= 6 && line[5] == ' ')
		{
			int separator = line.IndexOf(' ', 6);
			if (separator <= 6)
			{
				this.SendStatus(2, null, "Invalid length.");
				return null;
			}
			return new string[]
			{
				line.Substring(1, 4),
				line.Substring(6, separator - 6),
				line.Substring(separator + 1)
			};
		}
		else
		{
			this.SendStatus(2, null, "Invalid command.");
		}
		return null;
	}
	/// <summary>
	/// Exactly one of -t (sink) and -f (source) and exactly one path argument are required; each
	/// failure sets exit code 1 and sends status 2. An unexpected exception is reported and
	/// answered with a generic fatal status.
	/// </summary>
	protected override void Run()
	{
		try
		{
			bool sinkMode = this.options.GetOption("t") != null;
			bool sourceMode = this.options.GetOption("f") != null;
			this.preserveTimes = (this.options.GetOption("p") != null);
			this.targetIsDirectory = (this.options.GetOption("d") != null);
			this.recursive = (this.options.GetOption("r") != null);
			if (sinkMode == sourceMode)
			{
				this.SetExitCode(1);
				if (!sinkMode)
				{
					this.SendStatus(2, null, "Client mode is not currently supported.");
				}
				else
				{
					this.SendStatus(2, null, "Cannot act both as the source and the sink.");
				}
			}
			else if (this.options.Arguments.Count > 1)
			{
				this.SetExitCode(1);
				this.SendStatus(2, null, "More than one target or source specified.");
			}
			else if (this.options.Arguments.Count == 0)
			{
				this.SetExitCode(1);
				this.SendStatus(2, null, "No target or source specified.");
			}
			else
			{
				string target = this.options.Arguments[0];
				if (target.IndexOfAny(this.invalidPathChars) >= 0)
				{
					this.SetExitCode(1);
					this.SendStatus(2, null, "Invalid path.");
				}
				else
				{
					this.currentPath = this.pathProvider.Combine(this.currentPath, target);
					if (sinkMode)
					{
						FileItem item;
						// A sink target without '/' that is not an existing directory is treated
						// as a file name, so the parent directory is used. The chosen directory is
						// created if missing, and an existing file there ends the command.
						if (target.IndexOf('/') < 0)
						{
							item = this.operationCore.GetItem(this.currentPath);
							if (item == null || item.ItemType != FileItemType.Directory)
							{
								this.currentPath = this.pathProvider.Combine(this.currentPath, "..");
							}
						}
						item = this.operationCore.GetItem(this.currentPath);
						if (item == null)
						{
							try
							{
								this.operationCore.CreateDirectory(this.currentPath);
							}
							catch (ServerException serverException)
							{
								this.SetExitCode(1);
								this.SendStatus(2, this.currentPath, serverException.Message);
								return;
							}
						}
						else if (item.ItemType != FileItemType.Directory)
						{
							this.SetExitCode(1);
							this.SendStatus(2, null, "Target is a file.");
							return;
						}
						this.RunSink();
					}
					else
					{
						if (target.EndsWith("/.") || target.EndsWith("/./"))
						{
							this.currentPath += "/.";
						}
						int index = this.currentPath.LastIndexOfAny(this.wildcardChars);
						if (index >= 0)
						{
							index = this.currentPath.LastIndexOf('/');
							this.pattern = this.currentPath.Substring(index + 1);
							this.currentPath = this.currentPath.Substring(0, index);
							this.targetIsDirectory = true;
						}
						else
						{
							this.pattern = null;
						}
						this.RunSource();
					}
				}
			}
		}
		catch (Exception ex)
		{
			this.ReportException(ex);
			this.SetExitCode(1);
			this.SendStatus(2, null, "Internal server error.");
		}
	}

	private bool recursive;
	private readonly char[] invalidPathChars;
	private readonly char[] wildcardChars;
	private string pattern;
	private bool targetIsDirectory;
	private bool preserveTimes;
	private int directoryDepth;
	private readonly IPathProvider pathProvider;
	private DateTime modificationTime;
	private DateTime accessTime;
	private bool timesReceived;
	private readonly IServerOperationCore operationCore;
	private bool isWinScp;
	private readonly byte[] buffer;
	private readonly char[] directorySeparators;
	private readonly ShellCommandOptions options;
	private string currentPath;

	private class ScpFailureException : Exception
	{
		public ScpFailureException(string message) : base(message)
		{
		}
	}
}
