using ComponentPro.Security.Authentication;

namespace ComponentPro.Net {
	class SecureShellSspiServerKex : SecureShellServerKexVariableGroups {
		private byte[] inputToken;
		private byte[] outputToken;
		private byte[] integrityToken;
		private SspiAuthentication securityContext;

		public SecureShellSspiServerKex(
			SshServerChannelImpl channel, SecureShellSspiContext context,
			SecureShellAlgorithmProvider algorithmProvider, SecureShellPrivateKey hostKey)
			: base(channel, algorithmProvider, hostKey) {
				securityContext = context.GetAuthentication();
		}

		public SecureShellSspiServerKex(
			SshServerChannelImpl channel, SecureShellSspiContext context,
			SecureShellAlgorithmProvider algorithmProvider, SecureShellPrivateKey hostKey, int group)
			: base(channel, algorithmProvider, hostKey, group) {
				securityContext = context.GetAuthentication();
		}
	}

	// Security context used by the Kerberos key exchange.
	class SecureShellSspiContext {
		private SspiAuthentication authentication;

		public SecureShellSspiContext(string package, string target) {
			authentication = new SspiAuthentication(package, SspiTargetDataRepresentation.Native,
				target, SspiContextRequirement.MutualAuthentication, null, null, null);
		}

		public SspiAuthentication GetAuthentication() {
			return authentication;
		}
	}
}
