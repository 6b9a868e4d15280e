using System.IO;

namespace ComponentPro.Net.Mail {
	/// <summary>
	/// Receives line pieces through c_Y8E, each marked with whether it ends a line. It writes them
	/// to the wrapped stream with one leading dot removed and detects the line holding only a dot.
	/// </summary>
	internal class SmtpMessageFormStream: c_D8E {
		private readonly System.IO.Stream innerStream;
		/// <summary>
		/// Counts the bytes actually written, including the CRLF added at each line end. Removed
		/// dots and the terminator line are not counted.
		/// </summary>
		private long bytesWritten = 0;
		private bool terminated = false;
		private bool dataAfterTermination = false;
		private bool atLineStart = true;
		/// <summary>
		/// When true, a CR inside a piece also ends a line.
		/// </summary>
		private bool splitAtCarriageReturn = false;

		public bool SplitAtCarriageReturn {
			get {
				return splitAtCarriageReturn;
			}
			set {
				splitAtCarriageReturn = value;
			}
		}

		public SmtpMessageFormStream(System.IO.Stream stream) {
			innerStream = stream;
		}

		// Number of written bytes on the underlying stream.
		public long BytesWritten {
			get {
				return this.bytesWritten;
			}
		}

		public bool IsTerminated {
			get {
				return this.terminated;
			}
		}

		public bool HasDataAfterTermination {
			get {
				return this.dataAfterTermination;
			}
		}

		/// <summary>
		/// Closing this stream also closes the wrapped stream.
		/// </summary>
		public override void Close() {
			base.Close();
			this.innerStream.Close();
		}
	
		/// <summary>
		/// Only the terminated flag is cleared; HasDataAfterTermination keeps its value.
		/// </summary>
		public void ResetTermination() {
			this.terminated = false;
		}

		protected override void c_Y8E(byte[] buffer, int offset, int count
			, bool lineEnd) {
		/********************************************************************/
		/*                                                                  */
		/* Writes SMTP message data to the underlying stream, removing the  */
		/* leading dot of each line and detecting the terminating dot line. */
		/********************************************************************/
			if (this.terminated) {
				// Data arriving after the terminator is still written; this flag only records that
				// it happened.
				this.dataAfterTermination = true;
			}

			// Split the data at carriage returns?
			if (this.splitAtCarriageReturn) {
				for (int index = 0; index < count; ++index) {
					if (buffer[offset + index] == '\r') {
						// Example: "ab\rcd" ending a line is written as "ab\r\n" and then
						// "cd\r\n". The CR itself is dropped.
						c_Y8E(buffer, offset, index, true);
						index++;
						offset += index;
						count -= index;
						// A trailing CR leaves nothing more to write; the line has already been
						// written with its CRLF.
						if (count == 0) {
							return;
						}
						// The loop's increment brings index back to 0, so the scan restarts at the
						// new offset.
						index = -1;
					}
				}
			}

			// Is it first line and starts with a dot.
			if (this.atLineStart && count > 0 && buffer[offset] == '.') {
				// A lone dot is the terminator line and is never written. Otherwise only the first
				// dot is removed, so "..x" becomes ".x".
				if (count == 1 && lineEnd) {
					// It's the message termination sequence
					// (dot followed by CRLF).
					this.terminated = true;
					this.dataAfterTermination = false;
					this.atLineStart = lineEnd;
					return;
				}
				offset++;
				count--;
			}
			// The dot check applies only to the first piece of a line. Later pieces of the same
			// line are written unchanged.
			this.atLineStart = lineEnd;

			// Write data.
			this.innerStream.Write(buffer, offset, count);
			this.bytesWritten += count;
			// The buffer carries no line ending of its own. CRLF is always appended, so output
			// line endings are CRLF whatever ended the input line.
			if (lineEnd) {
				this.innerStream.WriteByte((byte)'\r');
				this.innerStream.WriteByte((byte)'\n');
				this.bytesWritten += 2;
			}
		}
	}
}
