/*
 * Keeps a list of DistributionPoint objects on top of CryptographicCollection. Callers fill it
 * through Add, and during reading c_ALD supplies a fresh point for each nested element; Add and
 * Remove reject null.
 */
using System;
internal class DistributionPointCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_ZK {
    public DistributionPointCollection() : base(c_YK.L) {
    }
    c_ZK c_ZK.c_ALD(c_YK type, bool constructed, int tag) {
        c_ZK point = new DistributionPoint();
        // The point joins the list before it is filled, so it stays in the collection even if
        // nothing is read into it.
        base.c_TNB(point);
        return point;
    }
    public void Add(DistributionPoint distributionPoint) {
        if (distributionPoint == null) {
            throw new ArgumentNullException("distributionPoint");
        }
        base.c_TNB(distributionPoint);
    }
    public void Remove(DistributionPoint distributionPoint) {
        if (distributionPoint == null) {
            throw new ArgumentNullException("distributionPoint");
        }
        base.c_YND(distributionPoint);
    }
    public void RemoveAll() {
        c_ZND();
    }
    public DistributionPoint this[int index] {
        get {
            DistributionPoint point = (DistributionPoint)base[index];
            return point;
        }
    }
    void c_ZK.c_ZBB() {
    }
    public void CopyItemsTo(DistributionPoint[] array, int index) {
        this.CopyTo(array, index);
    }
}
