/*
 * Holds a content type OID and content bytes, with the type defaulting to the PKCS #7 data OID. It
 * also defines element classes for content info, encrypted content info, distinguished names and a
 * signed-data certificate set. Each element class implements c_ZK explicitly: c_ALD returns the
 * child object for a position, c_ZBB checks what arrived, and c_EOC writes the parts through the
 * encoder in schema order. A position of 65536 plus n goes with a wrapper carrying tag number n,
 * such as the [0] content field. RawContentElement only supports writing.
 */
using System;
using System.Security.Cryptography;

internal class ContentInfo {
    /// <summary>
    /// Fixed after construction, while content can be replaced through SetContent.
    /// </summary>
    readonly c_SP contentType;

    byte[] content;

    /// <summary>
    /// Uses the PKCS #7 data type OID when only bytes are given.
    /// </summary>
    public ContentInfo(byte[] content)
        : this(new c_SP("1.2.840.113549.1.7.1"), content) {
    }

    /// <summary>
    /// Both arguments are required, though an empty content array is accepted.
    /// </summary>
    public ContentInfo(c_SP contentType, byte[] content) {
        if (contentType == null) {
            throw new ArgumentNullException("contentType");
        }

        if (content == null) {
            throw new ArgumentNullException("content");
        }

        this.contentType = contentType;
        this.content = content;
    }

    //    ContentInfo ::= SEQUENCE {
    //       contentType ContentType,
    //       content
    //       [0] EXPLICIT ANY DEFINED BY contentType OPTIONAL }
    //
    //    ContentType ::= OBJECT IDENTIFIER

    public c_SP ContentType {
        get {
            return contentType;
        }
    }

    public byte[] Content {
        get {
            return content;
        }
    }

    /// <summary>
    /// Unlike the constructor, this has no null check, so Content may become null here.
    /// </summary>
    internal void SetContent(byte[] data) {
        content = data;
    }
}

#region ContentInfo

internal class ContentInfoElement : c_ZK {
    c_PN contentType;
    c_MM content;

    public ContentInfoElement() {
    }

    /// <summary>
    /// A null info yields the data type with no content. With detached, the type comes from info
    /// but content stays unset, so c_EOC writes only the type.
    /// </summary>
    public ContentInfoElement(ContentInfo info, bool detached) {
        // If we are decoding, then we don't have a content type class.
        if (info == null) {
            contentType = new c_PN("1.2.840.113549.1.7.1");
            return;
        }

        contentType = new c_PN(info.ContentType);

        // If we are decoding, then don't encode the content.
        if (!detached) {
            content = new c_MM(info.Content, false);
        }
    }

    public c_PN ContentType {
        get {
            return contentType;
        }
    }

    public byte[] Content {
        get {
            if (content == null) {
                return null;
            }

            return content.c_ZNC;
        }

        // Null clears the field, which drops the [0] part from the next encoding.
        set {
            if (value == null) {
                content = null;
            } else {
                content = new c_MM(value, false);
            }
        }
    }

    //    ContentInfo ::= SEQUENCE {
    //       contentType ContentType,
    //       content
    //       [0] EXPLICIT ANY DEFINED BY contentType OPTIONAL
    //    }
    //
    //    ContentType ::= OBJECT IDENTIFIER
    public ContentInfoElement Clone() {
        // The type object is shared with the clone, while content is rebuilt from its bytes with
        // true as the second argument instead of false.
        ContentInfoElement clone = new ContentInfoElement();
        clone.contentType = contentType;

        if (content != null) {
            clone.content = new c_MM(content.c_ZNC, true);
        }
        return clone;
    }

    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        c_CM.c_JOD(c_YK.L, tag, constructed);
    }

    /// <summary>
    /// Position 0 fills contentType. Position 65536 fills content through a wrapper with tag number
    /// 0, matching the explicit [0] field. Any other position returns null.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        switch (index) {
        case 0:
            contentType = new c_PN();
            return contentType;
        case (1 << 16) + 0:
            content = new c_MM();
            return new c_VK(content, 0);
        }

        return null;
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
    }

    /// <summary>
    /// Only the type is required, since the content field is optional.
    /// </summary>
    void c_ZK.c_ZBB() {
        if (contentType == null) {
            throw new CryptographicException("Content info does not contain a type.");
        }
    }

    void c_ZK.c_EOC(c_FM encoder) {
        if (content == null) {
            encoder.c_KOD(new c_ZK[] { contentType });
        } else {
            encoder.c_KOD(new c_ZK[] { contentType, new c_VK(content, 0)});
        }
    }
}

