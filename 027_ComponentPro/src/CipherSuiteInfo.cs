/*
 * Holds the fixed parameters of one cipher suite: the cipher, MAC, key exchange, protocol and the
 * sizes used to cut key material. The constructor sets every field once, and getters only read
 * them. Null is a shared instance with every size zero and every enum None. ToString turns the
 * fields into a readable sentence, while Name gives only the suite's enum name.
 */
using System.Text;
using ComponentPro;
using ComponentPro.Net;


internal class CipherSuiteInfo {
	/// <summary>
	/// Shared empty entry: all sizes are zero, so IsExportable is false for it.
	/// </summary>
	internal static readonly CipherSuiteInfo Null = new CipherSuiteInfo(CipherAlgorithm.None, ComponentPro.Net.TlsSslMacAlgorithm.None, false, 0, 0, 0, 0, 0, 0, ComponentPro.Net.TlsSslProtocol.None, KeyExchangeAlgorithm.None, ComponentPro.Net.TlsSslCipherSuite.None);
	
	

	private CipherAlgorithm cipherAlgorithm;
	public CipherAlgorithm CipherAlgorithm {
		get {
			return this.cipherAlgorithm;
		}
	}
	
	private ComponentPro.Net.TlsSslMacAlgorithm macAlgorithm;
	public ComponentPro.Net.TlsSslMacAlgorithm MacAlgorithm {
		get {
			return this.macAlgorithm;
		}
	}
	
	private bool isBlockCipher;
	public bool IsBlockCipher {
		get {
			return this.isBlockCipher;
		}
	}
	
	private int hashSize;
	public int HashSize {
		get {
			return this.hashSize;
		}
	}
	
	private int keyMaterialLength;
	public int KeyMaterialLength {
		get {
			return this.keyMaterialLength;
		}
	}
	
	/// <summary>
	/// ToString prints this value times 8 as the bit count, so a value of 16 shows as 128bit.
	/// </summary>
	private int keySize;
	public int KeySize {
		get {
			return this.keySize;
		}
	}
	
	private int ivSize;
	public int IvSize {
		get {
			return this.ivSize;
		}
	}
	
	private int blockSize;
	public int BlockSize {
		get {
			return this.blockSize;
		}
	}
	
	private int exportKeySize;
	public bool IsExportable {
		get {
			return this.exportKeySize > 0;
		}
	}
	internal int ExportKeySize {
		get {
			return this.exportKeySize;
		}
	}
	
	private ComponentPro.Net.TlsSslProtocol protocol;
	public ComponentPro.Net.TlsSslProtocol Protocol {
		get {
			return this.protocol;
		}
	}
	
	private KeyExchangeAlgorithm keyExchange;
	public KeyExchangeAlgorithm KeyExchange {
		get {
			return this.keyExchange;
		}
	}
	
	private ComponentPro.Net.TlsSslCipherSuite name;
	public string Name {
		get {
			// Returns the enum member's name, not the sentence built by ToString.
			return this.name.ToString();
		}
	}
	
	/// <summary>
	/// Builds the text in a fixed order: protocol, optional Exportable, key exchange, key bits and
	/// cipher, a CBC note for block ciphers, then the MAC. Example: TLS10, exportKeySize 5, the RSA
	/// default, keySize 16 and a block cipher give "TLS 1.0, Exportable RSA, 128bit &lt;cipher&gt;
	/// in CBC mode, &lt;mac&gt;".
	/// </summary>
	public override string ToString() {
		StringBuilder builder = new StringBuilder();
		switch (this.protocol) {
			case ComponentPro.Net.TlsSslProtocol.TLS11:
				builder.Append("TLS 1.1");
				break;
			case ComponentPro.Net.TlsSslProtocol.TLS10:
				builder.Append("TLS 1.0");
				break;
			// Any protocol other than the two TLS values, None included, prints as SSL 3.0.
			default:
				builder.Append("SSL 3.0");
				break;
		}
		builder.Append(", ");
		if (this.exportKeySize > 0) {
			builder.Append("Exportable ");
		}
		switch (this.keyExchange) {
			case KeyExchangeAlgorithm.DiffieHellmanDss:
				builder.Append("DSS with ephemeral Diffie-Hellman");
				break;
			case KeyExchangeAlgorithm.DiffieHellmanRsa:
				builder.Append("RSA with ephemeral Diffie-Hellman");
				break;
			// Every key exchange other than the two ephemeral Diffie-Hellman kinds prints as plain
			// RSA.
			default:
				builder.Append("RSA");
				break;
		}
		builder.Append(", ");
		builder.Append(this.keySize * 8);
		builder.Append("bit ");
		builder.Append(this.cipherAlgorithm);
		if (this.isBlockCipher) {
			builder.Append(" in CBC mode");
		}
		builder.Append(", ");
		builder.Append(this.macAlgorithm);
		return builder.ToString();
	}
	
	
	/// <summary>
	/// Stores every argument unchanged and checks no size, so callers must pass consistent values.
	/// </summary>
	internal CipherSuiteInfo(CipherAlgorithm cipherAlgorithm, ComponentPro.Net.TlsSslMacAlgorithm macAlgorithm, bool isBlockCipher, int hashSize, int keyMaterialLength, int keySize, int ivSize, int blockSize, int exportKeySize, ComponentPro.Net.TlsSslProtocol protocol, KeyExchangeAlgorithm keyExchange, ComponentPro.Net.TlsSslCipherSuite name) {
		this.cipherAlgorithm = cipherAlgorithm;
		this.macAlgorithm = macAlgorithm;
		this.isBlockCipher = isBlockCipher;
		this.hashSize = hashSize;
		this.keyMaterialLength = keyMaterialLength;
		this.keySize = keySize;
		this.ivSize = ivSize;
		this.blockSize = blockSize;
		this.exportKeySize = exportKeySize;
		this.protocol = protocol;
		this.keyExchange = keyExchange;
		this.name = name;
	}
}
