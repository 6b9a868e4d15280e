/*
 * Collection of CrlData items; while decoding, each element gets a new empty CrlData that is added
 * before it is filled.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

internal class CrlDataCollection:CryptographicCollection,c_ZK
{
    internal CrlDataCollection() : base(c_YK.N) {
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        c_ZK item=new CrlData();
        c_TNB(item);
        return item;
    }

    new public CrlData this[Int32 index] {
        get {
            return (CrlData)base[index];
        }
    }

    /// <summary>
    /// Shallow copy: the new collection holds the same CrlData objects, not copies of them.
    /// </summary>
    internal CrlDataCollection Clone() {
        CrlDataCollection copy=new CrlDataCollection();
        for(Int32 i=0;i<Count;i++) {
            CrlData item=this[i];
            copy.c_TNB(item);
        }
        return copy;
    }

    void c_ZK.c_ZBB() {
        // After decoding, each held list runs FinalizeCollections.
        for(Int32 i=0;i<Count;i++) {
            CrlData item=this[i];
            item.FinalizeCollections();
        }
    }
}
