/// <summary>
/// Holds a 256-byte array and two single-byte values behind internal properties. Each setter
/// assigns only when the new value differs from the stored one, and the array setter replaces the
/// reference rather than copying the contents.
/// </summary>
internal class ByteTable {
    private byte[] _bytes = new byte[256];
    private byte _firstValue;
    private byte _secondValue;
    internal byte[] Bytes {
      get { return _bytes; } 
      set {
             if (_bytes != value) {
                _bytes = value;
             }
      } 
    }
    internal byte FirstValue {
      get { return _firstValue; } 
      set {
             if (_firstValue != value) {
                _firstValue = value;
             }
      } 
    }
    internal byte SecondValue {
      get { return _secondValue; } 
      set {
             if (_secondValue != value) {
                _secondValue = value;
             }
      } 
    }
}
