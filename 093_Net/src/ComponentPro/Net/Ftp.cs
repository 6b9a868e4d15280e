/*
 * Implements an FTP client's connection, disconnection and several file operations: connecting
 * directly or through a proxy with optional implicit or explicit TLS, telling server types apart
 * by their welcome text, reading FEAT into a feature set, negotiating MLST facts and UTF-8,
 * checking whether files and directories exist, and finishing data transfers. CreateDirectoryCore,
 * DirectoryExistsInternal, FileExistsInternal, ExecuteCommand and TransferToServer all work the
 * same way: call c_459dd83f, then c_742f267c, do the work, pass any exception to ProcessException
 * and rethrow it, and call c_5f186662 in a finally block. The FtpServerType stored in ez, together
 * with the number in p, later changes what NegotiateFacts, DetectFeatures, EnableUtf8 and
 * EndTransfer do. MLST and UTF-8 are used only when both fd and ek carry their flags.
 */
namespace ComponentPro.Net
{
    using System;
    using System.Text;
    using System.IO;
    using System.Net.Sockets;
    using System.ComponentModel;
    using System.Security.Authentication;
    using System.Text.RegularExpressions;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Collections.Generic;
    using ComponentPro;
    using ComponentPro.IO;
    using ComponentPro.Diagnostics;
    using ComponentPro.Licensing.Common;
    using ComponentPro.Security;

