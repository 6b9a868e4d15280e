/*
 * Hosts the SSH subsystem modules of one SshServerCore, one module per subsystem name, and tracks
 * its sessions under a lock. The nested TransportDataBroker answers the transport's negotiation
 * queries. These cover host keys by algorithm name, key-exchange, cipher, MAC and compression
 * lists, and Diffie-Hellman sizes and groups. The broker reads SecureShellConfig and
 * DiffieHellmanParametersCache on every call, so replacing either one affects later negotiations.
 * Host keys come from the core's HostKeyStorage, split into plain keys and keys that carry an
 * X.509 certificate.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net.Servers.Core {
	class SshModuleHost : ServerModuleHost {
		#region Fields

		private DiffieHellmanParametersCache _diffieHellmanParametersCache;
		private readonly TransportDataBroker _transportDataBroker;
		private int _nextSessionId;
		private readonly int _instanceId;
		private readonly SshServerCore _serverCore;
		private readonly Type _coreType;
		/// <summary>
		/// Guarded by _lockSync. Readers get a copy through GetSessions.
		/// </summary>
		private readonly Dictionary<int, ServerSession> _sessions;
		private SecureShellConfig _secureShellConfig;
		private readonly Dictionary<string, SshSubsystemModule> _subsystemHandlers;
		private readonly object _lockSync = new object();

		#endregion

		#region Constructors

		public SshModuleHost(SshServerCore owner)
			: base(owner) {
			_serverCore = owner;
			_coreType = _serverCore.GetType();
			_instanceId = _serverCore.InstanceId;
			_sessions = new Dictionary<int, ServerSession>();
			_secureShellConfig = new SecureShellConfig();
			_transportDataBroker = new TransportDataBroker(owner, this);
			_subsystemHandlers = new Dictionary<string, SshSubsystemModule>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The type check and the name check both run before base.Add, so a rejected module is
		/// never registered anywhere.
		/// </summary>
		protected internal override void Add(ServerModule module) {
			SshSubsystemModule module2 = module as SshSubsystemModule;
			if (module2 == null) {
				throw new NotSupportedException("This module cannot be hosted as an SSH subsystem.");
			}
			if (_subsystemHandlers.ContainsKey(module2.SubsystemName)) {
				throw new InvalidOperationException("Module of same kind is already bound.");
			}
			_subsystemHandlers.Add(module2.SubsystemName, module2);
			base.Add(module);
		}

		/// <summary>
		/// Copies the sessions under the lock, so callers such as CloseAllSessions can iterate
		/// without holding it while sessions change.
		/// </summary>
		internal override IEnumerable<ServerSession> GetSessions() {
			var list = new List<ServerSession>();
			lock (_lockSync) {
				foreach (var s in _sessions.Values) {
					list.Add(s);
				}
			}
			return list;
		}

		/// <summary>
		/// The X509 flag is removed and then used to choose between plain keys and certificate
		/// keys. Rsa alone returns the first uncertified key whose KeyAlgorithm is Rsa. Rsa|X509
		/// skips uncertified keys and returns the first key with an RSA certificate. Only RSA and
		/// DSA certificates can match. The first match in storage order wins, and the result is
		/// null when nothing matches.
		/// </summary>
		private SecureShellPrivateKey GetHostKey(SecureShellHostKeyAlgorithm algorithm) {
			bool x509 = (algorithm.HasFlag(SecureShellHostKeyAlgorithm.X509));
			algorithm &= (~SecureShellHostKeyAlgorithm.X509);
			var hostKeys = _serverCore.HostKeyStorage;
			for (int i = 0; i < hostKeys.Count; i++) {
				var key = hostKeys[i];
				KeyCertificate certificate = key.Certificate;
				if (certificate == null) {
					if (!x509 && key.KeyAlgorithm == algorithm) {
						return key;
					}
					continue;
				}
				if (!x509) {
					continue;
				}
				switch (certificate.KeyAlgorithm) {
					case KeyAlgorithm.Rsa:
						if (algorithm == SecureShellHostKeyAlgorithm.Rsa) {
							return key;
						}
						break;
					case KeyAlgorithm.Dsa:
						if (algorithm == SecureShellHostKeyAlgorithm.Dss) {
							return key;
						}
						break;
				}
			}
			return null;
		}


		protected internal override bool Remove(ServerModule module) {
			if (base.Remove(module)) {
				// Add admits only SshSubsystemModule, so the cast holds for any module this host
				// added.
				_subsystemHandlers.Remove(((SshSubsystemModule)module).SubsystemName);
				return true;
			}
			return false;
		}

		internal override void CloseAllSessions() {
			var sessions = GetSessions();
			foreach (var s in sessions) {
				s.Close();
			}
		}

		#endregion

		#region Properties

		internal DiffieHellmanParametersCache DiffieHellmanParametersCache {
			get { return _diffieHellmanParametersCache; }
			set {
				// Null is replaced with a new cache on the default range, so the getter never
				// returns null after this setter has run.
				if (value == null) {
					value = new DiffieHellmanParametersCache();
				}
				_diffieHellmanParametersCache = value;
			}
		}

		internal SecureShellConfig SecureShellConfig {
			get { return _secureShellConfig; }
			set {
				// Null is replaced with a default configuration, so the broker never reads a null
				// config after this setter has run.
				if (value == null) {
					value = new SecureShellConfig();
				}
				_secureShellConfig = value;
			}
		}


		/// <summary>
		/// Wraps the host key chosen for a negotiation. GetTransportInfo passes the negotiated
		/// host-key algorithm name in as clientName, and that name is then used when signing.
		/// </summary>
		private class SshTransportInfo : ChannelTransportInfo {
			#region Fields

			private readonly string _clientName;
			private readonly SecureShellPrivateKey _key;
			
			#endregion

			#region Constructors

			public SshTransportInfo(SecureShellPrivateKey key, string clientName) {
				_key = key;
				_clientName = clientName;
			}
			#endregion

			#region Methods

			public byte[] GetPublicKey() {
				return _key.GetPublicKey();
			}

			public byte[] CreateSignatureBlob(byte[] data) {
				return _key.GetSignature(data, _clientName, false);
			}
			#endregion

		}

		private class TransportDataBroker : ISshTransportDataProvider, ITransportDataProvider {
			#region Fields

			private readonly SshServerCore _serverCore;
			private readonly SshModuleHost _owner;

			#endregion

			#region Constructors

			public TransportDataBroker(SshServerCore serverCore, SshModuleHost owner)
				: base() {
				_serverCore = serverCore;
				_owner = owner;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Maps SSH algorithm names to key kinds. Every RSA name, SHA-2 variants included,
			/// resolves to the same RSA key, and x509v3 names require a certificate key. Unknown
			/// names return null.
			/// </summary>
			private SecureShellPrivateKey GetHostKey(string algorithmName) {
				switch (algorithmName) {
					case "rsa-sha2-512":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Rsa);
					case "rsa-sha2-256":
					case "ssh-rsa-sha256@ssh.com":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Rsa);
					case "ssh-rsa":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Rsa);
					case "ssh-dss":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Dss);
					case "x509v3-sign-rsa-sha256@ssh.com":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Rsa | SecureShellHostKeyAlgorithm.X509);
					case "x509v3-sign-rsa":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Rsa | SecureShellHostKeyAlgorithm.X509);
					case "x509v3-sign-dss":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Dss | SecureShellHostKeyAlgorithm.X509);
					case "ssh-ed25519":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Ed25519);
					case "ecdsa-sha2-nistp256":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Ecdsa256);
					case "ecdsa-sha2-nistp384":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Ecdsa384);
					case "ecdsa-sha2-nistp521":
						return _owner.GetHostKey(SecureShellHostKeyAlgorithm.Ecdsa521);
					default:
						return null;
				}
			}

			ChannelPayloadProcessor ITransportDataProvider.CreatePayloadProcessor(ChannelDataPriority priority) {
				// Each payload processor is bound to the session that the priority object carries.
				var session = (ServerSession)priority.CproObject2;
				return new SecureShellServerPayloadProcessor(_serverCore, _owner, session);
			}

			ISshTransportDataProvider ITransportDataProvider.GetDataProvider() {
				return this;
			}

			int[] ISshTransportDataProvider.GetDiffieHellmanKeySizes() {
				// The cache's supported sizes are filtered by the configured minimum. For example,
				// a minimum of 2048 on the default range yields 2048 through 4096 in steps of 512.
				return _owner.DiffieHellmanParametersCache.GetSupportedKeySizes(_owner.SecureShellConfig.MinimumDiffieHellmanKeySize);
			}

			ISshCompressor ISshTransportDataProvider.CreateCompressor(string algorithmName) {
				// Only "zlib" gets a compressor; "none" and any other name return null. Each call
				// builds a new compressor with the compression level configured at that moment.
				if (algorithmName != "zlib") {
					return null;
				}
				var config = _owner.SecureShellConfig;
				return new ZlibCompressor(config.CompressionLevel);
			}

			ChannelTransportInfo ISshTransportDataProvider.GetTransportInfo(string hostKeyAlgorithm) {
				var key = GetHostKey(hostKeyAlgorithm);
				return new SshTransportInfo(key, hostKeyAlgorithm);
			}

			string[] ISshTransportDataProvider.GetServerKeyExchangeAlgorithms() {
				var config = _owner.SecureShellConfig;
				return config.GetKeyExchangeAlgorithms(false);
			}

			string[] ISshTransportDataProvider.GetServerHostKeyAlgorithms() {
				var config = _owner.SecureShellConfig;
				// Uncertified keys add their own algorithm flags to ssh. Certificate keys add Rsa
				// or Dss to x509, and other certificate algorithms add nothing. The config turns
				// both flag sets into names.
				SecureShellHostKeyAlgorithm ssh = 0, x509 = 0;
				var hostKeys = _serverCore.HostKeyStorage;
				for (int i = 0; i < hostKeys.Count; i++) {
					var key = hostKeys[i];
					KeyCertificate certificate = key.Certificate;
					if (certificate == null) {
						ssh |= key.KeyAlgorithm;
						continue;
					}
					switch (certificate.KeyAlgorithm) {
						case KeyAlgorithm.Rsa:
							x509 |= SecureShellHostKeyAlgorithm.Rsa;
							break;
						case KeyAlgorithm.Dsa:
							x509 |= SecureShellHostKeyAlgorithm.Dss;
							break;
					}
				}
				return config.GetHostKeyAlgorithms(false, ssh, x509);
			}

			string[] ISshTransportDataProvider.GetServerEncryptionAlgorithms() {
				var config = _owner.SecureShellConfig;
				// The configured names serve two purposes: they allow plain "arcfour", and they
				// filter and order the final list.
				var methodNames = config.GetEncryptionAlgorithms();
				List<string> result = new List<string>();
				// Candidates are built CTR before CBC, with larger key sizes first inside each
				// cipher.
				if (config.EncryptionModes.HasFlag(EncryptionMode.Ctr)) {
					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Aes)) {
						result.AddRange(new[] {
							"aes256-ctr", "aes192-ctr", "aes128-ctr"
						});
					}
					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.TripleDes)) {
						result.AddRange(new[] {
							"3des-ctr"
						});
					}

					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Twofish)) {
						result.AddRange(new[] {
							"twofish256-ctr", "twofish192-ctr" , "twofish128-ctr"
						});
					}

					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Blowfish)) {
						result.AddRange(new[] {
							"blowfish-ctr"
						});
					}
				}

				if (config.EncryptionModes.HasFlag(EncryptionMode.Cbc)) {
					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Aes)) {
						result.AddRange(new[] {
							"aes256-cbc", "aes192-cbc", "aes128-cbc"
						});
					}
					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.TripleDes)) {
						result.AddRange(new[] {
							"3des-cbc"
						});
					}

					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Twofish)) {
						result.AddRange(new[] {
							"twofish256-cbc", "twofish192-cbc" , "twofish128-cbc", "twofish-cbc"
						});
					}

					if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.Blowfish)) {
						result.AddRange(new[] {
							"blowfish-cbc"
						});
					}
				}

				if (config.EncryptionAlgorithms.HasFlag(EncryptionAlgorithm.StreamCipher)) {
					result.AddRange(new[] {
						"arcfour256", "arcfour128"
					});
					// Plain arcfour is offered only when the configured names list it explicitly.
					if (methodNames != null && Array.IndexOf(methodNames, "arcfour") >= 0) {
						result.Add("arcfour");
					}
				}
				// An explicit list narrows the candidates to the names in both lists, in the
				// config's order. For example, config names {"aes128-cbc","aes256-ctr","foo"} with
				// AES and both modes enabled give {"aes128-cbc","aes256-ctr"}. With no list, the
				// candidate order stands.
				if (methodNames != null) {
					List<string> singleResult = new List<string>();
					foreach (var methodName in methodNames) {
						if (result.Contains(methodName)) {
							singleResult.Add(methodName);
						}
					}
					result = singleResult;
				}
				return result.ToArray();
			}

			string[] ISshTransportDataProvider.GetServerMacAlgorithms() {
				var config = _owner.SecureShellConfig;
				return config.GetMacAlgorithms(false, true);
			}

			string[] ISshTransportDataProvider.GetServerCompressionAlgorithms() {
				var config = _owner.SecureShellConfig;
				List<string> result = new List<string>();
				// "none" is always offered first, and zlib is appended only when compression is
				// enabled.
				result.Add("none");
				if (config.EnableCompression) {
					result.Add("zlib");
				}
				return result.ToArray();
			}

			ChannelTransportSubsystem ISshTransportDataProvider.CreateSubsystemProcessor(string name, bool wantReply) {
				// A null name yields no subsystem processor.
				if (name == null) {
					return null;
				}
				return new ChannelTransportSubsystem(name, wantReply);
			}

			bool ISshTransportDataProvider.GetDiffieHellmanParameters(int keySize, out DiffieHellmanParameters parameters) {
				var config = _owner.SecureShellConfig;
				// Sizes below the configured minimum are refused before the cache is consulted.
				if (keySize < config.MinimumDiffieHellmanKeySize) {
					parameters = default(DiffieHellmanParameters);
					return false;
				}
				parameters = _owner.DiffieHellmanParametersCache.GetDiffieHellmanParameters(keySize);
				return true;
			}
			#endregion

			/// <summary>
			/// Built by CreateCompressor with the compression level taken from SecureShellConfig at
			/// that call.
			/// </summary>
			private class ZlibCompressor : ISshCompressor {
				#region Fields

				private ZlibDeflater _deflater;
				private ZlibInflater _inflater;
				private bool _initialized;
				private readonly CompressionBuffer _buffer;
				private readonly int _level;

				#endregion

				#region Constructors

				public ZlibCompressor(int level) {
					_buffer = new CompressionBuffer();
					_level = level;
				}

				#endregion
			}
		}

		#endregion
	}
}
