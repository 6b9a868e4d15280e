/*
 * Builds, signs, encodes and decodes a certificate revocation list. The signing constructor
 * assembles a TbsCertList, encodes it, signs those bytes and keeps the bytes, algorithm and
 * signature as the three top-level elements. Decoding fills the same three elements through c_ALD.
 * Then c_ZBB parses the kept bytes into a TbsCertList and checks that its inner algorithm encoding
 * equals the outer one. The accessors read through the parsed list, and ComputeHash hashes the
 * kept bytes.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;

internal class CrlData:PkcsBase,c_ZK
{
    [NonSerialized]
    private c_WK tbsData;
    [NonSerialized]
    private c_RM signatureAlgorithm;
    [NonSerialized]
    private c_OM signature;
    [NonSerialized]
    private TbsCertList tbsCertList;

    internal CrlData(c_YM signer,c_KJ issuerCertificate,DateTime thisUpdate,DateTime nextUpdate,IEnumerable revoked) {
        //構造算法標識符。
        signatureAlgorithm=new c_RM(
            new c_SP("1.2.840.113549.1.1.5"),
            new c_KM().c_TOD()
        );
        //初始化待簽名數據結構。
        tbsCertList=new TbsCertList(issuerCertificate,signatureAlgorithm,thisUpdate,nextUpdate);
        //添加證書鍵標識符於證書撤銷列表。
        Byte[] keyIdentifier=issuerCertificate.c_OKD();
        // A null or empty identifier from the issuer means no such extension is added.
        if(keyIdentifier!=null && keyIdentifier.Length>0) {
            tbsCertList.Extensions.c_TNB(
                new CertificateExtensionItem(
                    new c_SP("2.5.29.35"),
                    false,
                    c_FM.c_VOD(new c_DL(keyIdentifier))
                )
            );
        }
        //添加已撤銷證書條目。
        System.DateTime now=System.DateTime.Now;
        // Seconds and smaller parts are dropped, so every certificate revoked in this call shares
        // one date to the minute; for example, 10:42:37.5 becomes 10:42:00.
        now=new DateTime(now.Year,now.Month,now.Day,now.Hour,now.Minute,0);
        // Each item is either a ready RevokedEntry, added as it is, or a c_KJ whose c_BMD value
        // becomes the serial number of a new entry with reason c_AK.A. Any other object throws.
        foreach(Object item in revoked) {
            RevokedEntry entry=item as RevokedEntry;
            if(entry!=null) {
                tbsCertList.RevokedCertificates.AddEntry(entry);
            }
            else {
                c_KJ certificate=item as c_KJ;
                if(certificate!=null) {
                    entry=new RevokedEntry(certificate.c_BMD(),now,c_AK.A);
                    tbsCertList.RevokedCertificates.AddEntry(entry);
                }
                else {
                    throw new CryptographicException("Invalid object in revoked certificates collection.");
                }
            }
        }
        tbsCertList.RevokedCertificates.c_OHD();
        //獲取待簽名數據。
        System.IO.MemoryStream stream=new System.IO.MemoryStream();
        c_FM writer=new c_FM(stream);
        writer.c_ZOD();
        writer.c_S3B(tbsCertList);
        writer.c_APD();
        writer.c_ZDB();
        // These bytes are both what gets signed and what tbsData stores, so ComputeHash later
        // covers exactly the signed data.
        Byte[] tbsBytes=stream.ToArray();
        //獲取待簽數據。
        Byte[] signatureBytes=signer.c_T6B(tbsBytes);
        //獲取簽名數據。
        signatureBytes=c_ZO.c_QOB(signatureBytes,signer.c_LJ);
        //構造PKCS結構。
        tbsData=new c_WK(tbsBytes);
        signature=new c_OM(signatureBytes,0);
    }

    internal CrlData() {
    }

    public CrlData(Byte[] encoded) {
        c_CM.c_QWC(this,encoded);
    }

    #region PKCS 字段訪問

    public Byte[] GetEncoded() {
        return c_FM.c_VOD(this);
    }

    public c_HK Issuer {
        get {
            return tbsCertList.Issuer;
        }
    }

    public System.DateTime ThisUpdate {
        get {
            return tbsCertList.ThisUpdate;
        }
    }

    public System.DateTime NextUpdate {
        get {
            return tbsCertList.NextUpdate;
        }
    }

    public c_TJ Extensions {
        get {
            return tbsCertList.Extensions;
        }
    }

    public RevokedEntryCollection RevokedCertificates {
        get {
            return tbsCertList.RevokedCertificates;
        }
    }

    public c_LJ KeyAlgorithm {
        get {
            return signatureAlgorithm.c_FPD();
        }
    }

    public HashAlgorithmType HashAlgorithm {
        get {
            return signatureAlgorithm.c_HPD();
        }
    }

    public Byte[] ComputeHash() {
        c_FP hasher=signatureAlgorithm.c_JPD();
        if(hasher==null) {
            throw new CryptographicException("Unsupported hash algorithm.");
        }
        // The hash covers the stored to-be-signed bytes as received, not a re-encoding of
        // tbsCertList.
        return hasher.c_AJB(tbsData.c_ZNC);
    }

    public Byte[] GetSignature() {
        // A clone is returned, so callers cannot change the stored signature.
        return (Byte[])signature.c_ZNC.Clone();
    }

    #endregion

    #region CRYPTO編碼代碼

    void c_ZK.c_P8C(c_YK tag,Boolean constructed,Int32 index) {
        c_CM.c_JOD(c_YK.L,tag,constructed);
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        switch(index) {
            case 0:
                tbsData=new c_WK();
                return tbsData;
            case 1:
                signatureAlgorithm=new c_RM();
                return signatureAlgorithm;
            case 2:
                signature=new c_OM();
                return signature;
        }
        return null;
    }

    void c_ZK.c_BLD(Byte[] data,Int32 offset,Int32 count) {
    }

    void c_ZK.c_ZBB() {
        // All three top-level elements must be present before the inner list is parsed.
        if(tbsData==null) {
            throw new CryptographicException("TBSCertList not found in certificate.");
        }
        if(signatureAlgorithm==null) {
            throw new CryptographicException("Signature algorithm not found in certificate.");
        }
        if(signature==null) {
            throw new CryptographicException("Signature not found in certificate.");
        }
        // The list is parsed from the kept bytes, so those same bytes remain available for
        // hashing.
        tbsCertList=new TbsCertList();
        c_CM.c_QWC(tbsCertList,tbsData.c_ZNC);
        tbsCertList.Extensions.c_OHD();
        tbsCertList.RevokedCertificates.c_OHD();
        Byte[] outerAlgorithm=c_FM.c_VOD(signatureAlgorithm);
        Byte[] innerAlgorithm=c_FM.c_VOD(tbsCertList.Signature);
        // Comparing the two encodings rejects a list whose outer algorithm differs from the one
        // inside the signed part.
        if(!c_GM.c_ZZA(outerAlgorithm,innerAlgorithm)) {
            throw new CryptographicException("Signature algorithms do not match.");
        }
    }

    void c_ZK.c_EOC(c_FM writer) {
        writer.c_KOD(new c_ZK[] { tbsData,signatureAlgorithm,signature });
    }

    #endregion

    /// <summary>
    /// Runs the same c_OHD step on both collections as decoding does; CrlDataCollection calls it
    /// for each list it holds.
    /// </summary>
    internal void FinalizeCollections() {
        tbsCertList.Extensions.c_OHD();
        tbsCertList.RevokedCertificates.c_OHD();
    }
}
