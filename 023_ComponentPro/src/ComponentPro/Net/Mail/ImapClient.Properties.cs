namespace ComponentPro.Net.Mail {
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Threading;
	using System.Net;
	using System.Net.Sockets;
	using ComponentPro.Net;

	#region "IMAP-related flags, enumerations, interfaces, etc.".
	/// <summary>
	/// <para>Defines a <see cref="ComponentPro.Net.Mail.ImapClient">ImapClient</see> object that can be used to 
	/// connect to an IMAP4 server, search for message, download messages, upload messages, and/or manage IMAP mailboxes/folders.</para>
	/// </summary>
	public partial class ImapClient : System.ComponentModel.Component {

		/// <summary>
		/// Gets the username for logging in to Imap Server previously used during login or authentication.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UserName {
			get { return c_SLC; }
		}

		/// <summary>
		/// Gets server name connected by ImapClient object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ServerName {
			get { return c_POC; }
		}

		/// <summary>
		/// Gets extended IMAP features (such as ANNOTATE, ACL, IDLE, etc.) supported by current server.
		/// </summary>
		/// <remarks>
		/// NoteThis property can be used after connection to the server and login process are completed.
		/// Otherwise, an exception will be thrown.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImapFeatures SupportedFeatures {
			get {
				// Each getter that calls c_B9E does so under the c_Q2B lock, so the state check
				// and the field read happen together; the remarks above note the exception thrown
				// when not connected or logged in.
				lock (c_Q2B) {
					c_B9E();
					return c_D8E;
				}
			}
		}

		/// <summary>
		/// Indicates whether to enable UIDPLUS extension support. By default, this property is true.
		/// </summary>
		[DefaultValue(true), Description("Indicates whether to enable UIDPLUS extension support. By default, this property is true."), Category("Features")]
		public bool UseUniqueIdPlus {
			// The Use* properties each set or clear a single ImapFeatures bit in c_T7E and leave
			// the others as they are.
			get { return ((c_T7E & ImapFeatures.UniqueIdPlus) != 0); }
			set {
				if (value) {
					c_T7E = (c_T7E | ImapFeatures.UniqueIdPlus);
				}
				else {
					c_T7E = (c_T7E & ~ImapFeatures.UniqueIdPlus);
				}
			}
		}

		/// <summary>
		/// Indicates whether to enable LITERAL+ extension support. By default, this property is true.
		/// </summary>
		[DefaultValue(true), Description("Indicates whether to enable LITERAL+ extension support. By default, this property is true."), Category("Features")]
		public bool UseLiteralPlus {
			get { return ((c_T7E & ImapFeatures.LiteralPlus) != 0); }
			set {
				if (value) {
					c_T7E = (c_T7E | ImapFeatures.LiteralPlus);
				}
				else {
					c_T7E = (c_T7E & ~ImapFeatures.LiteralPlus);
				}
			}
		}


		/// <summary>
		/// Indicates whether to enable IDLE/DONE command support. By default, this property is true.
		/// </summary>
		[DefaultValue(true), Description("Indicates whether to enable IDLE/DONE command support. By default, this property is true."), Category("Features")]
		public bool UseIdle {
			get { return ((c_T7E & ImapFeatures.Idle) != 0); }
			set {
				if (value) {
					c_T7E = (c_T7E | ImapFeatures.Idle);
				}
				else {
					c_T7E = (c_T7E & ~ImapFeatures.Idle);
				}
			}
		}

		/// <summary>
		/// Indicates whether to enable enable XLIST command support. By default, this property is true.
		/// </summary>
		
		[ DefaultValue(true), Description("Indicates whether to enable enable XLIST command support. By default, this property is true."),
		Category("Features")]
		public bool UseXlist {
			get { return ((c_T7E & ImapFeatures.Xlist) != 0); }
			set {
				if (value) {
					c_T7E = (c_T7E | ImapFeatures.Xlist);
				}
				else {
					c_T7E = (c_T7E & ~ImapFeatures.Xlist);
				}
			}
		}

		/// <summary>
		/// Indicates whether to enable Compression extension support. By default, this property is false.
		/// </summary>
		[ DefaultValue(false), Description("Indicates whether to enable Compression extension support. By default, this property is false."),
		Category("Features")]
		public bool UseCompression {
			get { return ((c_T7E & ImapFeatures.Compression) != 0); }
			set {
				if (value) {
					c_T7E = (c_T7E | ImapFeatures.Compression);
				}
				else {
					c_T7E = (c_T7E & ~ImapFeatures.Compression);
				}
			}
		}

		/// <summary>
		/// Gets a list of authentication methods supported by current server.
		/// </summary>
		/// <remarks>
		/// Note: This property can be called after connecting to the Imap server. Otherwise, an exception will be thrown.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MailClientAuthenticationMethod[] SupportedAuthenticationMethods {
			get {
				lock (c_Q2B) {
					c_B9E();
					return c_C8E;
				}
			}
		}

		/// <summary>
		/// Gets/sets the length of time before a synchronous operation (like logging in or 
		/// downloading a message) times out.
		/// </summary>
		[DefaultValue(60000), Description("Specifies the length of time before the operation times out."), Category("Behavior")]
		public int Timeout {
			get {
				return c_KSC;
			}
			set {
				// -1 is the only negative value accepted; anything lower is rejected instead of
				// being clamped.
				if (value < -1) {
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}
					
				// Values below 1 (0 or -1) all mean no timeout and are stored as -1; positive
				// values under a second are raised to 1000 ms, so 250 becomes 1000 while 0 becomes
				// -1.
				if (value < 1) {
					value = -1;
				}
				else if (value < 1000) {
					value = 1000;
				}
				// The new value is stored between c_Q8E and c_S8E, the same pairing used by the
				// other setters that change connection settings; keep the store between these two
				// calls.
				c_Q8E();
				c_KSC = value;
				c_S8E();
			}
		}

		/// <summary>
		/// Specifies the length of time before the abort operation times out.
		/// </summary>
		[ DefaultValue(3000), Description("Specifies the length of time before the abort operation times out."), Category("Behavior")]
		public int AbortTimeout {
			get {
				return c_S7E;
			}
			set {
				// There is no infinite value here: anything under 1000 ms, including zero and
				// negatives, becomes 1000.
				if (value < 1000) {
					value = 1000;
				}
				c_Q8E();
				c_S7E = value;
				c_S8E();
			}
		}

		/// <summary>
		/// Gets/sets a value indicating wherher to accept invalid/unparsable MIME messages.
		/// </summary>
		[DefaultValue(false), Description("Indicates wherher to accept invalid/unparsable MIME messages."), 
		Category("Behavior")]
		public bool AcceptInvalidMime {
			get {
				return ((c_GPC & ImapOptions.IgnoreUnparsableHeaders) != 0);
			}
			set {
				if (value) {
					// One switch covers two options: turning it on sets both the unparsable-header
					// and unparsable-signature flags, and turning it off clears both, while the
					// getter reads only the header flag.
					c_GPC |= ImapOptions.IgnoreUnparsableHeaders | ImapOptions.IgnoreUnparsableSignatures;
				}
				else {
					c_GPC &= ~(ImapOptions.IgnoreUnparsableHeaders | ImapOptions.IgnoreUnparsableSignatures);
				}
			}
		}

		/// <summary>
		/// <para>Determines whether to use BODY.PEEK instead of BODY when downloading messages with DownloadMailMessage or DownloadMessage method. </para>
		/// <note> The Seen flag will not be set if this property is set to true when downloading messages.</note>
		/// </summary>
		[DefaultValue(false), Description("Indicates whether to use BODY.PEEK instead of BODY when downloading messages with DownloadMailMessage or DownloadMessage method. The Seen flag will not be set if this property is set to true when downloading messages."), Category("Behavior")]  
		public bool DontSetSeenFlagAfterDownload {
			get {
				return ((c_GPC & ImapOptions.UsePeekForGetMessage) != 0);
			}
			set {
				if (value) {
					c_GPC |= ImapOptions.UsePeekForGetMessage;
				}
				else {
					c_GPC &= ~ImapOptions.UsePeekForGetMessage;
				}
			}
		}

		/// <summary>
		/// Gets informations about current(selected) mailbox (Read only condition, Recent and New messages count, etc.).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Mailbox WorkingMailbox {
			get {
				lock (c_Q2B) {
					c_B9E();
					return c_F8E;
				}
			}
		}

		/// <summary>
		/// Gets or sets the proxy used to connect to the server. A default proxy object is created on first access.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WebProxyEx Proxy {
			get {
				lock (c_Q2B) {
					// Created lazily under the lock, so two threads reading Proxy at the same time
					// get the same instance.
					if (c_KXE == null) {
						c_KXE = new WebProxyEx();
					}
					return c_KXE as WebProxyEx;
				}
			}
			set {
				// Null is rejected, so after a set the getter never has to create a replacement
				// proxy.
				if (value == null) {
					throw new ArgumentNullException("value");
				}
					
				c_Q8E();
				c_KXE = value;
				c_S8E();
			}
		}

		/// <summary>
		/// Gets or sets the default encoding used by ImapClient. This property should be set before connecting
		/// to the Server.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Encoding Encoding {
			get {
				return c_CRC;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
					
				c_Q8E();
				// The client keeps the instance it was given; the summary asks for it to be set
				// before connecting.
				c_CRC = (Encoding) value;
				c_S8E();
			}
		}
		/// <summary>
		/// Gets a value indicating the current state of the email client.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MailClientState State {
			get {
				return c_O1B;
			}
		}

		/// <summary>
		/// Gets the network endpoint as an IP address and port number from which a local connection was made. 
		/// </summary>
		/// <remarks>
		/// Note: This property can be used after connecting to the Server. Otherwise, an exception will be thrown.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EndPoint LocalEndPoint {
			get {
				lock (c_Q2B) {
					c_B9E();
					return c_JSC.c_KOC;
				}
			}
		}

		/// <summary>
		/// Gets the network endpoint as an IP address and port number to which a local connection was made. 
		/// </summary>
		/// <remarks>
		/// Note: This property can be used after connecting to the Server. Otherwise, an exception will be thrown.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EndPoint RemoteEndPoint {
			get {
				lock (c_Q2B) {
					c_B9E();
					return c_JSC.c_MOC;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether client is authenticated to Server or not.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAuthenticated {
			get {
				return c_A8E;
			}
		}

		/// <summary>
		/// Characters treated as mailbox wildcards, '*' and '%'.
		/// </summary>
		private static readonly char[] MailboxWildcards = new char[2] { '*', '%'};
		/// <summary>
		/// Gets a value indicating whether a transport connection is established between the 
		/// client and server or not.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsConnected {
			get {
				// Once disposed this throws rather than returning false.
				if (c_O1B == MailClientState.Disposed) {
					throw new ObjectDisposedException(c_RS);
				}

				// c_Z7E false means no connection was made, so no socket check is needed;
				// otherwise c_CFF does a live check and any SocketException reported counts as
				// disconnected.
				if (! c_Z7E) {
					return false;
				}
					
				// Truly check it's still connected.
				SocketException se;
				se = c_CFF();
				return (se == null);
			}
		}

		/// <summary>
		/// Gets a value indicating whether a secure (SSL) connection is established 
		/// between the client and the server.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsSecured {
			get {
				lock (c_Q2B) {
					c_B9E();
					return c_J8E;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the Login and StartSecureSession
		/// methods use clear-text authentication.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ClearTextLoginDisabled {
			get {
				return c_E8E;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the client is performing a 
		/// synchronous method or not.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsBusy {
			get {
				return c_W7E;
			}
		}
	}
	#endregion
}
