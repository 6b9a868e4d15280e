/*
 * Builds, serializes and parses the SSH key-exchange init message (type 20), and works out the
 * algorithms to use from this side's lists and a peer's. One constructor fills the name lists from
 * a SecureShellConfig, the server version string and SecuritySettings.FipsAlgorithmsOnly. The
 * other constructor reads them from received bytes, and c_LRA writes them out in that same field
 * order. Each Negotiate method passes the peer's list and this side's list to ChooseAlgorithm,
 * then maps the chosen name to a helper object, or to null when nothing usable is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.Security;
using SshKexAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm;
using SshHostKeyAlgorithm = ComponentPro.Net.SecureShellHostKeyAlgorithm;
using SshCipherAlgorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm;
using SshMacAlgorithm = ComponentPro.Net.SecureShellMacAlgorithm;

namespace ComponentPro.Net
{
  /// <summary>
  /// Each algorithm list is held in preference order, and that order is exactly what c_LRA sends.
  /// Negotiation reads private fields of both instances, so the peer must also be a KexInitMessage.
  /// </summary>
  internal class KexInitMessage : c_YSK
  {
    /// <summary>
    /// Always 16 bytes. It is written raw by c_LRA and read back as 16 bytes by the parsing
    /// constructor.
    /// </summary>
    private byte[] cookie;
    /// <summary>
    /// In the config-built instance, the four server-to-client lists refer to the same arrays as
    /// their client-to-server twins.
    /// </summary>
    private string[] kexAlgorithms;
    private string[] hostKeyAlgorithms;
    private string[] encryptionAlgorithmsClientToServer;
    private string[] encryptionAlgorithmsServerToClient;
    private string[] macAlgorithmsClientToServer;
    private string[] macAlgorithmsServerToClient;
    private string[] compressionAlgorithmsClientToServer;
    private string[] compressionAlgorithmsServerToClient;
    private string[] languagesClientToServer;
    private string[] languagesServerToClient;
    private bool firstKexPacketFollows;

    public bool FirstKexPacketFollows
    {
      get
      {
        return this.firstKexPacketFollows;
      }
    }

    /// <summary>
    /// Returns true only when both sides list at least one key-exchange and one host-key algorithm,
    /// and both first entries are equal. For example, {"diffie-hellman-group14-sha1", …} against
    /// {"diffie-hellman-group14-sha1", …} with "ssh-rsa" first on both sides gives true. Putting
    /// "ssh-dss" first on one side gives false.
    /// </summary>
    public bool FirstAlgorithmsMatch(KexInitMessage peer)
    {
      if (this.kexAlgorithms.Length == 0 || peer.kexAlgorithms.Length == 0)
        return false;
      if (this.hostKeyAlgorithms.Length == 0 || peer.hostKeyAlgorithms.Length == 0)
        return false;
      if (this.kexAlgorithms[0] != peer.kexAlgorithms[0])
        return false;
      if (this.hostKeyAlgorithms[0] != peer.hostKeyAlgorithms[0])
        return false;
      return true;
    }

    /// <summary>
    /// Walks the preferred list in order and returns its first entry that the supported list also
    /// contains, so the preferred side's ordering decides. Preferred {"a","b"} and supported
    /// {"b","a"} yield "a". No overlap or an empty list yields null, and a null array throws.
    /// </summary>
    private static string ChooseAlgorithm(string[] preferred, string[] supported)
    {
      for (int preferredIndex = 0; preferredIndex < preferred.Length; preferredIndex++)
      {
        for (int supportedIndex = 0; supportedIndex < supported.Length; supportedIndex++)
        {
          if (preferred[preferredIndex] == supported[supportedIndex])
            return supported[supportedIndex];
        }
      }
      return (string) null;
    }

    /// <summary>
    /// When either kex or host key has no common name, every out value is set to None/null and null
    /// is returned. A common host key other than ssh-rsa or ssh-dss throws instead.
    /// </summary>
    public c_FVK NegotiateKeyExchange(KexInitMessage peer, out SshKexAlgorithm keyExchangeAlgorithm, out SshHostKeyAlgorithm hostKeyAlgorithm, out c_U0 hash)
    {
      string kexName = KexInitMessage.ChooseAlgorithm(peer.kexAlgorithms, this.kexAlgorithms);
      string hostKeyName = KexInitMessage.ChooseAlgorithm(peer.hostKeyAlgorithms, this.hostKeyAlgorithms);
      if (kexName == null || hostKeyName == null)
      {
        keyExchangeAlgorithm = SshKexAlgorithm.None;
        hostKeyAlgorithm = SshHostKeyAlgorithm.None;
        hash = (c_U0) null;
        return (c_FVK) null;
      }
      switch (hostKeyName)
      {
        case "ssh-rsa":
          hostKeyAlgorithm = SshHostKeyAlgorithm.RSA;
          break;
        case "ssh-dss":
          hostKeyAlgorithm = SshHostKeyAlgorithm.DSS;
          break;
        default:
          throw new NotSupportedException();
      }
      // c_Y0 is the same hash value CreateMac pairs with the hmac-sha1 variants.
      c_V0 hashAlgorithm = c_V0.c_Y0;
      int group;
      switch (kexName)
      {
        case "diffie-hellman-group1-sha1":
          keyExchangeAlgorithm = SshKexAlgorithm.DiffieHellmanGroup1SHA1;
          // The group value passed to c_HVK is 2 for "group1" and 14 for "group14". A value of 0
          // marks group exchange, which takes the c_JVK branch below.
          group = 2;
          break;
        case "diffie-hellman-group14-sha1":
          keyExchangeAlgorithm = SshKexAlgorithm.DiffieHellmanGroup14SHA1;
          group = 14;
          break;
        case "diffie-hellman-group-exchange-sha1":
          keyExchangeAlgorithm = SshKexAlgorithm.DiffieHellmanGroupExchangeSHA1;
          group = 0;
          break;
        // An unknown kex name returns null even though hostKeyAlgorithm has already been set to
        // RSA or DSS.
        default:
          keyExchangeAlgorithm = SshKexAlgorithm.None;
          hash = (c_U0) null;
          return (c_FVK) null;
      }
      // The hash out value is created for every supported kex name, but only the group-exchange
      // object receives it.
      hash = new c_S0(hashAlgorithm).c_H1();
      if (group == 0)
        return (c_FVK) new c_JVK(hostKeyName, hash);
      return (c_FVK) new c_HVK(group, hostKeyName);
    }

    /// <summary>
    /// The name may be null when nothing matches, and it is still handed to c_FRH. Null is returned
    /// when the resulting c_TSH is null. The boolean argument is the only difference from the
    /// server-to-client version.
    /// </summary>
    public c_FRH NegotiateEncryptionClientToServer(KexInitMessage peer)
    {
      string name = KexInitMessage.ChooseAlgorithm(peer.encryptionAlgorithmsClientToServer, this.encryptionAlgorithmsClientToServer);
      c_FRH cipher = new c_FRH(name, true);
      if (cipher.c_TSH == null)
        return (c_FRH) null;
      return cipher;
    }

    public c_FRH NegotiateEncryptionServerToClient(KexInitMessage peer)
    {
      string name = KexInitMessage.ChooseAlgorithm(peer.encryptionAlgorithmsServerToClient, this.encryptionAlgorithmsServerToClient);
      c_FRH cipher = new c_FRH(name, false);
      if (cipher.c_TSH == null)
        return (c_FRH) null;
      return cipher;
    }

    public c_DRH NegotiateMacClientToServer(KexInitMessage peer)
    {
      string name = KexInitMessage.ChooseAlgorithm(peer.macAlgorithmsClientToServer, this.macAlgorithmsClientToServer);
      // A null name (no common MAC) falls to CreateMac's default case and yields null.
      return KexInitMessage.CreateMac(name);
    }

    public c_DRH NegotiateMacServerToClient(KexInitMessage peer)
    {
      string name = KexInitMessage.ChooseAlgorithm(peer.macAlgorithmsServerToClient, this.macAlgorithmsServerToClient);
      return KexInitMessage.CreateMac(name);
    }

    public string NegotiateCompressionClientToServer(KexInitMessage peer)
    {
      // A result of "none", an unknown name or no match all come back as null. Only the two zlib
      // names are returned.
      return KexInitMessage.GetSupportedCompression(KexInitMessage.ChooseAlgorithm(peer.compressionAlgorithmsClientToServer, this.compressionAlgorithmsClientToServer));
    }

    public string NegotiateCompressionServerToClient(KexInitMessage peer)
    {
      return KexInitMessage.GetSupportedCompression(KexInitMessage.ChooseAlgorithm(peer.compressionAlgorithmsServerToClient, this.compressionAlgorithmsServerToClient));
    }

    private static string GetSupportedCompression(string name)
    {
      switch (name)
      {
        case "zlib":
        case "zlib@openssh.com":
          return name;
        default:
          return (string) null;
      }
    }

    /// <summary>
    /// The last two arguments are the hash length and the truncated MAC length in bytes. For
    /// example, "hmac-sha1-96" keeps 12 of SHA-1's 20 bytes. A C# switch on a null string reaches
    /// default, so null input returns null.
    /// </summary>
    private static c_DRH CreateMac(string name)
    {
      switch (name)
      {
        case "hmac-md5":
          return new c_DRH(name, c_V0.c_X0, SshMacAlgorithm.MD5, 16, 16);
        case "hmac-md5-96":
          return new c_DRH(name, c_V0.c_X0, SshMacAlgorithm.MD5, 16, 12);
        case "hmac-sha1":
          return new c_DRH(name, c_V0.c_Y0, SshMacAlgorithm.SHA1, 20, 20);
        case "hmac-sha1-96":
          return new c_DRH(name, c_V0.c_Y0, SshMacAlgorithm.SHA1, 20, 12);
        default:
          return (c_DRH) null;
      }
    }

    public override void c_LRA(c_XSK writer)
    {
      // Field order must mirror the parsing constructor: type byte, raw cookie, ten name lists,
      // the follows flag, then a reserved uint32 written as zero.
      c_YSK.c_LRA(writer, (byte)20);
      c_YSK.c_LRA(writer, this.cookie, true);
      c_YSK.c_LRA(writer, this.kexAlgorithms);
      c_YSK.c_LRA(writer, this.hostKeyAlgorithms);
      c_YSK.c_LRA(writer, this.encryptionAlgorithmsClientToServer);
      c_YSK.c_LRA(writer, this.encryptionAlgorithmsServerToClient);
      c_YSK.c_LRA(writer, this.macAlgorithmsClientToServer);
      c_YSK.c_LRA(writer, this.macAlgorithmsServerToClient);
      c_YSK.c_LRA(writer, this.compressionAlgorithmsClientToServer);
      c_YSK.c_LRA(writer, this.compressionAlgorithmsServerToClient);
      c_YSK.c_LRA(writer, this.languagesClientToServer);
      c_YSK.c_LRA(writer, this.languagesServerToClient);
      c_YSK.c_LRA(writer, this.firstKexPacketFollows);
      c_YSK.c_LRA(writer, 0U);
    }

    /// <summary>
    /// names and flags are parallel arrays, and a name is kept when its flag shares any bit with
    /// enabled. A null order keeps the names' own order without removing duplicates. A given order
    /// picks entries from names, skipping unknown strings and repeats. For example, order
    /// {"aes128-ctr","foo","aes128-ctr"} yields just {"aes128-ctr"} when AES is enabled.
    /// </summary>
    private static string[] FilterAlgorithms(Enum enabled, string[] names, Enum[] flags, string[] order)
    {
      if (names.Length != flags.Length)
        throw new ArgumentException(string.Format("Array length mismatch ({0}).", (object) string.Join(",", names)));
      if (order == null)
        order = names;
      List<string> stringList = new List<string>();
      for (int index = 0; index < order.Length; ++index)
      {
        int num;
        // Reference comparison: it is true only when order was null and replaced by names on the
        // line above.
        if (order == names)
        {
          num = index;
        }
        else
        {
          string str = order[index];
          num = Array.IndexOf<string>(names, str);
          if (num < 0 || stringList.Contains(str))
            continue;
        }
        // Both enum values are widened to Int64, so flags of any underlying enum type can be
        // ANDed.
        if ((Convert.ToInt64((object) flags[num], (IFormatProvider) CultureInfo.InvariantCulture) & Convert.ToInt64((object) enabled, (IFormatProvider) CultureInfo.InvariantCulture)) != 0L)
          stringList.Add(names[num]);
      }
      return stringList.ToArray();
    }

    public KexInitMessage(SecureShellConfig config, string serverVersion)
    {
      this.cookie = new byte[16];
      // The cookie is filled in place by c_VHC.c_VTH.
      c_VHC.c_VTH(this.cookie, 0, this.cookie.Length);
      SecureShellKeyExchangeAlgorithm keyExchangeAlgorithms = config.KeyExchangeAlgorithms;
      SecureShellEncryptionAlgorithm encryptionAlgorithms = config.EncryptionAlgorithms;
      string[] encryptionOrder = config.GetEncryptionAlgorithms();
      bool cbcEnabled = false;
      if (!((config.EncryptionModes & SecureShellEncryptionMode.CBC) == 0))
        cbcEnabled = true;
      bool ctrEnabled = false;
      if (!((config.EncryptionModes & SecureShellEncryptionMode.CTR) == 0))
        ctrEnabled = true;
      // Any server version string containing "OpenSSH_4" turns CTR off, even when the config
      // enables it. Only CBC or RC4 names can then be offered.
      if (ctrEnabled && serverVersion.IndexOf("OpenSSH_4") >= 0)
        ctrEnabled = false;
      this.kexAlgorithms = KexInitMessage.FilterAlgorithms((Enum) keyExchangeAlgorithms, new string[3]{ "diffie-hellman-group-exchange-sha1", "diffie-hellman-group14-sha1", "diffie-hellman-group1-sha1" }, new Enum[3]{ (Enum) SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1, (Enum) SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, (Enum) SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1 }, (string[]) null);
      // Only the first entry differs between the two branches. DSS is listed first unless the
      // preferred host key algorithm is RSA.
      if (config.PreferredHostKeyAlgorithm != SecureShellHostKeyAlgorithm.RSA)
        this.hostKeyAlgorithms = KexInitMessage.FilterAlgorithms((Enum) config.HostKeyAlgorithms, new string[2]{ "ssh-dss", "ssh-rsa" }, new Enum[2]{ (Enum) SecureShellHostKeyAlgorithm.DSS, (Enum) SecureShellHostKeyAlgorithm.RSA }, (string[]) null);
      else
        this.hostKeyAlgorithms = KexInitMessage.FilterAlgorithms((Enum) config.HostKeyAlgorithms, new string[2]{ "ssh-rsa", "ssh-dss" }, new Enum[2]{ (Enum) SecureShellHostKeyAlgorithm.RSA, (Enum) SecureShellHostKeyAlgorithm.DSS }, (string[]) null);
      // Outside FIPS mode, the mode flags select which name table is filtered, and
      // config.GetEncryptionAlgorithms supplies the final order. When neither CBC nor CTR is on,
      // only the arcfour names remain.
      if (!SecuritySettings.FipsAlgorithmsOnly)
      {
        if (ctrEnabled && cbcEnabled)
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[20]{ "aes256-ctr", "aes192-ctr", "aes128-ctr", "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-ctr", "3des-cbc", "twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-ctr", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour" }, new Enum[20]{ (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.TripleDES, (Enum) SshCipherAlgorithm.TripleDES, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Blowfish, (Enum) SshCipherAlgorithm.Blowfish, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4 }, encryptionOrder);
        else if (cbcEnabled)
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[12]{ "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour" }, new Enum[12]{ (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.TripleDES, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Blowfish, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4 }, encryptionOrder);
        else if (ctrEnabled)
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[11]{ "aes256-ctr", "aes192-ctr", "aes128-ctr", "3des-ctr", "twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "blowfish-ctr", "arcfour256", "arcfour128", "arcfour" }, new Enum[11]{ (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.TripleDES, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Twofish, (Enum) SshCipherAlgorithm.Blowfish, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4 }, encryptionOrder);
        else
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[3]{ "arcfour256", "arcfour128", "arcfour" }, new Enum[3]{ (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4, (Enum) SshCipherAlgorithm.RC4 }, encryptionOrder);
      }
      else if (cbcEnabled)
      {
        // In FIPS mode no CTR names are offered and the config order is ignored. When
        // c_GRH.c_X1(c_HRH.c_KRH) is false, only "3des-cbc" can be offered. Without CBC the list
        // is empty, so cipher negotiation finds no match.
        if (!c_GRH.c_X1(c_HRH.c_KRH))
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[1]{ "3des-cbc" }, new Enum[1]{ (Enum) SshCipherAlgorithm.TripleDES }, (string[]) null);
        else
          this.encryptionAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) encryptionAlgorithms, new string[4]{ "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc" }, new Enum[4]{ (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.AES, (Enum) SshCipherAlgorithm.TripleDES }, (string[]) null);
      }
      else
        this.encryptionAlgorithmsClientToServer = new string[0];
      // In FIPS mode the MD5-based MACs are left out.
      if (!SecuritySettings.FipsAlgorithmsOnly)
        this.macAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) config.MacAlgorithms, new string[4]{ "hmac-sha1", "hmac-md5", "hmac-sha1-96", "hmac-md5-96" }, new Enum[4]{ (Enum) SshMacAlgorithm.SHA1, (Enum) SshMacAlgorithm.MD5, (Enum) SshMacAlgorithm.SHA1, (Enum) SshMacAlgorithm.MD5 }, (string[]) null);
      else
        this.macAlgorithmsClientToServer = KexInitMessage.FilterAlgorithms((Enum) config.MacAlgorithms, new string[2]{ "hmac-sha1", "hmac-sha1-96" }, new Enum[2]{ (Enum) SshMacAlgorithm.SHA1, (Enum) SshMacAlgorithm.SHA1 }, (string[]) null);
      // All three compression names are always offered, and only their order changes. With
      // compression off, "none" comes first, so a peer whose list is used as the preferred one
      // decides the outcome.
      if (!config.CompressionEnabled)
        this.compressionAlgorithmsClientToServer = new string[3]{ "none", "zlib", "zlib@openssh.com" };
      else
        this.compressionAlgorithmsClientToServer = new string[3]{ "zlib", "zlib@openssh.com", "none" };
      this.languagesClientToServer = new string[0];
      // These assignments share arrays rather than copying them, so both directions advertise
      // identical lists.
      this.encryptionAlgorithmsServerToClient = this.encryptionAlgorithmsClientToServer;
      this.macAlgorithmsServerToClient = this.macAlgorithmsClientToServer;
      this.compressionAlgorithmsServerToClient = this.compressionAlgorithmsClientToServer;
      this.languagesServerToClient = this.languagesClientToServer;
    }

    /// <summary>
    /// Parses a received message starting at offset. A first byte other than 20 throws
    /// SecureShellException with the received type in the text.
    /// </summary>
    public KexInitMessage(byte[] data, int offset, int count, Encoding encoding)
    {
      c_VSK reader = new c_VSK(data, offset, count, encoding);
      byte messageType = reader.c_DNA();
      if ((int) messageType != 20)
        throw new SecureShellException(c_OTK.c_Y0, string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Unexpected packet {0}.", (object) messageType));
      // The cookie is read as exactly 16 bytes, matching the length this class writes.
      this.cookie = reader.c_WSK(16);
      this.kexAlgorithms = reader.c_FTK();
      this.hostKeyAlgorithms = reader.c_FTK();
      this.encryptionAlgorithmsClientToServer = reader.c_FTK();
      this.encryptionAlgorithmsServerToClient = reader.c_FTK();
      this.macAlgorithmsClientToServer = reader.c_FTK();
      this.macAlgorithmsServerToClient = reader.c_FTK();
      this.compressionAlgorithmsClientToServer = reader.c_FTK();
      this.compressionAlgorithmsServerToClient = reader.c_FTK();
      this.languagesClientToServer = reader.c_FTK();
      this.languagesServerToClient = reader.c_FTK();
      // The boolean is exposed through FirstKexPacketFollows and is read after the ten name lists.
      this.firstKexPacketFollows = reader.c_CTK();
      // reserved uint32
      reader.c_WSK(4);
      // Called after the reserved field as the final step of parsing.
      reader.c_N3D();
    }
  }
}
