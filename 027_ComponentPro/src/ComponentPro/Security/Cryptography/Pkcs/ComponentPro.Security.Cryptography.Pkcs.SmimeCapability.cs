/*
 * Holds an S/MIME capability as an identifier plus optional encoded parameters. It is built either
 * from an identifier value and raw parameter bytes, or filled element by element through c_ALD,
 * where index 0 creates the identifier, index 1 the parameters, and any other index yields null.
 * c_ZBB rejects a capability that has no identifier. c_EOC writes the identifier, followed by the
 * parameters only when they exist.
 */
namespace ComponentPro.Security.Cryptography.Pkcs {

	public class SmimeCapability : global::c_ZK {

		private global::c_PN oid;
		private global::c_WK parameters;

		internal SmimeCapability() {
		}

		internal SmimeCapability(global::c_SP oidValue)
		:this(oidValue, (byte[])null) {
		}

		/// <summary>
		/// A null encodedParameters leaves parameters null, so Parameters returns null and c_EOC
		/// emits only the identifier.
		/// </summary>
		internal SmimeCapability(global::c_SP oidValue, byte[] encodedParameters)
		{
			this.oid = new global::c_PN(oidValue);
			if (encodedParameters != null) {
				global::c_WK element = new global::c_WK();
				global::c_CM.c_QWC((global::c_ZK)element, encodedParameters);
				this.parameters = element;
			}
		}

		internal global::c_SP OidValue {
			get {
				return (this.oid.c_YNC);
			}
		}

		public byte[] Parameters {
			get {
				return ((this.parameters == null) ? (byte[])null
				                                  : (this.parameters.c_ZNC));
			}
		}

		internal global::ComponentPro.Security.Cryptography.Pkcs.SmimeCapability DeepCopy() {
			global::ComponentPro.Security.Cryptography.Pkcs.SmimeCapability smimeCapability = new global::ComponentPro.Security.Cryptography.Pkcs.SmimeCapability();
			// The copy shares this oid reference, while parameters take the result of c_YGA.
			smimeCapability.oid = this.oid;
			if (this.parameters != null) {
				smimeCapability.parameters = this.parameters.c_YGA();
			}
			return (smimeCapability);
		}

		void global::c_ZK.c_P8C(global::c_YK asn, bool flag, int index) {
			global::c_CM.c_JOD(global::c_YK.L, asn, flag);
		}

		global::c_ZK global::c_ZK.c_ALD(global::c_YK asn, bool flag, int index) {
			switch (index) {
			case 0 :
				this.oid = new global::c_PN();
				return (this.oid);
			case 1 :
				this.parameters = new global::c_WK();
				return (this.parameters);
			default :
				return ((global::c_ZK)null);
			}
		}

		void global::c_ZK.c_BLD(byte[] data, int offset, int length) {
		}

		void global::c_ZK.c_ZBB() {
			// This fires, for example, when the parameterless constructor was used and c_ALD never
			// received index 0.
			if (this.oid == null) {
				throw new global::System.Security.Cryptography.CryptographicException(
				        "S/MIME capability does not contain an identifier.");
			}
		}

		void global::c_ZK.c_EOC(global::c_FM writer) {
			if (this.parameters == null) {
				writer.c_KOD(new global::c_ZK[]{this.oid});
			} else
				writer.c_KOD(new global::c_ZK[]{this.oid, this.parameters});
		}
	}
}
