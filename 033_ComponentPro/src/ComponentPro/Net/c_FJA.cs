/*
 * Holds an immutable flag and version number pair, with a shared default instance whose flag is
 * true and version is zero.
 */
namespace ComponentPro.Net {
	internal class c_FJA {
		private readonly bool useNewVersion;
		private readonly int protocolVersion;

		public bool c_UXB {
			get {
				return useNewVersion;
			}
		}

		public int c_XYQ {
			get {
				return protocolVersion;
			}
		}

		internal c_FJA(bool enabled, int version) {
			useNewVersion = enabled;
			protocolVersion = version;
		}

		internal static readonly c_FJA c_TCI = new c_FJA( true, 0 );
	}
}
