using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.Security;

/// <summary>
/// The server-certificate check of a mail client's TLS handshake (written from its callers): it runs the Network
/// unit's CertificateReceivedValidator, whose CertificateReceived event args carry the client's async operation so
/// that the client raises the event on the operation's context.
/// </summary>
internal class MailCertificateVerifier : ICertificateVerifier
{
    private readonly AsyncOperation operation;
    private readonly CertificateReceivedValidator validator;

    public MailCertificateVerifier(AsyncOperation operation, object sender, CertificateReceivedEventHandler handler)
    {
        this.operation = operation;
        validator = new CertificateReceivedValidator(sender, delegate(object s, CertificateReceivedEventArgs e)
        {
            e.AsyncOp = this.operation;
            handler(s, e);
        });
    }

    public TlsCertificateAcceptance VerifyCertificate(TlsSocket session, string hostName, Pkcs7CertChain certificate)
    {
        return validator.VerifyCertificate(session, hostName, certificate);
    }
}

/// <summary>
/// The client-certificate choice of a mail client's TLS handshake (written from its callers): it raises the client's
/// CertificateRequired event and presents the certificate the handler sets, or none.
/// </summary>
internal class MailClientCertificateSelector : IClientCertificateSelector
{
    private readonly AsyncOperation operation;
    private readonly object sender;
    private readonly CertificateRequiredEventHandler handler;

    public MailClientCertificateSelector(AsyncOperation operation, object sender, CertificateRequiredEventHandler handler)
    {
        this.operation = operation;
        this.sender = sender;
        this.handler = handler;
    }

    public Pkcs7CertChain SelectCertificate(TlsSocket session, byte[][] issuers)
    {
        CertificateRequiredEventArgs e = new CertificateRequiredEventArgs(null);
        e.AsyncOp = operation;
        handler(sender, e);
        ComponentPro.Security.Certificates.X509Certificate certificate = e.ToInternalCertificate();
        if (certificate == null)
            return session.Parameters.Certificates;
        Pkcs7CertChain chain = new Pkcs7CertChain();
        chain.Add(certificate);
        return chain;
    }
}
