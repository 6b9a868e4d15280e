/*
 * Holds a distribution point name as either a full name or a relative name. c_P8C picks the branch
 * from the tag and points current at it, and every later reading call goes to current, so c_P8C
 * must come first. Setting Url drops any relative name and writing emits whichever branch is
 * present.
 */
using System;
internal class DistributionPointName : c_ZK {
    private c_FO fullName;
    private RawData relativeName;
    private c_ZK current;
    public string Url {
        get {
            if (fullName == null) {
                return null;
            }
            // Only the first matching entry is returned, and null when there is none.
            string[] urls = fullName.c_XKD(c_GO.C);
            if (urls.Length == 0) {
                return null;
            }
            return urls[0];
        }
        set {
            relativeName = null;
            fullName = new c_FO();
            fullName.c_TNB(value, c_GO.C);
        }
    }
    void c_ZK.c_P8C(c_YK type, bool constructed, int tag) {
        c_CM.c_JOD(c_YK.D, type, constructed);
        int choice = tag;
        switch (choice) {
            case 65536:
                current = fullName = new c_FO();
                // The chosen inner element is started with c_YK.L or c_YK.N rather than the
                // incoming type.
                type = c_YK.L;
                break;
            case 65537:
                current = relativeName = new RawData();
                type = c_YK.N;
                break;
            default:
                throw new Exception();
        }
        current.c_P8C(type, constructed, tag);
    }
    c_ZK c_ZK.c_ALD(c_YK type, bool constructed, int tag) {
        return current.c_ALD(type, constructed, tag);
    }
    void c_ZK.c_BLD(byte[] buffer, int offset, int count) {
        current.c_BLD(buffer, offset, count);
    }
    void c_ZK.c_ZBB() {
        current.c_ZBB();
    }
    void c_ZK.c_EOC(c_FM writer) {
        if (fullName != null) {
            writer.c_JXD(0, fullName);
            return;
        }
        writer.c_JXD(1, relativeName);
    }
}