/// <summary>
/// Wraps a c_MM for writing only: every decoding member throws NotSupportedException.
/// EncryptedContentInfo uses it when writing its encrypted content.
/// </summary>
internal class RawContentElement : c_ZK {
    private readonly c_MM content;

    public RawContentElement(c_MM content) {
        this.content = content;
    }

    #region Miscellaneous
    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        throw new NotSupportedException();
    }

    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        throw new NotSupportedException();
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
        throw new NotSupportedException();
    }

    void c_ZK.c_ZBB() {
        throw new NotSupportedException();
    }
    #endregion

    void c_ZK.c_EOC(c_FM encoder) {
        encoder.c_KOD(new c_ZK[] { content });
    }
}
#endregion
#region EnvelopedData

internal class EncryptedContentInfo : c_ZK {
    c_PN contentType;
    c_RM encryptionAlgorithm;
    c_MM encryptedContent;

    public EncryptedContentInfo() {
    }

    /// <summary>
    /// Stores info.Content unchanged as the encrypted content, next to the given algorithm.
    /// </summary>
    public EncryptedContentInfo(ContentInfo info, c_RM algorithm) {
        contentType = new c_PN(info.ContentType);
        encryptedContent = new c_MM(info.Content, false);
        encryptionAlgorithm = algorithm;
    }

    /// <summary>
    /// The type and algorithm objects are shared, while the content is rebuilt from its bytes.
    /// </summary>
    public EncryptedContentInfo Clone() {
        return new EncryptedContentInfo() {
            contentType = contentType,
            encryptionAlgorithm = encryptionAlgorithm,
            encryptedContent = new c_MM(encryptedContent.c_ZNC, true)
        };
    }

    public c_PN ContentType {
        get {
            return contentType;
        }
    }

    public c_RM EncryptionAlgorithm {
        get {
            return encryptionAlgorithm;
        }
    }

    public byte[] Content {
        get {
            if (encryptedContent == null) {
                return null;
            }

            return encryptedContent.c_ZNC;
        }

        set {
            encryptedContent = new c_MM(value, false);
        }
    }

    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        c_CM.c_JOD(c_YK.L, tag, constructed);
    }

    /// <summary>
    /// Reading wraps encryptedContent directly in c_UK with tag number 0 and c_YK.H, whereas c_EOC
    /// wraps it in a RawContentElement with c_YK.L.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        switch (index) {
        case 0:
            contentType = new c_PN();
            return contentType;
        case 1:
            encryptionAlgorithm = new c_RM();
            return encryptionAlgorithm;
        case (1 << 16) + 0:
            encryptedContent = new c_MM();
            return new c_UK(encryptedContent, 0, c_YK.H);
        }

        return null;
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
    }

    /// <summary>
    /// Content may be absent, but the type and the algorithm must both have been read.
    /// </summary>
    void c_ZK.c_ZBB() {
        if (contentType == null) {
            throw new CryptographicException("Content info does not contain a type.");
        }

        if (encryptionAlgorithm == null) {
            throw new CryptographicException("Content info does not contain an encryption algorithm.");
        }
    }

    void c_ZK.c_EOC(c_FM encoder) {
        if (encryptedContent == null) {
            encoder.c_KOD(new c_ZK[] { contentType, encryptionAlgorithm });
        } else {
            encoder.c_KOD(new c_ZK[] { contentType, encryptionAlgorithm, new c_UK(new RawContentElement(encryptedContent), 0, c_YK.L)});
        }
    }

    /// <summary>
    /// Delegates to the algorithm identifier, so encryptionAlgorithm must have been set by the
    /// constructor or by decoding.
    /// </summary>
    internal c_WP CreateAlgorithm() {
        return encryptionAlgorithm.c_D0D();
    }
}
#endregion
#region Name

internal class EncodedName : c_WK {

    c_HK name;

    public EncodedName() {
    }

    /// <summary>
    /// The base is given the bytes from name.c_QKB(), and name is kept beside them.
    /// </summary>
    public EncodedName(c_HK name)
        : base(name.c_QKB()) {
        this.name = name;
    }

    public c_HK Name {
        get {
            return name;
        }
    }

    /// <summary>
    /// base.c_ZBB runs first so that base.c_ZNC holds the decoded bytes before name is rebuilt from
    /// them.
    /// </summary>
    public override void c_ZBB() {
        base.c_ZBB();

        name = new c_HK(base.c_ZNC);
    }
}