    /// <summary>
    /// Represents an FTP client.
    /// </summary>
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable
    {
        /// <summary>
        /// Connects to the server, optionally through a proxy and over TLS/SSL, and returns the welcome message.
        /// </summary>
        private string ConnectCore(string serverName, int serverPort, SslConfigBase sslConfig, SslSecurityMode securityMode, FtpSslExplicitAuthType authType, AsyncOperation asyncOp)
        {
            ComponentPro.Licensing.Common.LicenseManager.c_d9a0e5d3("ComponentPro.Ftp.NetCore");
            cu = new object[] { serverName, serverPort, securityMode };
            // This is called before the try block. The matching c_5f186662 runs only on the
            // success path at the end of the inner try. Every failure path inside it goes through
            // one of the catch blocks below, which call c_45c6cb29 instead.
            c_459dd83f();
            string welcome;
            try
            {
                try
                {
                    // et is used as it is only when en is null. In every other case, including
                    // when both are null, a fresh FtpProxy is created, so dp is never null when
                    // its ProxyType is read below.
                    if (et != null && en == null)
                    {
                        dp = et;
                    }
                    else
                    {
                        dp = new FtpProxy();
                    }

                    FtpResponse response;
                    FtpProxyType proxyType;
                    string rawResponse;

                    // Site, Open and User proxy types are handled further down by sending SITE or
                    // OPEN commands or by rewriting the login name. These types are refused for
                    // any secured mode, and the check runs before the state becomes Connecting, so
                    // no connection is attempted.
                    if (securityMode != SslSecurityMode.None)
                    {
                        FtpProxyType requestedType = dp.ProxyType;
                        if (requestedType == FtpProxyType.Site || requestedType == FtpProxyType.Open || requestedType == FtpProxyType.User)
                        {
                            throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
                        }
                    }

                    c_708547cf(RemoteFileSystemState.Connecting, asyncOp);
                    c_aaa2aaab(TraceEventType.Information, global::c_ee.None, "Connecting to {0}:{1} - {2}.", new object[] { serverName, serverPort, global::c_a.c_a0ef09c8() });
                    if (en != null)
                    {
                        c_aaa2aaab(TraceEventType.Information, global::c_ee.None, "Proxy: {0}.", new object[] { en });
                    }
                    else if (et != null)
                    {
                        c_aaa2aaab(TraceEventType.Information, global::c_ee.None, "Proxy: {0}.", new object[] { et });
                    }

                    // eb is created again on every connect. c and ah keep the host and port as
                    // they were given, because serverName may later gain a ":port" suffix for use
                    // in proxy commands.
                    eb = new global::c_d(this, en);
                    eb.c_9fc6f4b6(serverName, serverPort);
                    c = serverName;
                    ah = serverPort;

                    // In implicit mode the handshake on eb happens before c_1a4378d4 is first
                    // called, so even the first server reply is read over the secured socket.
                    if (securityMode == SslSecurityMode.Implicit)
                    {
                        sslConfig = PrepareSslConfig(sslConfig, asyncOp);
                        try
                        {
                            eb.c_7f3b5988(sslConfig);
                            // When ReuseSecureConnectionSession is set, the control connection's
                            // session is kept in fa. EndTransfer later overwrites fa with the
                            // session of a secured data channel.
                            if (fb.ReuseSecureConnectionSession)
                            {
                                fa = eb.SecureSocket.Session;
                            }
                        }
                        catch (TlsException ex)
                        {
                            // When the handshake fails and the exception carries a string under
                            // "TlsData", that text decides which error is raised. Text starting
                            // with "SSH-" gives the SSH message. Text shaped like an FTP reply
                            // gives the explicit-mode hint: in "220 Welcome", the first three
                            // characters are digits and the fourth is a space. A hyphen in that
                            // position matches as well.
                            string tlsData = ex.Data["TlsData"] as string;
                            if (tlsData != null)
                            {
                                if (tlsData.StartsWith("SSH-", StringComparison.Ordinal))
                                {
                                    throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateTerminal instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/terminal/", ex, FtpExceptionStatus.InvalidResponse);
                                }
                                if (tlsData.Length >= 4 && char.IsNumber(tlsData[0]) && char.IsNumber(tlsData[1]) && char.IsNumber(tlsData[2]))
                                {
                                    if (tlsData[3] == ' ' || tlsData[3] == '-')
                                    {
                                        throw new FtpException("Unable to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Try using explicit security mode instead.", ex, FtpExceptionStatus.InvalidResponse);
                                    }
                                }
                            }
                            // Any other handshake failure is wrapped in a new TlsException. The
                            // TlsException catch of the inner try wraps it again and calls
                            // c_45c6cb29.
                            throw new TlsException(ex.Message, ex);
                        }
                        // These four fields are set only after a successful implicit handshake. In
                        // explicit mode, ec is set only after c_b06d9818 returns.
                        dw = true;
                        er = sslConfig;
                        ec = securityMode;
                        ev = true;
                    }

                    c_708547cf(RemoteFileSystemState.Reading, asyncOp);
                    try
                    {
                        // A timeout here is rethrown with a hint about the server kind, still with
                        // Timeout status. Any other FtpException is wrapped through the
                        // FtpException(ex) constructor.
                        response = c_1a4378d4(2, asyncOp);
                    }
                    catch (FtpException ex)
                    {
                        if (ex.Status == FtpExceptionStatus.Timeout)
                        {
                            throw new FtpException("Timeout exceeded while waiting for welcome message. Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.", ex, FtpExceptionStatus.Timeout);
                        }
                        throw new FtpException(ex);
                    }

                    // ds and dr are cleared on every connect so that suffixes from an earlier
                    // User-proxy connect do not remain. Only the User proxy branch fills them.
                    ds = "";
                    dr = "";
                    proxyType = dp.ProxyType;
                    // The suffix is used only in the proxy commands built below. For example, host
                    // "files" on port 2121 becomes "files:2121" when 2121 differs from
                    // DefaultPort.
                    if (serverPort != DefaultPort)
                    {
                        serverName = serverName + ":" + serverPort;
                    }
                    // This first copy holds the reply read above and is used only by the default
                    // branch. It is read again after the switch, because the proxy branches may
                    // replace response.
                    rawResponse = response.RawResponse;

                    switch (proxyType)
                    {
                        case FtpProxyType.Site:
                        case FtpProxyType.Open:
                            // With proxy credentials, the proxy itself is logged into first. PASS
                            // is sent only when the USER reply has Group 3. Any final Group other
                            // than 2 aborts the connect before SITE or OPEN is sent.
                            if (!string.IsNullOrEmpty(dp.UserName))
                            {
                                c_fcd1d74f("USER " + dp.UserName, asyncOp);
                                response = c_1a4378d4(0, asyncOp);
                                if (response.Group == 3)
                                {
                                    string passCommand = "PASS " + dp.Password;
                                    // The real password goes into the command, and only the masked
                                    // text is handed over as the version to log.
                                    string passCommandToLog = "PASS **********";
                                    c_fcd1d74f(passCommand, passCommandToLog, asyncOp);
                                    response = c_1a4378d4(0, asyncOp);
                                }
                                if (response.Group != 2)
                                {
                                    throw new FtpException(response);
                                }
                            }
                            if (proxyType == FtpProxyType.Site)
                            {
                                c_fcd1d74f("SITE " + serverName, asyncOp);
                            }
                            else
                            {
                                c_fcd1d74f("OPEN " + serverName, asyncOp);
                            }
                            // The reply to SITE or OPEN takes the place of the earlier reply, so
                            // server detection and the returned welcome text use it.
                            response = c_1a4378d4(2, asyncOp);
                            // After the proxy login, dp keeps only the proxy type. The proxy user
                            // name and password are not carried forward.
                            dp = new FtpProxy();
                            dp.ProxyType = proxyType;
                            break;

                        // No command is sent here. The suffixes are stored for the later login
                        // instead. Example: proxy user "pu", password "pp" and server "host" give
                        // ds = "@pu@host" and dr = "@pp". With no proxy user, ds is "@host" and dr
                        // stays "".
                        case FtpProxyType.User:
                            ds = "@" + serverName;
                            if (dp.UserName != null && dp.UserName.Length > 0)
                            {
                                ds = "@" + dp.UserName + ds;
                                if (dp.Password != null && dp.Password.Length > 0)
                                {
                                    dr = "@" + dp.Password;
                                }
                            }
                            dp = new FtpProxy();
                            dp.ProxyType = proxyType;
                            break;

                        case FtpProxyType.DoubleLogin:
                            {
                                // The proxy user and target server are joined into one login name.
                                // Example: user "pu" and server "host:2121" produce "USER
                                // pu@host:2121".
                                string userCommand = "USER " + dp.UserName + "@" + serverName;
                                c_fcd1d74f(userCommand, asyncOp);
                                response = c_1a4378d4(0, asyncOp);
                                if (response.Group == 3)
                                {
                                    string passCommand = "PASS " + dp.Password;
                                    string passCommandToLog = "PASS **********";
                                    c_fcd1d74f(passCommand, passCommandToLog, asyncOp);
                                    response = c_1a4378d4(0, asyncOp);
                                }
                                if (response.Group != 2)
                                {
                                    throw new FtpException(response);
                                }
                                dp = new FtpProxy();
                                dp.ProxyType = proxyType;
                                break;
                            }

                        default:
                            if (rawResponse != null && rawResponse.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
                            {
                                ez = FtpServerType.MsFtp5;
                            }
                            // Direct connections and any other proxy type work on a clone of dp.
                            // Later changes to dp therefore do not reach et or the default
                            // instance.
                            dp = (FtpProxy)dp.Clone();
                            break;
                    }

                    // The reply text is matched against fixed substrings in this order, and the
                    // first match decides ez. Some branches also derive a number in p from version
                    // text found in the reply. No match leaves ez and p unchanged.
                    rawResponse = response.RawResponse;
                    if (rawResponse != null)
                    {
                        if (rawResponse.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.MsFtp5;
                        }
                        else if (rawResponse.IndexOf("EFT Server", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.GlobalScape;
                            // " 7." is tested before " 6.", so a reply containing both gives p =
                            // 70. Both tests need a match past index 0.
                            if (rawResponse.IndexOf(" 7.", StringComparison.Ordinal) > 0)
                            {
                                p = 70;
                            }
                            else if (rawResponse.IndexOf(" 6.", StringComparison.Ordinal) > 0)
                            {
                                p = 60;
                            }
                        }
                        else if (rawResponse.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.GlobalScape;
                        }
                        else if (rawResponse.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.WsFtp;
                        }
                        else if (rawResponse.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Xfb;
                        }
                        else if (rawResponse.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Zftp;
                        }
                        else if (rawResponse.IndexOf("Serv-U", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Servu;
                        }
                        else if (rawResponse.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Tumbleweed;
                        }
                        else if (rawResponse.IndexOf("Cerberus", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Cerberus;
                        }
                        else if (rawResponse.IndexOf("VShell", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.VShell;
                        }
                        else if (rawResponse.IndexOf("BulletProof FTP Server", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.BulletProof;
                        }
                        else if (rawResponse.IndexOf("Titan FTP Server", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Titan;
                        }
                        else if (rawResponse.IndexOf("ProFTPD", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.ProFtpd;
                            // p starts at 133 for this server type. It drops to 132 only when
                            // "ProFTPD 1.3.2" appears and the reply is exactly 13 characters long,
                            // or its character at index 13 is not a digit.
                            p = 133;
                            if (rawResponse.IndexOf("ProFTPD 1.3.2", StringComparison.Ordinal) >= 0 && (rawResponse.Length == 13 || rawResponse.Length >= 14 && !char.IsDigit(rawResponse, 13)))
                            {
                                p = 132;
                            }
                        }
                        else if (rawResponse.IndexOf("Gene6", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.Gene6;
                            // A reply containing "v3.10.0" yields groups "3" and "10", so p = 3 *
                            // 100 + 10 = 310. A reply with no dot after the minor number does not
                            // match, and p is left as it was.
                            Match match = Regex.Match(rawResponse, ".*v(\\d+)\\.(\\d+)\\..*");
                            if (match != null && match.Success && match.Groups.Count == 3)
                            {
                                p = int.Parse(match.Groups[1].Value) * 100 + int.Parse(match.Groups[2].Value);
                            }
                        }
                        else if (rawResponse.IndexOf("vsFTPd", StringComparison.Ordinal) >= 0)
                        {
                            ez = FtpServerType.VsFtpd;
                            // Replies with "vsFTPd 1." give 10 and replies with "vsFTPd 2.0" give
                            // 20. Every other reply from this server type gives 21.
                            if (rawResponse.IndexOf("vsFTPd 1.", StringComparison.Ordinal) >= 0)
                            {
                                p = 10;
                            }
                            else if (rawResponse.IndexOf("vsFTPd 2.0", StringComparison.Ordinal) >= 0)
                            {
                                p = 20;
                            }
                            else
                            {
                                p = 21;
                            }
                        }
                    }

                    ea = true;
                    // Explicit mode first receives the plain welcome reply and then upgrades
                    // through c_b06d9818, passing the chosen auth type. ec is recorded only after
                    // that call returns.
                    if (securityMode == SslSecurityMode.Explicit)
                    {
                        c_b06d9818(sslConfig, authType, asyncOp);
                        ec = securityMode;
                    }
                    c_12c11e1d(asyncOp);
                    c_5f186662();
                    // The returned welcome text is the raw text of the last reply read. Behind a
                    // Site, Open or DoubleLogin proxy, that is the proxy's reply rather than the
                    // first greeting.
                    welcome = rawResponse;
                }
                catch (SocketException ex)
                {
                    // Socket failures pass c_j.c to c_45c6cb29. TLS failures and all other
                    // exceptions below pass c_j.d.
                    c_45c6cb29(global::c_j.c, asyncOp);
                    throw new FtpException(ex, FtpExceptionStatus.SocketError);
                }
                catch (ProxySocketException ex)
                {
                    c_45c6cb29(global::c_j.c, asyncOp);
                    FtpExceptionStatus status;
                    // Each known proxy failure is mapped to the FtpExceptionStatus of the same
                    // meaning. Any status not listed becomes SocketError.
                    switch (ex.Status)
                    {
                        case ProxySocketExceptionStatus.ConnectionFailed:
                            status = FtpExceptionStatus.ConnectionFailed;
                            break;
                        case ProxySocketExceptionStatus.ConnectionClosed:
                            status = FtpExceptionStatus.ConnectionClosed;
                            break;
                        case ProxySocketExceptionStatus.UnknownHost:
                            status = FtpExceptionStatus.UnknownHost;
                            break;
                        case ProxySocketExceptionStatus.UnknownProxyHost:
                            status = FtpExceptionStatus.UnknownProxyHost;
                            break;
                        case ProxySocketExceptionStatus.Timeout:
                            status = FtpExceptionStatus.Timeout;
                            break;
                        default:
                            status = FtpExceptionStatus.SocketError;
                            break;
                    }
                    throw new FtpException(ex.Message, ex, status);
                }
                catch (TlsException ex)
                {
                    c_45c6cb29(global::c_j.d, asyncOp);
                    throw new TlsException(ex.Message, ex);
                }
                catch
                {
                    c_45c6cb29(global::c_j.d, asyncOp);
                    // Any other exception type is rethrown unchanged after c_45c6cb29.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Every exception leaving the inner block, including the ones built by the inner
                // catch blocks, reaches ProcessException before it is rethrown.
                ProcessException(ex);
                throw;
            }
            return welcome;
        }

        /// <summary>
        /// Returns a prepared copy of the TLS settings. The CommonName is filled with ServerName
        /// when empty, and the certificate callbacks are wired to this instance and the given
        /// asyncOp, so OnCertificateRequired and OnCertificateReceived take part in the handshake.
        /// </summary>
        private SslConfigBase PrepareSslConfig(SslConfigBase sslConfig, AsyncOperation asyncOp)
        {
            // Without an explicit configuration the shared instance is cloned, and an explicit one
            // is cloned too, so neither is ever changed.
            if (sslConfig == null)
            {
                sslConfig = fb;
                sslConfig = sslConfig.Clone();
            }
            else
            {
                sslConfig = sslConfig.Clone();
            }
            global::c_jk.c_e3c30081<FtpException>(sslConfig, FtpExceptionStatus.OperationFailed);
            if (sslConfig.CommonName == null || sslConfig.CommonName.Length == 0)
            {
                sslConfig.CommonName = ServerName;
            }
            // New handler objects are created on each call. They wrap asyncOp, this instance and
            // the event-handler delegates, so callbacks stay tied to the operation that started
            // the connect.
            sslConfig.CertificateRequestHandler = new global::c_on(asyncOp, this, new EventHandler<CertificateRequiredEventArgs>(OnCertificateRequired));
            sslConfig.CertificateVerifier = new global::c_om(asyncOp, this, new EventHandler<CertificateReceivedEventArgs>(OnCertificateReceived));
            return sslConfig;
        }

        /// <summary>
        /// Two clients take part, always in the same order: this instance calls c_459dd83f and
        /// c_742f267c first, then target does. Target's c_5f186662 runs in the inner finally,
        /// before this instance's. Exceptions from either side are passed only to this instance's
        /// ProcessException.
        /// </summary>
        private void TransferToServer(Ftp target, string sourcePath, string destinationPath, AsyncOperation asyncOp)
        {
            c_459dd83f();
            try
            {
                c_742f267c();
                target.c_459dd83f();
                try
                {
                    target.c_742f267c();
                    c_dc17b30f(sourcePath, destinationPath, this, target, asyncOp);
                }
                finally
                {
                    target.c_5f186662();
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
        }

        /// <summary>
        /// Enables the MLST facts that are understood and disables the others.
        /// </summary>
        private void NegotiateFacts(AsyncOperation asyncOp)
        {
            // A null EnableFactsNegotiation counts as enabled.
            if (!fb.EnableFactsNegotiation.GetValueOrDefault(true))
            {
                return;
            }
            // Facts are negotiated only when both fd and ek include MachineProcessingList.
            if ((fd & ek & FtpFeatures.MachineProcessingList) == 0)
            {
                return;
            }
            string facts = c_caed6d8("MLST");
            if (facts == null)
            {
                return;
            }
            // For this server type at p between 60 and 70 inclusive, the fact list is lowercased
            // before parsing. Both values p can take from the welcome check, 60 and 70, fall in
            // this range.
            if (ez == FtpServerType.GlobalScape && p >= 60 && p <= 70)
            {
                facts = facts.ToLower(CultureInfo.InvariantCulture);
            }

            StringBuilder builder = new StringBuilder();
            bool changed = false;
            string[] items = facts.Split(new char[] { ';' });
            for (int i = 0; i < items.Length; i++)
            {
                string fact = items[i].Trim();
                bool enabled = false;
                // A trailing '*' marks a fact that the server reports as active, and it is removed
                // before comparing. A lone "*" has length 1, so it is left as it is and counts as
                // inactive.
                if (fact.Length > 1 && fact[fact.Length - 1] == '*')
                {
                    enabled = true;
                    fact = fact.Substring(0, fact.Length - 1);
                }

                // Known facts are collected in their original case. A change is needed when a
                // wanted fact is inactive or an unwanted fact is active. Example:
                // "Size*;Type*;Unique*;" keeps Size and Type, flags a change because Unique is
                // active, and sends "OPTS MLST Size;Type;". The empty item after the last ';'
                // changes nothing.
                switch (fact.ToLower(CultureInfo.InvariantCulture))
                {
                    case "size":
                    case "type":
                    case "modify":
                    case "create":
                    case "perm":
                    case "unix.owner":
                    case "unix.group":
                    case "unix.mode":
                    case "win32.ea":
                        builder.Append(fact);
                        builder.Append(';');
                        if (!enabled)
                        {
                            changed = true;
                        }
                        break;
                    default:
                        if (enabled)
                        {
                            changed = true;
                        }
                        break;
                }
            }

            // When no known fact was listed, nothing is sent even if an unknown fact was active.
            // The reply to OPTS is read but not checked.
            if (changed && builder.Length > 0)
            {
                c_fcd1d74f("OPTS MLST " + builder, asyncOp);
                c_1a4378d4(0, asyncOp);
            }
        }

        internal string MakeDirectory(string path, AsyncOperation asyncOp)
        {
            // The raw MKD reply goes through c_f.c_d9e0b7ba, the same call TestCommand applies to
            // a PWD reply, and that result is returned.
            c_fcd1d74f("MKD " + path, asyncOp);
            string rawResponse = c_1a4378d4(2, asyncOp).RawResponse;
            return global::c_f.c_d9e0b7ba(rawResponse);
        }

        /// <summary>
        /// Runs MakeDirectory between c_742f267c and c_5f186662, in the pattern shared with the
        /// other wrappers.
        /// </summary>
        internal string CreateDirectoryCore(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            c_459dd83f();
            try
            {
                c_742f267c();
                return MakeDirectory(path, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
        }

        internal void DeleteFileCore(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // ExecuteCommand performs the same c_459dd83f/c_5f186662 pairing and ProcessException
            // handling as the other wrappers, and it reads the reply with argument 2, as
            // MakeDirectory does.
            ExecuteCommand("DELE " + path, asyncOp);
        }

        /// <summary>
        /// Sends command with "." as its argument and sorts the reply into a c_eg value. Group 2,
        /// or the exact text "Mailbox Not Found.", gives Yes. A code other than 550 or 451 gives No
        /// for 553 "cannot read", NotSupported for 500 and Unknown otherwise. A 550 or 451 reply
        /// gives No unless the PWD retry below applies.
        /// </summary>
        private global::c_eg TestCommand(string command, AsyncOperation asyncOp)
        {
            c_fcd1d74f(command + " .", asyncOp);
            FtpResponse response = c_1a4378d4(0, asyncOp);
            if (response.Group == 2)
            {
                return global::c_eg.Yes;
            }
            if (response.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
            {
                return global::c_eg.Yes;
            }
            if (response.Code != 550 && response.Code != 451)
            {
                if (response.Code == 553 && response.Description.IndexOf("cannot read", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return global::c_eg.No;
                }
                if (response.Code == 500)
                {
                    return global::c_eg.NotSupported;
                }
                return global::c_eg.Unknown;
            }
            // When "." is refused as a missing path, the probe is repeated once with the current
            // directory. Example: if c_f.c_d9e0b7ba gives "/home", the probe becomes command + "
            // /home", and its Group 2 reply gives Yes while anything else gives NotSupported. A
            // PWD result that is empty or does not start with '/' ends in No.
            if (response.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                c_fcd1d74f("PWD", asyncOp);
                response = c_1a4378d4(0, asyncOp);
                if (response.Group == 2 && response.Code != 230)
                {
                    string currentDirectory = global::c_f.c_d9e0b7ba(response.RawResponse);
                    if (currentDirectory != null && currentDirectory.Length > 0 && currentDirectory[0] == '/')
                    {
                        c_fcd1d74f(command + " " + currentDirectory, asyncOp);
                        response = c_1a4378d4(0, asyncOp);
                        if (response.Group == 2)
                        {
                            return global::c_eg.Yes;
                        }
                        return global::c_eg.NotSupported;
                    }
                }
            }
            return global::c_eg.No;
        }

        /// <summary>
        /// Reads the server's FEAT response and determines the supported features.
        /// </summary>
        private void DetectFeatures(AsyncOperation asyncOp)
        {
            // When detection is off, em and fd keep whatever values they already have.
            if (!fb.DetectFeatures)
            {
                return;
            }
            // For this server type, FEAT is not sent at all. em is cleared but fd is not rebuilt.
            if (ez == FtpServerType.MsFtp5)
            {
                em = "";
                return;
            }

            c_fcd1d74f("FEAT", asyncOp);
            FtpResponse response = c_1a4378d4(0, asyncOp);
            int group = response.Group;
            FtpFeatures features;
            string mode;
            if (group == 2)
            {
                // em receives the text after the first line break of c_f.c_37f15135's result. If
                // there is no break, or the break is at position 0, em stays "", as it does for
                // any non-2 reply.
                string featureList = global::c_f.c_37f15135(response);
                em = "";
                if (featureList != null)
                {
                    int index = featureList.IndexOf('\n');
                    if (index > 0)
                    {
                        em = featureList.Substring(index + 1);
                    }
                }
            }
            else
            {
                em = "";
            }

            // fd is rebuilt from nothing on each call. Each flag is set when c_caed6d8 returns a
            // non-null value for its keyword, so a flag from an earlier connect never survives.
            features = 0;
            if (c_caed6d8("MFMT") != null)
            {
                features |= FtpFeatures.ModifyFileModificationTime;
            }
            if (c_caed6d8("SSCN") != null)
            {
                features |= FtpFeatures.SetSecuredClientNegotiation;
            }
            if (c_caed6d8("PRET") != null)
            {
                features |= FtpFeatures.PreTransferCommand;
            }
            if (c_caed6d8("XCRC") != null)
            {
                features |= FtpFeatures.CrcChecksum;
            }
            if (c_caed6d8("XMD5") != null)
            {
                features |= FtpFeatures.MD5Hash;
            }
            if (c_caed6d8("XSHA1") != null)
            {
                features |= FtpFeatures.SHA1Hash;
            }
            if (c_caed6d8("HOST") != null)
            {
                features |= FtpFeatures.Host;
            }
            if (c_caed6d8("UTF8") != null)
            {
                features |= FtpFeatures.UTF8;
            }
            if (c_caed6d8("MLST") != null)
            {
                features |= FtpFeatures.MachineProcessingList;
            }
            mode = c_caed6d8("MODE");
            if (mode != null)
            {
                // Only the value "Z", or a value starting with "Z ", sets ModeZlib. "ZX" or "S Z"
                // would not.
                if (mode == "Z" || mode.StartsWith("Z ", StringComparison.Ordinal))
                {
                    features |= FtpFeatures.ModeZlib;
                }
            }
            fd = features;
        }

        private bool IsNoopResponse(FtpResponse response)
        {
            // A reply is treated as a stray NOOP answer only while n and df are both positive.
            // Each match uses up one of the n expected answers. Example: a 200 reply "NOOP ok"
            // with n = 2 returns true and leaves n = 1.
            if (n > 0 && df > 0)
            {
                // Any 211 to 213 reply matches whatever its text. A 200 reply matches only with
                // one of the listed text prefixes or the "(NOOP)" suffix. A 451 reply matches only
                // with the "Another command is currently pending" text.
                if (response.Code >= 211 && response.Code <= 213
                    || (response.Code == 200 && (response.Description.StartsWith("OK", StringComparison.Ordinal)
                        || response.Description.StartsWith("NOOP", StringComparison.Ordinal)
                        || response.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal)
                        || response.Description.StartsWith("No-operation ", StringComparison.Ordinal)
                        || response.Description.StartsWith("No operation ", StringComparison.Ordinal)
                        || response.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal)
                        || response.Description.StartsWith("Command okay", StringComparison.Ordinal)
                        || response.Description.StartsWith("I successfully done nothin", StringComparison.Ordinal)
                        || response.Description.EndsWith("(NOOP)", StringComparison.Ordinal))
                    || response.Code == 451 && response.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal)))
                {
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "NOOP response detected.", new object[0]);
                    n--;
                    return true;
                }
            }
            return false;
        }

        private void EnableUtf8(AsyncOperation asyncOp)
        {
            // fh ends true only when UTF8 is present in both fd and ek, the server type is not
            // excluded, and OPTS UTF8 ON gets a Group 2 reply.
            if ((fd & ek & FtpFeatures.UTF8) == 0)
            {
                fh = false;
                return;
            }
            FtpServerType serverType = ez;
            if (serverType == FtpServerType.WsFtp)
            {
                fh = false;
                return;
            }
            FtpResponse response;
            // For these two server types, CLNT is sent before OPTS. Its reply is read, so it does
            // not mix with the next one, but it is not checked.
            if (serverType == FtpServerType.Gene6 || serverType == FtpServerType.Raiden)
            {
                c_fcd1d74f("CLNT ComponentProFTP", asyncOp);
                response = c_1a4378d4(0, asyncOp);
            }
            c_fcd1d74f("OPTS UTF8 ON", asyncOp);
            response = c_1a4378d4(0, asyncOp);
            if (response.Group == 2)
            {
                fh = true;
                return;
            }
            fh = false;
        }

        private bool DirectoryExistsCore(string path, AsyncOperation asyncOp)
        {
            string resolvedPath;
            // When CwdDirectoryExists is set, only the final c_cf49b6aa check is used. Otherwise a
            // definite answer from c_106931f6 wins, and a null result falls through to the MDTM
            // and SIZE probes.
            if (!fb.CwdDirectoryExists)
            {
                bool? exists = c_106931f6(path, FtpFileType.Directory, asyncOp);
                if (exists.HasValue)
                {
                    return exists.Value;
                }
                // The transfer type is switched to binary first whenever k is not 1, before the
                // probes run.
                if (k != 1)
                {
                    c_de4f5b72(FileTransferType.Binary, asyncOp);
                }
                c_9fd2f26b(asyncOp);
                c_950d302e(asyncOp);
                // The MDTM and SIZE probes run only when dx is Yes and dz is No. A refused MDTM
                // means the path does not exist. An accepted MDTM followed by an accepted SIZE
                // means it is a file. An accepted MDTM with SIZE refused by any code but 500 means
                // it is a directory. Example: MDTM 213 with SIZE 550 returns true. A 500 on either
                // probe falls back to c_cf49b6aa.
                if (dx == global::c_eg.Yes && dz == global::c_eg.No)
                {
                    c_fcd1d74f("MDTM " + path, asyncOp);
                    FtpResponse response = c_1a4378d4(0, asyncOp);
                    if (response.Code != 500)
                    {
                        if (response.Group != 2)
                        {
                            return false;
                        }
                        c_fcd1d74f("SIZE " + path, asyncOp);
                        response = c_1a4378d4(0, asyncOp);
                        if (response.Group == 2)
                        {
                            return false;
                        }
                        if (response.Code != 500)
                        {
                            return true;
                        }
                    }
                }
            }
            return c_cf49b6aa(path, out resolvedPath, asyncOp) == Ftp.c_c.Directory;
        }

        internal bool DirectoryExistsInternal(string path, AsyncOperation asyncOp)
        {
            c_459dd83f();
            bool exists;
            try
            {
                c_742f267c();
                // "." and "/" count as existing without any server command, but c_459dd83f and
                // c_5f186662 still run.
                if (path != "." && path != "/")
                {
                    exists = DirectoryExistsCore(path, asyncOp);
                    // A failed check on a path ending in a separator is retried once with trailing
                    // separators removed. For example, "docs/" is retried as "docs". The separator
                    // test uses DirectorySeparators, while trimming uses
                    // FileSystemPath.DefaultDirectorySeparators.
                    if (!exists && path.Length > 1 && Array.IndexOf<char>(DirectorySeparators, path[path.Length - 1]) >= 0)
                    {
                        exists = DirectoryExistsCore(path.TrimEnd(FileSystemPath.DefaultDirectorySeparators), asyncOp);
                    }
                }
                else
                {
                    exists = true;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
            return exists;
        }

        private string DisconnectCore(AsyncOperation asyncOp)
        {
            // In the Connecting state, c_459dd83f is not called here, and c_5f186662 is called
            // only when it was.
            bool needsLock = ad != RemoteFileSystemState.Connecting;
            if (needsLock)
            {
                c_459dd83f();
            }
            string result;
            try
            {
                // Disconnecting an already disconnected client returns "" without calling
                // c_45c6cb29.
                if (ad == RemoteFileSystemState.Disconnected)
                {
                    if (needsLock)
                    {
                        c_5f186662();
                    }
                    result = "";
                }
                else
                {
                    try
                    {
                        try
                        {
                            // QUIT is sent only in the Ready or Processing state, and its reply
                            // text is returned. InvalidOperationException, FtpException and
                            // TlsException from the exchange are swallowed, so the result is "".
                            // In every state except Disconnected, the finally block calls
                            // c_45c6cb29 with c_j.e, even after the QUIT reply has been returned.
                            if (ad == RemoteFileSystemState.Ready || ad == RemoteFileSystemState.Processing)
                            {
                                c_fcd1d74f("QUIT", asyncOp);
                                FtpResponse response = c_1a4378d4(2, asyncOp);
                                return response.RawResponse;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        catch (FtpException)
                        {
                        }
                        catch (TlsException)
                        {
                        }
                    }
                    finally
                    {
                        c_45c6cb29(global::c_j.e, asyncOp);
                    }
                    result = "";
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Only the text after the first space is transformed. A command with no space, or with an
        /// empty argument, comes back unchanged.
        /// </summary>
        private string EncryptCommand(string command, Encoding commandEncoding, ICryptoTransform transform)
        {
            int index = command.IndexOf(' ');
            if (index < 0)
            {
                return command;
            }
            string argument = command.Substring(index + 1);
            if (argument.Length == 0)
            {
                return command;
            }
            int blockSize = transform.OutputBlockSize;
            byte[] data = commandEncoding.GetBytes(argument);
            // The argument bytes are zero-padded up to a multiple of OutputBlockSize and
            // transformed in place. Example: block size 8 and argument "secret" give 6 bytes
            // padded to 8. Their Base64 form is 12 characters with one '=', which is trimmed, so
            // "PASS " is followed by 11 characters.
            if (data.Length % blockSize != 0)
            {
                byte[] padded = new byte[blockSize * (data.Length / blockSize + 1)];
                data.CopyTo(padded, 0);
                data = padded;
            }
            transform.TransformBlock(data, 0, data.Length, data, 0);
            return command.Substring(0, index + 1) + Convert.ToBase64String(data).TrimEnd(new char[] { '=' });
        }

        internal void EndTransfer(bool finished)
        {
            try
            {
                // ed is cleared for every transfer mode except Block. eg is always cleared, and
                // the transfer state returns to None.
                if (dq != FtpTransferMode.Block)
                {
                    ed = null;
                }
                eg = null;
                c_f85be4d3(TransferState.None);
            }
            finally
            {
                // c_5f186662 runs even if clearing the state throws. Both EndTransfer overloads
                // therefore finish with this call.
                c_5f186662();
            }
        }

        internal void EndTransfer(global::c_h dataChannel, FtpResponse response, string command, long length, string remotePath, bool serverEnded, bool finished, AsyncOperation asyncOp)
        {
            try
            {
                // A Group 1 reply is only preliminary. When the state is no longer Reading, the
                // final reply is treated as already received and the method returns early, and the
                // finally block still ends the transfer. Otherwise the final reply is read with
                // the extra true argument.
                if (response.Group == 1)
                {
                    if (ad != RemoteFileSystemState.Reading)
                    {
                        c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Already received the transfer response.", new object[0]);
                        return;
                    }
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Waiting for data transfer ending message.", new object[0]);
                    response = c_1a4378d4(0, true, asyncOp);
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Data transfer ended.", new object[0]);
                }

                bool ignoreError = false;
                if (response.Group != 2)
                {
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Transfer ended with error code {0}.", new object[] { response.Code });
                    // A 426 error is forgiven only for an upload with a known remote path, with df
                    // equal to 0, for a command other than APPE, and only for the FileZilla server
                    // type while ew is c_eu.Secure. In that case, if SIZE reports exactly length
                    // bytes, the error is ignored. Example: length 1048576 and a SIZE result of
                    // 1048576 complete the transfer without an exception.
                    if (response.Code == 426 && fg == TransferState.Uploading && remotePath != null && df == 0 && !command.StartsWith("APPE ", StringComparison.Ordinal))
                    {
                        bool checkSize;
                        if (ez == FtpServerType.FileZilla && ew == global::c_eu.Secure)
                        {
                            checkSize = true;
                            c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Fixing FileZilla upload bug.", new object[0]);
                        }
                        else
                        {
                            checkSize = false;
                        }
                        if (checkSize)
                        {
                            c_fcd1d74f("SIZE " + remotePath, asyncOp);
                            FtpResponse sizeResponse = c_1a4378d4(0, asyncOp);
                            if (sizeResponse.Group == 2)
                            {
                                long remoteLength = global::c_f.c_4948195(sizeResponse.RawResponse);
                                if (remoteLength == length)
                                {
                                    ignoreError = true;
                                }
                            }
                        }
                    }
                    if (!ignoreError)
                    {
                        throw new FtpException(response);
                    }
                }

                // When serverEnded is set, a SocketException is thrown even after a successful
                // reply, so the caller sees the upload as ended by the server.
                if (serverEnded)
                {
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "The server ended the upload.", new object[0]);
                    throw new SocketException(10054);
                }

                c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Transfer ended successfully.", new object[0]);
                // After a successful transfer with NOOP answers still expected, eb.c_19bbef13 is
                // called repeatedly while eb.c_75b0d120(500000) returns true. n is then reset to
                // 0, so IsNoopResponse stops matching.
                if (df > 0 && n > 0)
                {
                    c_aaa2aaab(TraceEventType.Verbose, global::c_ee.None, "Check if any outstanding NOOP responses", new object[0]);
                    while (eb.c_75b0d120(500000))
                    {
                        eb.c_19bbef13(asyncOp);
                    }
                    n = 0;
                }
                // For a secured data channel, that channel's session replaces the one kept in fa.
                if (ew == global::c_eu.Secure)
                {
                    fa = dataChannel.Session;
                }
            }
            finally
            {
                EndTransfer(finished);
            }
        }

        private FtpResponse ExecuteCommand(string command, AsyncOperation asyncOp)
        {
            c_459dd83f();
            FtpResponse result;
            try
            {
                c_742f267c();
                c_fcd1d74f(command, asyncOp);
                FtpResponse response = c_1a4378d4(2, asyncOp);
                result = response;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
            return result;
        }

        /// <summary>
        /// A definite answer from c_106931f6 wins. Otherwise the transfer type is made binary when
        /// k is not 1. When ay is No, c_d0cc6209 decides. Otherwise SIZE is used.
        /// </summary>
        private bool FileExistsCore(string path, AsyncOperation asyncOp)
        {
            bool? exists = c_106931f6(path, FtpFileType.File, asyncOp);
            if (exists.HasValue)
            {
                return exists.Value;
            }
            if (k != 1)
            {
                c_de4f5b72(FileTransferType.Binary, asyncOp);
            }
            if (ay == global::c_eg.No)
            {
                return c_d0cc6209(path, asyncOp);
            }
            c_950d302e(asyncOp);
            c_fcd1d74f("SIZE " + path, asyncOp);
            FtpResponse response = c_1a4378d4(0, asyncOp);
            // An accepted SIZE means a file when dz is No. When dz is Yes, c_cf49b6aa must report
            // Ftp.c_c.File. For any other dz value, the method goes on to the checks below and
            // returns false.
            if (response.Group == 2)
            {
                if (dz == global::c_eg.No)
                {
                    return true;
                }
                if (dz == global::c_eg.Yes)
                {
                    string resolvedPath;
                    return c_cf49b6aa(path, out resolvedPath, asyncOp) == Ftp.c_c.File;
                }
            }
            // A 500 reply to SIZE is raised as OperationFailed instead of being read as "not
            // found". Any other reply returns false.
            if (response.Code == 500)
            {
                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
            }
            return false;
        }

        internal bool FileExistsInternal(string path, AsyncOperation asyncOp)
        {
            // "." and "/" are reported as not being files before c_459dd83f is called, so no lock
            // or server traffic is involved.
            if (path.Length == 1)
            {
                if (path[0] == '.' || path[0] == '/')
                {
                    return false;
                }
            }
            c_459dd83f();
            try
            {
                c_742f267c();
                return FileExistsCore(path, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
        }

        ~Ftp()
        {
            // Dispose(false) runs when the object is finalized.
            Dispose(false);
        }
    }
}
