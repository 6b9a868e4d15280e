/*
 * Speaks the SCP control protocol over a SecureShellChannel for an Scp instance. Commands go out
 * either as a single code byte or as a line encoded by ScpMessage, and each server reply is read
 * as one header byte followed by text fields ending in a space or newline. ReadTill keeps bytes
 * read past a marker in a fixed read-ahead buffer, and Receive drains that buffer before touching
 * the channel, so file data arriving together with a header is not lost. SendFile sends the file
 * header, waits for a Null reply, streams the data and sends the end code; ReceiveFile takes an
 * already parsed file header, reads exactly its size, then exchanges the closing status.
 */
namespace ComponentPro.Net
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Text;

	using ComponentPro.Diagnostics;
	using ComponentPro.IO;

	internal class ScpConnection
	{
		/// <summary>
		/// Caps one parsed field: ReadTill throws ServerProtocolViolation when 2048 bytes are
		/// buffered without the marker.
		/// </summary>
		private const int ReadBufferSize = 2048;

		private readonly Scp scp;
		private readonly SecureShellChannel client;
		private System.ComponentModel.AsyncOperation asyncOp;

		// Constructor
		#region Constructor
		public ScpConnection(Scp scp, SecureShellChannel client, System.ComponentModel.AsyncOperation asyncOp)
		{
			this.scp = scp;
			this.client = client;
			this.asyncOp = asyncOp;
			this.buffer = new byte[ReadBufferSize];
		}
		#endregion

		#region Properties

		// Transfer state for reading
		private readonly byte[] buffer;
		/// <summary>
		/// Number of valid read-ahead bytes at the front of buffer; ReadTill adds to it, and both
		/// ReadTill and Receive consume from the front.
		/// </summary>
		private int stored;
		#endregion

		#region Protocol(SCP)

		private void Send(byte[] data, int index, int count)
		{
			client.Send(data, index, count);
		}

		/// <summary>
		/// Serves read-ahead bytes first and shifts the rest down: with 10 stored and count 4, it
		/// copies 4 and moves bytes 4..9 to 0..5. It then returns without also reading the channel,
		/// so the result can be shorter than count.
		/// </summary>
		private int Receive(byte[] data, int index, int count)
		{
			scp.VerifyInstanceState();

			int received = Math.Min(stored, count);
			if (received > 0)
			{
				Array.Copy(buffer, 0, data, index, received);
				stored -= received;
				Array.Copy(buffer, received, buffer, 0, stored);
				return received;
			}
			received = client.Receive(data, index, count);
			return received;
		}

		/// <summary>Reads till the specified end marker.</summary>
		/// <param name="endMarker">The end marker.</param>
		private string ReadTill(char endMarker)
		{
			// Bytes before appendFrom were searched on an earlier pass, so only newly received
			// bytes are scanned.
			int appendFrom = 0;
			while (true)
			{
				for (int i = appendFrom; i < stored; i++)
				{
					if (buffer[i] == endMarker)
					{
						// Each byte is compared against a char, so markers are single bytes. For
						// buffered text "0644 12 a" with a space marker, i is 4, the result is
						// 0644 and 5 bytes are dropped from the front.
						var data = scp.Encoding.GetString(buffer, 0, i);
						i++; // Excludes end marker.

						stored -= i;
						Array.Copy(buffer, i, buffer, 0, stored);

						return data;
					}
				}

				appendFrom = stored; // Already search entire buffer.

				int emptyCount = buffer.Length - stored;
				int c;
				if (emptyCount == 0)
				{
					// Too long buffer.
					throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
				}
				// Can add more data.
				c = client.Receive(buffer, stored, emptyCount);
				// A zero-byte receive is traced as a drop and raised as ConnectionClosed rather
				// than returning partial text.
				if (c == 0)
				{
					scp.WriteTrace(TraceEventType.Drop, TraceDirection.None, "This connection has been closed.");
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				}

				// A receive of 0 means the channel has been closed.
				stored += c;
			}
		}

		/// <summary>Sends the specified command to the server.</summary>
		/// <param name="message">Message to send.</param>
		public void SendCommand(ScpMessage message)
		{
			scp.VerifyInstanceState();

			// Null, Error and Fatal go out as their code byte alone; the four line commands are
			// serialized by ScpMessage; any other code throws before anything is sent.
			switch (message.Header8)
			{
				case ScpServerCommand.Null:
				case ScpServerCommand.Error:
				case ScpServerCommand.Fatal:
					this.Send(new byte[] { (byte)message.Header8 }, 0, 1);
					scp.WriteTrace(TraceEventType.Command, TraceDirection.Sent, ScpMessage.TryCatchScpCommandToString(message.Header8));
					return;

				case ScpServerCommand.SendFile:
				case ScpServerCommand.StartedDirectory:
				case ScpServerCommand.Warning:
				case ScpServerCommand.StartedTimes:
					var data = message.ToBytes(scp.Encoding);
					this.Send(data, 0, data.Length);
					scp.WriteTrace(TraceEventType.Command, TraceDirection.Sent, message.ToString());
					return;

				default:
					throw new InvalidOperationException("Invalid command.");
			}
		}

		/// <summary>Reads a response from the server.</summary>
		internal ScpMessage ReadResponse()
		{
			return ReadResponse(false);
		}

		/// <summary>Reads a response from the server.</summary>
		/// <param name="allowClosedConnection"><c>true</c> to return <c>null</c> when the connection has been closed.</param>
		internal ScpMessage ReadResponse(bool allowClosedConnection)
		{
			var header = new byte[1];
			// Goes through Receive, so a header already sitting in the read-ahead buffer is taken
			// first.
			int c = Receive(header, 0, 1);
			if (c == 0)
			{
				scp.WriteTrace(TraceEventType.Drop, TraceDirection.None, "This connection has been closed.");
				// Lets a caller treat a closed connection as a normal end by getting null back.
				if (allowClosedConnection)
				{
					return null;
				}
				throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
			}
			scp.PulseTimeoutWatch();

			var header8 = (ScpServerCommand)header[0];

			switch (header8)
			{
				case ScpServerCommand.Null:
					{
						string traceString = ScpMessage.TryCatchScpCommandToString(header8);
						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						return new ScpMessage(header8);
					}

				case ScpServerCommand.Warning:
					{
						// The warning text is read and discarded so the next read starts at a new
						// header.
						ReadTill('\n');

						string traceString = ScpMessage.TryCatchScpCommandToString(header8);
						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						return new ScpMessage(header8);
					}

				case ScpServerCommand.Error:
				case ScpServerCommand.Fatal:
					{
						var message = ReadTill('\n');

						string traceString = ScpMessage.TryCatchScpCommandToString(header8) + message;
						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						// Raised only after the trace and the CommandResponse event, so listeners
						// see the server's text first.
						throw new ScpException(message, ScpExceptionStatus.ProtocolError);
					}

				case ScpServerCommand.SendFile:
				case ScpServerCommand.StartedDirectory:
					{
						// Fields arrive as permission, size and name: "0644 1024 a.txt" plus a
						// newline gives 0644, 1024 and a.txt. The name is read up to the newline,
						// so it may contain spaces.
						var permission = ReadTill(' ');
						var size = ReadTill(' ');
						long realSize;
						if (!long.TryParse(size, out realSize))
						{
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
						}

						var name = ReadTill('\n');

						var result = new ScpMessage(header8, permission, realSize, name);

						string traceString = result.ToString();
						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						return result;
					}

				case ScpServerCommand.StartedTimes:
					{
						// Four fields arrive, and the second and fourth are read only to consume
						// them. For "100 0 200 0" the message gets modified time 100 and access
						// time 200.
						var mtime = ReadTill(' ');
						ReadTill(' ');
						var atime = ReadTill(' ');
						ReadTill('\n');

						long modifiedTime;
						if (!long.TryParse(mtime, out modifiedTime))
						{
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
						}

						long accessTime;
						if (!long.TryParse(atime, out accessTime))
						{
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
						}

						var result = new ScpMessage(header8, modifiedTime, accessTime);

						string traceString = result.ToString();
						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						return result;
					}

				default:
					{
						string traceString = ScpMessage.TryCatchScpCommandToString(header8);

						scp.WriteTrace(TraceEventType.Command, TraceDirection.Received, traceString);
						scp.OnCommandResponse(scp, new CommandResponseEventArgs(null, traceString, scp.AsyncOperation));

						throw new InvalidOperationException("Invalid command.");
					}
			}
		}
		#endregion

		#region TransferFile()

		internal long SendFile(System.ComponentModel.AsyncOperation asyncOp, string targetFileName, string sourceFileName, Stream fileSource, ProgressFileItem fileItem)
		{
			long transferred = 0;
			int bufferSize = 8 * 1024;
			var buffer = new byte[bufferSize];

			#region Send attributes.

			// The mode sent is always 0644, and the announced length is fileItem.Length.
			SendCommand(new ScpMessage((ScpServerCommand)(byte)ScpUserCommand.BeginCopiedFile, "0644", fileItem.Length, targetFileName));

			// Confirms reception.
			var confirm = ReadResponse();
			if (confirm.Header8 != ScpServerCommand.Null)
			{
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
			}
			#endregion

			#region Send data.

			// count carries the previous chunk size into each progress event, so the first event
			// reports 0.
			int count = 0;
			while (!fileItem.IsTransferCanceled())
			{
				var e = new FileSystemProgressEventArgs(asyncOp, TransferState.Transfer, transferred, count, fileItem);
				FileSystemProgressEventArgs.DoProgress(e);

				count = bufferSize;
				// With a known source length, each read is capped at what remains: for a Length of
				// 10000, reads ask for 8192, then 1808, then 0, which ends the file.
				if (fileItem.SourceMaxLength >= 0)
				{
					count = (int)Math.Min(fileItem.Length - transferred, count);
				}
				if (count > 0)
				{
					count = fileSource.Read(buffer, 0, count);
				}
				if (count == 0)
				{
					#region Send terminating character.

					SendCommand(new ScpMessage((ScpServerCommand)(byte)ScpUserCommand.EndCopiedFile));
					confirm = ReadResponse();
					if (confirm.Header8 != ScpServerCommand.Null)
					{
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
					}
					#endregion

					return transferred;
				}

				this.Send(buffer, 0, count);
				scp.WriteTrace(TraceEventType.Information, TraceDirection.Sent, "({0} bytes)", count);
				transferred += count;
			}

			#endregion

			// Reached only on cancellation: the bytes sent so far are returned without the end
			// code or the server's reply.
			return transferred;
		}

		internal long ReceiveFile(System.ComponentModel.AsyncOperation asyncOp, ref string sourceFileName, ScpMessage sendFileRequest, Stream fileTarget, ProgressFileItem fileItem)
		{
			long transferred = 0;
			var buffer = new byte[16384]; // Improves transfers over high speed links.

			((ScpFileInfo)fileItem.SourceFileInfo).sourceLength = sendFileRequest.RealSize;

			int count = 0;
			bool isTransferCanceled;
			while ((isTransferCanceled = fileItem.IsTransferCanceled()) == false)
			{
				// Progress is raised before the remaining-bytes check, so a final event with the
				// full count fires before the loop ends.
				long remains = sendFileRequest.RealSize - transferred;
				var e = new FileSystemProgressEventArgs(asyncOp, TransferState.Transfer, transferred, count, fileItem);
				FileSystemProgressEventArgs.DoProgress(e);
				if (remains == 0)
				{
					break;
				}

				// Never asks for more than remains, so the status byte that follows the data stays
				// for ReadResponse. For a RealSize of 20000, the reads ask for 16384 and then
				// 3616.
				count = (int)Math.Min(remains, buffer.Length);
				count = this.Receive(buffer, 0, count);
				if (count == 0)
				{
					scp.WriteTrace(TraceEventType.Drop, TraceDirection.None, "This connection has been closed.");
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				}

				scp.WriteTrace(TraceEventType.Information, TraceDirection.Received, "({0} bytes)", count);
				transferred += count;
				fileTarget.Write(buffer, 0, count);
			}

			// After a complete transfer, the server's Null status is required and then the
			// OkReceived code is sent; a cancelled transfer skips both.
			if (!isTransferCanceled)
			{
				var confirm = ReadResponse();
				if (confirm.Header8 != ScpServerCommand.Null)
				{
					throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
				}

				SendCommand(new ScpMessage((ScpServerCommand)(byte)ScpUserCommand.OkReceived));
			}

			return transferred;
		}
		#endregion

		#region Dispose()

		public void Close()
		{
			client.Close();
		}
		#endregion
	}
}
