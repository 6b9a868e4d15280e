/*
 * Builds and parses X.509-style certificate structures as ASN.1 objects. CertificateAsn either
 * assembles a TbsCertificate from the supplied names, key info, validity and extensions and signs
 * its DER encoding with a SigningKey, or rebuilds itself from DER bytes. Decoding runs through
 * Asn1Decoder and the IAsn1Encodable callbacks that each encodable type here implements:
 * ReadHeader checks the element's tag, CreateChild hands out a fresh field object per child
 * position, ReadContent receives primitive bytes, and EndRead checks that the required fields
 * arrived. Encoding goes the other way through Write and DerWriter. The remaining classes hold a
 * validity period, extended key usage OID lists, tagged octet-string data, settings for a new
 * certificate, a usage period, and a public key with a challenge.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;

/// <summary>
/// Server (or self signed) certificate.
/// </summary>
internal class CertificateAsn : IAsn1Encodable {
    /// <summary>
    /// The exact DER bytes of the TBSCertificate, either as signed or as read. Write emits these
    /// bytes rather than re-encoding tbsCertificate, so the output always matches what the
    /// signature covers.
    /// </summary>
    private Asn1RawData tbsCertificateData;
    private AlgorithmIdentifier signatureAlgorithm;
    private BitString signature;
    /// <summary>
    /// Structured form behind the Issuer, Subject, key, validity and Extensions properties; for a
    /// decoded certificate EndRead rebuilds it from tbsCertificateData.
    /// </summary>
    private TbsCertificate tbsCertificate;

    /// <summary>
    /// The TBSCertificate is built first, the extensions are copied into it, and only then are its
    /// bytes taken and signed. The order matters because GetTbsCertificate encodes tbsCertificate
    /// as it stands, so extensions added later would not be covered by the stored bytes or the
    /// signature. The same signatureAlgorithm object goes both into the TBSCertificate and into the
    /// outer certificate, which keeps the equality check in EndRead satisfied.
    /// </summary>
    internal CertificateAsn(SigningKey signer, DistinguishedName issuer,
        byte[] serialNumber, DistinguishedName subject,
        PublicKeyInfo publicKeyInfo, ExtensionCollection extensions,
        DateTime effectiveDate, DateTime expirationDate) {
        if (signer.KeyAlgorithm == KeyAlgorithm.Dsa) {
            // signature algorithm does not contain any parameters
            signatureAlgorithm = new AlgorithmIdentifier(signer.SignatureAlgorithm);
        }
        else {
            // For every key algorithm other than DSA, the identifier carries an encoded ASN.1 NULL
            // as its parameters.
            signatureAlgorithm = new AlgorithmIdentifier(signer.SignatureAlgorithm, new Asn1Null().GetEncoded());
        }

        tbsCertificate = new TbsCertificate(issuer, serialNumber, subject, publicKeyInfo, signatureAlgorithm,
            new CertificateValidity(effectiveDate, expirationDate));

        foreach (Extension extension in extensions) {
            tbsCertificate.Extensions.Add(extension);
        }

        byte[] tbsData = GetTbsCertificate();
        byte[] signatureData = signer.Sign(tbsData);
        // The raw signature from the key is passed through SignatureEncoder for the key algorithm
        // before it is wrapped as a BitString.
        signatureData = SignatureEncoder.Encode(signatureData, signer.KeyAlgorithm);

        tbsCertificateData = new Asn1RawData(tbsData);
        signature = new BitString(signatureData, 0);
    }
    /// <summary>
    /// Gets the DER encoded TBSCertificate field.
    /// </summary>
    internal byte[] GetTbsCertificate() {
        // WriteObject emits the fields written by tbsCertificate's Write, and the surrounding
        // BeginSequence/EndSequence supply the SEQUENCE header around them; the writer is closed
        // before the buffer is read out.
        MemoryStream stream = new MemoryStream();
        DerWriter writer = new DerWriter(stream);
        writer.BeginSequence();
        // TBSCertificate
        writer.WriteObject(tbsCertificate);
        writer.EndSequence();

        writer.Close();
        return stream.ToArray();
    }

    /// <summary>
    /// Constructs a certificate from DER encoded certificate.
    /// </summary>
    public CertificateAsn(byte[] data) {
        // Asn1Decoder drives the IAsn1Encodable callbacks below on this instance. A missing part
        // or a mismatched signature algorithm surfaces as a CryptographicException from EndRead.
        Asn1Decoder.Decode((IAsn1Encodable)this, data);
    }
    /// <summary>
    /// Gets DER encoded certificate.
    /// </summary>
    public byte[] RawData {
        get {
            // Encodes again on each call. The SEQUENCE wraps the three stored parts written by
            // Write, so the TBS bytes and the signature come out unchanged from how they were
            // signed or parsed.
            MemoryStream stream = new MemoryStream();
            DerWriter writer = new DerWriter(stream);
            writer.BeginSequence();
            writer.WriteObject(this);
            writer.EndSequence();

            writer.Close();
            return stream.ToArray();
        }
    }
    /// <summary>
    /// Gets the signature algorithm and parameters used to generate the signature.
    /// </summary>
    public AlgorithmIdentifier SignatureAlgorithm {
        get {
            return signatureAlgorithm;
        }
    }
    /// <summary>
    /// Gets the certificate issuer's
    /// name encoded as binary data.
    /// </summary>
    public DistinguishedName Issuer {
        get {
            return tbsCertificate.Issuer;
        }
    }
    /// <summary>
    /// Gets the certificate subject's name encoded
    /// as binary data.
    /// </summary>
    public DistinguishedName Subject {
        get {
            return tbsCertificate.Subject;
        }
    }
    /// <summary>
    /// Gets the signature algorithm and parameters associated with the subject's public key.
    /// </summary>
    public AlgorithmIdentifier PublicKeyAlgorithm {
        get {
            return tbsCertificate.PublicKeyInfo.Algorithm;
        }
    }
    /// <summary>
    /// Gets the subject's public key.
    /// </summary>
    public byte[] GetPublicKey() {
        return tbsCertificate.PublicKeyInfo.GetPublicKey();
    }
    /// <summary>
    /// Gets the date from which the certificate is valid.
    /// </summary>
    public DateTime EffectiveDate {
        get {
            return tbsCertificate.Validity.EffectiveDate;
        }
    }
    /// <summary>
    /// Gets the date when the certificate expires.
    /// </summary>
    public DateTime ExpirationDate {
        get {
            return tbsCertificate.Validity.ExpirationDate;
        }
    }
    /// <summary>
    /// Gets the extensions.
    /// </summary>
    public ExtensionCollection Extensions {
        get {
            // Returns the collection held by tbsCertificate itself. Changes made through it do not
            // alter tbsCertificateData or the signature, so RawData still emits the extensions
            // that were originally encoded.
            return tbsCertificate.Extensions;
        }
    }
    #region IAsn1Encodable Members

    void IAsn1Encodable.ReadHeader(Asn1Tag tag, bool constructed, int index) {
        // Checks the outer certificate element against a constructed SEQUENCE.
        Asn1Decoder.VerifyTag(Asn1Tag.Sequence, tag, constructed);
    }

    IAsn1Encodable IAsn1Encodable.CreateChild(Asn1Tag tag, bool constructed, int index) {
        // Children are matched by position. Position 0 is kept as raw bytes so it can be
        // re-emitted exactly, 1 is the outer signature algorithm and 2 the signature; any later
        // position gets null.
        switch (index) {
            case 0:
                tbsCertificateData = new Asn1RawData();
                return tbsCertificateData;
            case 1:
                signatureAlgorithm = new AlgorithmIdentifier();
                return signatureAlgorithm;
            case 2:
                signature = new BitString();
                return signature;
        }
        return null;
    }

    /// <summary>
    /// A constructed SEQUENCE has no primitive content of its own, so nothing is read here.
    /// </summary>
    void IAsn1Encodable.ReadContent(byte[] buffer, int offset, int length) {
    }

    void IAsn1Encodable.EndRead() {
        if (tbsCertificateData == null) {
            throw new CryptographicException("TBSCertificate not found in certificate.");
        }
        if (signatureAlgorithm == null) {
            throw new CryptographicException("Signature algorithm not found in certificate.");
        }
        if (signature == null) {
            throw new CryptographicException("Signature not found in certificate.");
        }
        // The raw TBS bytes are decoded into structured form only after all three parts are known
        // to be present.
        tbsCertificate = new TbsCertificate();
        Asn1Decoder.Decode(tbsCertificate, tbsCertificateData.Data);

        // Compares the outer algorithm with the one inside the TBSCertificate by their DER
        // encodings, byte for byte. Differing parameters also fail the check, for example a NULL
        // present in one identifier and absent in the other.
        byte[] outerAlgorithm = DerWriter.Encode(signatureAlgorithm);
        byte[] innerAlgorithm = DerWriter.Encode(tbsCertificate.Signature);
        if (!Asn1Integer.BytesEqual(outerAlgorithm, innerAlgorithm)) {
            throw new CryptographicException("Signature algorithms do not match.");
        }
    }

    void IAsn1Encodable.Write(DerWriter writer) {
        // Writes the raw TBS bytes rather than tbsCertificate, so the encoding matches exactly
        // what was signed or parsed.
        writer.WriteItems(tbsCertificateData, signatureAlgorithm, signature);
    }

    #endregion
}

/// <summary>
/// Certificate validity period (Validity ASN.1 sequence).
/// </summary>
internal class CertificateValidity : IAsn1Encodable {
    /// <summary>
    /// For a decoded instance, notBefore and notAfter stay null until CreateChild fills them, and
    /// EndRead rejects a sequence that is missing either one.
    /// </summary>
    private Asn1Time notBefore;
    private Asn1Time notAfter;

    internal CertificateValidity() {
    }

    internal CertificateValidity(DateTime effectiveDate, DateTime expirationDate) {
        notBefore = new Asn1Time(effectiveDate);
        notAfter = new Asn1Time(expirationDate);
    }

    public DateTime EffectiveDate {
        get {
            return notBefore.ToDateTime();
        }
    }

    public DateTime ExpirationDate {
        get {
            return notAfter.ToDateTime();
        }
    }

    #region IAsn1Encodable Members

    void IAsn1Encodable.ReadHeader(Asn1Tag tag, bool constructed, int index) {
        Asn1Decoder.VerifyTag(Asn1Tag.Sequence, tag, constructed);
    }

    IAsn1Encodable IAsn1Encodable.CreateChild(Asn1Tag tag, bool constructed, int index) {
        // Position 0 is the start time and position 1 the end time; any further child returns
        // null.
        switch (index) {
            case 0:
                notBefore = new Asn1Time();
                return notBefore;
            case 1:
                notAfter = new Asn1Time();
                return notAfter;
        }
        return null;
    }

    void IAsn1Encodable.ReadContent(byte[] buffer, int offset, int length) {
    }

    void IAsn1Encodable.EndRead() {
        if (notBefore == null) {
            throw new CryptographicException("Effective date not found in certificate.");
        }
        if (notAfter == null) {
            throw new CryptographicException("Expiration date not found in certificate.");
        }
    }

    void IAsn1Encodable.Write(DerWriter writer) {
        writer.WriteItems(notBefore, notAfter);
    }

    #endregion
}

/// <summary>
/// Extended key usage ASN.1 sequence. Extended key usage are represented as a list of object identifiers.
/// </summary>
internal class ExtendedKeyUsageList : Asn1List, IAsn1Encodable {
    internal ExtendedKeyUsageList()
        : base(Asn1Tag.Sequence) {
    }

    #region IAsn1Encodable Members

    /// <summary>
    /// Every child is taken as an OID, whatever its tag or index, and appended in arrival order, so
    /// the list grows as the decoder walks the sequence.
    /// </summary>
    IAsn1Encodable IAsn1Encodable.CreateChild(Asn1Tag tag, bool constructed, int index) {
        IAsn1Encodable item = new ObjectIdentifierValue();
        base.Add(item);
        return item;
    }

    /// <summary>
    /// Gets or sets the key usage item in the specified position.
    /// </summary>
    /// <param name="index"></param>
    public new ObjectIdentifier this[int index] {
        get {
            // The cast relies on the item being an ObjectIdentifierValue. That holds for every
            // item added through CreateChild, Add or this setter.
            return ((ObjectIdentifierValue)base[index]).Oid;
        }
        set {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // Replaces the slot with a new wrapper instead of changing the existing one.
            base[index] = new ObjectIdentifierValue(value);
        }
    }

    /// <summary>
    /// Adds new item to certificate extended key usage list.
    /// </summary>
    public void Add(ObjectIdentifier oid) {
        if (oid == null) {
            throw new ArgumentNullException("oid");
        }
        base.Add(new ObjectIdentifierValue(oid));
    }

    #endregion
}

/// <summary>
/// Simple data storage (octet string snippet).
/// </summary>
internal class OctetStringData : IAsn1Encodable {
    private OctetString data;

    public OctetStringData(byte[] value) {
        data = new OctetString(value);
    }
    internal OctetStringData() {
    }
    #region IAsn1Encodable Members

    void IAsn1Encodable.ReadHeader(Asn1Tag tag, bool constructed, int index) {
        Asn1Decoder.VerifyTag(Asn1Tag.Sequence, tag, constructed);
    }

    IAsn1Encodable IAsn1Encodable.CreateChild(Asn1Tag tag, bool constructed, int index) {
        // Only a child reported with index 65536 is captured. It is read through a TaggedObject
        // wrapper (arguments 0 and OctetString) into a new data field, and any other child returns
        // null.
        if (index == 65536) {
            data = new OctetString();
            return new TaggedObject(data, 0, Asn1Tag.OctetString);
        }
        return null;
    }

    void IAsn1Encodable.ReadContent(byte[] buffer, int offset, int length) {
    }

    void IAsn1Encodable.EndRead() {
    }

    void IAsn1Encodable.Write(DerWriter writer) {
        // Uses the same TaggedObject wrapper as CreateChild, so a written value reads back into
        // data.
        writer.WriteItems(new TaggedObject(data, 0, Asn1Tag.OctetString));
    }

    #endregion
}

/// <summary>
/// Defines commonly used extended key usage roles.
/// </summary>
internal sealed class ExtendedKeyUsageOids {
    public const string ServerAuthentication = "1.3.6.1.5.5.7.3.1";
    public const string ClientAuthentication = "1.3.6.1.5.5.7.3.2";
    public const string CodeSigning = "1.3.6.1.5.5.7.3.3";
    public const string EmailProtection = "1.3.6.1.5.5.7.3.4";
    public const string TimeStamping = "1.3.6.1.5.5.7.3.8";
    public const string OcspSigning = "1.3.6.1.5.5.7.3.9";

    /// <summary>
    /// The constructor is private, so the class only groups constants and cannot be created from
    /// outside.
    /// </summary>
    private ExtendedKeyUsageOids() {
    }
}

/// <summary>
/// Certificate properties.
/// </summary>
internal class CertificateProperties {
    private byte[] serialNumber;
    private DistinguishedName subject;
    private DateTime effectiveDate;
    private DateTime expirationDate;
    private string friendlyName;
    private string[] alternativeNames;
    /// <summary>
    /// Defaults to digital signature plus key encipherment. extendedKeyUsage starts as an empty
    /// array and stays non-null, because SetExtendedKeyUsage turns null back into an empty array.
    /// </summary>
    private KeyUsageFlags keyUsage = KeyUsageFlags.DigitalSignature | KeyUsageFlags.KeyEncipherment;
    private string[] extendedKeyUsage = new string[0];
    private ExtensionCollection extensions = new ExtensionCollection();
    private CertificatePrivateKey privateKey = new CertificatePrivateKey();

    public CertificateProperties() {
        // Truncates the current local time to the whole minute, so 14:37:52.8 becomes 14:37:00,
        // and sets the expiry one calendar year later. The rebuilt value has
        // DateTimeKind.Unspecified.
        DateTime now = DateTime.Now;
        effectiveDate = new DateTime(now.Year, now.Month, now.Day,
            now.Hour, now.Minute, 0);
        expirationDate = effectiveDate.AddYears(1);
    }
    /// <summary>
    /// Gets the certificate serial number.
    /// </summary>
    public byte[] GetSerialNumber() {
        // Returns a copy, so callers cannot change the stored serial; null means no serial has
        // been set yet.
        if (serialNumber == null) {
            return null;
        }
        return (byte[])serialNumber.Clone();
    }
    /// <summary>
    /// Sets the certificate serial number.
    /// </summary>
    public void SetSerialNumber(byte[] value) {
        // Rejects null and empty arrays and stores a copy, so later edits to the caller's array
        // have no effect.
        if (value == null) {
            throw new ArgumentNullException("serialNumber");
        }
        if (value.Length == 0) {
            throw new ArgumentException("Empty serial number.", "serialNumber");
        }
        serialNumber = (byte[])value.Clone();
    }

    public void SetSerialNumber(int value) {
        // Uses the bytes of Asn1Integer's Data, so the integer form goes through the same null and
        // empty checks as a byte array.
        SetSerialNumber(new Asn1Integer(value).Data);
    }
    /// <summary>
    /// Certificate subject.
    /// </summary>
    public DistinguishedName Subject {
        get {
            return subject;
        }
        set {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            subject = value;
        }
    }
    /// <summary>
    /// Gets or sets the allowed usage of the certificate.
    /// </summary>
    public KeyUsageFlags KeyUsage {
        get {
            return keyUsage;
        }
        set {
            keyUsage = value;
        }
    }
    /// <summary>
    /// Gets additional certificate roles.
    /// </summary>
    public string[] GetExtendedKeyUsage() {
        return (string[])extendedKeyUsage.Clone();
    }
    /// <summary>
    /// Sets additional certificate roles.
    /// </summary>
    public void SetExtendedKeyUsage(string[] roles) {
        // A null argument resets the roles to an empty array; otherwise a shallow copy of the
        // array is kept.
        if (roles == null) {
            extendedKeyUsage = new string[0];
            return;
        }
        extendedKeyUsage = (string[])roles.Clone();
    }
    public DateTime EffectiveDate {
        get {
            return effectiveDate;
        }
        set {
            // The date is checked after conversion to UTC, so a local time just after midnight at
            // the start of 1970 in a zone east of UTC turns into a 1969 UTC year and is rejected.
            // Each date is checked on its own; nothing here compares the effective date with the
            // expiration date.
            if (value.ToUniversalTime().Year < 1970) {
                throw new ArgumentException("Invalid date.", "value");
            }
            effectiveDate = value;
        }
    }

    public DateTime ExpirationDate {
        get {
            return expirationDate;
        }
        set {
            if (value.ToUniversalTime().Year < 1970) {
                throw new ArgumentException("Invalid date.", "value");
            }
            expirationDate = value;
        }
    }
    /// <summary>
    /// Gets certificate extensions.
    /// </summary>
    public ExtensionCollection Extensions {
        get {
            return extensions;
        }
    }
    /// <summary>
    /// Gets the private key.
    /// </summary>
    public CertificatePrivateKey PrivateKey {
        get {
            return privateKey;
        }
    }
    /// <summary>
    /// Gets or sets a value associated with a certificate.
    /// </summary>
    public string FriendlyName {
        get {
            return friendlyName;
        }
        set {
            // Only characters with codes 32 to 127 are allowed, and the first bad position is
            // reported; for example, a tab at index 3 gives "Invalid character at position 3."
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (c < ' ' || c >= 128) {
                    throw new ArgumentException(string.Format("Invalid character at position {0}.", i), "value");
                }
            }
            friendlyName = value;
        }
    }
    public void SetAlternativeNames(string[] names) {
        // An empty array becomes null, so GetAlternativeNames returns null both when no names were
        // set and when an empty list was given. Any other array is stored as passed, without
        // copying.
        if (names != null && names.Length == 0) {
            names = null;
        }
        alternativeNames = names;
    }
    public string[] GetAlternativeNames() {
        return alternativeNames;
    }
}

/// <summary>
/// Certificate (or CRL) usage period.
/// </summary>
internal class UsagePeriod {
    private DateTime start;
    private DateTime end;
    public UsagePeriod() {
        // Uses the same whole-minute truncation as CertificateProperties, with a default span of
        // seven days.
        DateTime now = DateTime.Now;
        start = new DateTime(now.Year, now.Month, now.Day,
            now.Hour, now.Minute, 0);
        end = start.AddDays(7);
    }
    public DateTime StartDate {
        get {
            return start;
        }
        set {
            // Uses the same rule as the certificate dates: the year after conversion to UTC must
            // be 1970 or later.
            if (value.ToUniversalTime().Year < 1970) {
                throw new ArgumentException("Invalid date.", "value");
            }
            start = value;
        }
    }
    public DateTime EndDate {
        get {
            return end;
        }
        set {
            if (value.ToUniversalTime().Year < 1970) {
                throw new ArgumentException("Invalid date.", "value");
            }
            end = value;
        }
    }
}

/// <summary>
/// Represents public key and challenge.
/// </summary>
internal class PublicKeyAndChallenge : IAsn1Encodable {
    private PublicKeyInfo publicKeyInfo;
    private Asn1String challenge;

    internal PublicKeyAndChallenge() {
    }
    /// <summary>
    /// Gets the challenge phrase.
    /// </summary>
    public string Challenge {
        get {
            return challenge.ToString();
        }
    }
    /// <summary>
    /// Returns RSA public key info.
    /// </summary>
    public RSAParameters GetRsaParameters() {
        return publicKeyInfo.GetRsaParameters();
    }
    public PublicKeyInfo PublicKeyInfo {
        get {
            return publicKeyInfo;
        }
    }
    #region IAsn1Encodable Members

    void IAsn1Encodable.ReadHeader(Asn1Tag tag, bool constructed, int index) {
        Asn1Decoder.VerifyTag(Asn1Tag.Sequence, tag, constructed);
    }

    IAsn1Encodable IAsn1Encodable.CreateChild(Asn1Tag tag, bool constructed, int index) {
        // Position 0 is the public key info and position 1 the challenge string; any other child
        // returns null.
        switch (index) {
            case 0:
                publicKeyInfo = new PublicKeyInfo();
                return publicKeyInfo;
            case 1:
                challenge = new Asn1String();
                return challenge;
        }
        return null;
    }

    void IAsn1Encodable.ReadContent(byte[] buffer, int offset, int length) {
    }

    void IAsn1Encodable.EndRead() {
        if (publicKeyInfo == null) {
            throw new CryptographicException("Public key info not found in public key and challenge.");
        }
        if (challenge == null) {
            throw new CryptographicException("Challenge not found in public key and challenge.");
        }
    }

    void IAsn1Encodable.Write(DerWriter writer) {
        writer.WriteItems(publicKeyInfo, challenge);
    }
    #endregion
}
