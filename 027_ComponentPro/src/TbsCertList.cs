/*
 * Holds the to-be-signed part of a revocation list: version, signature algorithm, issuer, update
 * times, revoked entries and extensions. Decoding maps element positions to fields through an
 * offset that grows whenever an optional version or next update is taken. Encoding writes only the
 * fields that are present, leaving out a missing version or next update and any empty collection.
 */
using System;
using System.Collections;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

internal class TbsCertList:c_ZK
{
    private c_GM version;
    private c_RM signature;
    private c_QL issuer;
    private c_HM thisUpdate;
    private c_HM nextUpdate;
    /// <summary>
    /// Count of optional elements taken so far; it is subtracted from the index to get the field
    /// position and reset in c_P8C.
    /// </summary>
    private Int32 offset;

    private RevokedEntryCollection revokedCertificates=new RevokedEntryCollection();
    private c_TJ extensions=new c_TJ();

    internal TbsCertList(c_KJ issuerCertificate,c_RM signatureAlgorithm,DateTime thisUpdate,DateTime nextUpdate) {
        version=new c_GM(1);
        signature=signatureAlgorithm;
        issuer=new c_QL(issuerCertificate.c_MHD());
        this.thisUpdate=new c_HM(thisUpdate);
        this.nextUpdate=new c_HM(nextUpdate);
    }

    internal TbsCertList() {
    }

    public c_RM Signature {
        get {
            return signature;
        }
    }

    public c_HK Issuer {
        get {
            return issuer.c_ZNC;
        }
    }

    public System.DateTime ThisUpdate {
        get {
            return thisUpdate.c_Y6C();
        }
    }

    public System.DateTime NextUpdate {
        get {
            // Null here means a decoded list without the element, since the signing constructor
            // always sets it.
            if(nextUpdate==null) {
                //默認有效期為一天。
                return thisUpdate.c_Y6C().AddDays(1.0);
            }
            return nextUpdate.c_Y6C();
        }
    }

    public RevokedEntryCollection RevokedCertificates {
        get {
            return revokedCertificates;
        }
    }

    public c_TJ Extensions {
        get {
            return extensions;
        }
    }


    #region CRYPTO編碼代碼

    void c_ZK.c_P8C(c_YK tag,Boolean constructed,Int32 index) {
        c_CM.c_JOD(c_YK.L,tag,constructed);
        offset=0;
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        switch(index) {
            // Index 65536 goes to the extensions wrapped in c_VK, the same way c_EOC writes them.
            case 65536:
                return new c_VK(extensions,0);
            default:
                switch(index-offset) {
                    case 0:
                        // A c_YK.F tag at the first position is the version; taking it sets offset
                        // to 1, so index 1 maps to case 0 again and becomes the signature.
                        if(offset==0 && tag==c_YK.F) {
                            version=new c_GM();
                            offset=1;
                            return version;
                        }
                        signature=new c_RM();
                        return signature;
                    case 1:
                        issuer=new c_QL();
                        return issuer;
                    case 2:
                        thisUpdate=new c_HM();
                        return thisUpdate;
                    case 3:
                        // With the version present, index 4 maps to 4-1=3; a c_YK.R or c_YK.S tag
                        // there makes it the next update. The offset then becomes 2, so index 5
                        // also maps to 3, and a c_YK.L tag there yields the revoked list.
                        if(tag==c_YK.R || tag==c_YK.S) {
                            // The null check stops a second time-tagged element at this position
                            // from being taken as another next update.
                            if(nextUpdate==null) {
                                //時間解析方法不同，使得原先認為的可選類型被當作了必需類型進行解析。
                                nextUpdate=new c_HM();
                                offset++;
                                return nextUpdate;
                            }
                        }
                        if(tag==c_YK.L) {
                            revokedCertificates=new RevokedEntryCollection();
                            return revokedCertificates;
                        }
                        break;
                }
                break;
        }
        return null;
    }

    void c_ZK.c_BLD(Byte[] data,Int32 offset,Int32 count) {
    }

    void c_ZK.c_ZBB() {
        // Only these three are required; the version, next update and both collections may be
        // missing.
        if(signature==null) {
            throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");
        }
        if(issuer==null) {
            throw new System.Security.Cryptography.CryptographicException("Issuer algorithm not found in certificate.");
        }
        if(thisUpdate==null) {
            throw new System.Security.Cryptography.CryptographicException("Update time not found in certificate.");
        }
    }

    void c_ZK.c_EOC(c_FM writer) {
        ArrayList items=new ArrayList();
        if(version!=null) {
            items.Add(version);
        }
        items.Add(signature);
        items.Add(issuer);
        items.Add(thisUpdate);
        if(nextUpdate!=null) {
            items.Add(nextUpdate);
        }
        if(revokedCertificates.Count>0) {
            items.Add(revokedCertificates);
        }
        if(extensions.Count>0) {
            items.Add(new c_VK(extensions,0));
        }
        // The chosen items are written in field order inside one c_YK.L element.
        writer.c_TPD(c_YK.L,items);
    }

    #endregion
}
