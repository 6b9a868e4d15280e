/*
 * Keeps a name's encoded bytes together with its DistinguishedName form; after decoding, the name
 * is rebuilt from the received bytes.
 */
namespace ComponentPro.Pkcs {
	class EncodedName : Asn1EncodedValue {
		DistinguishedName name;

		public EncodedName() {
		}

		public EncodedName(DistinguishedName name)
			: base(name.GetEncoded()) {
			this.name = name;
		}

		public new DistinguishedName Value {
			get {
				return name;
			}
		}

		public override void DecodingCompleted() {
			base.DecodingCompleted();
			name = new DistinguishedName(base.Value);
		}
	}
}
