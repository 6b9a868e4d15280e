/*
 * Runs the TLS/SSL handshake on top of the record layer, as a client or a server depending on
 * Config.Owner. StartNegotiation resets the three transcript hashes and, for a client, sends
 * ClientHello. After that, each handshake record enters ProcessHandshake, which passes it to the
 * handler for the local role. Each handler advances by message type and stores hello, certificate
 * and key-exchange messages in fields that later messages read. Every handshake message sent
 * through SendMessage or received is fed to the live transcripts, which the Finished and
 * CertificateVerify steps consume and then dispose. Sessions are resumed from, or stored in, the
 * shared TlsSession cache under TlsSession.SyncRoot.
 */
using System;
using System.Security.Cryptography;

using ComponentPro.Diagnostics;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net
{
    /// <summary>
    /// Overrides ProcessHandshake, ProcessAlert and StartNegotiation of TlsRecordLayer, and answers
    /// through the inherited SendRecord, Flush and pending cipher properties.
    /// </summary>
    internal class TlsSslHandshakeProtocol : TlsRecordLayer
    {
        /// <summary>
        /// Wire versions hold the major number in the high byte and the minor in the low byte:
        /// 0x0300 is SSL 3.0, 0x0301 is TLS 1.0 and 0x0302 is TLS 1.1. They are compared against
        /// the Version of both hello messages.
        /// </summary>
        private const int SSL30_VERSION = 0x0300;
        private const int TLS10_VERSION = 0x0301;
        private const int TLS11_VERSION = 0x0302;

        /// <summary>
        /// The owning socket, used for handshake tracing and passed to the certificate verifier and
        /// the certificate request handler.
        /// </summary>
        private TlsSocket                   link;
        /// <summary>
        /// Transcript for this side's own Finished data. It is disposed and set to null right after
        /// that Finished is built, so UpdateHandshakeHash stops feeding it from then on.
        /// </summary>
        private HandshakeHash               local_hash;
        /// <summary>
        /// Transcript for checking the peer's Finished. It is read before the peer's Finished is
        /// hashed, so it covers every message up to but not including that Finished.
        /// </summary>
        private HandshakeHash               remote_hash;
        /// <summary>
        /// Transcript for the CertificateVerify signature. The client consumes it right after
        /// sending ClientKeyExchange, and the server detaches it before hashing the incoming
        /// CertificateVerify, so in both roles it ends with ClientKeyExchange.
        /// </summary>
        private HandshakeHash               certificate_verify_hash;
        /// <summary>
        /// Suite, randoms and secrets of the current handshake. It is built once the pre-master
        /// secret or the cached master secret is known, and later produces the Finished and
        /// CertificateVerify digests.
        /// </summary>
        private ProtocolSecurityParameters  protocol_params;
        /// <summary>
        /// Set when a cached session is reused. It changes which side sends ChangeCipherSpec and
        /// Finished first, skips the client certificate proof check, and keeps the session from
        /// being stored again.
        /// </summary>
        private bool                        session_resumed;
        /// <summary>
        /// On a client, the session offered from Config.CachedSession. On a server, the entry found
        /// for the client's session id. GetCacheEntry also fills it lazily.
        /// </summary>
        private TlsSession                  cache_entry;
        /// <summary>
        /// Both hello messages are kept in either role, because both randoms feed
        /// ProtocolSecurityParameters and the ServerKeyExchange signature.
        /// </summary>
        private ClientHello                 client_hello;
        private ServerHello                 server_hello;
        private Certificate                 server_cert;
        private ServerKeyExchange           server_key;
        private CertificateRequest          cert_request;
        private ServerHelloDone             server_hello_done;
        private Certificate                 client_cert;
        /// <summary>
        /// True only after the server has checked the client's CertificateVerify signature and
        /// chain. It is reset whenever a new client Certificate arrives.
        /// </summary>
        private bool                        client_cert_verified;
        private ClientKeyExchange           client_key;
        /// <summary>
        /// Server-side temporary RSA key for exportable RSA suites whose certificate key exceeds
        /// the export size. It decrypts the pre-master secret and is then disposed.
        /// </summary>
        private AsymmetricKeyAlgorithm      temp_rsa_key;
        /// <summary>
        /// Server-side ephemeral Diffie-Hellman key for every non-RSA exchange. It is created
        /// during ClientHello and used when ClientKeyExchange brings the client's public value.
        /// </summary>
        private AsymmetricKeyAlgorithm      dh_key;
        /// <summary>
        /// Null until a Finished message has been verified. Several public members return null
        /// while it is null, so it also marks a completed handshake.
        /// </summary>
        private CipherSuiteInfo             negotiated_suite;


        /// <summary>
        /// No null check here: server_hello must already be set, unlike in ServerSessionIdData.
        /// </summary>
        public byte[] SessionIdData
        {
            get { return server_hello.SessionId; }
        }

        /// <summary>
        /// Returns the cache key of the negotiated session and registers the session in the shared
        /// cache when the key is missing.
        /// </summary>
        public string ServerSessionIdData
        {
            get
            {
                // Null is returned when server caching is disabled by flag, before a Finished was
                // verified, before any ServerHello, or when the server gave an empty session id.
                if (0 != (Config.Flags & SslFlags.ServerDoesNotCacheSessions))
                    return null;
                else if (negotiated_suite == null)
                    return null;
                else if (server_hello == null)
                    return null;
                else if (server_hello.SessionId.Length == 0)
                    return null;
                else
                {
                    string session_key = TlsSession.GetKey(server_hello.SessionId);
                    // Contains and Add run under one lock, so two concurrent callers cannot both
                    // add the same key. An existing entry is left as it is.
                    lock (TlsSession.SyncRoot)
                    {
                        if (!TlsSession.Contains(session_key))
                            TlsSession.Add(
                                session_key, new TlsSession(session_key,
                                server_hello.SessionId, protocol_params.MasterSecretKey,
                                server_cert, client_cert, server_hello.CipherSuiteCode));
                    }
                    return session_key;
                }
            }
        }

        /// <summary>
        /// Like ServerSessionIdData, but it ignores the server-caching flag and never touches the
        /// shared cache. It builds the entry at most once and returns cache_entry unchanged when it
        /// is already set, which after a resumption is the resumed entry.
        /// </summary>
        public TlsSession GetCacheEntry()
        {
            if (negotiated_suite == null)
                return null;
            else if (server_hello == null)
                return null;
            else if (server_hello.SessionId.Length == 0)
                return null;
            else
            {
                if (cache_entry == null)
                {
                    string session_key = TlsSession.GetKey(server_hello.SessionId);
                    cache_entry = new TlsSession(session_key,
                        server_hello.SessionId, protocol_params.MasterSecretKey,
                        server_cert, client_cert, server_hello.CipherSuiteCode);
                }
                return cache_entry;
            }
        }

        public CipherSuiteInfo CipherSuiteData
        {
            get { return negotiated_suite; }
        }

        public Pkcs7CertChain ServerX509CertificateChainData
        {
            get
            {
                // Null when no Certificate message was stored for this role.
                return server_cert == null ? null : server_cert.Chain;
            }
        }

        public Pkcs7CertChain ClientX509CertificateChainData
        {
            get
            {
                return client_cert == null ? null : client_cert.Chain;
            }
        }


        public TlsSslHandshakeProtocol(TlsSocket socket, IStreamSocket inner,
            SslConfig config) : base(socket, inner, config)
        {
            link = socket;
            // Each new connection runs TlsSession.Cleanup on the shared cache before any handshake
            // state exists.
            TlsSession.Cleanup();
        }

        /// <summary>
        /// Runs Config.CertificateVerifier on a chain and turns any result other than Accept into a
        /// TlsException with an alert description. A client uses it for the server chain with
        /// Config.CommonName as hostname, and a server uses it for the client chain with a null
        /// hostname. An exception thrown by the verifier itself is wrapped into a TlsException
        /// without an alert description.
        /// </summary>
        private void VerifyServerCert(string hostname, Pkcs7CertChain chain)
        {
            TlsCertificateAcceptance result;

            try
            {
                // The subject is traced only for a non-empty chain, but the verifier is called
                // even when the chain is empty.
                int num_of_certs = chain.Count;
                if (num_of_certs > 0)
                {
                    WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                        "Verifying server certificate (\'{0}\').",
                        new object[] { chain[0].GetSubjectName() });
                }

                //evaluate
                result = Config.CertificateVerifier.VerifyCertificate(link, hostname, chain);
            }
            catch (Exception e)
            {
                WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                    "Certificate verification failed: {0}", new object[] { e });
                throw new TlsException("An exception occurred in certificate verifier.", e);
            }

            WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                "Certificate verification result: {0}", new object[] { result });
            if (TlsCertificateAcceptance.Accept != result)
            {
                string exception_message;
                // Starts as the acceptance value itself. Bad, Unsupported, Revoked and Expired
                // keep that integer as the alert description; the other cases replace it with
                // CertificateUnknown.
                int    internal_result = (int) result;

                switch (internal_result)
                {
                case (int)TlsCertificateAcceptance.Bad:
                    exception_message = "Server certificate was rejected by the verifier because it is bad.";
                    break;

                case (int)TlsCertificateAcceptance.Unsupported:
                    exception_message = "Server certificate was rejected by the verifier because it is unsupported.";
                    break;

                case (int)TlsCertificateAcceptance.Revoked:
                    exception_message = "Server certificate was rejected by the verifier because it is revoked.";
                    break;

                case (int)TlsCertificateAcceptance.Expired:
                    exception_message = "Server certificate was rejected by the verifier because it has expired.";
                    break;

                case (int)TlsCertificateAcceptance.UnknownAuthority:
                    exception_message = "Server certificate was rejected by the verifier because of an unknown certificate authority.";
                    // UnknownAuthority keeps its own integer as the alert code, except under SSL
                    // 3.0 where it becomes CertificateUnknown. This reads server_hello, so a
                    // ServerHello must already exist.
                    if (server_hello.Version == SSL30_VERSION)
                        internal_result = (int)AlertDescription.CertificateUnknown;
                    break;

                case (int)TlsCertificateAcceptance.CommonNameMismatch:
                    string subject_name = null;
                    // The common name comes from the first certificate, and '(n/a)' is used when
                    // the chain is empty or has no common name. The hostname in the message may be
                    // null when a server checks a client chain.
                    if (chain.Count > 0)
                        subject_name = chain[0].GetCommonName();
                    if (subject_name == null)
                        subject_name = "(n/a)";
                    exception_message = "Server certificate was rejected by the verifier because " +
                        "the certificate's common name '" + subject_name + "' " +
                        "does not match the hostname '" + hostname + "'.";
                    internal_result = (int)AlertDescription.CertificateUnknown;
                    break;

                case (int)TlsCertificateAcceptance.RevocationCheckFailed:
                    exception_message = "Unable to perform revocation check of the server certificate.";
                    internal_result = (int)AlertDescription.CertificateUnknown;
                    break;

                default:
                    exception_message = "Server certificate was rejected by the verifier because of other problem.";
                    internal_result = (int) AlertDescription.CertificateUnknown;
                    break;
                }

                new Alert(AlertLevel.Fatal, (AlertDescription)internal_result);
                throw new TlsException((AlertDescription)internal_result, exception_message);
            }
        }

        /// <summary>
        /// Entry point for each incoming handshake message. It parses the message, rejects unknown
        /// types with UnexpectedMessage, and passes both the parsed message and its raw bytes to
        /// the role handler, which feeds the bytes to the transcripts.
        /// </summary>
        protected override void ProcessHandshake(byte[] data, int offset, int length)
        {
            HandshakeMessage input = HandshakeMessage.Receive(data, offset, length);
            if (null == input)
                throw new TlsException(AlertDescription.UnexpectedMessage,
                    "Received unknown handshake message.");
        
            // A client handles server messages in ServerServerReceiveHandshakeMessage, and a
            // server handles client messages in ClientClientReceiveHandshakeMessage.
            if (Config.Owner == TlsSslOwner.Client)
                ServerServerReceiveHandshakeMessage(data, offset, length, input);
            else
                ClientClientReceiveHandshakeMessage(data, offset, length, input);
        }

        /// <summary>
        /// Server-role handler. The expected client order is ClientHello, an optional Certificate,
        /// ClientKeyExchange, an optional CertificateVerify, then Finished after ChangeCipherSpec.
        /// Each step relies on fields set earlier; for example, ClientKeyExchange reads
        /// server_hello, dh_key and temp_rsa_key, which were set while answering ClientHello.
        /// </summary>
        private void ClientClientReceiveHandshakeMessage(byte[] data, int offset, int length,
            HandshakeMessage input)
        {
            // Holds the detached CertificateVerify transcript; it is set only in the
            // CertificateVerify case.
            HandshakeHash verify_hash = null;
            switch (input.HandshakeType)
            {
            // The signature covers the transcript up to ClientKeyExchange. The hash is therefore
            // detached and the field nulled before this message is hashed, so UpdateHandshakeHash
            // adds the message only to local_hash and remote_hash.
            case HandshakeType.CertificateVerify:
                verify_hash = certificate_verify_hash;
                certificate_verify_hash = null;
                UpdateHandshakeHash(data, offset, length);
                break;

            // HelloRequest never enters the transcript. Finished is hashed later, and only after
            // the peer's verify data has been checked against remote_hash.
            case HandshakeType.HelloRequest:
            case HandshakeType.Finished:
                break;

            default:
               UpdateHandshakeHash(data, offset, length);
               break;
            }

            switch (input.HandshakeType)
            {
            case HandshakeType.HelloRequest:
                link.TraceHandshake(HandshakeTraceType.HelloRequest, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                break;

            case HandshakeType.ClientHello:
            {
                client_hello = (ClientHello)input;
                link.TraceHandshake(HandshakeTraceType.ClientHello, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);

                // A cipher_suite_code of -1 passes no cached suite to ServerHello. A found cache
                // entry supplies both the session id and the suite code to reuse.
                byte[] session_id = null;
                int cipher_suite_code = -1;
                if (client_hello.SessionId.Length > 0)
                {
                    string session_key = TlsSession.GetKey(client_hello.SessionId);
                    cache_entry = TlsSession.Find(session_key);
                    if (cache_entry != null)
                    {
                        session_resumed = true;
                        session_id = cache_entry.Id;
                        cipher_suite_code = cache_entry.Code;
                        link.TraceHandshake(HandshakeTraceType.ResumeSession, TraceDirection.None,
                            MessageTraceLevel.Info);
                    }
                }

                // New session: draw 32 random bytes until the key is absent from the cache, then
                // reserve it with AddEmpty under the same lock, so a concurrent handshake cannot
                // claim the same id.
                if (session_id == null)
                {
                    session_id = new byte[32];
                    while (true)
                    {
                        ArrayEx.FillRandom(session_id, 0, 32);
                        string session_key = TlsSession.GetKey(session_id);
                        lock (TlsSession.SyncRoot)
                        {
                            if (!TlsSession.Contains(session_key))
                            {
                                TlsSession.AddEmpty(session_key);
                                break;
                            }
                        }
                    }
                }

                server_hello = new ServerHello(Config, client_hello, cipher_suite_code, session_id);
                // The record layer uses the version chosen in ServerHello from here on.
                ProtocolVersion = server_hello.Version;
                SendMessage(server_hello);
                link.TraceHandshake(HandshakeTraceType.ServerHello, TraceDirection.Send,
                    MessageTraceLevel.Verbose, server_hello);
                Flush();

                // Abbreviated handshake: the master secret comes from the cache, so the server at
                // once installs pending ciphers and sends ChangeCipherSpec and its Finished. The
                // client's Finished is checked later, and session_resumed then stops a second
                // server Finished.
                if (session_resumed)
                {
                    server_cert = (Certificate)cache_entry.FirstParameters;
                    client_cert = (Certificate)cache_entry.SecondParameters;
                    protocol_params = new ProtocolSecurityParameters(
                        server_hello.CipherSuite, TlsSslOwner.Server,
                        client_hello.Random, server_hello.Random);
                    protocol_params.MasterSecretKey = cache_entry.Secret;
                    protocol_params.CreateSecurityParameters();
                    PendingReadCipher = protocol_params.ReadCipher;
                    PendingWriteCipher = protocol_params.WriteCipher;

                    ChangeCipherSpec spec = new ChangeCipherSpec();
                    SendMessage(spec);
                    link.TraceHandshake(HandshakeTraceType.ChangeCipherSpec, TraceDirection.Send,
                        MessageTraceLevel.Verbose, spec);
                    Flush();

                    // At this point local_hash covers only ClientHello and ServerHello.
                    byte[] server_verify = protocol_params.CreateFinishedData(
                        local_hash, TlsSslOwner.Server);
                    local_hash.Dispose();
                    local_hash = null;
                    Finished server_finished = new Finished(server_verify);
                    link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Send,
                        MessageTraceLevel.Verbose, server_finished);
                    SendMessage(server_finished);
                    Flush();
                    break;
                }

                // Anonymous Diffie-Hellman sends no Certificate; every other key exchange sends
                // the configured chain.
                if (server_hello.CipherSuite.KeyExchange != KeyExchangeAlgorithm.DiffieHellmanAnonymous)
                {
                    server_cert = new Certificate(Config.Certificates);
                    SendMessage(server_cert);
                    link.TraceHandshake(HandshakeTraceType.Certificate, TraceDirection.Send,
                        MessageTraceLevel.Verbose, server_cert);
                    Flush();
                }

                // Both keys are cleared, so only the one created below is used by
                // ClientKeyExchange.
                temp_rsa_key = null;
                dh_key = null;
                if (server_hello.CipherSuite.KeyExchange == KeyExchangeAlgorithm.Rsa)
                {
                    // Exportable RSA whose certificate key exceeds the export limit needs a
                    // temporary key. For example, a 1024-bit certificate against an ExportKeySize
                    // of 512 creates a key from Config.TemporaryRsaKey and signs its public half
                    // in ServerKeyExchange. Otherwise plain RSA sends no ServerKeyExchange, and
                    // the client encrypts to the certificate key.
                    if (server_hello.CipherSuite.IsExportable &&
                        Config.Certificates[0].GetSignatureKeyLength() > server_hello.CipherSuite.ExportKeySize)
                    {
                        temp_rsa_key = new AsymmetricKeyAlgorithm();
                        temp_rsa_key.ImportKey(Config.TemporaryRsaKey);
                        RSAParameters pubkey = temp_rsa_key.GetPublicKey().GetRSAPublicKey();
                        server_key = new ServerKeyExchange(Config.Certificates[0], pubkey,
                            client_hello.Random, server_hello.Random);
                    }
                }
                else
                {
                    // Every non-RSA exchange gets a fresh Diffie-Hellman key built on cloned
                    // copies of the configured P and G.
                    dh_key = new AsymmetricKeyAlgorithm();
                    DhParameters dh_params = new DhParameters();
                    dh_params.P = (byte[])Config.DhParameters.P.Clone();
                    dh_params.G = (byte[])Config.DhParameters.G.Clone();
                    dh_key.ImportKey(dh_params);
                    // Encrypt on an empty input yields this side's public value, sent as Y. The
                    // matching Decrypt in ClientKeyExchange turns the client's value into the
                    // shared secret.
                    dh_params.Y = dh_key.Encrypt(new byte[0]);
                    // Signed parameters carry the certificate and both randoms; anonymous DH sends
                    // them unsigned.
                    if (server_hello.CipherSuite.KeyExchange != KeyExchangeAlgorithm.DiffieHellmanAnonymous)
                        server_key = new ServerKeyExchange(Config.Certificates[0], dh_params,
                            client_hello.Random, server_hello.Random);
                    else
                        server_key = new ServerKeyExchange(dh_params);
                }

                if (server_key != null)
                {
                    SendMessage(server_key);
                    link.TraceHandshake(HandshakeTraceType.ServerKeyExchange, TraceDirection.Send,
                        MessageTraceLevel.Verbose, server_key);
                    Flush();
                }

                // Any mode other than None requests a client certificate. Whether a missing
                // certificate is fatal is decided at ClientKeyExchange.
                if (Config.ClientCertificateMode != ClientCertificateMode.None)
                {
                    CertificateRequest request = new CertificateRequest(Config.ClientCertificateTypes);
                    SendMessage(request);
                    link.TraceHandshake(HandshakeTraceType.CertificateRequest, TraceDirection.Send,
                        MessageTraceLevel.Verbose, request);
                    Flush();
                }

                // ServerHelloDone closes the server flight; the next input must come from the
                // client.
                server_hello_done = new ServerHelloDone();
                SendMessage(server_hello_done);
                link.TraceHandshake(HandshakeTraceType.ServerHelloDone, TraceDirection.Send,
                    MessageTraceLevel.Verbose, server_hello_done);
                Flush();
            }
            break;

            // A server never accepts a ServerHello; it is traced and then rejected.
            case HandshakeType.ServerHello:
                link.TraceHandshake(HandshakeTraceType.ServerHello, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                throw new TlsException(AlertDescription.UnexpectedMessage,
                    string.Format("Received {0} from a client.", "ServerHello"));

            // A Certificate is refused when none was requested. An empty chain is turned into
            // null, which both the Required check and the CertificateVerify case treat as no
            // certificate.
            case HandshakeType.Certificate:
                client_cert = (Certificate)input;
                client_cert_verified = false;
                link.TraceHandshake(HandshakeTraceType.Certificate, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                if (Config.ClientCertificateMode == ClientCertificateMode.None)
                    throw new TlsException(AlertDescription.UnexpectedMessage);

                if (client_cert.Chain.Count == 0)
                    client_cert = null;
                break;

            case HandshakeType.ClientKeyExchange:
            {
                client_key = (ClientKeyExchange)input;
                link.TraceHandshake(HandshakeTraceType.ClientKeyExchange, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                // Required mode is enforced here, the first message after the point where the
                // optional Certificate could have arrived.
                if (Config.ClientCertificateMode == ClientCertificateMode.Required && client_cert == null)
                    throw new TlsException(AlertDescription.CertificateUnknown);

                byte[] pre_master_secret;
                // Diffie-Hellman: any failure gives a null pre-master secret instead of an
                // exception, and dh_key is disposed only on success.
                if (server_hello.CipherSuite.KeyExchange != KeyExchangeAlgorithm.Rsa)
                {
                    try
                    {
                        byte[] client_public = client_key.GetDhPublicValue();
                        pre_master_secret = dh_key.Decrypt(client_public);
                        dh_key.Dispose();
                    }
                    catch
                    {
                        pre_master_secret = null;
                    }
                }
                else
                {
                    try
                    {
                        // A null server_key means plain RSA to the certificate key; otherwise the
                        // secret was encrypted to temp_rsa_key on the exportable path.
                        if (server_key == null)
                        {
                            client_key.DecryptPreMasterSecret(server_hello.Version, server_cert.Chain[0]);
                        }
                        else
                        {
                            client_key.DecryptPreMasterSecret(server_hello.Version, temp_rsa_key);
                            temp_rsa_key.Dispose();
                        }
                        pre_master_secret = client_key.PreMasterSecret;
                    }
                    catch
                    {
                        pre_master_secret = null;
                    }

                    // The RSA pre-master secret must be 48 bytes. When the flag is set, its first
                    // two bytes must also equal the offered version; for example, bytes 0x03 0x01
                    // give (3 << 8) + 1 = 0x0301, which matches a TLS 1.0 ClientHello. A rejected
                    // secret is zeroed before it is dropped.
                    if (pre_master_secret != null)
                    {
                        if (pre_master_secret.Length != 48)
                        {
                            Array.Clear(pre_master_secret, 0, pre_master_secret.Length);
                            pre_master_secret = null;
                        }
                        else if (0 != (Config.Flags & SslFlags.CheckPreMasterSecretVersion))
                        {
                            int version = (pre_master_secret[0] << 8) + pre_master_secret[1];
                            if (version != client_hello.Version)
                            {
                                Array.Clear(pre_master_secret, 0, pre_master_secret.Length);
                                pre_master_secret = null;
                            }
                        }
                    }
                }

                // No decryption or check failure is reported here. A random 48-byte secret is used
                // instead, so the keys derived below differ from the client's and the handshake
                // fails at the Finished comparison with DecryptError.
                if (pre_master_secret == null)
                {
                    pre_master_secret = new byte[48];
                    ArrayEx.FillRandom(pre_master_secret, 0, 48);
                }

                // The keys are installed only as pending ciphers. The Finished case later requires
                // PendingReadCipher to have been cleared again.
                protocol_params = new ProtocolSecurityParameters(
                    server_hello.CipherSuite, TlsSslOwner.Server,
                    client_hello.Random, server_hello.Random);
                protocol_params.SetPreMasterSecret(pre_master_secret);
                protocol_params.CreateSecurityParameters();
                PendingReadCipher = protocol_params.ReadCipher;
                PendingWriteCipher = protocol_params.WriteCipher;
            }
            break;

            case HandshakeType.CertificateVerify:
            {
                link.TraceHandshake(HandshakeTraceType.CertificateVerify, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                CertificateVerify cert_verify = (CertificateVerify) input;
                // A CertificateVerify without a preceding non-empty client Certificate is
                // rejected.
                if (null == client_cert)
                    throw new TlsException(AlertDescription.BadCertificate);
                
                // The combined MD5/SHA-1 digest is built from verify_hash, the transcript detached
                // before this message was hashed.
                byte[] md5_sha_handshake = protocol_params.CreateCertificateVerifyHash(verify_hash);
                if (!client_cert.Chain[0].VerifySignature(
                    md5_sha_handshake, HashAlgorithmType.MD5SHA1, cert_verify.SignAndHash))
                    throw new TlsException(AlertDescription.BadCertificate);

                // After the signature check, the chain goes through the same verifier used for
                // server certificates, with a null hostname; a rejection throws from
                // VerifyServerCert.
                VerifyServerCert(null, client_cert.Chain);
                client_cert_verified = true;
            }
            break;

            case HandshakeType.Finished:
            {
                Finished client_finished = (Finished)input;
                link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                // Finished must follow ChangeCipherSpec. A PendingReadCipher that is still set, or
                // a ReadCipher still equal to RecordCipher.Null, means the switch to the new keys
                // has not happened.
                if ((null != PendingReadCipher) ||
                    object.ReferenceEquals(ReadCipher, RecordCipher.Null))
                    throw new TlsException(AlertDescription.UnexpectedMessage,
                        "Received Finished, but the preceding ChangeCipherSpec was missing.");

                // In a full handshake, a client certificate must have been proved with
                // CertificateVerify. Resumed sessions skip the check because no certificate
                // messages are exchanged.
                if (!session_resumed && (null != client_cert) && !client_cert_verified)
                    throw new TlsException(AlertDescription.BadCertificate,
                        "Received Finished, but the client certificate was not followed by CertificateVerify.");
                
                // remote_hash has not yet seen this Finished because the first switch skips it;
                // the hash is disposed once used.
                byte[] client_verify = protocol_params.CreateFinishedData(remote_hash, TlsSslOwner.Client);
                remote_hash.Dispose();
                remote_hash = null;

                if (!ArrayEx.IsArrayEqual(client_verify, client_finished.VerifyData))
                    throw new TlsException(AlertDescription.DecryptError,
                        "Invalid Finished verify data.");

                // In a full handshake the server answers second. The client's Finished is added to
                // the transcript before the server computes its own verify data from local_hash.
                if (!session_resumed)
                {
                    ChangeCipherSpec spec = new ChangeCipherSpec();
                    SendMessage(spec);
                    link.TraceHandshake(HandshakeTraceType.ChangeCipherSpec, TraceDirection.Send,
                        MessageTraceLevel.Verbose, spec);
                    Flush();

                    UpdateHandshakeHash(data, offset, length);
                    byte[] server_verify = protocol_params.CreateFinishedData(
                        local_hash, TlsSslOwner.Server);
                    local_hash.Dispose();
                    local_hash = null;
                    Finished server_finished = new Finished(server_verify);
                    link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Send,
                        MessageTraceLevel.Verbose, server_finished);
                    SendMessage(server_finished);
                    Flush();
                }

                negotiated_suite = protocol_params.CipherSuite;
                // Record splitting turns on only for block ciphers at SSL 3.0 or TLS 1.0 (version
                // <= 0x0301), and only when the flag does not disable it; TLS 1.1 is excluded.
                prefixEmptyRecord =
                    (0 == (Config.Flags & SslFlags.DisableRecordSplitting)) &&
                    protocol_params.CipherSuite.IsBlockCipher &&
                    (server_hello.Version <= TLS10_VERSION);

                // Only a full handshake is stored. The master secret, both certificates and the
                // suite code are stored under the id chosen in ServerHello, unless server caching
                // is disabled.
                if (!session_resumed && (0 == (Config.Flags & SslFlags.ServerDoesNotCacheSessions)))
                {
                    lock (TlsSession.SyncRoot)
                    {
                        string session_key = TlsSession.GetKey(server_hello.SessionId);
                        TlsSession.Add(session_key, new TlsSession(session_key,
                            server_hello.SessionId, protocol_params.MasterSecretKey,
                            server_cert, client_cert, server_hello.CipherSuiteCode));
                    }
                }

                CompleteNegotiation();
            }
            break;

            default:
                link.TraceHandshake(HandshakeTraceType.UnknownMessage, TraceDirection.Receive,
                    MessageTraceLevel.Info, data, offset, length);
                break;
            }
        }

        /// <summary>
        /// Client-role handler for what a server sends. In a full handshake that is ServerHello,
        /// Certificate, ServerKeyExchange, CertificateRequest and ServerHelloDone, and the last one
        /// triggers the whole client flight. In a resumed session it is only ServerHello and, after
        /// ChangeCipherSpec, Finished.
        /// </summary>
        private void ServerServerReceiveHandshakeMessage(byte[] data, int offset, int length,
            HandshakeMessage input)
        {
            // Every message except HelloRequest and Finished enters all live transcripts. No
            // CertificateVerify split is needed, because a server sending CertificateVerify is
            // rejected below.
            switch (input.HandshakeType)
            {
            case HandshakeType.HelloRequest:
            case HandshakeType.Finished:
                break;

            default:
                UpdateHandshakeHash(data, offset, length);
                break;
            }

            switch (input.HandshakeType)
            {
            case HandshakeType.HelloRequest:
                link.TraceHandshake(HandshakeTraceType.HelloRequest, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                // A HelloRequest from the server starts a new negotiation, which resets the
                // transcripts and sends a fresh ClientHello unless BeginNegotiation refuses.
                StartNegotiation();
                break;

            // A client never accepts a ClientHello; it is traced and then rejected.
            case HandshakeType.ClientHello:
                link.TraceHandshake(HandshakeTraceType.ClientHello, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                throw new TlsException(AlertDescription.UnexpectedMessage,
                    string.Format("Received {0} from a server.", "ClientHello"));

            case HandshakeType.ServerHello:
            {
                server_hello = (ServerHello)input;
                link.TraceHandshake(HandshakeTraceType.ServerHello, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);

                // A server may answer with a version other than the one offered, and that version
                // is accepted only if it is enabled. For example, offering 0x0302 and receiving
                // 0x0301 requires TlsSslVersion.TLS10 in the supported set; any value other than
                // the three constants fails.
                if (server_hello.Version != client_hello.Version)
                {
                    TlsSslVersion versions = Config.GetSupportedTlsSslVersions();
                    switch (server_hello.Version)
                    {
                    case SSL30_VERSION:
                        if (0 == (versions & TlsSslVersion.SSL30))
                            throw new TlsException(AlertLevel.Fatal,
                                AlertDescription.ProtocolVersion,
                                "Disallowed TLS/SSL protocol version.", null);
                        break;

                    case TLS10_VERSION:
                        if (0 == (versions & TlsSslVersion.TLS10))
                            throw new TlsException(AlertLevel.Fatal,
                                AlertDescription.ProtocolVersion,
                                "Disallowed TLS/SSL protocol version.", null);
                        break;

                    case TLS11_VERSION:
                        if (0 == (versions & TlsSslVersion.TLS11))
                            throw new TlsException(AlertLevel.Fatal,
                                AlertDescription.ProtocolVersion,
                                "Disallowed TLS/SSL protocol version.", null);
                        break;

                    default:
                        throw new TlsException(AlertLevel.Fatal,
                            AlertDescription.ProtocolVersion,
                            "Unsupported TLS/SSL protocol version.", null);
                    }
                }

                // If the server echoes the offered session id, the session is resumed. The cached
                // master secret and server certificate are reused, pending ciphers are installed,
                // and the method returns, so the next expected message is the server's Finished.
                // Any other reply drops cache_entry and continues with a full handshake.
                if (client_hello.SessionId.Length > 0)
                {
                    if (ArrayEx.IsArrayEqual(client_hello.SessionId, server_hello.SessionId))
                    {
                        link.TraceHandshake(HandshakeTraceType.ResumeSession, TraceDirection.None,
                            MessageTraceLevel.Info);

                        // cache_entry is the session that StartNegotiation took from
                        // Config.CachedSession.
                        server_cert = (Certificate)cache_entry.FirstParameters;
                        protocol_params = new ProtocolSecurityParameters(
                            server_hello.CipherSuite, TlsSslOwner.Client,
                            client_hello.Random, server_hello.Random);
                        protocol_params.MasterSecretKey = cache_entry.Secret;
                        protocol_params.CreateSecurityParameters();
                        PendingReadCipher = protocol_params.ReadCipher;
                        PendingWriteCipher = protocol_params.WriteCipher;

                        session_resumed = true;
                        return;
                    }
                    cache_entry = null;
                }
            }
            break;

            case HandshakeType.Certificate:
                server_cert = (Certificate)input;
                // server_cert is assigned before this check, so a rejected Certificate for an
                // anonymous suite still leaves it set.
                if (server_hello.CipherSuite.KeyExchange == KeyExchangeAlgorithm.DiffieHellmanAnonymous)
                    throw new TlsException(AlertDescription.UnexpectedMessage,
                        "Received unexpected Certificate while negotiating anonymous cipher.");
                link.TraceHandshake(HandshakeTraceType.Certificate, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                break;

            case HandshakeType.ServerKeyExchange:
                server_key = (ServerKeyExchange)input;
                link.TraceHandshake(HandshakeTraceType.ServerKeyExchange, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                break;

            case HandshakeType.CertificateRequest:
                cert_request = (CertificateRequest)input;
                link.TraceHandshake(HandshakeTraceType.CertificateRequest, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                break;

            // ServerHelloDone sends the whole client flight in order: Certificate,
            // ClientKeyExchange, CertificateVerify, ChangeCipherSpec, then Finished.
            case HandshakeType.ServerHelloDone:
            {
                server_hello_done = (ServerHelloDone)input;
                link.TraceHandshake(HandshakeTraceType.ServerHelloDone, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);

                KeyExchangeAlgorithm key_exchange = server_hello.CipherSuite.KeyExchange;
                // Pending ciphers left from an earlier handshake mean that handshake has not yet
                // switched keys.
                if ((null != PendingReadCipher) || (null != PendingWriteCipher))
                    throw new TlsException(AlertDescription.UnexpectedMessage,
                        "Received ServerHelloDone, but another handshake is already pending.");

                X509Certificate server_public_key;
                bool need_server_key;
                // A missing Certificate is allowed only for anonymous DH. need_server_key is true
                // for anonymous DH, for any non-RSA exchange, and for exportable RSA above the
                // export size, so plain RSA is the only case where ServerKeyExchange must be
                // absent.
                if (null == server_cert)
                {
                    if (KeyExchangeAlgorithm.DiffieHellmanAnonymous != key_exchange)
                        throw new TlsException(AlertDescription.UnexpectedMessage,
                            "Received ServerHelloDone, but the certificate was not received " +
                            "from the server.");
                    server_public_key = null;
                    need_server_key = true;
                }
                else
                {
                    // The server chain is checked against Config.CommonName before any key
                    // material is used.
                    VerifyServerCert(Config.CommonName, server_cert.Chain);
                    server_public_key = server_cert.Chain[0];
                    need_server_key = (KeyExchangeAlgorithm.Rsa != key_exchange) ||
                        (server_hello.CipherSuite.IsExportable &&
                        server_public_key.GetSignatureKeyLength() > server_hello.CipherSuite.ExportKeySize);
                }

                AsymmetricKeyAlgorithm rsa_key = null;
                byte[] shared_secret = null;
                byte[] client_public = null;

                // Without ServerKeyExchange, the pre-master secret is RSA-encrypted to the
                // certificate's public key, so that key must be RSA.
                if (server_key == null)
                {
                    if (need_server_key)
                        throw new TlsException(AlertDescription.HandshakeFailure,
                            "ServerKeyExchange message was not sent by the server.");

                    if (server_public_key.KeyAlgorithm != KeyAlgorithm.RSA)
                        throw new TlsException(AlertDescription.BadCertificate);

                    rsa_key = new AsymmetricKeyAlgorithm();
                    RSAParameters pubkey = server_public_key.GetRSAPublicKey();
                    rsa_key.ImportKey(pubkey);
                }
                else
                {
                    if (!need_server_key)
                        throw new TlsException(AlertDescription.HandshakeFailure,
                            string.Format("Received unexpected {0}.", "ServerKeyExchange"));

                    // The signature over the parameters and both randoms is checked only when a
                    // certificate exists; anonymous DH parameters are accepted unsigned.
                    if ((null != server_public_key) &&
                        (!server_key.VerifySignature(server_public_key,
                        client_hello.Random, server_hello.Random)))
                        throw new TlsException(AlertDescription.DecryptError,
                            "Unable to verify ServerKeyExchange signature.");

                    if (KeyExchangeAlgorithm.Rsa == key_exchange)
                    {
                        rsa_key = new AsymmetricKeyAlgorithm();
                        RSAParameters pubkey = server_key.GetRSAPublicKey();
                        // The export limit is in bits: significant modulus bytes times 8. For
                        // example, a 128-byte modulus gives 1024 bits and is rejected when
                        // ExportKeySize is smaller.
                        if (server_hello.CipherSuite.IsExportable
                            && ((ArrayEx.GetSignificantLength(pubkey.Modulus) * 8) >
                            server_hello.CipherSuite.ExportKeySize))
                            throw new TlsException(AlertDescription.ExportRestriction,
                                "Invalid key length for exportable cipher.");

                        rsa_key.ImportKey(pubkey);
                    }
                    else
                    {
                        // An ephemeral client key on the server's P and G. Encrypt on an empty
                        // input gives the client public value to send, and Decrypt of the server's
                        // Y gives the shared secret. The key object is disposed when the block
                        // ends.
                        using (AsymmetricKeyAlgorithm dh = new AsymmetricKeyAlgorithm())
                        {
                            DhParameters dh_params = server_key.GetDhParameters();
                            byte[] peer_public = dh_params.Y;
                            dh.ImportKey(dh_params);
                            client_public = dh.Encrypt(new byte[0]);
                            shared_secret = dh.Decrypt(peer_public);
                        }
                    }
                }

                // The request handler is asked for a chain only when client_cert is not already
                // set, since it may have come from the cached session. A null or empty answer
                // becomes an empty Certificate.
                if (cert_request != null)
                {
                    if (null == client_cert)
                    {
                        Pkcs7CertChain chain = null;
                        try
                        {
                            WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                                "Client certificate authentication was requested.");
                            chain = Config.CertificateRequestHandler.SelectCertificate(
                                link, cert_request.Authorities);
                        }
                        catch (Exception e)
                        {
                            throw new TlsException(
                                "An exception occurred in certificate request handler.", e);
                        }
                        if ((chain == null) || (chain.Count == 0))
                        {
                            client_cert = new Certificate(new Pkcs7CertChain());
                            WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                                "No suitable client certificate found.");
                        }
                        else
                        {
                            client_cert = new Certificate(chain);
                            WriteTrace(TraceEventType.Verbose, SocketTraceCategory.Info,
                                "Suitable client certificate found (\'{0}\').",
                                new object[]{ chain[0].GetSubjectName() });
                        }
                    }

                    // An empty Certificate message is sent under TLS 1.0 and later. Under SSL 3.0
                    // an empty chain is signalled with a NoCertificate warning alert instead.
                    if ((client_cert.Chain.Count > 0) || (server_hello.Version >= TLS10_VERSION))
                    {
                        SendMessage(client_cert);
                        link.TraceHandshake(HandshakeTraceType.Certificate, TraceDirection.Send,
                            MessageTraceLevel.Verbose, client_cert);
                    }
                    else
                    {
                        Alert alert = new Alert(AlertLevel.Warning,
                            AlertDescription.NoCertificate);
                        SendMessage(alert);
                        link.TraceHandshake(HandshakeTraceType.Alert, TraceDirection.Send,
                            MessageTraceLevel.Verbose, alert);
                    }
                    Flush();
                }

                // RSA: the message is constructed with the offered client_hello.Version, which a
                // server of this class can compare with the secret's first two bytes, and is
                // encrypted under rsa_key. DH: the message carries client_public, and
                // shared_secret becomes the pre-master secret.
                if (rsa_key != null)
                {
                    client_key = new ClientKeyExchange(client_hello.Version);
                    client_key.EncryptPreMasterSecret(server_hello.Version, rsa_key);
                }
                else
                {
                    client_key = new ClientKeyExchange(server_hello.Version, client_public, shared_secret);
                }

                SendMessage(client_key);
                link.TraceHandshake(HandshakeTraceType.ClientKeyExchange, TraceDirection.Send,
                    MessageTraceLevel.Verbose, client_key);

                // Keys are derived from client_key.PreMasterSecret in both branches.
                protocol_params = new ProtocolSecurityParameters(
                    server_hello.CipherSuite, TlsSslOwner.Client,
                    client_hello.Random, server_hello.Random);
                protocol_params.SetPreMasterSecret(client_key.PreMasterSecret);
                protocol_params.CreateSecurityParameters();

                // CertificateVerify is sent only for a non-empty chain. certificate_verify_hash
                // already includes the ClientKeyExchange just sent, and it is disposed after
                // signing.
                if ((client_cert != null) && (client_cert.Chain.Count > 0))
                {
                    WriteTrace(TraceEventType.Information, SocketTraceCategory.Info,
                        "Start client certificate authentication.");

                    byte[] md5_sha_handshake = protocol_params.CreateCertificateVerifyHash(
                        certificate_verify_hash);
                    byte[] sign = client_cert.Chain[0].SignDigest(
                        md5_sha_handshake, HashAlgorithmType.MD5SHA1, false);
                    certificate_verify_hash.Dispose();
                    certificate_verify_hash = null;

                    CertificateVerify cert_verify = new CertificateVerify(sign);
                    SendMessage(cert_verify);
                    link.TraceHandshake(HandshakeTraceType.CertificateVerify, TraceDirection.Send,
                        MessageTraceLevel.Verbose, cert_verify);
                }

                // Pending ciphers are installed before ChangeCipherSpec is sent. The Finished that
                // follows is built from local_hash, which covers every handshake message sent so
                // far, including CertificateVerify.
                PendingReadCipher = protocol_params.ReadCipher;
                PendingWriteCipher = protocol_params.WriteCipher;

                ChangeCipherSpec spec = new ChangeCipherSpec();
                SendMessage(spec);
                link.TraceHandshake(HandshakeTraceType.ChangeCipherSpec, TraceDirection.Send,
                    MessageTraceLevel.Verbose, spec);

                byte[] client_verify = protocol_params.CreateFinishedData(local_hash, TlsSslOwner.Client);
                local_hash.Dispose();
                local_hash = null;
                Finished client_finished = new Finished(client_verify);
                link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Send,
                    MessageTraceLevel.Verbose, client_finished);
                SendMessage(client_finished);

                Flush();
            }
            break;

            case HandshakeType.CertificateVerify:
                link.TraceHandshake(HandshakeTraceType.CertificateVerify, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                throw new TlsException(AlertDescription.UnexpectedMessage,
                    string.Format("Received {0} from a server.", "CertificateVerify"));

            case HandshakeType.ClientKeyExchange:
                link.TraceHandshake(HandshakeTraceType.ClientKeyExchange, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                throw new TlsException(AlertDescription.UnexpectedMessage,
                    string.Format("Received {0} from a server.", "ClientKeyExchange"));

            case HandshakeType.Finished:
            {
                // Expected after the server's ChangeCipherSpec: in a full handshake it answers the
                // client's Finished, and in a resumed session it comes first.
                Finished server_finished = (Finished)input;
                link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Receive,
                    MessageTraceLevel.Verbose, data, offset, length);
                // The same ChangeCipherSpec check as on the server side: the read side must
                // already have left the null cipher.
                if ((null != PendingReadCipher) ||
                    object.ReferenceEquals(ReadCipher, RecordCipher.Null))
                    throw new TlsException(AlertDescription.UnexpectedMessage,
                        "Received Finished, but the preceding ChangeCipherSpec was missing.");

                // remote_hash excludes this Finished because the first switch skips it.
                byte[] server_verify = protocol_params.CreateFinishedData(remote_hash, TlsSslOwner.Server);
                remote_hash.Dispose();
                remote_hash = null;

                if (!ArrayEx.IsArrayEqual(server_verify, server_finished.VerifyData))
                    throw new TlsException(AlertDescription.DecryptError,
                        "Invalid Finished verify data.");

                // After a resumption the client speaks last. It adds the server's Finished to its
                // transcript, then sends ChangeCipherSpec and its own Finished. In a full
                // handshake the client's Finished was already sent while answering
                // ServerHelloDone.
                if (session_resumed)
                {
                    UpdateHandshakeHash(data, offset, length);

                    ChangeCipherSpec spec = new ChangeCipherSpec();
                    SendMessage(spec);
                    link.TraceHandshake(HandshakeTraceType.ChangeCipherSpec, TraceDirection.Send,
                        MessageTraceLevel.Verbose, spec);
                    Flush();

                    byte[] client_verify = protocol_params.CreateFinishedData(
                        local_hash, TlsSslOwner.Client);
                    local_hash.Dispose();
                    local_hash = null;
                    Finished client_finished = new Finished(client_verify);
                    link.TraceHandshake(HandshakeTraceType.Finished, TraceDirection.Send,
                        MessageTraceLevel.Verbose, client_finished);
                    SendMessage(client_finished);
                    Flush();
                }

                // Setting negotiated_suite marks the handshake complete; record splitting follows
                // the same rule as on the server side.
                negotiated_suite = protocol_params.CipherSuite;
                prefixEmptyRecord =
                    (0 == (Config.Flags & SslFlags.DisableRecordSplitting)) &&
                    protocol_params.CipherSuite.IsBlockCipher &&
                    (server_hello.Version <= TLS10_VERSION);
                CompleteNegotiation();
            }
            break;

            default:
                link.TraceHandshake(HandshakeTraceType.UnknownMessage, TraceDirection.Receive,
                    MessageTraceLevel.Info, data, offset, length);
                break;
            }
        }

        /// <summary>
        /// The alert payload is a level byte followed by a description byte. Any fatal alert ends
        /// processing with an exception. A CloseNotify warning is answered with a CloseNotify
        /// warning, and other warnings are only traced.
        /// </summary>
        protected override void ProcessAlert(byte[] data, int offset, int length)
        {
            Alert alert = new Alert(data[offset], data[offset + 1]);
            link.TraceHandshake(HandshakeTraceType.Alert, TraceDirection.Receive,
                MessageTraceLevel.Info, data, offset, length);
            if ((byte)AlertLevel.Fatal == alert.Level)
                throw new TlsException(true, string.Format(
                    "Fatal error \'{0}\' has been reported by the remote connection end.",
                    (AlertDescription) alert.Description));

            switch (alert.Description)
            {
            case (byte)AlertDescription.CloseNotify:
                SendAlert((byte)AlertLevel.Warning, alert.Description, false);
                break;
            }
        }

        /// <summary>
        /// Feeds the bytes to each transcript still alive and skips the ones already consumed and
        /// set to null. This is how each Finished and CertificateVerify digest stops at the right
        /// message.
        /// </summary>
        private void UpdateHandshakeHash(byte[] data, int offset, int length)
        {
            if (local_hash != null)
                local_hash.Update(data, offset, length);

            if (remote_hash != null)
                remote_hash.Update(data, offset, length);

            if (certificate_verify_hash != null)
                certificate_verify_hash.Update(data, offset, length);
        }

        /// <summary>
        /// Serializes the message, adds it to the transcripts when its content type is Handshake,
        /// and then sends it as a record. Sent and received handshake bytes therefore enter the
        /// same transcripts in wire order.
        /// </summary>
        private void SendMessage(TlsMessage msg)
        {
            byte[] buffer = msg.CreatePackage();
            if (msg.ContentType == ContentType.Handshake)
                UpdateHandshakeHash(buffer, 0, buffer.Length);
            SendRecord(msg.ContentType, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Starts a handshake in either role. A server only resets the transcripts and waits for
        /// ClientHello, while a client also builds and sends ClientHello. Flush runs at the end in
        /// both cases.
        /// </summary>
        protected override void StartNegotiation()
        {
            bool client_hello_sent = false;

            // When BeginNegotiation refuses, nothing is reset or sent.
            if (!BeginNegotiation())
                return;

            // reset handshake hash functions
            local_hash = new HandshakeHash();
            remote_hash = new HandshakeHash();
            certificate_verify_hash = new HandshakeHash();

            if (TlsSslOwner.Client == Config.Owner)
            {
                byte[] previous_session_id = null;
                int   cipher_suite_code = -1;

                // A cached session from the configuration is offered by its id and suite code. Its
                // client certificate is reused, so no new certificate is selected if the server
                // asks for one.
                if (null != (cache_entry = Config.CachedSession))
                {
                    previous_session_id = cache_entry.Id;
                    cipher_suite_code = cache_entry.Code;
                    client_cert = (Certificate)cache_entry.SecondParameters;
                }

                TlsSslVersion ssl_versions = Config.GetSupportedTlsSslVersions();
                // The highest enabled version is offered: TLS 1.1, then TLS 1.0, then SSL 3.0.
                // With none enabled, ProtocolVersion is thrown before anything is sent.
                if (0 != (ssl_versions & TlsSslVersion.TLS11))
                    client_hello = new ClientHello(
                        TlsSslProtocol.TLS11,
                        Config.GenerateRandom(), previous_session_id, cipher_suite_code);
                else if (0 != (ssl_versions & TlsSslVersion.TLS10))
                    client_hello = new ClientHello(
                        TlsSslProtocol.TLS10,
                        Config.GenerateRandom(), previous_session_id, cipher_suite_code);
                else if (0 != (ssl_versions & TlsSslVersion.SSL30))
                    client_hello = new ClientHello(
                        TlsSslProtocol.SSL30,
                        Config.GenerateRandom(), previous_session_id, cipher_suite_code);
                else
                    throw new TlsException(AlertDescription.ProtocolVersion,
                        "Disallowed TLS/SSL protocol version.");

                // SendMessage puts ClientHello into the freshly created transcripts.
                SendMessage(client_hello);
                client_hello_sent = true;
            }

            link.TraceHandshake(HandshakeTraceType.HandshakeStart, TraceDirection.None,
                MessageTraceLevel.Info);
            // The ClientHello trace is written after the HandshakeStart trace, although the
            // message itself was queued earlier.
            if (client_hello_sent)
                link.TraceHandshake(HandshakeTraceType.ClientHello, TraceDirection.Send,
                    MessageTraceLevel.Verbose, client_hello);
            Flush();
        }
    }
}