internal class RdnSequence : ComponentPro.Security.Cryptography.CryptographicCollection, c_ZK {
    internal RdnSequence()
        : base(c_YK.L) {
    }

    #region c_ZK Members
    /// <summary>
    /// Every child, whatever its tag or position, becomes a new RelativeDistinguishedName added to
    /// the collection, so the decoded order is kept.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        c_ZK element = new RelativeDistinguishedName();
        base.c_TNB(element);
        return element;
    }
    #endregion

    public RelativeDistinguishedName this[int index] {
        get {
            return (RelativeDistinguishedName)base[index];
        }
    }
}

internal class RelativeDistinguishedName : ComponentPro.Security.Cryptography.CryptographicCollection, c_ZK {
    internal RelativeDistinguishedName()
        : base(c_YK.N) {
    }

    #region c_ZK Members

    /// <summary>
    /// Same pattern one level down: each child becomes an AttributeTypeAndValue, and the base here
    /// is given c_YK.N instead of c_YK.L.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        c_ZK element = new AttributeTypeAndValue();
        base.c_TNB(element);
        return element;
    }
    #endregion

    public AttributeTypeAndValue this[int index] {
        get {
            return (AttributeTypeAndValue)base[index];
        }
    }
}

internal class AttributeTypeAndValue : c_ZK {
    private readonly c_PN type;
    private readonly c_WK value;

    /// <summary>
    /// Both parts are created up front, so c_ALD hands back these existing objects instead of new
    /// ones.
    /// </summary>
    public AttributeTypeAndValue() {
        type = new c_PN();
        value = new c_WK();
    }

    public AttributeTypeAndValue(c_SP oid, c_ZK element) {
        type = new c_PN(oid);
        value = new c_WK(c_FM.c_VOD(element));
    }

    public c_SP Type {
        get {
            return type.c_YNC;
        }
    }

    public byte[] Value {
        get {
            return value.c_ZNC;
        }
    }

    #region c_ZK Members

    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        c_CM.c_JOD(c_YK.L, tag, constructed);
    }

    /// <summary>
    /// Position 0 is the type OID and position 1 the value. Any other position returns null.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        switch (index) {
        case 0:
            return type;
        case 1:
            return value;
        }

        return null;
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
    }

    void c_ZK.c_ZBB() {
    }

    void c_ZK.c_EOC(c_FM encoder) {
        encoder.c_KOD(new c_ZK[] { type, value });
    }
    #endregion
}
#endregion

#region SignedData

internal class SignedDataCertificates : c_ZK {
    /// <summary>
    /// Both collections start empty rather than null.
    /// </summary>
    private c_SJ certificates = new c_SJ();
    private c_ZJ crls = new c_ZJ();

    public SignedDataCertificates() {
    }

    public c_SJ Certificates {
        get {
            return certificates;
        }
    }

    public c_ZJ Crls {
        get {
            return crls;
        }
    }

    /// <summary>
    /// True only when both collections are empty. crls is also checked for null.
    /// </summary>
    public bool IsEmpty {
        get {
            if (certificates.Count > 0) {
                return false;
            }

            if (crls != null && crls.Count > 0) {
                return false;
            }

            return true;
        }
    }

    #region c_ZK Members

    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        c_CM.c_JOD(c_YK.L, tag, constructed);
    }

    /// <summary>
    /// Positions 65536 and 65537 wrap the existing collections with tag numbers 0 and 1, so decoded
    /// items land in them.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        switch (index) {
        case (1 << 16) + 0:
            return new c_UK(certificates, 0, c_YK.N);
        case (1 << 16) + 1:
            return new c_UK(crls, 1, c_YK.N);
        }

        return null;
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
    }

    void c_ZK.c_ZBB() {
    }

    /// <summary>
    /// Only non-empty collections are written, so an empty object is encoded with no parts inside.
    /// </summary>
    void c_ZK.c_EOC(c_FM encoder) {
        System.Collections.ArrayList elements = new System.Collections.ArrayList();

        if (certificates != null && certificates.Count > 0) {
            elements.Add(new c_UK(certificates, 0, c_YK.N));
        }

        if (crls != null && crls.Count > 0) {
            elements.Add(new c_UK(crls, 1, c_YK.N));
        }

        encoder.c_TPD(c_YK.L, elements);
    }
    #endregion
}
#endregion
