 /*
  * Runs both sides of an SSL 3.0 / TLS 1.0 / TLS 1.1 handshake on top of c_WPM. c_LQM starts a
  * handshake by creating the three c_ZSH transcript hashes and, on the client, sending
  * ClientHello. c_ZPM parses each incoming handshake record and passes it to HandleAsClient or
  * HandleAsServer according to c_HUC.c_ZYD; each of those runs a switch over the message type.
  * Outgoing messages go through SendHandshake and incoming ones through UpdateHandshakeHashes, so
  * both directions feed the same hashes. Hellos, certificates, key exchange messages and the c_ONM
  * key material build up in fields as messages arrive. Finished sets _cipherSuite and calls c_NRM,
  * and the server may also store a c_B5C in the cache shared under the c_B5C.c_W4E lock.
  */
 using ComponentPro.Net;


using System;

using ComponentPro.Diagnostics;


using System.Security.Cryptography;

using ComponentPro.Security.Certificates;



using ComponentPro.IO;

using ComponentPro.Resources;

using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Holds the state of one handshake at a time; c_LQM replaces the hashes for each new handshake,
/// but the message fields keep their values until overwritten.
/// </summary>
internal class c_USM : c_WPM
{

    private c_VNC _connection;

    /// <summary>
    /// Transcript used to compute this side's Finished verify data; it is disposed and set to null
    /// once used, so UpdateHandshakeHashes stops feeding it.
    /// </summary>
    private c_ZSH _localFinishedHash;

    /// <summary>
    /// Transcript used to check the peer's Finished; the peer's Finished is kept out of it because
    /// Finished messages are hashed only after verification.
    /// </summary>
    private c_ZSH _remoteFinishedHash;

    /// <summary>
    /// Transcript for CertificateVerify. On the server it is detached when CertificateVerify
    /// arrives; on the client it is released before CertificateVerify is sent, so the signed hash
    /// never includes that message.
    /// </summary>
    private c_ZSH _certificateVerifyHash;

    /// <summary>
    /// Built from the cipher suite, the side, and the c_MRJ values of both hellos; c_BOM derives
    /// c_BPM and c_APM, which become the pending c_XRM and c_YRM.
    /// </summary>
    private c_ONM _keyMaterial;

    /// <summary>
    /// Set when a cached c_B5C is reused; it changes which side sends ChangeCipherSpec/Finished
    /// first and skips key exchange.
    /// </summary>
    private bool _isResumed;

    private c_B5C _session;

    private c_BJM _clientHello;

    private c_CJM _serverHello;

    private c_DJM _serverCertificate;

    private c_EJM _serverKeyExchange;

    private c_FJM _certificateRequest;

    private c_GJM _serverHelloDone;

    private c_DJM _clientCertificate;

    private c_JJM _clientKeyExchange;

    /// <summary>
    /// Created only on the server, for export c_GZE suites whose certificate key is longer than
    /// c_JSM; disposed after the client's key exchange is decrypted.
    /// </summary>
    private c_OXH _temporaryRsaKey;

    /// <summary>
    /// Server-side key built from c_HUC.c_KLM for suites other than c_GZE; c_TFE on the client's
    /// value yields the pre-master secret.
    /// </summary>
    private c_OXH _dhKey;

