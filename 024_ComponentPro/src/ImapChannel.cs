/*
 * Carries one IMAP connection. The constructor connects a socket, Secure can wrap it in TLS, and
 * EnableFilters adds deflate compression in both directions. Once the TLS socket is set, every
 * poll, receive and send goes through it. ReadLine and Read share one receive buffer, so bytes
 * that ReadLine received past a line end are handed out first by a later Read. ImapList and
 * ImapListReader turn parenthesized response text into nested items and take literal bytes from
 * the ImapResponse by index.
 */
using System;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

internal class ImapChannel
{
	/// <summary>
	/// Initializes a new instance of the ImapChannel class.
	/// </summary>
	/// <param name="ownerImap">The instance of Imap component.</param>
	/// <param name="connectionParams">The connection parameters.</param>
	/// <param name="server">The server to connect to.</param>
	/// <param name="port">The port of the server to connect to.</param>
	public ImapChannel(Imap ownerImap, IStreamSocketFactory connectionParams, string server, int port)
	{
		// The parameters are replaced by the result of GetSocketFactory before a socket is made from them.
		connectionParams = NetworkHelpers.GetSocketFactory(connectionParams);
		
		owner = ownerImap;
		
		IStreamSocket sock = connectionParams.CreateSocket();
		// The owner's timeout is set before Connect so it also applies while connecting.
		sock.Timeout = owner.Timeout;
		sock.Connect(server, port);
		// The remote end point is copied once after connecting, so the property keeps returning it
		// after Close.
		remoteEndPoint = sock.RemoteEndPoint;
		socket = sock;
		
		owner.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Information, 0, "Connection established.");
	}
	
	public IStreamSocket Socket
	{
		get
		{
			return this.socket;
		}
	}
	
	public System.Net.EndPoint LocalEndPoint
	{
		get
		{
			return this.socket.LocalEndPoint;
		}
	}
	
	public System.Net.EndPoint RemoteEndPoint
	{
		get
		{
			return this.remoteEndPoint;
		}
	}
	
	public TlsSocket SecureSocket {
		get {
			return this.secureSocket;
		}
	}
	
	public void Close()
	{
		// The closed flag makes repeated calls do nothing. Only the TLS socket is closed when one
		// exists; otherwise the plain socket is closed.
		if (!this.closed) {
			if (this.secureSocket != null) {
				this.secureSocket.Close();
				this.closed = true;
				GC.SuppressFinalize(this);
			} else {
				this.socket.Close();
				this.closed = true;
				GC.SuppressFinalize(this);
			}
		}
	}
	
	public void Secure(ComponentPro.Net.SslConfig sslConfig)
	{
		this.secureSocket = new TlsSocket(this.socket);
		this.secureSocket.Parameters = sslConfig;
		this.secureSocket.Timeout = owner.Timeout;
		try {
			this.secureSocket.Secure();
		} catch {
			this.secureSocket.Close();
			this.secureSocket = null;
			throw;
		}
		
		owner.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Information, 0, "Connection secured.");
	}
	
	void WaitForCompletion(IAsyncResult asyncResult)
	{
		// Busy-waits with a 1 ms sleep, calling owner.CheckTimeout on each pass.
		while (!asyncResult.IsCompleted) {
			owner.CheckTimeout();
			System.Threading.Thread.Sleep(1);
		}
	}
	
	internal bool Poll(int microseconds)
	{
		IStreamSocket sock = this.socket;
		if (this.secureSocket != null) {
			sock = this.secureSocket;
		}
		
		return sock.Poll(microseconds, System.Net.Sockets.SelectMode.SelectRead);
	}

	public string ReadLine(out int bytesRead)
	{
		bytesRead = 0;
		
		// A complete line may already be buffered from an earlier receive, so the buffer is
		// searched before reading.
		int endPos = FindLineEnd(this.buffer, 0, this.bufferedCount);
		while (endPos < 0) {
			// Receive never returns 0, because it throws in that case, so each pass adds at least
			// one byte.
			int received = Receive(this.buffer, this.bufferedCount, this.buffer.Length - this.bufferedCount);
			
			this.bufferedCount += received;
			bytesRead += received;
			
			endPos = FindLineEnd(this.buffer, 0, this.bufferedCount);
			
			if (endPos >= 0)
				break;
			
			// A full buffer with no CRLF doubles, e.g. from 32768 to 65536 bytes, so lines longer
			// than the buffer can still be read.
			if (this.bufferedCount >= this.buffer.Length) {			
				byte[] temp = new byte[this.buffer.Length * 2];
				this.buffer.CopyTo(temp, 0);
				this.buffer = temp;
			}
		}
		
		System.String line;
		// endPos points just past the LF, so endPos - 2 bytes are decoded, leaving out CR and LF.
		// Example: "A1 OK" followed by CR LF gives endPos 7 and decodes 5 bytes. The 7 consumed
		// bytes are removed, and any remainder moves to the front.
		line = this.owner.Encoding.GetString(this.buffer, 0, endPos - 2);
		this.bufferedCount -= endPos;
		Array.Copy(this.buffer, endPos, this.buffer, 0, this.bufferedCount);
		
		return line;
	}
	
	static int FindLineEnd(byte[] data, int offset, int count)
	{
		int end = offset + count;
		// Starting at offset + 1 keeps data[i - 1] in range. A lone LF is not a line end.
		for (int i = offset + 1; i < end; i++) {
			if (data[i] == '\n' && data[i - 1] == '\r') {
				return i + 1;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The buffer starts at 32768 bytes. ReadLine may double it, and it never shrinks.
	/// </summary>
	private const int InitialBufferSize = 2 * 0x4000;
	private byte[] buffer = new byte[InitialBufferSize];
	private bool closed;
	private IStreamSocket socket;
	private System.Net.EndPoint remoteEndPoint;
	private int bufferedCount;
	private Imap owner;
	private TlsSocket secureSocket;

	DeflatingFilter outputFilter;
	InflatingFilter inputFilter;
	
	byte[] inputFilterBuffer;
	byte[] outputFilterBuffer;
	
	public void EnableFilters()
	{
		// After this call, Write deflates outgoing data and Receive inflates incoming data. The
		// raw input buffer is 49152 bytes and the output chunk buffer 4096.
		this.outputFilter = new DeflatingFilter();
		this.inputFilter = new InflatingFilter();
		this.inputFilterBuffer = new byte[6 * 0x2000];
		this.outputFilterBuffer = new byte[0x1000];
	}
	
	public int Read(byte[] data, int offset, int count)
	{
		// Buffered bytes are returned alone, even if fewer than count. The socket is read only
		// when the buffer is empty. Example: with 10 buffered and count 4, it copies 4 and moves
		// the other 6 to the front.
		int numGot = Math.Min(count, this.bufferedCount);
		if (numGot > 0) {
			Array.Copy(this.buffer, 0, data, offset, numGot);
			this.bufferedCount -= numGot;
			Array.Copy(this.buffer, numGot, this.buffer, 0, this.bufferedCount);
			return numGot;
		}
		
		return this.Receive(data, offset, count);
	}

	int Receive(byte[] data, int offset, int count)
	{
		int received;			
		
		while (true) {
			// Polling is skipped while the input filter already reports state OutputReady, so data it
			// holds is returned without waiting on the socket.
			if (this.inputFilter == null || this.inputFilter.State != DeflateFilterState.OutputReady) {
				bool readReady;
				while (true) {
					// Polls in one-second steps, calling owner.CheckTimeout between them, until data is
					// readable.
					readReady = Poll(1 * 1000 * 1000);
					if (readReady) {
						break;
					}
					owner.CheckTimeout();
				}
			}
			
			if (this.inputFilter == null) {
				if (this.secureSocket != null) {
					received = this.secureSocket.Receive(data, offset, count, System.Net.Sockets.SocketFlags.None);
				} else {
					received = this.socket.Receive(data, offset, count, System.Net.Sockets.SocketFlags.None);
				}
				break;
			} else if (this.inputFilter.State == DeflateFilterState.NeedsInput) {
				// Feeds raw socket data to the filter until its state leaves NeedsInput or the socket
				// reports 0 bytes.
				while (true) {
					if (this.secureSocket != null) {
						received = this.secureSocket.Receive(this.inputFilterBuffer, 0, this.inputFilterBuffer.Length, System.Net.Sockets.SocketFlags.None);
					} else {
						received = this.socket.Receive(this.inputFilterBuffer, 0, this.inputFilterBuffer.Length, System.Net.Sockets.SocketFlags.None);
					}
					
					if (received == 0) 
						break;
					
					this.inputFilter.Input(this.inputFilterBuffer, 0, received, DeflateFilterMode.Inflate);
					
					if (this.inputFilter.State != DeflateFilterState.NeedsInput) {
						break;
					}
					owner.CheckTimeout();
				}
			}
			
			if (this.inputFilter.State == DeflateFilterState.OutputReady) {
				received = this.inputFilter.Read(data, offset, count);
				break;
			}
			// A filter still in NeedsInput means the socket returned 0; this becomes the
			// connection-closed error below.
			if (this.inputFilter.State == DeflateFilterState.NeedsInput) {
				received = 0;
				break;
			}
			
			// Any filter state other than NeedsInput or OutputReady drops the filter and loops
			// again. Later data is then read from the socket without inflating.
			this.inputFilter.Release();
			this.inputFilter = null;
		}
		
		// Every path that ends with 0 bytes raises the connection-closed error here.
		if (received == 0) {
			owner.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Information, 0, "This connection has been closed.");
			throw new ImapException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
		}
		
		return received;
	}
	
	public void Write(byte[] data, int offset, int count)
	{
		if (this.outputFilter == null) {
			this.Send(data, offset, count);
			return;
		}
		
		// Each call feeds the data in DeflateFlush mode. Chunks of up to 4096 bytes are then sent
		// while the filter reports OutputReady.
		this.outputFilter.Input(data, offset, count, DeflateFilterMode.DeflateFlush);
		while (this.outputFilter.State == DeflateFilterState.OutputReady) {
			int numRead = this.outputFilter.Read(this.outputFilterBuffer, 0, this.outputFilterBuffer.Length);
			Send(this.outputFilterBuffer, 0, numRead);
		}
	}
	
	private void Send(byte[] data, int offset, int count)
	{
		// A socket Send may accept fewer bytes than asked, so this loops, advancing offset, until
		// count reaches 0.
		while (count > 0) {
			int sent;
			if (this.secureSocket != null) {
				sent = this.secureSocket.Send(data, offset, count, System.Net.Sockets.SocketFlags.None);
			} else {
				sent = this.socket.Send(data, offset, count, System.Net.Sockets.SocketFlags.None);
			}
			
			offset += sent;
			count -= sent;
		}
	}
}

/// <summary>
/// Holds the items of one parenthesized level: strings for atoms and quoted strings, byte arrays
/// for literals, nested ImapList instances, and null for NIL.
/// </summary>
internal class ImapList
{
	private readonly System.Collections.ArrayList items;
	private readonly System.Text.Encoding encoding;
	
	#region Public API
	public int Count
	{
		get { return this.items.Count; }
	}

	public object GetItem(int index)
	{
		return this.items[index];
	}

	public string GetString(int index)
	{
		// Nested lists and NIL items give null.
		return ToText(this.items[index], this.encoding);
	}

	public string GetString(int index, bool decodeHeader)
	{
		string result = this.GetString(index);
		if (decodeHeader && (result != null))
			result = ComponentPro.Net.Mail.Headers.HeaderUtil.DecodeEncodedWords(result);
		return result;
	}

	public static string ToText(object value, System.Text.Encoding textEncoding)
	{
		string text = value as string;
		if (text != null) {
			return text;
		}
		
		byte[] data = value as byte[];
		if (data != null) {
			return textEncoding.GetString(data, 0, data.Length);
		}
		
		return null;
	}
	
	#endregion
	
	public static ImapList Parse(
		string text,
		ImapResponse response,
		System.Text.Encoding textEncoding)
	{
		// The top level has no enclosing parentheses, so a ')' there raises a parsing error.
		return new ImapList(new ImapListReader(text), response, false, textEncoding);
	}

	private ImapList(
		ImapListReader reader,
		ImapResponse response,
		bool nested,
		System.Text.Encoding textEncoding)
	{
		// A nested list must start on '(' and returns after consuming its matching ')'. This
		// leaves the reader on the parent's next item.
		if (nested) {
			if (reader.Current != '(') {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			reader.Advance();
		}
		reader.SkipSpaces();
		
		items = new System.Collections.ArrayList();
		encoding = textEncoding;
		
		while (!reader.IsEnd) {
			switch (reader.Current) {
				case ')':
					if (!nested) {
						throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
					}
					reader.Advance();						
					return;
				case '(':
					ImapList arr = new ImapList(reader, response, true, this.encoding);
					items.Add(arr);
					break;
				case '{':
					// The number in braces is passed to GetLiteral as an index into the response's
					// literals. Example: "{0}" yields the first literal's bytes.
					int literalSize = reader.ReadLiteralSize();
					byte[] literalData = response.GetLiteral(literalSize);
					items.Add(literalData);
					break;
				case '\"':
					string tempStr = reader.ReadQuotedString();
					items.Add(tempStr);
					break;
				default:
					string word = reader.ReadAtom();
					// Only the exact upper-case atom NIL becomes null.
					if (string.Compare(word, "NIL") == 0) {
						items.Add(null);
					} else {
						items.Add(word);
					}
					break;
			}
			reader.SkipSpaces();
		}
		
		// Reaching the end inside a nested list means a '(' had no matching ')'.
		if (nested) {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}
	}
}

internal class ImapListReader
{
	private readonly string text;
	private int position;

	public ImapListReader(string text)
	{
		this.text = text;
	}

	public char Current
	{
		// At the end of the text the string indexer throws, so callers test IsEnd first.
		get { return this.text[this.position]; }
	}

	public void Advance()
	{
		if (this.IsEnd) {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}
		this.position++;
	}

	// quoted-string ::= DQUOTE *QUOTED-CHAR DQUOTE
	public string ReadQuotedString()
	{
		// Starts one past the opening quote. A backslash takes the next character literally, so
		// the quoted text a\"b yields a"b. Position ends after the closing quote.
		int i = position + 1;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		while (true) {
			if (i >= text.Length) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}

			char c = text[i];
			if ((c == '"')) {
				position = i + 1;
				return sb.ToString();
			} else if (c == '\\') {
				if (text.Length <= (i + 1)) {
					throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
				}
				sb.Append(text[i + 1]);
				++i;
			} else {
				sb.Append(text[i]);
			}

			++i;
		}
	}
	
	int ReadNumber()
	{
		int end = this.position;
		// Example: in "{12}" with position on '1', it reads "12" and stops on '}'.
		while (end < text.Length && char.IsNumber(text, end)) {
			end++;
		}
		
		// GetIntValue is passed -1, and ReadLiteralSize rejects negative values, so an empty number is
		// refused there.
		int value = ImapUtil.GetIntValue(this.text.Substring(this.position, end - this.position), -1);

		this.position = end;
		return value;
	}

	public bool IsEnd
	{
		get { return this.position >= this.text.Length; }
	}

	public void SkipSpaces()
	{
		if (this.position >= this.text.Length) {
			return;
		}
		
		// Only the space character is skipped.
		while (this.text[this.position] == ' ') {
			this.position++;
			if (this.position >= this.text.Length) {
				return;
			}
		}
	}

	public int ReadLiteralSize()
	{
		// Skips '{'. A number and a closing '}' must follow, and position ends just after '}'.
		this.position++;
		if (this.position >= this.text.Length) {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}

		int value = this.ReadNumber();
		if (this.position >= this.text.Length) {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}
		
		if (this.text[this.position] != '}') {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}

		this.position++;
		if (value < 0) {
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}
		
		return value;
	}

	public string ReadAtom()
	{
		// An atom ends at a space, '(', ')', '{' or the end of the text. It is never empty,
		// because ImapList calls this only on other characters.
		int end = this.text.IndexOfAny(new char[] {' ', ')', '{', '('}, this.position);
		if (end < 0) {
			end = this.text.Length;
		}

		string atom = this.text.Substring(this.position, end - this.position);
		this.position = end;
		return atom;
	}
}
