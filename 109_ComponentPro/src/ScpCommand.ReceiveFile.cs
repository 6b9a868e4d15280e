using System;

/// <summary>The sink's file receive of ScpCommand (ProcessCommand names it for a C line).</summary>
internal partial class ScpCommand
{
	/// <summary>
	/// Creates the file, acknowledges the C line, then takes exactly the announced length from the source. A write
	/// failure does not stop the reading (the stream must stay framed); it is reported as a warning after the
	/// source's own status byte. Times from a preceding T line are set on the file. Returns false only when the input
	/// ends before the data does.
	/// </summary>
	private bool ReceiveFile(string path, long length)
	{
		IFileHandle file = this.operationCore.OpenFile(path, FileOpenMode.Create, FileAccessMode.Write);
		this.SendStatus(0, null, null);
		string error = null;
		long remaining = length;
		try
		{
			while (remaining > 0L)
			{
				this.ThrowIfKilled();
				int count = this.ReadStream.Read(this.buffer, 0, (int)Math.Min(remaining, (long)this.buffer.Length));
				if (count <= 0)
				{
					break;
				}
				remaining -= (long)count;
				if (error == null)
				{
					try
					{
						file.Write(this.buffer, 0, count);
					}
					catch (Exception exception)
					{
						error = exception.Message;
					}
				}
			}
		}
		finally
		{
			file.Close(remaining == 0L && error == null);
		}
		if (remaining > 0L)
		{
			return false;
		}
		if (this.ReadStream.ReadByte() != 0)
		{
			this.ReadLine();
		}
		if (this.timesReceived && error == null)
		{
			this.timesReceived = false;
			FileItem times = new FileItem();
			times.LastWriteTime = this.modificationTime;
			times.LastAccessTime = this.accessTime;
			times.Flags = ComponentPro.Net.Secure.Ssh.Internal.FileSystemInfoFlags.Times;
			try
			{
				this.operationCore.SetItemInfo(path, times);
			}
			catch (ServerException exception)
			{
				error = exception.Message;
			}
		}
		this.SendStatus((byte)(error == null ? 0 : 1), path, error);
		return true;
	}
}
