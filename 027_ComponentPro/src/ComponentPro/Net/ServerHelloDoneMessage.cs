namespace ComponentPro.Net
{
	/// <summary>
	/// (TLS/SSL) handshake message: SERVERHELLODONE - Server only
	/// </summary>
	internal class ServerHelloDoneMessage : c_ZB
	{
		public override int c_OKB // message length with handshake message header
		{
			get {
				// This message has no body, only the 4 bytes counted before it.
				return 4;
			}
		}

		public override void c_PKB ( // pack the message
									 byte[] buffer,
									 int offset // starting position
									 ) {
			base.c_PKB (buffer, offset);
		}

		/// <summary>
		/// constructs the message by wrapping received data bytes
		/// </summary>
		/// <param name="data">buffer containing the message</param>
		/// <param name="start">position where message starts</param>
		/// <param name="messageLength">message length</param>
		public ServerHelloDoneMessage ( byte[] data, int start, int messageLength ) : base (c_NC.G) { }

		/// <summary>
		/// construct message by do nothing
		/// </summary>
		public ServerHelloDoneMessage() : base (c_NC.G) { }
	}
}
