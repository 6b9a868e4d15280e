/*
 * Typed collection of RevokedEntry objects. While decoding it adds a new empty entry for each
 * element; it also offers add, remove, clear, index and copy helpers over the base collection.
 */
using System;
using ComponentPro.Security.Cryptography;

internal class RevokedEntryCollection:CryptographicCollection,c_ZK
{
    public RevokedEntryCollection() : base(c_YK.L) {
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        c_ZK entry=new RevokedEntry();
        base.c_TNB(entry);
        return entry;
    }

    public void AddEntry(RevokedEntry entry) {
        // A null entry throws, and the exception names the parameter "certificate".
        if(entry==null) {
            throw new ArgumentNullException("certificate");
        }
        base.c_TNB(entry);
    }

    public void RemoveEntry(RevokedEntry entry) {
        if(entry==null) {
            throw new ArgumentNullException("certificate");
        }
        base.c_YND(entry);
    }

    public void ClearEntries() {
        c_ZND();
    }

    public new RevokedEntry this[Int32 index] {
        get {
            return (RevokedEntry)base[index];
        }
    }

    public void CopyEntriesTo(RevokedEntry[] array,Int32 index) {
        CopyTo(array,index);
    }
}
