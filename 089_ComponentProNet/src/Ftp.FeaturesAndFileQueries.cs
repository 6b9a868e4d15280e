/*
 * Extends the FTP client with connection-time server detection, UTF-8 negotiation and TLS/SSL
 * upgrade, and with queries that decide whether a remote path exists, is a file or a directory,
 * and how long it is. The queries try MLST first when both capability masks allow it. They then
 * fall back to MDTM and SIZE replies, read through cached per-command support states, and finally
 * to changing into the path or its parent and listing it by name. Each command is issued with
 * c_GUE and its reply read with c_UUE, so calls must stay strictly sequential on one control
 * connection. c_YTE caches the server's working directory, and directory-changing code restores
 * the previous directory in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Security;
namespace ComponentPro.Net
{
  /// <summary>
  /// Represents an FTP file system.
  /// </summary>
  public partial class Ftp : FileSystem, IRemoteFileSystem
  {
    #region Private Methods

    /// <summary>
    /// Classifies the server from its advertised features and a few probe commands, setting c_PTE
    /// and, for some server types, replacing the c_JSE helper that later queries consult. It does
    /// nothing unless c_QYE is set, and each branch returns as soon as one type is chosen.
    /// </summary>
    private void c_UYE(AsyncOperation asyncOp)
    {
      if (!c_QYE)
        return;
      // Wrapping the SITE feature value in semicolons makes each sub-command an exact token. For
      // example "ABOUT;VERS" becomes ";ABOUT;VERS;", which matches ";ABOUT;", while a name such as
      // "ABOUTX" would not. An absent SITE feature yields ";;".
      string siteCommands = (";" + c_OYE("SITE") + ";").ToUpper();

      if (siteCommands.IndexOf(";ABOUT;", StringComparison.Ordinal) >= 0)
      {
        c_GUE("SITE ABOUT", asyncOp);
        // Only a positive (2xx) reply whose raw text contains the expected banner marks the
        // server. Any other reply falls through to the next checks.
        FtpResponse response = c_UUE(0, asyncOp);
        if (response.Group == 2 && response.RawResponse.IndexOf("Nofeel FTP", StringComparison.Ordinal) >= 0)
        {
          c_PTE = FtpServerType.Nofeel;
          return;
        }
      }

      string clientFeature = c_OYE("CLNT");
      // SYST is only sent when no CLNT feature is advertised and the server was not already typed
      // as Gene6 before this method ran.
      if (clientFeature == "" && c_PTE != FtpServerType.Gene6)
      {
        c_GUE("SYST", asyncOp);
        FtpResponse response = c_UUE(0, asyncOp);
        if (response.Group == 2 && response.RawResponse.IndexOf("FileZilla", StringComparison.Ordinal) >= 0)
        {
          c_PTE = FtpServerType.FileZilla;
          c_JSE = new c_ZQ(this);
          return;
        }
      }

      string authFeature = c_OYE("AUTH");
      switch (authFeature)
      {
        // An AUTH value that matches this exact string, including its order and trailing
        // semicolon, selects the server type and a helper created with the number 700.
        case "TLS;TLS-C;SSL;TLS-P;":
          c_PTE = FtpServerType.MsFtp7;
          c_JSE = new c_AR(this, 700);
          return;
        case "":
          // The SITE FEAT probe runs only when AUTH, SITE, SYST and QUIT are all absent from the
          // feature list.
          if (siteCommands == ";;" && c_OYE("SYST") == "" && c_OYE("QUIT") == "")
          {
            c_GUE("SITE FEAT", asyncOp);
            FtpResponse response = c_UUE(0, asyncOp);
            if (response.Group == 2 && response.RawResponse.IndexOf("FEATURES", StringComparison.Ordinal) >= 0)
            {
              c_PTE = FtpServerType.Tumbleweed;
              return;
            }
          }
          break;
      }

      // These checks run only if no earlier step has classified the server. All three feature
      // values must match exactly for the first type to be chosen.
      if (c_PTE == FtpServerType.Unknown)
      {
        if (c_OYE("COMB") == "target;source_list" && c_OYE("REST") == "STREAM" && c_OYE("XCRC") == "filename;start;end")
        {
          c_PTE = FtpServerType.GlobalScape;
          return;
        }

        if (clientFeature == "client_type")
        {
          c_PTE = FtpServerType.Raiden;
          c_JSE = new c_DR(this, null);
        }
      }
    }

    /// <summary>
    /// Decides whether the control connection uses UTF-8, storing the answer in c_FTE, which c_KHB
    /// reads to pick the command encoding. The flag is forced off unless bit 1024 is set in both
    /// c_GSE and c_HSE.
    /// </summary>
    private void c_YYE(AsyncOperation asyncOp)
    {
      if (((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 1024L) == 0L)
      {
        c_FTE = false;
        return;
      }
      // The server-specific helper may settle c_FTE itself. When it returns true, OPTS UTF8 ON is
      // not sent.
      if (c_JSE.c_ZYE(ref c_FTE, asyncOp))
        return;

      c_GUE("OPTS UTF8 ON", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      // Only a 2xx reply turns UTF-8 on; any other reply leaves it off instead of raising an
      // error.
      if (response.Group == 2)
        c_FTE = true;
      else
        c_FTE = false;
    }

    /// <summary>
    /// Runs the TLS/SSL upgrade between c_SSE and c_TSE, which are paired through finally. Any
    /// exception is handed to c_JHA and then rethrown unchanged.
    /// </summary>
    private void c_AZE(SslConfig sslConfig, FtpSecureUpgradeType upgradeType, AsyncOperation asyncOp)
    {
      c_SSE();
      try
      {
        c_ZSE();
        // Site, User and Open proxy types are rejected before any AUTH command is sent. Other
        // proxy types are allowed through.
        switch (c_MSE.ProxyType)
        {
          case FtpProxyType.Site:
          case FtpProxyType.User:
          case FtpProxyType.Open:
            throw new InvalidOperationException("It's not possible to establish a connection over TLS/SSL through an FTP proxy server.");
        }
        c_JYE(sslConfig, upgradeType, asyncOp);
        // Runs after the handshake so that c_KYE can see the secured channel in c_CTE.
        c_KYE(asyncOp);
      }
      catch (Exception ex)
      {
        c_JHA(ex);
        throw;
      }
      finally
      {
        c_TSE();
      }
    }

    /// <summary>
    /// Builds the configuration used for the handshake. A null argument falls back to c_BZE;
    /// otherwise the supplied object's GetSslConfig result is used.
    /// </summary>
    private SslConfig c_VXE(SslConfig sslConfig, AsyncOperation asyncOp)
    {
      if (sslConfig == null)
        sslConfig = c_BZE.GetSslConfig();
      else
        sslConfig = sslConfig.GetSslConfig();

      // When no common name is given, the server name is used for certificate matching.
      if (string.IsNullOrEmpty(sslConfig.CommonName))
        sslConfig.CommonName = this.ServerName;

      // Attaches callbacks bound to this client and asyncOp, which route certificate requests and
      // received certificates to OnCertificateRequired and OnCertificateReceived.
      sslConfig.c_QB = new c_QC(asyncOp, this, new EventHandler<CertificateRequiredEventArgs>(OnCertificateRequired));
      sslConfig.c_NB = new c_PC(asyncOp, this, new EventHandler<CertificateReceivedEventArgs>(OnCertificateReceived));
      return sslConfig;
    }

    /// <summary>
    /// Negotiates TLS or SSL on the control connection and then hands the prepared configuration to
    /// c_CTE.c_DXE. The tunnel upgrade type skips AUTH entirely and takes its own path.
    /// </summary>
    private void c_JYE(SslConfig sslConfig, FtpSecureUpgradeType upgradeType, AsyncOperation asyncOp)
    {
      sslConfig = c_VXE(sslConfig, asyncOp);

      if (upgradeType == FtpSecureUpgradeType.TumbleweedTunnel)
      {
        EstablishTumbleweedTunnel(sslConfig, asyncOp);
        return;
      }

      // Masking with Any removes flag bits other than the protocol choice, so the loop below
      // compares only TLS, SSL or Any.
      upgradeType &= FtpSecureUpgradeType.Any;
      // With Any, AUTH TLS is tried first. If it fails, the type becomes SSL and the loop sends
      // AUTH SSL. A second failure throws, because the type is no longer Any. An explicit TLS or
      // SSL request throws on its first failure.
      while (true)
      {
        if (upgradeType == FtpSecureUpgradeType.SSL)
          c_GUE("AUTH SSL", asyncOp);
        else
          c_GUE("AUTH TLS", asyncOp);
        FtpResponse response = c_UUE(0, asyncOp);
        if (response.Group == 2)
          break;
        // A 3xx reply is also accepted. Before continuing, the state is set to Connected through
        // c_T8A.
        if (response.Group == 3)
        {
          c_T8A(RemoteFileSystemState.Connected, asyncOp);
          break;
        }
        if (upgradeType != FtpSecureUpgradeType.Any)
          throw new FtpException(response);
        upgradeType = FtpSecureUpgradeType.SSL;
      }

      // c_WTE records whether SSL rather than TLS was negotiated. With Any it reflects the
      // fallback path taken.
      if (upgradeType == FtpSecureUpgradeType.SSL)
        c_WTE = true;
      else
        c_WTE = false;
      c_CTE.c_DXE(sslConfig);
      if (c_WXE)
        c_OSB = c_CTE.c_XXE.c_YSB;
      // The effective configuration is kept in c_MTB. c_VTE is reset to None, unlike the tunnel
      // path, which sets it to True. c_UTE is set so that c_KYE will act.
      c_MTB = sslConfig;
      c_VTE = c_RF.None;
      c_UTE = true;
    }

    /// <summary>
    /// Secures the session through a special upload: it checks a SITE VERS reply, logs in with
    /// fixed credentials, and expects a 230 reply whose text begins "Tunnel required". Then it runs
    /// a handshake over a data socket and keeps the resulting read and write ciphers in c_FQB and
    /// c_EQB.
    /// </summary>
    private void EstablishTumbleweedTunnel(SslConfig sslConfig, AsyncOperation asyncOp)
    {
      c_GUE("SITE VERS", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      if (response.Code != 200)
        throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailed, response);
      // For a version string beginning "4.7", the bits in the given mask are cleared from the
      // allowed cipher suites before the handshake.
      if (response.Description.StartsWith("4.7", StringComparison.Ordinal))
      {
        sslConfig.AllowedTlsSslCipherSuites &= (TlsSslCipherSuite)~0xC0C600L;
      }

      c_GUE("USER sslftp", asyncOp);
      c_UUE(3, asyncOp);
      c_GUE("PASS sslftp", asyncOp);
      response = c_UUE(0, asyncOp);
      if (response.Code != 230 || !response.Description.StartsWith("Tunnel required", StringComparison.Ordinal))
        throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailed, response);

      // The data socket comes from c_M1B when it is set; otherwise it comes from the proxy object
      // c_MSE.
      c_SA socket;
      if (c_M1B != null)
        socket = c_M1B.c_NDB();
      else
        socket = c_MSE.c_NDB(null);
      c_ZC tunnel = new c_ZC(socket);

      sslConfig.c_G7 |= c_JD.Unknown;
      tunnel.c_QJB = sslConfig;

      // The endpoint is obtained before STOR is issued, and STOR is issued before the tunnel is
      // given that endpoint.
      IPEndPoint endPoint = c_NVE(asyncOp);
      c_GUE("STOR *SSL*", asyncOp);

      // The order of the steps below is fixed: endpoint handoff, a 1xx reply, c_CWB, a one-byte
      // c_WDB, cipher retrieval by name, c_DWB and c_ZDB. The ciphers are read before the last two
      // calls run.
      tunnel.c_QDB(endPoint);
      c_UUE(1, asyncOp);
      tunnel.c_CWB();
      byte[] buffer = new byte[1];
      tunnel.c_WDB(buffer);
      c_FQB = tunnel.c_X1B("ReadStateCipher") as ICryptoTransform;
      c_EQB = tunnel.c_X1B("WriteStateCipher") as ICryptoTransform;
      tunnel.c_DWB();
      tunnel.c_ZDB();

      response = c_UUE(2, asyncOp);
      // A final reply with exactly this text is treated as a server-side failure and aborts the
      // upgrade.
      if (response.Description == "Transfer complet")
        throw new FtpException("Tumbleweed bug detected, cannot continue.", FtpExceptionStatus.OperationFailed, response);
      c_MTB = sslConfig;
      c_VTE = c_RF.True;
    }

    /// <summary>
    /// Sends SITE AUTH only for the server type set by the SITE FEAT probe, and only after the
    /// normal AUTH upgrade. It also needs a secured channel whose c_HYB is set. A 2xx reply sets
    /// c_S9B; any other reply is ignored.
    /// </summary>
    private void c_KYE(AsyncOperation asyncOp)
    {
      if (c_PTE != FtpServerType.Tumbleweed)
        return;
      if (!c_UTE)
        return;
      c_ZC channel = c_CTE.c_XXE;
      if (channel == null)
        return;
      if (channel.c_HYB == null)
        return;

      c_GUE("SITE AUTH", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      if (response.Group == 2)
        c_S9B = true;
    }

    /// <summary>
    /// Quotes a path for MLST only when the c_JSE helper reports support for flag A. Only paths
    /// containing a space or a double quote are quoted, and embedded quotes are doubled: my file
    /// becomes "my file", and a"b becomes "a""b". Null is returned unchanged.
    /// </summary>
    private string c_HZE(string path)
    {
      if (path != null && c_JSE.c_HZE(c_FR.A))
      {
        if (path.IndexOf(' ') >= 0 || path.IndexOf('"') >= 0)
        {
          return "\"" + path.Replace("\"", "\"\"") + "\"";
        }
      }
      return path;
    }

    /// <summary>
    /// MLST is usable only when bit 1 is set in both c_GSE and c_HSE and the c_JSE helper also
    /// allows it.
    /// </summary>
    private bool c_ESE
    {
      get
      {
        return ((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 1L) != 0L && c_JSE.c_ESE;
      }
    }

    /// <summary>
    /// Makes a path absolute for the file info objects returned by queries. Rooted paths are
    /// returned unchanged. Relative ones are combined with the cached directory, or with the result
    /// of c_XDA when nothing is cached. If that lookup fails, the path is returned as given.
    /// </summary>
    private string c_JZE(string path, AsyncOperation asyncOp)
    {
      if (ComponentPro.IO.FileSystemPath.IsPathRooted(path, DirectorySeparators))
        return path;
      if (c_YTE != null)
        return CombinePath(c_YTE, path);
      try
      {
        return CombinePath(c_XDA(asyncOp), path);
      }
      catch
      {
      }
      return path;
    }

    /// <summary>
    /// Returns information about a path, or null when it is known not to exist. MLST is tried
    /// first. Otherwise existence and type are pieced together from MDTM, SIZE, a name-filtered
    /// parent listing and a change-directory probe, each tracked in tri-state locals where None
    /// means still unknown.
    /// </summary>
    internal AbstractFileInfo c_KZE(string path, AsyncOperation asyncOp)
    {
      path = c_MZE(path);
      string symlinkPath = null;
      FtpResponse response = null;

      // The loop repeats only after a 501 reply from a server reached through a User proxy whose
      // type is still unknown. In that case the helper is switched and MLST is retried once with
      // the new type. A 500 reply, or a 550 reply with the "can't check" text, leaves MLST and
      // falls back to the other commands.
      if (c_ESE)
      {
        while (true)
        {
          c_GUE("MLST " + c_HZE(path), asyncOp);
          response = c_UUE(0, asyncOp);
          if (response.Code == 500)
            break;
          if (response.Code == 550)
          {
            if (response.Description == "Can't check for file existence")
              break;
            return null;
          }
          if (response.Code != 501)
          {
            if (response.Code != 250)
            {
              throw new FtpException(response);
            }

            string listingLine = c_LQ.c_OZE(response.RawResponse);
            FtpFileInfo info = FtpFileInfo.Parse(this, listingLine, FtpListingCommand.MachineProcessingList);
            if (info != null && !ComponentPro.IO.FileSystemPath.IsPathRooted(info.FullName, DirectorySeparators))
              info.UpdateFullName(c_JZE(path, asyncOp));

            return info;
          }

          if (c_MSE != null && c_MSE.ProxyType == FtpProxyType.User && c_PTE == FtpServerType.Unknown)
          {
            c_JSE = new c_GR(this, "");
            c_PTE = FtpServerType.WsFtp;
          }
          else
            return null;
        }
      }
      // When c_HTE is nonzero, the transfer type is switched to ASCII before the SIZE probes.
      if (c_HTE != 0)
        c_ZUE(FileTransferType.Ascii, asyncOp);
      c_PZE(asyncOp);
      c_QZE(asyncOp);
      // These locals use None for "not yet known". The command states c_RTE and c_QTE mean: True,
      // the command also works on directories; False, it fails on directories, so success implies
      // a file; None, the command is not supported.
      c_RF isFile = c_RF.None;
      c_RF exists = c_RF.None;
      long length = 0L;
      DateTime lastWriteTime = DateTime.MinValue;
      FtpFilePermissions permissions = FtpFilePermissions.None;
      if (c_RTE != c_SF.None)
      {
        c_GUE("MDTM " + path, asyncOp);
        response = c_UUE(0, asyncOp);
        if (response.Group == 2)
        {
          if (c_RTE == c_SF.False)
            isFile = c_RF.True;
          exists = c_RF.True;
          lastWriteTime = c_LQ.c_UZE(response.RawResponse);
        }
        else if (c_RTE == c_SF.False)
          isFile = c_RF.False;
        else if (c_RTE == c_SF.True)
          exists = c_RF.False;
      }

      bool sizeQueried = false;
      // SIZE is skipped once MDTM has already proven the path missing. sizeQueried stops the
      // generic SIZE probe below from repeating the command.
      if (exists != c_RF.False && c_QTE != c_SF.None)
      {
        sizeQueried = true;
        c_GUE("SIZE " + path, asyncOp);
        response = c_UUE(0, asyncOp);
        if (response.Group == 2)
        {
          if (c_QTE == c_SF.False)
            isFile = c_RF.True;
          exists = c_RF.True;
          length = c_LQ.c_OXE(response.RawResponse);
        }
        else if (c_QTE == c_SF.False)
          isFile = c_RF.False;
        else if (c_QTE == c_SF.True)
          exists = c_RF.False;
      }
      // Two 550 texts are special-cased. "Can't check" leaves existence unknown, while "only
      // retrieve regular files" proves the item exists without fixing its type.
      if (exists == c_RF.None && response != null && response.Code == 550)
      {
        if (response.Description == "Can't check for file existence")
        {
          exists = c_RF.None;
        }
        else if (response.Description == "I can only retrieve regular files")
        {
          exists = c_RF.True;
        }
      }

      // This generic SIZE probe, driven by c_STE rather than c_QTE, only sets existence and
      // length. A 500 reply or a 5xx "is not support" text disables it for later calls.
      if (!sizeQueried && (exists == c_RF.None || isFile == c_RF.None))
      {
        if (c_STE != c_SF.False)
        {
          c_GUE("SIZE " + path, asyncOp);
          response = c_UUE(0, asyncOp);
          if (response.Group == 2)
          {
            c_STE = c_SF.True;
            exists = c_RF.True;
            length = c_LQ.c_OXE(response.RawResponse);
          }
          else if (response.Code == 500 || response.Group == 5 && response.Description.IndexOf("is not support") != -1)
            c_STE = c_SF.False;
        }
      }

      // Further probing is needed when existence is still unknown, or when the item may exist but
      // its type is unknown.
      if (exists == c_RF.None || exists != c_RF.False && isFile == c_RF.None)
      {
        bool listingTried = false;
        while (true)
        {
          // The parent listing is used when c_XZE allows listing and either SIZE is known to be
          // unsupported or one directory probe has already failed to decide. Its result ends the
          // loop whatever it finds.
          if (c_XZE)
          {
            if (c_STE == c_SF.False || listingTried)
            {
              int separatorIndex = path.LastIndexOfAny(ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators);
              string previousDirectory = null;
              try
              {
                string name;
                if (separatorIndex != -1)
                {
                  // The path is split at its last separator: "/a/b.txt" gives directory "/a" and
                  // name "b.txt", "/b.txt" gives directory "/", and "b.txt" lists the current
                  // directory without changing it.
                  string directory = separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex);
                  name = path.Substring(separatorIndex + 1);
                  if (c_YTE == null)
                  {
                    c_GUE("PWD", asyncOp);
                    previousDirectory = c_LQ.c_A0E(c_UUE(2, asyncOp).RawResponse);
                    c_YTE = previousDirectory;
                  }
                  else
                    previousDirectory = c_YTE;
                  // previousDirectory stays non-null only when the directory was actually changed,
                  // which is what tells the finally block to change back.
                  if (directory != previousDirectory)
                  {
                    c_GUE(c_B0E(directory), asyncOp);
                    c_UUE(2, asyncOp);
                    c_YTE = directory;
                  }
                  else
                    previousDirectory = null;
                }
                else
                  name = path;

                try
                {
                  FtpFileInfoCollection items = (FtpFileInfoCollection)c_LDA(null,
                    new NameSearchCondition(name), false, asyncOp);
                  if (items.Count == 0)
                    exists = c_RF.False;
                  else
                  {
                    exists = c_RF.True;
                    FtpFileInfo item = items[0];
                    isFile = item.IsFile ? c_RF.True : c_RF.False;
                    length = item.Length;
                    lastWriteTime = item.LastWriteTime;
                    symlinkPath = item.SymlinkPath;
                    permissions = item.Permissions;
                  }
                }
                catch (FtpException ex)
                {
                  // A 5xx listing failure resets c_STE to None, which ends the loop at the check
                  // further down. Existence then stays as it was.
                  if (ex.Response.Group == 5)
                    c_STE = c_SF.None;
                }
              }
              finally
              {
                if (previousDirectory != null)
                {
                  c_GUE(c_B0E(previousDirectory), asyncOp);
                  c_UUE(2, asyncOp);
                  c_YTE = previousDirectory;
                }
              }
              break;
            }
          }

          // B means the path is a directory and C means it resolved to a different directory path,
          // reported as a symlink. Otherwise the result is decided by any earlier proof that the
          // item is not a file, or that it exists.
          c_EQ directoryCheck;
          directoryCheck = c_D0E(path, out symlinkPath, asyncOp);
          if (directoryCheck == c_EQ.B || directoryCheck == c_EQ.C)
          {
            exists = c_RF.True;
            isFile = c_RF.False;
            break;
          }
          else if (isFile == c_RF.False)
          {
            exists = c_RF.False;
            break;
          }
          else if (exists == c_RF.True)
          {
            isFile = c_RF.True;
            break;
          }
          if (c_XZE == false || c_STE == c_SF.None)
            break;
          listingTried = true;
        }
      }

      // A missing item returns null only if some command reply was received; otherwise the
      // unsupported-commands exception below is thrown.
      if (exists == c_RF.False && response != null)
        return null;

      if (exists != c_RF.True || isFile == c_RF.None)
        throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", FtpExceptionStatus.OperationFailed);
      if (isFile == c_RF.False)
        length = 0L;

      // Directories report length zero. A recorded symlink target makes the entry a symbolic link,
      // whatever type was found.
      return new FtpFileInfo(this, FtpFileOs.Unknown, c_JZE(path, asyncOp), length,
          symlinkPath != null ? FtpFileType.SymbolicLink : isFile == c_RF.True ? FtpFileType.File : FtpFileType.Directory,
          false, lastWriteTime, DateTime.MinValue, symlinkPath, permissions, null, null);
    }

    /// <summary>
    /// Probes a command against the current directory "." and classifies the reply. 2xx means it
    /// works on directories (True), 550 or 553 mean it fails on directories (False), 500 means
    /// unsupported (None), and anything else stays undetermined (Default).
    /// </summary>
    private c_SF DetectCommandSupport(string command, AsyncOperation asyncOp)
    {
      c_GUE(command + " .", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      // This reply text is counted as success, the same as a 2xx reply.
      if (response.Group == 2)
        return c_SF.True;
      else if (response.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
        return c_SF.True;
      else if (response.Code == 550)
      {
        // Some servers reject "." itself as missing. For a "no such file or directory" reply, the
        // probe is repeated with the absolute path from PWD. Success then means True, and a second
        // failure means None rather than False.
        if (response.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0)
        {
          c_GUE("PWD", asyncOp);
          response = c_UUE(0, asyncOp);
          // A 230 reply to PWD is excluded because it carries no directory path.
          if (response.Group == 2 && response.Code != 230)
          {
            string currentDirectory = c_LQ.c_A0E(response.RawResponse);
            if (!string.IsNullOrEmpty(currentDirectory) && currentDirectory[0] == '/')
            {
              c_GUE(command + " " + currentDirectory, asyncOp);
              response = c_UUE(0, asyncOp);
              if (response.Group == 2)
                return c_SF.True;
              else
                return c_SF.None;
            }
          }
        }
        // Every other 550 reply, and the case where PWD gives no absolute path, is treated as
        // "fails on directories".
        return c_SF.False;
      }
      else if (response.Code == 553)
        return c_SF.False;
      else if (response.Code == 500)
        return c_SF.None;
      else
        return c_SF.Default;
    }

    /// <summary>
    /// Probes SIZE only while its state is still Default, so the probe runs at most once until
    /// something resets c_QTE.
    /// </summary>
    private void c_QZE(AsyncOperation asyncOp)
    {
      if (c_QTE == c_SF.Default)
        c_QTE = DetectCommandSupport("SIZE", asyncOp);
    }

    /// <summary>
    /// Same one-time probe as c_QZE, applied to MDTM and cached in c_RTE.
    /// </summary>
    private void c_PZE(AsyncOperation asyncOp)
    {
      if (c_RTE == c_SF.Default)
        c_RTE = DetectCommandSupport("MDTM", asyncOp);
    }

    /// <summary>
    /// Tests whether a path is a directory by changing into it. A means it could not be entered or
    /// the directory could not be read. B means a directory was entered. C means the server
    /// reported a different working directory than the expected full path; that path is returned as
    /// symlinkPath.
    /// </summary>
    private c_EQ c_D0E(string path, out string symlinkPath, AsyncOperation asyncOp)
    {
      path = NormalizePath(path);

      // When the path equals the cached directory, the directory is only re-entered, and no
      // restore or comparison is done.
      if (path == c_YTE)
      {
        c_GUE(c_B0E(path), asyncOp);
        if (c_UUE(0, asyncOp).Group != 2)
        {
          symlinkPath = null;
          return c_EQ.A;
        }
        symlinkPath = null;
        return c_EQ.B;
      }
      else
      {
        string originalDirectory;
        if (c_YTE == null)
        {
          originalDirectory = c_G0E(asyncOp);
          if (originalDirectory == null)
          {
            symlinkPath = null;
            return c_EQ.A;
          }
          c_YTE = originalDirectory;
        }
        else
          originalDirectory = c_YTE;
        string fullPath;
        // Relative paths are resolved against the cached directory so they can be compared with
        // what PWD reports afterwards.
        if (!ComponentPro.IO.FileSystemPath.IsPathRooted(path, DirectorySeparators))
          fullPath = ComponentPro.IO.FileSystemPath.c_CSA(c_YTE, path, DirectorySeparators);
        else
          fullPath = path;

        c_GUE(c_B0E(path), asyncOp);
        if (c_UUE(0, asyncOp).Group != 2)
        {
          symlinkPath = null;
          return c_EQ.A;
        }
        // The cache is updated right after a successful change, then corrected to what PWD
        // actually reports.
        c_YTE = fullPath;
        string actualDirectory = c_G0E(asyncOp);
        if (actualDirectory == null)
        {
          symlinkPath = null;
          return c_EQ.A;
        }
        c_YTE = actualDirectory;
        // The original directory is restored only when it differs. The cache is updated only if
        // the change back succeeds.
        if (originalDirectory != actualDirectory)
        {
          c_GUE(c_B0E(originalDirectory), asyncOp);
          if (c_UUE(0, asyncOp).Group == 2)
            c_YTE = originalDirectory;
        }

        // The comparison ignores case. For example, entering "/home/link" while PWD reports
        // "/data/real" returns C with symlinkPath "/data/real".
        if (String.Compare(actualDirectory, fullPath, true) != 0)
        {
          symlinkPath = actualDirectory;
          return c_EQ.C;
        }
        else
        {
          symlinkPath = null;
          return c_EQ.B;
        }
      }
    }

    /// <summary>
    /// Returns the server's working directory from PWD. Non-2xx replies and unparsable replies
    /// throw, while a 230 reply returns null.
    /// </summary>
    internal string c_G0E(AsyncOperation asyncOp)
    {
      c_GUE("PWD", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      if (response.Group != 2)
        throw new FtpException(response);
      if (response.Code == 230)
        return null;
      string remainder;
      string directory = c_LQ.c_A0E(response.RawResponse, out remainder);
      if (directory == null)
        throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
      // A PWD remainder of exactly " is current library." switches to a special server mode unless
      // c_K0E is set. The mode switch re-reads the directory afterwards.
      if (remainder.Equals(" is current library.", StringComparison.Ordinal) && !c_K0E)
        directory = InitializeAs400(asyncOp);
      return directory;
    }

    /// <summary>
    /// Sets the server type and helper, issues SITE NAMEFMT 1 and CWD / without checking those
    /// replies, then returns the directory from a fresh PWD, which must succeed and parse.
    /// </summary>
    private string InitializeAs400(AsyncOperation asyncOp)
    {
      c_PTE = FtpServerType.As400;
      c_JSE = new c_UQ(this);
      c_GUE("SITE NAMEFMT 1", asyncOp);
      c_UUE(0, asyncOp);
      c_GUE("CWD /", asyncOp);
      c_UUE(0, asyncOp);
      c_GUE("PWD", asyncOp);
      FtpResponse response = c_UUE(0, asyncOp);
      if (response.Group != 2)
        throw new FtpException(response);
      string directory = c_LQ.c_A0E(response.RawResponse);
      if (directory == null)
        throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
      return directory;
    }

    /// <summary>
    /// Returns a file's length, from SIZE when possible and otherwise from a parent listing
    /// filtered by name. Failures throw rather than return a value. An empty listing throws
    /// FileSystemItemNotFoundException.
    /// </summary>
    private long c_L0E(string path, AsyncOperation asyncOp)
    {
      FtpResponse response;

      // Once SIZE is known to be unsupported, this method goes straight to the listing, or throws
      // when c_XZE forbids listing.
      if (c_STE == c_SF.False)
      {
        if (c_XZE == false)
          throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", FtpExceptionStatus.OperationFailed);
      }
      else
      {
        if (c_HTE != 0)
          c_ZUE(FileTransferType.Ascii, asyncOp);
        c_GUE("SIZE " + c_MZE(path), asyncOp);
        response = c_UUE(0, asyncOp);
        if (response.Group == 2)
        {
          c_STE = c_SF.True;
          return c_LQ.c_OXE(response.RawResponse);
        }
        else if (response.Code == 500 || (response.Group == 5 && response.Description.IndexOf("is not support") != -1))
        {
          // A 500 reply or a 5xx "is not support" text disables SIZE for later calls. Other
          // failures throw with the server reply.
          c_STE = c_SF.False;
          if (c_XZE == false)
            throw new FtpException(response);
        }
        else
          throw new FtpException(response);
      }

      // The parent split and directory restore work as in c_KZE. For example, "docs/a.txt" lists
      // "a.txt" inside "docs" and then changes back.
      int separatorIndex = path.LastIndexOfAny(ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators);
      string previousDirectory = null;
      try
      {
        string name;
        if (separatorIndex != -1)
        {
          string directory = separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex);
          name = path.Substring(separatorIndex + 1);
          if (c_YTE == null)
          {
            c_GUE("PWD", asyncOp);
            previousDirectory = c_LQ.c_A0E(c_UUE(2, asyncOp).RawResponse);
            c_YTE = previousDirectory;
          }
          else
            previousDirectory = c_YTE;
          if (directory != previousDirectory)
          {
            c_GUE(c_B0E(directory), asyncOp);
            c_UUE(2, asyncOp);
            c_YTE = directory;
          }
          else
            previousDirectory = null;
        }
        else
          name = path;

        FtpFileInfoCollection items;
        try
        {
          items = (FtpFileInfoCollection)c_LDA(null,
            new NameSearchCondition(name), false, asyncOp);
        }
        catch (FtpException ex)
        {
          if (ex.Response.Group == 5)
            c_STE = c_SF.None;
          throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", ex, FtpExceptionStatus.OperationFailed);
        }

        // Only the first listed match is used for the length.
        if (items.Count == 0)
          throw new FileSystemItemNotFoundException(this, path, true);

        return items[0].Length;
      }
      finally
      {
        if (previousDirectory != null)
        {
          c_GUE(c_B0E(previousDirectory), asyncOp);
          c_UUE(2, asyncOp);
          c_YTE = previousDirectory;
        }
      }
    }

    /// <summary>
    /// Returns true or false only when MLST succeeds with 250 and its type fact can be compared
    /// with itemType, such as "file" or "dir". Every other case, including MLST being unusable,
    /// returns null so callers fall back to other probes.
    /// </summary>
    private bool? IsItemTypeByMlst(string path, string itemType, AsyncOperation asyncOp)
    {
        if (!c_ESE)
            return null;

        c_GUE("MLST " + c_HZE(path), asyncOp);
        FtpResponse response = c_UUE(0, asyncOp);

        if (response.Code == 250)
        {
            var listingLine = c_LQ.c_OZE(response.RawResponse);
            var actualType = c_PQ.c_P0E(listingLine);
            return actualType == itemType;
        }
        else switch (response.Code)
        {
            case 500:
                if (response.Description.IndexOf("command unrecognized", StringComparison.Ordinal) >= 0)
                    return null;
                break;
            case 550:
                if (response.Description == "Can't check for file existence")
                    return null;
                break;
        }
        return null;
    }

    /// <summary>
    /// Decides whether a path is an existing file. It tries MLST first, then a SIZE reply, then
    /// either a directory probe or a parent listing.
    /// </summary>
    private bool c_Q0E(string path, AsyncOperation asyncOp)
    {
      path = c_MZE(path);
      bool? isFile = IsItemTypeByMlst(path, "file", asyncOp);
      if (isFile != null)
        return (bool)isFile;

      FtpResponse response;
      if (c_HTE != 0)
        c_ZUE(FileTransferType.Ascii, asyncOp);
      bool useListing = c_STE == c_SF.False;
      if (!useListing)
      {
        c_QZE(asyncOp);
        c_GUE("SIZE " + path, asyncOp);
        response = c_UUE(0, asyncOp);
        // A successful SIZE proves a file only when SIZE is known to fail on directories.
        // Otherwise the code goes on to the checks below.
        if (response.Group == 2 && c_QTE == c_SF.False)
        {
          c_STE = c_SF.True;
          return true;
        }
        // When SIZE is unsupported, the listing fallback is used only if c_XZE allows it.
        if (response.Code == 500 || (response.Group == 5 && response.Description.IndexOf("is not support") != -1))
        {
          c_STE = c_SF.False;
          useListing = c_XZE;
        }
        // 550 and 553 mean "not a file". Otherwise, when SIZE may work on files, the path counts
        // as a file if it cannot be entered as a directory. If SIZE is known to fail on
        // directories, false is returned.
        if (!useListing)
        {
          if (response.Code == 550 || response.Code == 553)
            return false;
          string symlinkPath;
          return c_QTE != c_SF.False && c_D0E(path, out symlinkPath, asyncOp) == c_EQ.A;
        }
      }

      int separatorIndex = path.LastIndexOfAny(DirectorySeparators);
      string previousDirectory = null;
      try
      {
        string name;

        if (separatorIndex != -1)
        {
          string directory = separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex);
          name = path.Substring(separatorIndex + 1);
          if (c_YTE == null)
          {
            c_GUE("PWD", asyncOp);
            previousDirectory = c_LQ.c_A0E(c_UUE(2, asyncOp).RawResponse);
            c_YTE = previousDirectory;
          }
          else
            previousDirectory = c_YTE;
          if (directory != previousDirectory)
          {
            c_GUE(c_B0E(directory), asyncOp);
            c_UUE(2, asyncOp);
            c_YTE = directory;
          }
          else
            previousDirectory = null;
        }
        else
          name = path;
        try
        {
          var items = (FtpFileInfoCollection)c_LDA(null,
            new NameSearchCondition(name), false, asyncOp);

          // The result is false when no item matches or the first match is a directory. Listing
          // errors also return false, and a 5xx error additionally resets c_STE to None.
          if (items.Count == 0 || items[0].IsDirectory)
            return false;
        }
        catch (FtpException ex)
        {
          if (ex.Response.Group == 5)
          {
            c_STE = c_SF.None;
          }
          return false;
        }
      }
      finally
      {
        if (previousDirectory != null)
        {
          c_GUE(c_B0E(previousDirectory), asyncOp);
          c_UUE(2, asyncOp);
          c_YTE = previousDirectory;
        }
      }

      return true;
    }

    /// <summary>
    /// Decides whether a path is a directory. It tries MLST first, then the MDTM and SIZE pair,
    /// then changing into the path.
    /// </summary>
    private bool c_R0E(string path, AsyncOperation asyncOp)
    {
      path = c_MZE(path);
      bool? isDirectory = IsItemTypeByMlst(path, "dir", asyncOp);
      if (isDirectory != null)
        return (bool)isDirectory;

      if (c_HTE != 0)
        c_ZUE(FileTransferType.Ascii, asyncOp);

      c_PZE(asyncOp);
      c_QZE(asyncOp);

      // This shortcut works only when MDTM accepts directories and SIZE rejects them. A failed
      // MDTM means not present (false). A successful MDTM followed by a successful SIZE means a
      // file (false), and a SIZE rejection other than 500 means a directory (true).
      if (c_RTE == c_SF.True && c_QTE == c_SF.False)
      {
        c_GUE("MDTM " + path, asyncOp);
        FtpResponse response = c_UUE(0, asyncOp);
        if (response.Code != 500)
        {
          if (response.Group != 2)
            return false;
          c_GUE("SIZE " + path, asyncOp);
          response = c_UUE(0, asyncOp);
          if (response.Group == 2)
            return false;
          if (response.Code != 500)
            return true;
        }
      }

      // Only B counts. A path that resolves to a different directory (C) returns false.
      string symlinkPath;
      return c_D0E(path, out symlinkPath, asyncOp) == c_EQ.B;
    }

    /// <summary>
    /// Turns SSCN on or off only when the requested state differs from c_KTE. Bit 16 is required in
    /// both c_GSE and c_HSE, otherwise an exception is thrown. c_KTE is updated after the 2xx reply
    /// is read.
    /// </summary>
    private void c_SWE(bool enable, AsyncOperation asyncOp)
    {
      if (enable == c_KTE)
        return;
      if (((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 16L) == 0L)
        throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailed);

      if (enable)
        c_GUE("SSCN ON", asyncOp);
      else
        c_GUE("SSCN OFF", asyncOp);
      c_UUE(2, asyncOp);
      c_KTE = enable;
    }

    /// <summary>
    /// Upload command name: c_V0E when set, otherwise STOR.
    /// </summary>
    internal string c_U0E()
    {
      return c_V0E ?? "STOR";
    }

    #endregion Private Methods

    #region Internal Properties

    internal FtpProxy c_KSE
    {
      get
      {
        return c_MSE;
      }
    }

    #endregion Internal Properties

    #region Internal Methods

    /// <summary>
    /// Encoding for control-channel text: UTF-8 once c_YYE has enabled it, otherwise c_M9B.
    /// </summary>
    internal Encoding c_KHB()
    {
      if (c_FTE)
        return Encoding.UTF8;
      else
        return c_M9B;
    }

    #endregion Internal Methods
  }
}
