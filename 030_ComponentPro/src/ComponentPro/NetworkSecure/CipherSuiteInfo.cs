/*
 * Holds the fixed parameters of one SSL/TLS cipher suite as read-only values set once through the
 * constructor: bulk cipher, MAC, CBC flag, key material, IV, block and export key sizes, protocol
 * version and key exchange. Callers read them through getters, and ToString builds a readable
 * description from the same fields.
 */
using System;
using ComponentPro.Resources;
using ComponentPro.Net;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// This class defines a SSL/TLS cipher suite with properties of encryption algorithm, 
	/// block cipher mode, cipher algorithm strength, authentication method, message 
	/// digest, key exchange suite, and SSL/TLS protocol version.
	/// </summary>
    [Serializable]
    internal class CipherSuiteInfo
	{
        /// <summary>
        /// Placeholder with no cipher, no MAC and no key exchange, and every size set to zero.
        /// Because its export key size is 0, IsExportable is false for it.
        /// </summary>
        internal static readonly CipherSuiteInfo Null =
            new CipherSuiteInfo(CipherAlgorithm.None, MacAlgorithm.None, false, 0, 0, 0, 0, 0, 0, CipherSuiteVersion.None, KeyExchangeAlgorithm.None, CipherSuiteId.None);

		internal CipherSuiteInfo(
			CipherAlgorithm cipher, MacAlgorithm hash, bool isCbc,
            int keyMaterialSize, int expandedKeyMaterialSize, int effectiveKeySize, int ivSize, int blockSize, int exportKeySize,
			CipherSuiteVersion version, KeyExchangeAlgorithm keyExchange, CipherSuiteId suite )
		{
			_cipher  = cipher;
			_hash = hash;
			_isCbc = isCbc;
			_keyMaterialSize = keyMaterialSize;
			_expandedKeyMaterialSize = expandedKeyMaterialSize;
			_effectiveKeySize = effectiveKeySize;
			_ivSize = ivSize;
			_blockSize = blockSize;
			_exportKeySize = exportKeySize;
			_version = version;
			_keyExchange = keyExchange;
			_suite = suite;
		}


		public CipherAlgorithm Cipher {
			get {
				return _cipher;
			}
		}

		public MacAlgorithm Hash {
			get {
				return _hash;
			}
		}

		public bool IsCbc {
			get {
				return _isCbc;
			}
		}

		public int KeyMaterialSize {
			get {
				return _keyMaterialSize;
			}
		}

		public int ExpandedKeyMaterialSize {
			get {
				return _expandedKeyMaterialSize;
			}
		}

		public int EffectiveKeySize {
			get {
				return _effectiveKeySize;
			}
		}

		public int IvSize {
			get {
				return _ivSize;
			}
		}

		public int BlockSize {
			get {
				return _blockSize;
			}
		}

		/// <summary>
		/// A suite counts as exportable only when it has a positive export key size; zero, as in
		/// Null, means not exportable.
		/// </summary>
		public bool IsExportable {
			get {
				return _exportKeySize > 0;
			}
		}

        internal int ExportKeySize
        {
			get {
				return _exportKeySize;
			}
		}

		public CipherSuiteVersion Version {
			get {
				return _version;
			}
		}

		public KeyExchangeAlgorithm KeyExchange {
			get {
				return _keyExchange;
			}
		}

		/// <summary>
		/// Returns the enum member name of the suite identifier, so the text is whatever that
		/// member is called.
		/// </summary>
		public string Name {
			get {
				return _suite.ToString();
			}
		}


		/// <summary>
		/// Builds "version, key exchange, key size and cipher, MAC". For example, TLS10 with export
		/// key size 5, DheRsa, effective key size 5 and CBC gives "TLS 1.0, Exportable RSA with
		/// ephemeral Diffie-Hellman, 40bit ", then the cipher name, " in CBC mode, " and the MAC
		/// name.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			switch (_version)
			{
				case CipherSuiteVersion.TLS11:
					builder.Append("TLS 1.1");
					break;
				case CipherSuiteVersion.TLS10:
					builder.Append("TLS 1.0");
					break;
				// Every version other than TLS 1.1 and TLS 1.0, including None, is shown as SSL
				// 3.0.
				default:
					builder.Append("SSL 3.0");
					break;
			}

			builder.Append(", ");

			if (_exportKeySize > 0) {
				builder.Append("Exportable ");
			}
			switch (_keyExchange)
			{
				case KeyExchangeAlgorithm.DheDss:
					builder.Append("DSS with ephemeral Diffie-Hellman");
					break;
				case KeyExchangeAlgorithm.DheRsa:
					builder.Append("RSA with ephemeral Diffie-Hellman");
					break;
				// Any key exchange other than the two ephemeral variants, None included, is shown
				// as RSA.
				default:
					builder.Append("RSA");
					break;
			}

            builder.Append(", ");
			// The effective key size is stored in bytes; multiplying by 8 prints bits, so 16
			// becomes 128bit.
			builder.Append(_effectiveKeySize*8);
			builder.Append("bit ");
            builder.Append(_cipher);

			if (_isCbc) {
			    builder.Append(" in CBC mode");
			}

			builder.Append(", ");
            builder.Append(_hash);

			return builder.ToString();
		}


		private CipherAlgorithm _cipher;

		private MacAlgorithm _hash;

		private bool _isCbc;

		private int _keyMaterialSize;

        private int _expandedKeyMaterialSize;

        private int _effectiveKeySize;

        private int _ivSize;

        private int _blockSize;

        private int _exportKeySize;

		private CipherSuiteVersion _version;

		private KeyExchangeAlgorithm _keyExchange;

		private CipherSuiteId _suite;
	}
}
