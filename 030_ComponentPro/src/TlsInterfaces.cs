/// <summary>
/// Declares the seams a TLS socket works through: building certificate chains, writing ASN.1 in
/// nested elements, block ciphers that process one BlockSize block at a time, verifying a peer
/// chain against a common name, and supplying a client chain for a list of acceptable issuers. It
/// also declares the delegate for socket events.
/// </summary>
internal interface ICertificateChainBuilder
{
    CertificateChain BuildChain(CertificateSource source, ChainBuildOptions options);
}

internal interface IAsn1Writer
{
    void BeginElement(Asn1Tag tag, bool constructed, int contextTag);
    IAsn1Writer CreateElement(Asn1Tag tag, bool constructed, int contextTag);
    void Write(byte[] buffer, int offset, int count);
    void EndElement();
    void WriteTo(Asn1Output output);
}

internal delegate void SecureSocketEventHandler(object sender, SecureSocketEventArgs e);

internal interface IBlockCipher
{
    int BlockSize
    {
        get;
    }

    void EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
    void DecryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
}

internal interface ICertificateVerifier
{
    CertificateVerificationResult Verify(TlsSocket socket, string commonName, CertificateChain chain);
}

internal interface ICertificateRequestHandler
{
    CertificateChain Request(TlsSocket socket, DistinguishedName[] issuers);
}
