/*
 * Holds the settings of one MAC algorithm and builds HMAC instances from them. Key must be
 * assigned before CreateMac, which sets up a factory in HMAC mode with that key. When the MAC
 * length is shorter than the hash length, the HMAC is wrapped so callers get only its leading
 * bytes.
 */
using System;
internal class SshMacInfo {
    private string name;
    private HashAlgorithmKind hashAlgorithm;
    private ComponentPro.Net.SecureShellMacAlgorithm algorithm;
    private int hashLength;
    private int macLength;
    private byte[] key;
    public string Name {
        get {
            return name;
        }
        private set {
            name = value;
        }
    }
    public HashAlgorithmKind HashAlgorithm {
        get {
            return hashAlgorithm;
        }
        private set {
            hashAlgorithm = value;
        }
    }
    public ComponentPro.Net.SecureShellMacAlgorithm Algorithm {
        get {
            return algorithm;
        }
        private set {
            algorithm = value;
        }
    }
    public int HashLength {
        get {
            return hashLength;
        }
        private set {
            hashLength = value;
        }
    }
    public int MacLength {
        get {
            return macLength;
        }
        private set {
            macLength = value;
        }
    }
    public byte[] Key {
        get {
            return key;
        }
        set {
            key = value;
        }
    }
    public SshMacInfo(string name, HashAlgorithmKind hashAlgorithm, ComponentPro.Net.SecureShellMacAlgorithm algorithm, int hashLength, int macLength) {
        Name = name;
        HashAlgorithm = hashAlgorithm;
        Algorithm = algorithm;
        HashLength = hashLength;
        MacLength = macLength;
    }
    public IHash CreateMac() {
        var factory = new HashAlgorithmFactory(HashAlgorithm);
        factory.Mode = HashMode.Hmac;
        factory.SetKey(Key);
        var mac = factory.Create();
        // Example: hash length 20 and MAC length 12 wrap the HMAC, whose Finish then returns the
        // first 12 of 20 bytes and whose HashSize reports 96 bits.
        if (HashLength != MacLength) {
            mac = new TruncatedMac(mac, MacLength);
        }
        return mac;
    }
    /// <summary>
    /// Forwards Update, Reset and Dispose to the inner HMAC, which it owns and disposes; only
    /// Finish and HashSize differ.
    /// </summary>
    private class TruncatedMac:
        IHash, IDisposable {
        private readonly IHash inner;
        private readonly int macLength;
        public TruncatedMac(IHash inner, int macLength) {
            this.inner = inner;
            this.macLength = macLength;
        }
        int IHash.HashSize {
            get {
                return macLength * 8;
            }
        }
        void IHash.Update(byte[] buffer, int offset, int count) {
            inner.Update(buffer, offset, count);
        }
        byte[] IHash.Finish() {
            var full = inner.Finish();
            var truncated = new byte[macLength];
            // macLength must not exceed the inner hash length, or the copy runs past the full
            // output.
            Array.Copy(full, 0, truncated, 0, macLength);
            return truncated;
        }
        void IHash.Reset() {
            inner.Reset();
        }
        void IDisposable.Dispose() {
            inner.Dispose();
        }
    }
}
