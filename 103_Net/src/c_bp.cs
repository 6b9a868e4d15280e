/// <summary>
/// Holds server handle bytes, passed unchanged into later request packets.
/// </summary>
internal class c_bp {
    private byte[] value;

    public c_bp(byte[] bytes) {
        value = bytes;
    }

    public byte[] Value {
        get {
            return value;
        }
    }
}
