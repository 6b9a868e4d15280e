/// <summary>
/// A shared do-nothing element: every call is ignored and c_ALD returns this same instance, so any
/// nested content is passed over.
/// </summary>
internal sealed class EmptyElement : c_ZK {
    public static readonly EmptyElement Instance = new EmptyElement();
    private EmptyElement() {
    }
    public void c_P8C(c_YK type, bool constructed, int tag) {
    }
    public c_ZK c_ALD(c_YK type, bool constructed, int tag) {
        return this;
    }
    public void c_BLD(byte[] buffer, int offset, int count) {
    }
    public void c_ZBB() {
    }
    void c_ZK.c_EOC(c_FM writer) {
    }
}
