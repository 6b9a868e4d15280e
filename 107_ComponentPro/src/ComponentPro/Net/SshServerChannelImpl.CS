using System;
using System.Net.Sockets;

namespace ComponentPro.Net {
	#region channel implementation

	internal class SshServerChannelImpl : SecureShellCommonChannel
	{
		internal SshServerChannelImpl(Socket socket, Type protocol,
									int readWriteTimeout, int blockSize,
									SecureShellServerProvider provider)
			: base(socket, protocol, readWriteTimeout, blockSize, SecureShellChannelSide.Server)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (provider == null)
				throw new ArgumentNullException("provider");

			this.provider = provider;
		}

		internal override SecureShellAuthenticationController GetAuthentication()
		{
			ServerAuthentication authentication = new ServerAuthentication(this, provider, sspiContext);
			authentication.SetBanner(banner);
			return authentication;
		}

		internal SecureShellService GetService(string serviceName, SecureShellUser user)
		{
			if (serviceName != "ssh-connection")
				throw new SshServerKeyExchangeException(
					true, SecureShellStatus.ServiceNotAvailable,
					"Service not supported by the server.");

			return new SecureShellConnectionService(user);
		}

		internal override SecureShellKex GetKeyExchanger(string algorithmName, string hostKeyAlgorithm)
		{
			SecureShellAlgorithmProvider algorithmProvider = provider.GetAlgorithmProvider();
			SecureShellPrivateKey hostKey = algorithmProvider.GetHostKey(hostKeyAlgorithm);
			if (hostKey == null)
				throw new SshServerKeyExchangeException(
					false, SecureShellStatus.ByApplication,
					"Server key not found.");

			// Kerberos key exchange needs a security context.
			if (algorithmName.StartsWith("gss-", StringComparison.Ordinal))
				sspiContext = new SecureShellSspiContext("Kerberos", "host/server.example");
			else
				sspiContext = null;

			switch (algorithmName)
			{
				// Elliptic curves.
				case "ecdh-sha2-nistp256":
					return new SecureShellServerEcDhKex(this, algorithmProvider, hostKey, "1.2.840.10045.3.1.7", 256);
				case "ecdh-sha2-nistp384":
					return new SecureShellServerEcDhKex(this, algorithmProvider, hostKey, "1.3.132.0.34", 384);
				case "ecdh-sha2-nistp521":
					return new SecureShellServerEcDhKex(this, algorithmProvider, hostKey, "1.3.132.0.35", 521);
				case "curve25519-sha256@libssh.org":
					return new SecureShellServerEcDhKex(this, algorithmProvider, hostKey, "curve25519", 256);

				// Variable groups.
				case "diffie-hellman-group-exchange-sha256":
				case "diffie-hellman-group-exchange-sha1":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey);

				// Fixed groups.
				case "diffie-hellman-group1-sha1":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 2);
				case "diffie-hellman-group14-sha256":
				case "diffie-hellman-group14-sha1":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 14);
				case "diffie-hellman-group15-sha512":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 15);
				case "diffie-hellman-group16-sha512":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 16);
				case "diffie-hellman-group17-sha512":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 17);
				case "diffie-hellman-group18-sha512":
					return new SecureShellServerKexVariableGroups(this, algorithmProvider, hostKey, 18);

				// Kerberos groups.
				case "gss-gex-sha256-toWM5Slw5Ew8Mqkay+al2g==":
				case "gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey);
				case "gss-group1-sha1-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 2);
				case "gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==":
				case "gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 14);
				case "gss-group15-sha512-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 15);
				case "gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 16);
				case "gss-group17-sha512-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 17);
				case "gss-group18-sha512-toWM5Slw5Ew8Mqkay+al2g==":
					return new SecureShellSspiServerKex(this, sspiContext, algorithmProvider, hostKey, 18);

				// Not found.
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns a SecureShellDispatch instance.
		/// </summary>
		internal override SecureShellDispatch CreateDispatch()
		{
			return new SecureShellDispatch(
				provider.GetAlgorithmProvider(), this, SecureShellChannelSide.Server);
		}

		public string Banner
		{
			get
			{
				return banner;
			}
			set
			{
				banner = value;
			}
		}

		public int MaxAuthenticationAttempts
		{
			get
			{
				return maxAuthenticationAttempts;
			}
			set
			{
				maxAuthenticationAttempts = value;
			}
		}

		#region Members.

		private string banner;
		private int maxAuthenticationAttempts;
		private readonly SecureShellServerProvider provider;
		private SecureShellSspiContext sspiContext;

		#endregion
	}

	#endregion
}
