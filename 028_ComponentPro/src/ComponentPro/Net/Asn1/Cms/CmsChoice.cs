/*
 * Models X.500 names for the ASN.1 layer driven through IAsn1Type, where a container's Factory
 * hands back a child object for each element and AfterDecoding runs once the element is filled.
 * EncodedName keeps a name as raw encoded bytes and parses a DistinguishedName from them only
 * after decoding. RdnSequence and RelativeDistinguishedName append a new child to themselves on
 * every Factory call, so the collection order matches the element order in the input.
 * AttributeTypeAndValue fills its OID and opaque value by element position.
 */
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net.Asn1.Cms {

	/// <summary>
	/// Name ::= CHOICE { rdnSequence RDNSequence }, kept as encoded bytes
	/// </summary>
	internal class EncodedName : EncodedValue {
		/// <summary>
		/// Stays null after the parameterless constructor until AfterDecoding runs.
		/// </summary>
		private DistinguishedName name;

		public EncodedName() {
		}

		public EncodedName(DistinguishedName name)
			: base(name.ToArray()) {
			this.name = name;
		}

		/// <summary>
		/// Hides the byte-array Value of the base; it returns the parsed name, or null before
		/// decoding.
		/// </summary>
		public new DistinguishedName Value {
			get { return name; }
		}

		public override void AfterDecoding() {
			base.AfterDecoding();
			// base.AfterDecoding runs first so that base.Value already holds the bytes this parse
			// reads.
			name = new DistinguishedName(base.Value);
		}
	}

	/// <summary>
	/// RDNSequence ::= SEQUENCE OF RelativeDistinguishedName
	/// </summary>
	internal class RdnSequence : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Type {
		internal RdnSequence()
			: base(Asn1Tag.Sequence) {
		}

		/// <summary>
		/// Tag and index are ignored; every element becomes a new RelativeDistinguishedName added
		/// to this collection, so three elements give three entries.
		/// </summary>
		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			IAsn1Type rdn = new RelativeDistinguishedName();
			Insert(rdn);
			return rdn;
		}

		public new RelativeDistinguishedName this[int index] {
			get { return (RelativeDistinguishedName)base[index]; }
		}
	}

	/// <summary>
	/// RelativeDistinguishedName ::= SET OF AttributeTypeAndValue
	/// </summary>
	internal class RelativeDistinguishedName : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Type {
		internal RelativeDistinguishedName()
			: base(Asn1Tag.Set) {
		}

		/// <summary>
		/// As in RdnSequence, each element is appended unconditionally, here as an
		/// AttributeTypeAndValue.
		/// </summary>
		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			IAsn1Type attribute = new AttributeTypeAndValue();
			Insert(attribute);
			return attribute;
		}

		public new AttributeTypeAndValue this[int index] {
			get { return (AttributeTypeAndValue)base[index]; }
		}
	}

	/// <summary>
	/// AttributeTypeAndValue ::= SEQUENCE {
	///		type AttributeType,
	///		value AttributeValue }
	/// </summary>
	internal class AttributeTypeAndValue : IAsn1Type {
		private readonly Oid type;
		private readonly EncodedValue value;

		public AttributeTypeAndValue() {
			type = new Oid();
			value = new EncodedValue();
		}

		public AttributeTypeAndValue(ObjectIdentifier type, IAsn1Type value) {
			this.type = new Oid(type);
			// The value is turned into TLV bytes at once, so later changes to the passed object
			// don't reach this attribute.
			this.value = new EncodedValue(TLVEncoder.Encode(value));
		}

		public ObjectIdentifier Type {
			get { return type.Identifier; }
		}

		public byte[] Value {
			get { return value.Value; }
		}

		void IAsn1Type.AfterTLV(Asn1Tag expectedtag, bool isexplicit, int index) {
			GeneralDispose.ThrowHelperFalseArg(Asn1Tag.Sequence, expectedtag, isexplicit);
		}

		/// <summary>
		/// Element 0 fills the OID and element 1 the encoded value; any further element gets null.
		/// </summary>
		IAsn1Type IAsn1Type.Factory(Asn1Tag tag, bool isexplicit, int index) {
			int tid = index;
			switch (tid) {
				case 0:
					return type;
				case 1:
					return value;
				default:
					return null;
			}
		}

		void IAsn1Type.DataDecode(byte[] ba, int b, int i) {
		}

		void IAsn1Type.AfterDecoding() {
		}

		void IAsn1Type.GetTLV(TLVEncoder encoder) {
			encoder.WriteTLV(type, value);
		}
	}
}
