using System;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net {
	#region Channel implementation.
	internal class SshClientChannelImpl : SecureShellCommonChannel {
		#region

		internal SshClientChannelImpl(Socket socket, Type protocol,
			int readWriteTimeout, int blockSize, SecureShellAlgorithmProvider algorithmProvider,
			SecureShellService service, SecureShellCredentials credentials)
			: base(socket, protocol, readWriteTimeout, blockSize,
			SecureShellChannelSide.Client) {

			if (socket == null)
				throw new ArgumentNullException("socket");

			if (algorithmProvider == null)
				throw new ArgumentNullException("algorithmProvider");

			if (service == null)
				throw new ArgumentNullException("service");

			if (credentials == null)
				throw new ArgumentNullException("credentials");

			this.algorithmProvider = algorithmProvider;
			this.service = service;
			this.credentials = credentials;
		}

		#endregion

		#region Channel API.

		internal override SecureShellAuthenticationController GetAuthentication()
		{
			return new ClientAuthentication(this, service.ServiceName,
				credentials);
		}

		protected internal virtual void OnServerPublicKey(
			SecureShellPublicKey serverKey)
		{
			// Check parameters.
			if (serverKey == null)
				throw new ArgumentNullException("serverKey");

			// Get the handler.
			SecureShellLoginPublicKey validator =
				this.serverLoginPublicKey;

			// Not set.
			if (validator == null)
				return;

			// Validate the key.
			if (!validator.Validate(serverKey))
				throw new SshServerKeyExchangeException(false, SecureShellStatus.KeyExchangeFailed,
					"Server key was rejected.");
		}

		internal SecureShellService GetServerService(string name)
		{
			if (name != service.ServiceName)
				throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
					"Service name mismatch.");

			return service;
		}

		internal void DisplayBanner(string message)
		{
			EventHandler<BannerEventArgs> handler =
				Banner;

			if (handler != null)
				handler(this, new BannerEventArgs(null, message));
		}

		internal override SecureShellKex GetKeyExchanger(
			string algorithmName, string hostKeyAlgorithm)
		{
			switch (algorithmName)
			{
				// Variable groups.
				case "diffie-hellman-group-exchange-sha256":
				case "diffie-hellman-group-exchange-sha1":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm);

				// Fixed groups.
				case "diffie-hellman-group1-sha1":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 2);
				case "diffie-hellman-group14-sha1":
				case "diffie-hellman-group14-sha256":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 14);
				case "diffie-hellman-group15-sha512":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 15);
				case "diffie-hellman-group16-sha512":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 16);
				case "diffie-hellman-group17-sha512":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 17);
				case "diffie-hellman-group18-sha512":
					return new SecureShellClientKexVariableGroups(this, hostKeyAlgorithm, 18);

				// Unknown KEX.
				default:
					return null;
			}
		}

		internal override SecureShellDispatch CreateDispatch()
		{
			return new SecureShellDispatch(
				this.algorithmProvider, this, SecureShellChannelSide.Client);
		}

		/// <summary>
		/// Gets or sets a <see cref="ComponentPro.Net.SecureShellPublicKey"/>
		/// validating handler.
		/// </summary>
		/// <value>
		/// A <see cref="ComponentPro.Net.SecureShellPublicKey"/>
		/// validating handler.
		/// </value>
		/// <remarks>
		/// <para>
		/// The <see cref="SshClientChannelImpl.OnServerPublicKey"/>
		///  method validates an SSH server public key by using the
		/// specified <see cref="ComponentPro.Net.SecureShellPublicKey"/>
		/// validating handler.
		/// </para>
		/// <para>
		/// If this handler is set to null, every server key is accepted.
		/// </para>
		/// </remarks>
		public SecureShellLoginPublicKey LoginPublicKeyValidationHandler
		{
			get
			{
				return this.serverLoginPublicKey;
			}
			set
			{
				this.serverLoginPublicKey = value;
			}
		}

		/// <summary>
		/// Called when the server sends a banner message.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Usually servers send banner to the users (i.e. login) to specify the
		/// server present usage, rights or restrictions.
		/// </para>
		/// <para>
		/// Clients pass this message to an interactive user.
		/// </para>
		/// </remarks>
		public event EventHandler<BannerEventArgs> Banner;

		#endregion

		#region Members.

		private SecureShellLoginPublicKey serverLoginPublicKey;
		private readonly SecureShellAlgorithmProvider algorithmProvider;
		private readonly SecureShellService service;
		private readonly SecureShellCredentials credentials;

		#endregion
	}

	#endregion

	#region Utilities.
	// Authentication support.
	internal partial class ServerAuthentication : SecureShellAuthenticationController {

		public ServerAuthentication(SshServerChannelImpl channel,
			SecureShellServerProvider provider, SecureShellSspiContext sspiContext)
		{
			this.channel = channel;
			this.authenticator = provider.CreateAuthenticator(channel);
			this.sspiContext = sspiContext;

			// Get tries.
			maxTries = channel.MaxAuthenticationAttempts;
			if (maxTries <= 0)
				maxTries = 32767;

			if (authenticator == null)
				throw new SshServerKeyExchangeException(
					true, SecureShellStatus.ByApplication,
					"Authentication is not possible.");
		}

		public void SetBanner(string banner)
		{
			// Normalize line endings.
			if (banner != null)
				banner = banner.Replace("\r", "").Trim();

			// Nothing to show.
			if (string.IsNullOrEmpty(banner))
			{
				message = null;
				return;
			}

			message = banner + "\n";
		}

		public override string UserName
		{
			get
			{
				return userName;
			}
		}


		public override bool Dispatch(SecureShellPacketType messageType,
			SecureShellData input)
		{
			// Check for authentication request.
			if (messageType == SecureShellPacketType.UserAuthRequest)
			{
				SecureShellUserAuthRequest request =
					new SecureShellUserAuthRequest(input);

				return DispatchRequest(request);
			}

			// Check for answers to the prompts.
			if (messageType == SecureShellPacketType.UserAuthInfoResponse && manager != null)
			{
				// Get authentication info.
				SecureShellInfoResponse request1 =
					new SecureShellInfoResponse(input);

				return DispatchInfoResponse(request1);
			}

			// No other packed expected.
			throw new SshServerKeyExchangeException(
				true, SecureShellStatus.ProtocolError,
				"Unexpected packet.");
		}

		public override SecureShellService GetService()
		{
			return channel.GetService(serviceName, user);
		}

		#region Utilities.

		private void SendServerNames()
		{
			// Define prompt texts.
			string nameText, instructionText;
			string[] texts;
			bool[] flags;

			// Get prompt texts.
			manager.GetPrompt(out nameText,
				out instructionText, out texts, out flags);

			// Send names.
			channel.Write(new SecureShellNamesAuthenticationRequest(
				nameText, instructionText, texts, flags));
		}

		private void SendServerError()
		{
			// Decrement number of attempts.
			maxTries--;

			// We are out of attempts.
			if (maxTries <= 0)
				throw new SshServerKeyExchangeException(
					true, true,
					SecureShellStatus.ByApplication,
					"Too many authentication attempts.");

			// Show failure message.
			SendFailure();
		}

		private void SendFailure()
		{
			channel.Write(new SecureShellAuthenticationFailureRequest(
				false, this.getMethods));
		}

		#endregion

		#region Password prompts.

		private class PasswordAuthenticationManager : SecureShellAuthenticationManager
		{
			private readonly string serviceName;
			private SecureShellUser user;
			private bool prompted;
			private readonly SecureShellAuthenticator authenticator;
			private readonly EndPoint remote;
			private readonly string userName;

			public PasswordAuthenticationManager(SecureShellAuthenticator authenticator,
				string userName, string serviceName, EndPoint remote)
			{
				this.authenticator = authenticator;
				this.userName = userName;
				this.serviceName = serviceName;
				this.remote = remote;
			}

			SecureShellUser SecureShellAuthenticationManager.GetUser()
			{
				return user;
			}

			void SecureShellAuthenticationManager.GetPrompt(out string nameText,
				out string instructionText, out string[] texts, out bool[] flags)
			{
				// Prompt only once.
				if (prompted)
				{
					nameText = null;
					instructionText = null;
					texts = null;
					flags = null;
					return;
				}

				prompted = true;
				nameText = "";
				instructionText = "";
				texts = new string[] { "Password: " };
				flags = new bool[1];
			}

			bool SecureShellAuthenticationManager.Authenticate(string[] answers)
			{
				if (answers.Length == 1 && user == null)
				{
					string password = answers[0];
					user = authenticator.Login(userName, serviceName, remote, password);
					return user != null;
				}

				return false;
			}

			void SecureShellAuthenticationManager.Reset()
			{
				user = null;
			}
		}

		#endregion

		#region Members.

		private SecureShellAuthenticationManager manager;
		private string[] getMethods;
		private bool firstAttempt;

		private string serviceName;
		private SecureShellUser user;

		private string userName;

		private string message;

		private readonly SshServerChannelImpl channel;
		private readonly SecureShellAuthenticator authenticator;

		private int maxTries;

		private readonly SecureShellSspiContext sspiContext;

		#endregion

	}

	#endregion
}