    private c_VKM _cipherSuite;
    /// <summary>
    /// Session id from the ServerHello; reading it requires _serverHello to be set.
    /// </summary>
    public byte[] c_JVM {
        get {
            return _serverHello.c_DLM;
        }
    }
    /// <summary>
    /// Returns the cache key for the finished session, adding a c_B5C under it when c_Q9H reports
    /// the key absent. It returns null when flag c_C5C is set in c_HUC.c_EG, before Finished has
    /// set _cipherSuite, or when the session id is empty.
    /// </summary>
    public string c_HUM {
        get {
            if ((c_HUC.c_EG & c_WNC.c_C5C) != 0) {
                return null;
            }
            if (_cipherSuite == null) {
                return null;
            }
            if (_serverHello == null) {
                return null;
            }
            if (_serverHello.c_DLM.Length == 0) {
                return null;
            }
            string sessionKey = c_B5C.c_WSM(_serverHello.c_DLM);
            // The check and the insert share the c_W4E lock so two connections cannot both add the
            // same key.
            lock (c_B5C.c_W4E) {
                if (!c_B5C.c_Q9H(sessionKey)) {
                    c_B5C.c_XV(sessionKey, new c_B5C(sessionKey, _serverHello.c_DLM, _keyMaterial.c_CPM, _serverCertificate, _clientCertificate, _serverHello.c_ULM));
                }
            }
            return sessionKey;
        }
    }
    /// <summary>
    /// Builds a c_B5C for this connection without touching the shared cache. It stores the result
    /// in _session, so later calls, or a session that was resumed, return the same object.
    /// </summary>
    public c_B5C c_STM() {
        if (_cipherSuite == null) {
            return null;
        }
        if (_serverHello == null) {
            return null;
        }
        if (_serverHello.c_DLM.Length == 0) {
            return null;
        }
        if (_session == null) {
            string sessionKey = c_B5C.c_WSM(_serverHello.c_DLM);
            _session = new c_B5C(sessionKey, _serverHello.c_DLM, _keyMaterial.c_CPM, _serverCertificate, _clientCertificate, _serverHello.c_ULM);
        }
        return _session;
    }
    public c_VKM c_X5C {
        get {
            return _cipherSuite;
        }
    }
    /// <summary>
    /// Certificate chain of the server's Certificate message, sent or received; null when none was
    /// exchanged, as with anonymous suites.
    /// </summary>
    public c_CGE c_KUM {
        get {
            c_DJM certificate = _serverCertificate;
            if (certificate == null) {
                return null;
            }
            return certificate.c_C6H;
        }
    }
    /// <summary>
    /// Certificate chain of the client's Certificate message; the server sets it to null when the
    /// client sent an empty chain.
    /// </summary>
    public c_CGE c_MUC {
        get {
            c_DJM certificate = _clientCertificate;
            if (certificate == null) {
                return null;
            }
            return certificate.c_C6H;
        }
    }
    /// <summary>
    /// Keeps the connection so every step can report events through c_YPM; each construction also
    /// calls the static c_B5C.c_VSM.
    /// </summary>
    public c_USM(c_VNC connection, c_UNC settings, ComponentPro.Net.SslConfig sslConfig) : base(connection, settings, sslConfig) {
        _connection = connection;
        c_B5C.c_VSM();
    }
    /// <summary>
    /// Runs the configured verifier c_HUC.c_EUC.c_SNH on a chain and turns a non-zero result into a
    /// c_PDC with an alert code. The server calls it with a null hostName for client chains.
    /// </summary>
    private void VerifyCertificate(string hostName, c_CGE certificates) {
        c_BHM result;
        string message;
        int alert;
        try {
            if (certificates.c_AED > 0) {
                c_NL(TraceEventType.Verbose, c_FS.Info, "Verifying server certificate ('{0}').", certificates[0].c_B3H());
            }
            result = c_HUC.c_EUC.c_SNH(_connection, hostName, certificates);
        } catch (Exception ex) {
            c_NL(TraceEventType.Verbose, c_FS.Info, "Certificate verification failed: {0}", ex);
            throw new c_PDC("An exception occurred in certificate verifier.", ex);
        }
        c_NL(TraceEventType.Verbose, c_FS.Info, "Certificate verification result: {0}", result);
        // Codes 42 to 48 pass through as the alert, except that 48 becomes 46 when version 768
        // (SSL 3.0) was negotiated. The negative codes -1 (name mismatch) and -2 (revocation
        // check) and any other code all use 46. Example: result -1 with certificate name "a" and
        // host "b" throws alert 46 naming both.
        if (result != 0) {
            alert = (int)result;
            int code = alert;
            switch (code) {
            case 42:
                message = "Server certificate was rejected by the verifier because it is bad.";
                break;
            case 43:
                message = "Server certificate was rejected by the verifier because it is unsupported.";
                break;
            case 44:
                message = "Server certificate was rejected by the verifier because it is revoked.";
                break;
            case 45:
                message = "Server certificate was rejected by the verifier because it has expired.";
                break;
            case 48:
                message = "Server certificate was rejected by the verifier because of an unknown certificate authority.";
                if (_serverHello.c_CLM == 768) {
                    alert = 46;
                }
                break;
            case -1: {
                string commonName = null;
                if (certificates.c_AED > 0) {
                    commonName = certificates[0].c_BZH();
                }
                if (commonName == null) {
                    commonName = "(n/a)";
                }
                message = string.Format("Server certificate was rejected by the verifier because the certificate's common name '{0}' does not match the hostname '{1}'.", commonName, hostName);
                alert = 46;
                break;
            }
            case -2:
                message = "Unable to perform revocation check of the server certificate.";
                alert = 46;
                break;
            default:
                message = "Server certificate was rejected by the verifier because of other problem.";
                alert = 46;
                break;
            }
            new c_UHM((c_VHM)(byte)2, (ComponentPro.Net.AlertDescription)(byte)alert);
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)alert, message);
        }
    }
    /// <summary>
    /// Entry point for one complete handshake message; a buffer that c_YHM.c_XED cannot parse fails
    /// with alert 10 before any hash is updated.
    /// </summary>
    protected override void c_ZPM(byte[] buffer, int offset, int count) {
        c_YHM message = c_YHM.c_XED(buffer, offset, count);
        if (message == null) {
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received unknown handshake message.");
        }
        if (c_HUC.c_ZYD == c_DHM.c_NCC) {
            HandleAsClient(buffer, offset, count, message);
            return;
        }
        HandleAsServer(buffer, offset, count, message);
    }
    /// <summary>
    /// Server-side state machine; each incoming type either records the message or sends the next
    /// group of server messages.
    /// </summary>
    private void HandleAsServer(byte[] buffer, int offset, int count, c_YHM message) {
        c_ZSH certificateVerifyHash = null;
        byte[] verifyData;
        c_KJM finished;
        c_XHM changeCipherSpec;
        // CertificateVerify detaches _certificateVerifyHash before hashing, so the local copy
        // covers everything before CertificateVerify. c_GGM and Finished are not hashed here;
        // Finished is added only after its verify data has been checked.
        switch (message.c_SUA) {
        case c_ZHM.c_NGM:
            certificateVerifyHash = _certificateVerifyHash;
            _certificateVerifyHash = null;
            UpdateHandshakeHashes(buffer, offset, count);
            break;
        case c_ZHM.c_GGM:
            break;
        case c_ZHM.c_PGM:
            break;
        default:
            UpdateHandshakeHashes(buffer, offset, count);
            break;
        }
        switch (message.c_SUA) {
        case c_ZHM.c_GGM:
            _connection.c_YPM(c_VFM.c_GGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            return;
        // ClientHello: resume a cached session if the client offered a known id, otherwise pick a
        // fresh id and run a full handshake.
        case c_ZHM.c_HGM:
            _clientHello = (c_BJM)message;
            _connection.c_YPM(c_VFM.c_HGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            byte[] sessionId = null;
            int sessionCipher = -1;
            // c_SEA looks up the id the client offered; on a hit, that session's id and cipher are
            // passed to the ServerHello.
            if (_clientHello.c_DLM.Length > 0) {
                string requestedKey = c_B5C.c_WSM(_clientHello.c_DLM);
                _session = c_B5C.c_SEA(requestedKey);
                if (_session != null) {
                    _isResumed = true;
                    sessionId = _session.c_HUM;
                    sessionCipher = _session.c_JUM;
                    _connection.c_YPM(c_VFM.c_DGM, c_WFM.c_OGG, c_NWC.c_OWC);
                }
            }
            // A new 32-byte id is drawn at random until its key is not in the cache. It is then
            // registered with c_ATM inside the same lock, so no other connection can claim it
            // between the check and the registration.
            if (sessionId == null) {
                sessionId = new byte[32];
                while (true) {
                    c_VHC.c_VTH(sessionId, 0, 32);
                    string newKey = c_B5C.c_WSM(sessionId);
                    lock (c_B5C.c_W4E) {
                        if (!c_B5C.c_Q9H(newKey)) {
                            c_B5C.c_ATM(newKey);
                            break;
                        }
                    }
                }
            }
            // The ServerHello is built from the client's offer, the cached cipher or -1, and the
            // chosen id; every send is followed by c_MQM.
            _serverHello = new c_CJM(c_HUC, _clientHello, sessionCipher, sessionId);
            SendHandshake(_serverHello);
            _connection.c_YPM(c_VFM.c_JGM, c_WFM.c_VGM, c_NWC.c_XGM, _serverHello);
            c_MQM();
            // In a resumed session the server sends ChangeCipherSpec and Finished straight away,
            // using c_CPM from the cache instead of a new pre-master secret. The client's Finished
            // is handled later in the Finished case.
            if (_isResumed) {
                _serverCertificate = _session.c_KUM;
                _clientCertificate = _session.c_MUC;
                _keyMaterial = new c_ONM(_serverHello.c_X5C, c_DHM.c_N4, _clientHello.c_MRJ, _serverHello.c_MRJ);
                _keyMaterial.c_CPM = _session.c_CPM;
                _keyMaterial.c_BOM();
                c_XRM = _keyMaterial.c_BPM;
                c_YRM = _keyMaterial.c_APM;
                changeCipherSpec = new c_XHM();
                SendHandshake(changeCipherSpec);
                _connection.c_YPM(c_VFM.c_UGM, c_WFM.c_VGM, c_NWC.c_XGM, changeCipherSpec);
                c_MQM();
                verifyData = _keyMaterial.c_WOM(_localFinishedHash, c_DHM.c_N4);
                _localFinishedHash.Dispose();
                _localFinishedHash = null;
                finished = new c_KJM(verifyData);
                _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_VGM, c_NWC.c_XGM, finished);
                SendHandshake(finished);
                c_MQM();
                return;
            }
            // The server sends a Certificate for every key exchange except the anonymous c_BMM.
            if (_serverHello.c_X5C.c_KSM != c_XKM.c_BMM) {
                _serverCertificate = new c_DJM(c_HUC.c_LEK);
                SendHandshake(_serverCertificate);
                _connection.c_YPM(c_VFM.c_LEK, c_WFM.c_VGM, c_NWC.c_XGM, _serverCertificate);
                c_MQM();
            }
            _temporaryRsaKey = null;
            _dhKey = null;
            // With c_GZE, a ServerKeyExchange is needed only for export suites (c_W0H) whose
            // certificate key exceeds c_JSM. Example: a 1024-bit certificate against a limit of
            // 512 produces a temporary key from c_HUC.c_JLM, signed by the certificate.
            if (_serverHello.c_X5C.c_KSM == c_XKM.c_GZE) {
                if (_serverHello.c_X5C.c_W0H && c_HUC.c_LEK[0].c_Y3H() > _serverHello.c_X5C.c_JSM) {
                    _temporaryRsaKey = new c_OXH();
                    _temporaryRsaKey.c_XXH(c_HUC.c_JLM);
                    System.Security.Cryptography.RSAParameters rsaParameters = _temporaryRsaKey.c_RZH().c_UXH();
                    _serverKeyExchange = new c_EJM(c_HUC.c_LEK[0], rsaParameters, _clientHello.c_MRJ, _serverHello.c_MRJ);
                }
            } else {
                _dhKey = new c_OXH();
                c_QPJ dhParameters = default(c_QPJ);
                // The parameter arrays are cloned so the key does not share arrays with
                // c_HUC.c_KLM; the public value c_EUJ comes from c_WFE.
                dhParameters.c_V4C = (byte[])c_HUC.c_KLM.c_V4C.Clone();
                dhParameters.c_OQJ = (byte[])c_HUC.c_KLM.c_OQJ.Clone();
                _dhKey.c_XXH(dhParameters);
                dhParameters.c_EUJ = _dhKey.c_WFE(new byte[0]);
                // The ServerKeyExchange is signed with the first certificate unless the suite is
                // anonymous, in which case the parameters are sent unsigned.
                if (_serverHello.c_X5C.c_KSM != c_XKM.c_BMM) {
                    _serverKeyExchange = new c_EJM(c_HUC.c_LEK[0], dhParameters, _clientHello.c_MRJ, _serverHello.c_MRJ);
                } else {
                    _serverKeyExchange = new c_EJM(dhParameters);
                }
            }
            if (_serverKeyExchange != null) {
                SendHandshake(_serverKeyExchange);
                _connection.c_YPM(c_VFM.c_KGM, c_WFM.c_VGM, c_NWC.c_XGM, _serverKeyExchange);
                c_MQM();
            }
            // A certificate request is sent only when c_HUC.c_VPM is non-zero; ServerHelloDone
            // then ends the server's flight.
            if (c_HUC.c_VPM != 0) {
                c_FJM certificateRequest = new c_FJM(c_HUC.c_UPM);
                SendHandshake(certificateRequest);
                _connection.c_YPM(c_VFM.c_MGM, c_WFM.c_VGM, c_NWC.c_XGM, certificateRequest);
                c_MQM();
            }
            _serverHelloDone = new c_GJM();
            SendHandshake(_serverHelloDone);
            _connection.c_YPM(c_VFM.c_LGM, c_WFM.c_VGM, c_NWC.c_XGM, _serverHelloDone);
            c_MQM();
            return;
        case c_ZHM.c_JGM:
            _connection.c_YPM(c_VFM.c_JGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, string.Format("Received {0} from a client.", "ServerHello"));
        // Client Certificate: rejected with alert 10 if no certificate was requested; an empty
        // chain counts as no certificate.
        case c_ZHM.c_LEK:
            _clientCertificate = (c_DJM)message;
            _connection.c_YPM(c_VFM.c_LEK, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            if (c_HUC.c_VPM == 0) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10);
            }
            if (_clientCertificate.c_C6H.c_AED == 0) {
                _clientCertificate = null;
            }
            return;
        // ClientKeyExchange: when c_VPM equals c_DPM.c_BTM, a missing client certificate fails
        // with alert 46 before any key work is done.
        case c_ZHM.c_OGM:
            _clientKeyExchange = (c_JJM)message;
            _connection.c_YPM(c_VFM.c_OGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            if (c_HUC.c_VPM == c_DPM.c_BTM && _clientCertificate == null) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)46);
            }
            byte[] preMasterSecret;
            // For suites other than c_GZE, the pre-master secret comes from combining _dhKey with
            // the client's public value from c_CNM.
            if (_serverHello.c_X5C.c_KSM != c_XKM.c_GZE) {
                try {
                    byte[] clientPublicValue = _clientKeyExchange.c_CNM();
                    preMasterSecret = _dhKey.c_TFE(clientPublicValue);
                    _dhKey.Dispose();
                } catch {
                    preMasterSecret = null;
                }
            } else {
                // For c_GZE, c_TFE decrypts with the certificate key or, when a ServerKeyExchange
                // was sent, with the temporary key.
                try {
                    if (_serverKeyExchange == null) {
                        _clientKeyExchange.c_TFE(_serverHello.c_CLM, _serverCertificate.c_C6H[0]);
                    } else {
                        _clientKeyExchange.c_TFE(_serverHello.c_CLM, _temporaryRsaKey);
                        _temporaryRsaKey.Dispose();
                    }
                    preMasterSecret = _clientKeyExchange.c_MRJ;
                } catch {
                    preMasterSecret = null;
                }
                // A decrypted secret must be 48 bytes long. When flag c_CTM is set, its first two
                // bytes must also equal the ClientHello version. Example: a version of 769 needs
                // bytes 0x03 0x01, since (3 << 8) + 1 = 769.
                if (preMasterSecret != null) {
                    if (preMasterSecret != null && preMasterSecret.Length != 48) {
                        System.Array.Clear(preMasterSecret, 0, preMasterSecret.Length);
                        preMasterSecret = null;
                    } else if ((c_HUC.c_EG & c_WNC.c_CTM) != 0) {
                        int version = (preMasterSecret[0] << 8) + preMasterSecret[1];
                        if (version != _clientHello.c_CLM) {
                            System.Array.Clear(preMasterSecret, 0, preMasterSecret.Length);
                            preMasterSecret = null;
                        }
                    }
                }
            }
            // Any failure above, including an exception, is replaced by 48 random bytes. The
            // handshake then goes on and fails only when the Finished data does not match, so this
            // step never reveals which check failed.
            if (preMasterSecret == null) {
                preMasterSecret = new byte[48];
                c_VHC.c_VTH(preMasterSecret, 0, 48);
            }
            // Keys derived here become pending through c_XRM and c_YRM; the client's
            // ChangeCipherSpec, handled elsewhere, is expected to consume them before Finished.
            _keyMaterial = new c_ONM(_serverHello.c_X5C, c_DHM.c_N4, _clientHello.c_MRJ, _serverHello.c_MRJ);
            _keyMaterial.c_ZNM(preMasterSecret);
            _keyMaterial.c_BOM();
            c_XRM = _keyMaterial.c_BPM;
            c_YRM = _keyMaterial.c_APM;
            return;
        // Checks the client's signature over the hash taken before CertificateVerify, using
        // MD5SHA1, and only then verifies the chain itself; both failures use alert 42.
        case c_ZHM.c_NGM:
            _connection.c_YPM(c_VFM.c_NGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            c_HJM certificateVerify = (c_HJM)message;
            if (_clientCertificate == null) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)42);
            }
            byte[] handshakeHash = _keyMaterial.c_VOM(certificateVerifyHash);
            if (!_clientCertificate.c_C6H[0].c_XZH(handshakeHash, HashAlgorithmType.MD5SHA1, certificateVerify.c_KJE)) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)42);
            }
            VerifyCertificate(null, _clientCertificate.c_C6H);
            return;
        case c_ZHM.c_PGM:
            finished = (c_KJM)message;
            _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            // A c_XRM that is still pending, or c_BPM still at c_ZOA, means no ChangeCipherSpec
            // was processed before this Finished.
            if (c_XRM != null || c_BPM == c_LFM.c_ZOA) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received Finished, but the preceding ChangeCipherSpec was missing.");
            }
            // The client's expected verify data is computed with side c_NCC from the remote
            // transcript, which does not include this Finished.
            verifyData = _keyMaterial.c_WOM(_remoteFinishedHash, c_DHM.c_NCC);
            _remoteFinishedHash.Dispose();
            _remoteFinishedHash = null;
            if (!_isResumed) {
                if (!c_VHC.c_RM(verifyData, finished.c_JWJ)) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)51, "Invalid Finished verify data.");
                }
                changeCipherSpec = new c_XHM();
                SendHandshake(changeCipherSpec);
                _connection.c_YPM(c_VFM.c_UGM, c_WFM.c_VGM, c_NWC.c_XGM, changeCipherSpec);
                c_MQM();
                // The client's Finished is added to the local transcript only now, so the server's
                // own Finished covers it.
                UpdateHandshakeHashes(buffer, offset, count);
                verifyData = _keyMaterial.c_WOM(_localFinishedHash, c_DHM.c_N4);
                _localFinishedHash.Dispose();
                _localFinishedHash = null;
                finished = new c_KJM(verifyData);
                _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_VGM, c_NWC.c_XGM, finished);
                SendHandshake(finished);
                c_MQM();
            }
            // Setting _cipherSuite marks the handshake as done; c_HUM and c_STM return null until
            // then.
            _cipherSuite = _keyMaterial.c_X5C;
            // c_DRM is true only when flag c_FPM is clear, the suite's c_NOM is set, and the
            // version is at most 769.
            c_DRM = (c_HUC.c_EG & c_WNC.c_FPM) == 0 && _keyMaterial.c_X5C.c_NOM && !(_serverHello.c_CLM > 769);
            // Only full handshakes are added to the cache, and only when c_C5C is clear; resumed
            // sessions are already there.
            if (!_isResumed && (c_HUC.c_EG & c_WNC.c_C5C) == 0) {
                lock (c_B5C.c_W4E) {
                    string sessionKey = c_B5C.c_WSM(_serverHello.c_DLM);
                    c_B5C.c_XV(sessionKey, new c_B5C(sessionKey, _serverHello.c_DLM, _keyMaterial.c_CPM, _serverCertificate, _clientCertificate, _serverHello.c_ULM));
                }
            }
            c_NRM();
            return;
        // Unknown message types are reported with c_QGM and otherwise ignored.
        default:
            _connection.c_YPM(c_VFM.c_QGM, c_WFM.c_WGM, c_NWC.c_OWC, buffer, offset, count);
            break;
        }
    }
    /// <summary>
    /// Client-side state machine; sending happens only on c_GGM (a restart through c_LQM) and on
    /// ServerHelloDone, plus the reply to the server's Finished in a resumed session.
    /// </summary>
    private void HandleAsClient(byte[] buffer, int offset, int count, c_YHM message) {
        byte[] verifyData;
        c_KJM finished;
        c_XHM changeCipherSpec;
        switch (message.c_SUA) {
        case c_ZHM.c_GGM:
            break;
        case c_ZHM.c_PGM:
            break;
        default:
            UpdateHandshakeHashes(buffer, offset, count);
            break;
        }
        switch (message.c_SUA) {
        case c_ZHM.c_GGM:
            _connection.c_YPM(c_VFM.c_GGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            c_LQM();
            return;
        case c_ZHM.c_HGM:
            _connection.c_YPM(c_VFM.c_HGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, string.Format("Received {0} from a server.", "ClientHello"));
        // ServerHello: a version different from the one offered must be one of 768, 769 or 770 and
        // must be allowed by c_HUC.c_TKM. Example: the client offers 770, the server answers 769,
        // and this is accepted only if TLS10 is in the allowed set; 771 always fails with alert
        // 70.
        case c_ZHM.c_JGM:
            _serverHello = (c_CJM)message;
            _connection.c_YPM(c_VFM.c_JGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            if (_serverHello.c_CLM != _clientHello.c_CLM) {
                ComponentPro.Net.TlsSslVersion allowedVersions = c_HUC.c_TKM();
                switch (_serverHello.c_CLM) {
                case 768:
                    if ((allowedVersions & ComponentPro.Net.TlsSslVersion.SSL30) == 0) {
                        throw new c_PDC((c_VHM)(byte)2, (ComponentPro.Net.AlertDescription)(byte)70, "Disallowed TLS/SSL protocol version.", (Exception)null);
                    }
                    break;
                case 769:
                    if ((allowedVersions & ComponentPro.Net.TlsSslVersion.TLS10) == 0) {
                        throw new c_PDC((c_VHM)(byte)2, (ComponentPro.Net.AlertDescription)(byte)70, "Disallowed TLS/SSL protocol version.", (Exception)null);
                    }
                    break;
                case 770:
                    if ((allowedVersions & ComponentPro.Net.TlsSslVersion.TLS11) == 0) {
                        throw new c_PDC((c_VHM)(byte)2, (ComponentPro.Net.AlertDescription)(byte)70, "Disallowed TLS/SSL protocol version.", (Exception)null);
                    }
                    break;
                default:
                    throw new c_PDC((c_VHM)(byte)2, (ComponentPro.Net.AlertDescription)(byte)70, "Unsupported TLS/SSL protocol version.", (Exception)null);
                }
            }
            // The server echoing the offered id means resumption: keys come from the cached c_CPM,
            // and the client waits for the server's ChangeCipherSpec and Finished. A different id
            // clears _session so a full handshake follows.
            if (_clientHello.c_DLM.Length > 0) {
                if (c_VHC.c_RM(_clientHello.c_DLM, _serverHello.c_DLM)) {
                    _connection.c_YPM(c_VFM.c_DGM, c_WFM.c_OGG, c_NWC.c_OWC);
                    _serverCertificate = _session.c_KUM;
                    _keyMaterial = new c_ONM(_serverHello.c_X5C, c_DHM.c_NCC, _clientHello.c_MRJ, _serverHello.c_MRJ);
                    _keyMaterial.c_CPM = _session.c_CPM;
                    _keyMaterial.c_BOM();
                    c_XRM = _keyMaterial.c_BPM;
                    c_YRM = _keyMaterial.c_APM;
                    _isResumed = true;
                    return;
                }
                _session = null;
                return;
            }
            break;
        // A Certificate under an anonymous (c_BMM) suite is rejected before it is reported.
        case c_ZHM.c_LEK:
            _serverCertificate = (c_DJM)message;
            if (_serverHello.c_X5C.c_KSM == c_XKM.c_BMM) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received unexpected Certificate while negotiating anonymous cipher.");
            }
            _connection.c_YPM(c_VFM.c_LEK, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            return;
        case c_ZHM.c_KGM:
            _serverKeyExchange = (c_EJM)message;
            _connection.c_YPM(c_VFM.c_KGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            return;
        case c_ZHM.c_MGM:
            _certificateRequest = (c_FJM)message;
            _connection.c_YPM(c_VFM.c_MGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            return;
        // ServerHelloDone triggers the whole client flight; any c_XRM or c_YRM still pending means
        // an earlier handshake has not completed.
        case c_ZHM.c_LGM:
            _serverHelloDone = (c_GJM)message;
            _connection.c_YPM(c_VFM.c_LGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            c_XKM keyExchange = _serverHello.c_X5C.c_KSM;
            if (c_XRM != null || c_YRM != null) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received ServerHelloDone, but another handshake is already pending.");
            }
            c_UFE serverCertificate;
            bool keyExchangeRequired;
            // A missing certificate is accepted only for anonymous suites, which always require a
            // ServerKeyExchange.
            if (_serverCertificate == null) {
                if (keyExchange != c_XKM.c_BMM) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received ServerHelloDone, but the certificate was not received from the server.");
                }
                serverCertificate = null;
                keyExchangeRequired = true;
            } else {
                VerifyCertificate(c_HUC.CommonName, _serverCertificate.c_C6H);
                serverCertificate = _serverCertificate.c_C6H[0];
                // The ServerKeyExchange is required for suites other than c_GZE, or for export
                // c_GZE suites when the certificate key is longer than c_JSM. Example: limit 512
                // and a 2048-bit certificate key make it required.
                keyExchangeRequired = _serverHello.c_X5C.c_KSM != c_XKM.c_GZE || _serverHello.c_X5C.c_W0H && serverCertificate.c_Y3H() > _serverHello.c_X5C.c_JSM;
            }
            c_OXH rsaKey = null;
            byte[] preMasterSecret = null;
            byte[] publicValue = null;
            // Without a ServerKeyExchange, the pre-master secret is encrypted to the certificate's
            // own key, which is accepted only when its c_D3E is 0.
            if (_serverKeyExchange == null) {
                if (keyExchangeRequired) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)40, "ServerKeyExchange message was not sent by the server.");
                }
                if (serverCertificate.c_D3E != 0) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)42);
                }
                rsaKey = new c_OXH();
                System.Security.Cryptography.RSAParameters certificateKey = serverCertificate.c_UXH();
                rsaKey.c_XXH(certificateKey);
            } else {
                if (!keyExchangeRequired) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)40, string.Format("Received unexpected {0}.", "ServerKeyExchange"));
                }
                // The signature is checked against both hello c_MRJ values whenever a certificate
                // is present; anonymous suites skip this check.
                if (serverCertificate != null && !_serverKeyExchange.c_BQA(serverCertificate, _clientHello.c_MRJ, _serverHello.c_MRJ)) {
                    throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)51, "Unable to verify ServerKeyExchange signature.");
                }
                if (keyExchange == c_XKM.c_GZE) {
                    rsaKey = new c_OXH();
                    System.Security.Cryptography.RSAParameters exchangeKey = _serverKeyExchange.c_UXH();
                    // A temporary key is rejected with alert 60 when c_WTH of its modulus times 8
                    // exceeds c_JSM.
                    if (_serverHello.c_X5C.c_W0H && c_VHC.c_WTH(exchangeKey.Modulus) * 8 > _serverHello.c_X5C.c_JSM) {
                        throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)60, "Invalid key length for exportable cipher.");
                    }
                    rsaKey.c_XXH(exchangeKey);
                } else {
                    // The client's key pair is built from the server's parameters and disposed
                    // immediately; only its public value and the shared secret are kept.
                    using (c_OXH dhKey = new c_OXH()) {
                        c_QPJ dhParameters = _serverKeyExchange.c_YLM();
                        byte[] serverPublicValue = dhParameters.c_EUJ;
                        dhKey.c_XXH(dhParameters);
                        publicValue = dhKey.c_WFE(new byte[0]);
                        preMasterSecret = dhKey.c_TFE(serverPublicValue);
                    }
                }
            }
            // A certificate request is answered by c_HUC.c_DUC.c_N6K unless a client chain was
            // already taken from the resumed session. A null or empty answer becomes an empty
            // chain.
            if (_certificateRequest != null) {
                if (_clientCertificate == null) {
                    c_CGE clientCertificates;
                    try {
                        c_NL(TraceEventType.Verbose, c_FS.Info, "Client certificate authentication was requested.");
                        clientCertificates = c_HUC.c_DUC.c_N6K(_connection, _certificateRequest.c_VLM);
                    } catch (Exception ex) {
                        throw new c_PDC("An exception occurred in certificate request handler.", ex);
                    }
                    if (clientCertificates == null || clientCertificates.c_AED == 0) {
                        _clientCertificate = new c_DJM(new c_CGE());
                        c_NL(TraceEventType.Verbose, c_FS.Info, "No suitable client certificate found.");
                    } else {
                        _clientCertificate = new c_DJM(clientCertificates);
                        c_NL(TraceEventType.Verbose, c_FS.Info, "Suitable client certificate found ('{0}').", clientCertificates[0].c_B3H());
                    }
                }
                // An empty chain is still sent as a Certificate from version 769 onward. Under 768
                // the client sends a level-1 alert with description 41 instead, which
                // SendHandshake does not hash because it is not of type c_CTH.
                if (_clientCertificate.c_C6H.c_AED > 0 || _serverHello.c_CLM >= 769) {
                    SendHandshake(_clientCertificate);
                    _connection.c_YPM(c_VFM.c_LEK, c_WFM.c_VGM, c_NWC.c_XGM, _clientCertificate);
                } else {
                    c_UHM noCertificate = new c_UHM((c_VHM)(byte)1, (ComponentPro.Net.AlertDescription)(byte)41);
                    SendHandshake(noCertificate);
                    _connection.c_YPM(c_VFM.c_AGM, c_WFM.c_VGM, c_NWC.c_XGM, noCertificate);
                }
                c_MQM();
            }
            // With an RSA key, the c_JJM is built with the ClientHello version and c_WFE encrypts
            // its secret; otherwise it carries the public value and the secret computed above.
            if (rsaKey != null) {
                _clientKeyExchange = new c_JJM(_clientHello.c_CLM);
                _clientKeyExchange.c_WFE(_serverHello.c_CLM, rsaKey);
            } else {
                _clientKeyExchange = new c_JJM(_serverHello.c_CLM, publicValue, preMasterSecret);
            }
            SendHandshake(_clientKeyExchange);
            _connection.c_YPM(c_VFM.c_OGM, c_WFM.c_VGM, c_NWC.c_XGM, _clientKeyExchange);
            _keyMaterial = new c_ONM(_serverHello.c_X5C, c_DHM.c_NCC, _clientHello.c_MRJ, _serverHello.c_MRJ);
            _keyMaterial.c_ZNM(_clientKeyExchange.c_MRJ);
            _keyMaterial.c_BOM();
            // The signature covers the transcript through ClientKeyExchange. The hash is disposed
            // before CertificateVerify is sent, so that message is excluded from it.
            if (_clientCertificate != null && _clientCertificate.c_C6H.c_AED > 0) {
                c_NL(TraceEventType.Information, c_FS.Info, "Start client certificate authentication.");
                byte[] handshakeHash = _keyMaterial.c_VOM(_certificateVerifyHash);
                byte[] signature = _clientCertificate.c_C6H[0].c_YZH(handshakeHash, HashAlgorithmType.MD5SHA1, false);
                _certificateVerifyHash.Dispose();
                _certificateVerifyHash = null;
                c_HJM certificateVerify = new c_HJM(signature);
                SendHandshake(certificateVerify);
                _connection.c_YPM(c_VFM.c_NGM, c_WFM.c_VGM, c_NWC.c_XGM, certificateVerify);
            }
            // The keys become pending only now, after the key exchange and CertificateVerify have
            // been sent, followed by ChangeCipherSpec and Finished with a single c_MQM at the end.
            c_XRM = _keyMaterial.c_BPM;
            c_YRM = _keyMaterial.c_APM;
            changeCipherSpec = new c_XHM();
            SendHandshake(changeCipherSpec);
            _connection.c_YPM(c_VFM.c_UGM, c_WFM.c_VGM, c_NWC.c_XGM, changeCipherSpec);
            verifyData = _keyMaterial.c_WOM(_localFinishedHash, c_DHM.c_NCC);
            _localFinishedHash.Dispose();
            _localFinishedHash = null;
            finished = new c_KJM(verifyData);
            _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_VGM, c_NWC.c_XGM, finished);
            SendHandshake(finished);
            c_MQM();
            return;
        case c_ZHM.c_NGM:
            _connection.c_YPM(c_VFM.c_NGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, string.Format("Received {0} from a server.", "CertificateVerify"));
        case c_ZHM.c_OGM:
            _connection.c_YPM(c_VFM.c_OGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, string.Format("Received {0} from a server.", "ClientKeyExchange"));
        // Server Finished: it needs a processed ChangeCipherSpec and is verified with side c_N4,
        // and a mismatch fails with alert 51.
        case c_ZHM.c_PGM:
            finished = (c_KJM)message;
            _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_WGM, c_NWC.c_XGM, buffer, offset, count);
            if (c_XRM != null || c_BPM == c_LFM.c_ZOA) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)10, "Received Finished, but the preceding ChangeCipherSpec was missing.");
            }
            verifyData = _keyMaterial.c_WOM(_remoteFinishedHash, c_DHM.c_N4);
            _remoteFinishedHash.Dispose();
            _remoteFinishedHash = null;
            if (!c_VHC.c_RM(verifyData, finished.c_JWJ)) {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)51, "Invalid Finished verify data.");
            }
            // In a resumed session the client replies second, so the server's Finished is hashed
            // into the local transcript before the client's own Finished is computed.
            if (_isResumed) {
                UpdateHandshakeHashes(buffer, offset, count);
                changeCipherSpec = new c_XHM();
                SendHandshake(changeCipherSpec);
                _connection.c_YPM(c_VFM.c_UGM, c_WFM.c_VGM, c_NWC.c_XGM, changeCipherSpec);
                c_MQM();
                verifyData = _keyMaterial.c_WOM(_localFinishedHash, c_DHM.c_NCC);
                _localFinishedHash.Dispose();
                _localFinishedHash = null;
                finished = new c_KJM(verifyData);
                _connection.c_YPM(c_VFM.c_PGM, c_WFM.c_VGM, c_NWC.c_XGM, finished);
                SendHandshake(finished);
                c_MQM();
            }
            _cipherSuite = _keyMaterial.c_X5C;
            c_DRM = (c_HUC.c_EG & c_WNC.c_FPM) == 0 && _keyMaterial.c_X5C.c_NOM && !(_serverHello.c_CLM > 769);
            c_NRM();
            return;
        default:
            _connection.c_YPM(c_VFM.c_QGM, c_WFM.c_WGM, c_NWC.c_OWC, buffer, offset, count);
            break;
        }
    }
    /// <summary>
    /// Reads the level and description from the first two bytes and reports the alert. Level 2
    /// throws. A warning with description 0 is answered through c_AGM with level 1; other warnings
    /// are ignored.
    /// </summary>
    protected override void c_AQM(byte[] buffer, int offset, int count) {
        c_UHM alert = new c_UHM(buffer[offset], buffer[offset + 1]);
        _connection.c_YPM(c_VFM.c_AGM, c_WFM.c_WGM, c_NWC.c_OWC, buffer, offset, count);
        if (alert.c_OYC == 2) {
            throw new c_PDC(true, string.Format("The remote connection end has reported a fatal error '{0}'.", (ComponentPro.Net.AlertDescription)alert.c_KYK));
        }
        byte description = alert.c_KYK;
        if (description != 0) {
            return;
        }
        c_AGM(1, alert.c_KYK, false);
    }
    /// <summary>
    /// Feeds bytes into each transcript that is still non-null; setting a hash to null freezes it
    /// at that point.
    /// </summary>
    private void UpdateHandshakeHashes(byte[] buffer, int offset, int count) {
        if (_localFinishedHash != null) {
            _localFinishedHash.c_J1(buffer, offset, count);
        }
        if (_remoteFinishedHash != null) {
            _remoteFinishedHash.c_J1(buffer, offset, count);
        }
        if (_certificateVerifyHash != null) {
            _certificateVerifyHash.c_J1(buffer, offset, count);
        }
    }
    /// <summary>
    /// Serializes the message once with c_TNA, hashes only records whose type is c_CTH, then writes
    /// them with c_JQM; the caller decides when to call c_MQM.
    /// </summary>
    private void SendHandshake(c_XFM message) {
        byte[] data = message.c_TNA();
        if (message.c_W0D == c_THM.c_CTH) {
            UpdateHandshakeHashes(data, 0, data.Length);
        }
        c_JQM(message.c_W0D, data, 0, data.Length);
    }
    /// <summary>
    /// Returns at once when c_JRM is false. Otherwise it creates new transcripts for this
    /// handshake; they must exist before any message is hashed, or later Finished and
    /// CertificateVerify computations would find them null.
    /// </summary>
    protected override void c_LQM() {
        bool sendClientHello = false;
        if (!c_JRM()) {
            return;
        }
        _localFinishedHash = new c_ZSH();
        _remoteFinishedHash = new c_ZSH();
        _certificateVerifyHash = new c_ZSH();
        // The client offers c_HUC.c_YSC, if set, and its cipher and certificate chain. It proposes
        // the highest allowed version, TLS11 first, then TLS10, then SSL30, and fails with alert
        // 70 when none is allowed.
        if (c_HUC.c_ZYD == c_DHM.c_NCC) {
            byte[] sessionId = null;
            int sessionCipher = -1;
            _session = c_HUC.c_YSC;
            if (_session != null) {
                sessionId = _session.c_HUM;
                sessionCipher = _session.c_JUM;
                _clientCertificate = _session.c_MUC;
            }
            ComponentPro.Net.TlsSslVersion allowedVersions = c_HUC.c_TKM();
            if ((allowedVersions & ComponentPro.Net.TlsSslVersion.TLS11) != 0) {
                _clientHello = new c_BJM(ComponentPro.Net.TlsSslProtocol.TLS11, c_HUC.c_UKM(), sessionId, sessionCipher);
            } else if ((allowedVersions & ComponentPro.Net.TlsSslVersion.TLS10) != 0) {
                _clientHello = new c_BJM(ComponentPro.Net.TlsSslProtocol.TLS10, c_HUC.c_UKM(), sessionId, sessionCipher);
            } else if ((allowedVersions & ComponentPro.Net.TlsSslVersion.SSL30) != 0) {
                _clientHello = new c_BJM(ComponentPro.Net.TlsSslProtocol.SSL30, c_HUC.c_UKM(), sessionId, sessionCipher);
            } else {
                throw new c_PDC((ComponentPro.Net.AlertDescription)(byte)70, "Disallowed TLS/SSL protocol version.");
            }
            SendHandshake(_clientHello);
            sendClientHello = true;
        }
        // c_RGM is reported before the ClientHello event; the server only reports c_RGM and waits
        // for a ClientHello.
        _connection.c_YPM(c_VFM.c_RGM, c_WFM.c_OGG, c_NWC.c_OWC);
        if (sendClientHello) {
            _connection.c_YPM(c_VFM.c_HGM, c_WFM.c_VGM, c_NWC.c_XGM, _clientHello);
        }
        c_MQM();
    }
}
