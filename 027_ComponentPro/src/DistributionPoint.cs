/// <summary>
/// Represents one distribution point for reading and writing: while reading, c_ALD picks the field
/// that receives a nested element by its tag, and Url reads the address from the name part. When
/// writing, only the name is passed to the writer.
/// </summary>
internal class DistributionPoint : c_ZK {
    private DistributionPointName name;
    private RawData reasons;
    private RawData crlIssuer;
    public string Url {
        get {
            if (name == null) {
                return null;
            }
            return name.Url;
        }
    }
    internal DistributionPoint() {
    }
    public DistributionPoint(string url) {
        name = new DistributionPointName();
        name.Url = url;
    }
    void c_ZK.c_P8C(c_YK type, bool constructed, int tag) {
        c_CM.c_JOD(c_YK.L, type, constructed);
    }
    c_ZK c_ZK.c_ALD(c_YK type, bool constructed, int tag) {
        int choice = tag;
        switch (choice) {
            // Tags 65536, 65537 and 65538 select the name, reasons and issuer fields, wrapped with
            // indexes 0, 1 and 2; any other tag returns null.
            case 65536:
                name = new DistributionPointName();
                return new c_VK(name, 0);
            case 65537:
                reasons = new RawData();
                return new c_VK(reasons, 1);
            case 65538:
                crlIssuer = new RawData();
                return new c_VK(crlIssuer, 2);
            default:
                return null;
        }
    }
    void c_ZK.c_BLD(byte[] buffer, int offset, int count) {
    }
    void c_ZK.c_ZBB() {
    }
    void c_ZK.c_EOC(c_FM writer) {
        writer.c_KOD(new c_ZK[] { new c_VK(name, 0) });
    }
}
