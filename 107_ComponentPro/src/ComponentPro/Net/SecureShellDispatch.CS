using System.Security.Cryptography;

namespace ComponentPro.Net {
	internal class SecureShellDispatch {
		private SecureShellTransform incomingTransform;
		private string incomingCipherName;
		private byte[] sharedSecret;
		private byte[] exchangeHash;
		private byte[] clientKexInit;
		private byte[] serverKexInit;
		private SecureShellKex kex;
		private string kexAlgorithm;
		private string hostKeyAlgorithm;
		private SecureShellTransform outgoingTransform;
		private string outgoingCipherName;
		private bool kexPending;
		private byte[] sessionId;
		private int incomingSequence;
		private bool keysChanged;
		private ICryptoTransform decryptor;
		private int outgoingSequence;
		private string compressionAlgorithm;
		private readonly SecureShellAlgorithmProvider algorithmProvider;
		private readonly SecureShellChannelSide side;
		private readonly SecureShellCommonChannel channel;

		public SecureShellDispatch(SecureShellAlgorithmProvider algorithmProvider,
			SecureShellCommonChannel channel, SecureShellChannelSide side) {
			this.algorithmProvider = algorithmProvider;
			this.channel = channel;
			this.side = side;
		}

		public SecureShellKexInit CreateKexInit() {
			string[] keyExchangeAlgorithms = algorithmProvider.GetKeyExchangeAlgorithms();
			string[] hostKeyAlgorithms = algorithmProvider.GetServerHostKeyAlgorithms();
			string[] encryptionAlgorithms = algorithmProvider.GetEncryptionAlgorithms();
			string[] macAlgorithms = algorithmProvider.GetMacAlgorithms();
			string[] compressionAlgorithms = algorithmProvider.GetCompressionAlgorithms();
			return new SecureShellKexInit(keyExchangeAlgorithms, hostKeyAlgorithms,
				encryptionAlgorithms, macAlgorithms, compressionAlgorithms);
		}

		public byte[] SessionId {
			get { return sessionId; }
		}
	}
}
