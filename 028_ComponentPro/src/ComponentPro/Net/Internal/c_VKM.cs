/*
 * Describes one TLS/SSL cipher suite as a fixed set of values: bulk cipher, MAC, whether CBC is
 * used, key and block sizes, export key size, protocol, key exchange and a suite code. The
 * constructor sets all of them and nothing changes them afterwards; the properties only read them
 * back. ToString builds a readable label from the stored values, and c_A1 is a shared instance
 * built with None or zero throughout.
 */
namespace ComponentPro.Net.Internal
{
	/// <summary>
	/// An instance of c_VKM represents a Crypto Suite.
	/// </summary>
	/// <exclude />
	internal class c_VKM
	{
		/// <summary>
		/// All sizes are zero here, so c_W0H is false and ToString prints a 0bit cipher; protocol
		/// None falls through to the SSL 3.0 label.
		/// </summary>
		internal static readonly c_VKM c_A1 = new c_VKM(c_WKM.c_A1, TlsSslMacAlgorithm.None, false, 0, 0, 0, 0, 0, 0, TlsSslProtocol.None, c_XKM.c_A1, c_LJM.c_TNM);
		private c_WKM cipherAlgorithm;
		private TlsSslMacAlgorithm macAlgorithm;
		private bool isCbc;
		/// <summary>
		/// keySize is counted in bytes, since ToString multiplies it by 8 to print bits.
		/// </summary>
		private int keyMaterialSize, expandedKeySize, keySize, blockSize, hashSize;
		private int exportKeySize;
		private TlsSslProtocol protocol;
		private c_XKM keyExchange;
		private c_LJM suiteCode;

		/// <summary>
		/// gets its bulk encryption algorithm
		/// </summary>
		public c_WKM c_TOM {
			get { return cipherAlgorithm; }
		}
		/// <summary>
		/// gets its MAC algorithm
		/// </summary>
		public TlsSslMacAlgorithm c_QOM {
			get { return macAlgorithm; }
		}
		public bool c_NOM {
			get { return isCbc; }
		}
		public int c_GOM {
			get { return keyMaterialSize; }
		}
		public int c_DSH {
			get { return expandedKeySize; }
		}
		public int c_TYJ {
		get { return keySize; }
		}
		public int c_MCC {
		get { return blockSize; }
		}
		public int c_YTK {
			get { return hashSize; }
		}
		public bool c_W0H {
			// Exportability is not stored as a flag; any positive export key size implies it.
			get { return exportKeySize > 0; }
		}
		internal int c_JSM {
			get { return exportKeySize; }
		}
		public TlsSslProtocol c_Y5C {
			get { return protocol; }
		}
		public c_XKM c_KSM {
			get { return keyExchange; }
		}
		public string c_MSM {
			get { return suiteCode.ToString(); }
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder ();

			// Any protocol other than TLS 1.1 or TLS 1.0, None included, is labelled SSL 3.0.
			// Example: TLS10 with RSA exchange, keySize 16 and CBC gives "TLS 1.0, RSA, 128bit
			// <cipher> in CBC mode, <mac>".
			switch (protocol) {
			case TlsSslProtocol.TLS11:
				builder.Append ("TLS 1.1");
				break;
			case TlsSslProtocol.TLS10:
				builder.Append ("TLS 1.0");
				break;
			default:
				builder.Append ("SSL 3.0");
				break;
			}

			builder.Append (", ");
			if (exportKeySize > 0) {
				builder.Append("Exportable ");
			}

			switch (keyExchange) {
			case c_XKM.c_AMM:
				builder.Append("DSS with ephemeral Diffie-Hellman");
				break;
			case c_XKM.c_ZKM:
				builder.Append("RSA with ephemeral Diffie-Hellman");
				break;
			default:
				builder.Append("RSA");
				break;
			}

			builder.Append(", ");
			builder.Append(keySize * 8);
			builder.Append("bit ");
			builder.Append(cipherAlgorithm);
			if (isCbc) {
				builder.Append(" in CBC mode");
			}
			builder.Append(", ");
			builder.Append(macAlgorithm);
			return builder.ToString();
		}

		/// <summary>
		/// The arguments are stored without checks; an exportKey above zero makes the suite report
		/// itself as exportable.
		/// </summary>
		internal c_VKM (c_WKM cipher, TlsSslMacAlgorithm mac, bool cbc,
			int keyMaterial, int expandedKey, int key, int block, int hash, int exportKey,
			TlsSslProtocol protocolVersion, c_XKM exchange, c_LJM code)
		{
			cipherAlgorithm = cipher;
			macAlgorithm = mac;
			isCbc = cbc;
			keyMaterialSize = keyMaterial;
			expandedKeySize = expandedKey;
			keySize = key;
			blockSize = block;
			hashSize = hash;
			exportKeySize = exportKey;
			protocol = protocolVersion;
			keyExchange = exchange;
			suiteCode = code;
		}
	}
}
