/*
 * Represents one revoked certificate as a serial number, a revocation date and an extension list,
 * and encodes and decodes itself. The public constructors always attach one extension that carries
 * the reason as a single byte. Decoding replaces the list with whatever the input holds, and c_ZBB
 * requires both the serial number and the date.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

internal class RevokedEntry:c_ZK
{
    private c_GM serialNumber;
    private c_HM revocationDate;
    private c_TJ extensions=new c_TJ();

    internal RevokedEntry() {
    }

    public RevokedEntry(Byte[] serialNumber,DateTime revocationDate,c_AK reason) {
        this.serialNumber=new c_GM(serialNumber);
        this.revocationDate=new c_HM(revocationDate);
        // The reason is cast to one byte, so only values from 0 to 255 keep their meaning.
        extensions.c_TNB(
            new CertificateExtensionItem(
                new c_SP("2.5.29.21"),
                false,
                new c_QM(new Byte[] { (Byte)reason }).c_TOD()
            )
        );
    }

    /// <summary>
    /// The integer serial number is turned into bytes by c_GM and then handled like the byte form.
    /// </summary>
    public RevokedEntry(Int32 serialNumber,DateTime revocationDate,c_AK reason) : 
        this(new c_GM(serialNumber).c_ZNC,revocationDate,reason) {
    }

    public Byte[] GetSerialNumber() {
        return serialNumber.c_ZNC;
    }

    public System.DateTime RevocationDate {
        get {
            return revocationDate.c_Y6C();
        }
    }

    public c_TJ Extensions {
        get {
            return extensions;
        }
    }

    #region CRYPTO 編碼

    void c_ZK.c_P8C(c_YK tag,Boolean constructed,Int32 index) {
        c_CM.c_JOD(c_YK.L,tag,constructed);
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        switch(index) {
            case 0:
                serialNumber=new c_GM();
                return serialNumber;
            case 1:
                revocationDate=new c_HM();
                return revocationDate;
            case 2:
                extensions=new c_TJ();
                return extensions;
        }
        return null;
    }

    void c_ZK.c_BLD(Byte[] data,Int32 offset,Int32 count) {
    }

    void c_ZK.c_ZBB() {
        if(serialNumber==null) {
            throw new CryptographicException("Serial number not found in revoked certificate.");
        }
        if(revocationDate==null) {
            throw new CryptographicException("Revocation date not found in revoked certificate.");
        }
    }

    void c_ZK.c_EOC(c_FM writer) {
        // An empty extension list is left out, so an entry decoded without extensions is written
        // with only two elements.
        if(extensions.Count==0) {
            writer.c_KOD(new c_ZK[] { serialNumber,revocationDate });
        }
        else {
            writer.c_KOD(new c_ZK[] { serialNumber,revocationDate,extensions });
        }
    }

    #endregion
}
