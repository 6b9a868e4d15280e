/*
 * Holds one certificate extension, made of an object identifier, an optional critical flag and a
 * byte value, and encodes and decodes itself. When decoding, c_ALD creates each field as its
 * element arrives. When encoding, c_EOC writes the fields in order and leaves out the critical
 * flag if it was never set.
 */
using System;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

internal class CertificateExtensionItem:c_ZK
{
    private c_PN oid;
    private c_PM critical;
    private c_MM value;
    private Byte[] valueCopy;

    public CertificateExtensionItem(String oid,Boolean critical,Byte[] value) :
        this(new c_SP(oid),critical,value) {
    }

    internal CertificateExtensionItem(c_SP oid,Boolean critical,Byte[] value) {
        this.oid=new c_PN(oid);
        // The critical field is created only for true, so a false flag is left out of the encoding
        // and reads back as false.
        if(critical) {
            this.critical=new c_PM(critical);
        }
        this.value=new c_MM(value);
    }

    internal CertificateExtensionItem() {
    }

    public String Oid {
        get {
            return oid.c_YNC.c_ZNC;
        }
    }

    public Boolean Critical {
        get {
            if(critical==null) {
                return false;
            }
            return critical.c_HOD();
        }
    }

    public Byte[] Value {
        get {
            // The clone is made on the first read and then reused, so every caller gets the same
            // array instead of the stored buffer.
            if(valueCopy==null) {
                valueCopy=(Byte[])value.c_ZNC.Clone();
            }
            return valueCopy;
        }
    }

    #region CRYPTO編碼代碼

    void c_ZK.c_P8C(c_YK tag,Boolean constructed,Int32 index) {
        c_CM.c_JOD(c_YK.L,tag,constructed);
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        switch(index) {
            case 0:
                oid=new c_PN();
                return oid;
            case 1:
                // The second element is the critical flag only when its tag is c_YK.E; otherwise
                // the flag was absent and this element is already the value.
                if(tag==c_YK.E) {
                    critical=new c_PM();
                    return critical;
                }
                value=new c_MM();
                return value;
            case 2:
                // Index 2 creates the value only if index 1 did not already take it; otherwise
                // null is returned.
                if(value!=null) {
                    break;
                }
                value=new c_MM();
                return value;
        }
        return null;
    }

    void c_ZK.c_BLD(Byte[] data,Int32 offset,Int32 count) {
    }

    void c_ZK.c_ZBB() {
    }

    void c_ZK.c_EOC(c_FM writer) {
        if(critical!=null) {
            writer.c_KOD(new c_ZK[] { oid,critical,value });
            return;
        }
        writer.c_KOD(new c_ZK[] { oid,value });
    }

    #endregion
}
