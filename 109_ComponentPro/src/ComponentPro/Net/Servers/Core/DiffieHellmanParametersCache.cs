/*
 * Keeps Diffie-Hellman groups per key size, within a key-size range that defaults to 512 to 4096
 * bits and admits only multiples of 512. AddToCache checks the size against that range and appends
 * the group to that size's list. TryGetDiffieHellmanParameters returns the first group cached for
 * a size. If none is cached, it falls back to BouncyCastle's standard groups for 1024, 2048, 3072
 * and 4096 bits. The array of supported sizes is rebuilt each time the range changes, so
 * GetSupportedKeySizes always follows the latest SetDiffieHellmanKeySizeRange.
 */
using System.Collections.Generic;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net.Servers.Core {
	public class DiffieHellmanParametersCache {
		private int _maxSize;
		private Dictionary<int, List<DiffieHellmanParameters>> _lists;
		private int _maxKeySize;
		private int _minKeySize;
		private int[] _supportedKeySizes;

		// The shared cache SftpSshServerConfig starts with.
		public static readonly DiffieHellmanParametersCache Instance = new DiffieHellmanParametersCache();

		public DiffieHellmanParametersCache() {
			_minKeySize = 512;
			_maxKeySize = 4096;
			_lists = new Dictionary<int, List<DiffieHellmanParameters>>();
			// Must run after the range is set: GetSupportedKeySizes loops over _supportedKeySizes,
			// which stays null until this call fills it.
			UpdateSupportedKeySizes();
		}

		internal void AddToCache(DiffieHellmanParameters parameters, int keySize) {
			EnsureKeySize(keySize);
			List<DiffieHellmanParameters> list;
			_lists.TryGetValue(keySize, out list);
			// TryGetValue leaves list null for a size never seen, so the first add for a size
			// creates its list. Adding the same group twice keeps both entries.
			if (list == null) {
				list = new List<DiffieHellmanParameters>();
				_lists.Add(keySize, list);
			}
			list.Add(parameters);
		}

		/// <summary>
		/// A group of the size: one added to the cache, else the well-known group of that size (RFC 2409, RFC 3526);
		/// false when there is none.
		/// </summary>
		internal bool TryGetDiffieHellmanParameters(int keySize, out DiffieHellmanParameters parameters) {
			List<DiffieHellmanParameters> list;
			// A cached group always wins over the standard one, and only the first entry of a size
			// is returned; later additions for that size are never handed out.
			if (_lists.TryGetValue(keySize, out list) && list.Count > 0) {
				parameters = list[0];
				return true;
			}
			Org.BouncyCastle.Crypto.Parameters.DHParameters group;
			switch (keySize) {
				case 1024: group = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc2409_1024; break;
				case 2048: group = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc3526_2048; break;
				case 3072: group = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc3526_3072; break;
				case 4096: group = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc3526_4096; break;
				// Sizes with no standard group, such as 1536 or 2560, fail with default parameters
				// unless a group of that size was cached.
				default: parameters = default(DiffieHellmanParameters); return false;
			}
			// ToByteArrayUnsigned yields the big-endian magnitude without a sign byte.
			parameters.P = group.P.ToByteArrayUnsigned();
			parameters.G = group.G.ToByteArrayUnsigned();
			// A standard group outside the current range still fills P and G but reports false.
			// For example, with the range set to 2048..4096, a request for 1024 returns false.
			return IsSupportedKeySize(keySize);
		}

		public void Clear() {
			_lists.Clear();
		}

		public void GetDiffieHellmanKeySizeRange(out int minKeySize, out int maxKeySize) {
			minKeySize = _minKeySize;
			maxKeySize = _maxKeySize;
		}

		public int[] GetSupportedKeySizes(int minSize) {
			var sizes = new List<int>();
			for (int i = 0; i < _supportedKeySizes.Length; ++i) {
				int size = _supportedKeySizes[i];
				// For example, minSize 2048 on the default range gives 2048, 2560, 3072, 3584 and
				// 4096.
				if (size >= minSize) {
					sizes.Add(size);
				}
			}
			return sizes.ToArray();
		}

		private void UpdateSupportedKeySizes() {
			List<int> result = new List<int>();
			int[] keySizes = { 512, 1024, 1536, 2048, 2560, 3072, 3584, 4096 };
			for (int i = 0; i < keySizes.Length; i++) {
				int size = keySizes[i];
				if (IsSupportedKeySize(size)) {
					result.Add(size);
				}
			}
			_supportedKeySizes = result.ToArray();
		}

		public bool IsSupportedKeySize(int keySize) {
			// Masking with 511 tests for a multiple of 512: 1536 & 511 is 0 and passes, while 1000
			// & 511 is 488 and fails.
			return (keySize & (512 - 1)) == 0 && keySize >= _minKeySize && keySize <= _maxKeySize;
		}

		public void SetDiffieHellmanKeySizeRange(int minKeySize, int maxKeySize) {
			// Only the bounds are checked here. A minimum such as 600 is accepted, and the
			// smallest supported size then becomes 1024.
			if (minKeySize < 512 || maxKeySize > 4096 || maxKeySize < minKeySize) {
				throw new System.InvalidOperationException("Invalid key size range.");
			}
			_minKeySize = minKeySize;
			_maxKeySize = maxKeySize;
			UpdateSupportedKeySizes();
		}

		/// <summary>
		/// Applies the same three tests as IsSupportedKeySize, but throws with a separate message
		/// for each.
		/// </summary>
		private void EnsureKeySize(int size) {
			if ((size & (512 - 1)) != 0) {
				throw new System.InvalidOperationException("Key cache only supports key sizes that are multiple of 512.");
			}
			if (size < _minKeySize) {
				throw new System.InvalidOperationException("Key is too short.");
			}
			if (size > _maxKeySize) {
				throw new System.InvalidOperationException("Key is too long.");
			}
		}
	}
}
