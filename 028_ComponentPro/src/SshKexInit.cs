/*
 * Builds, reads and writes the SSH key-exchange-init message, and negotiates algorithms between a
 * local instance and a peer instance. The configuration constructor builds this side's preference
 * lists, each passed through FilterAlgorithms to drop names whose flag is not enabled. The buffer
 * constructor parses a received packet through c_LUJ, and c_O2 writes the fields back out in the
 * same order. The Get methods are called on one instance with the other passed in; ChooseAlgorithm
 * walks the argument's list in order and returns the first name this instance also lists, so the
 * argument's order decides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.Security.Cryptography;

/// <summary>
/// Holds one side's offer. Each string array is an ordered name list, most preferred first, and is
/// read and written in the order the fields are declared in c_O2.
/// </summary>
internal class SshKexInit : c_MUJ {

    private string[] compressionClientToServer;
    private string[] compressionServerToClient;
    /// <summary>
    /// Always 16 bytes: it is allocated at that size or read as exactly 16 bytes.
    /// </summary>
    private byte[] cookie;
    private string[] encryptionClientToServer;
    private string[] encryptionServerToClient;
    /// <summary>
    /// Only the parsing constructor sets this, so an instance built from configuration keeps the
    /// default false and writes false.
    /// </summary>
    private bool firstKexPacketFollows;
    private string[] kexAlgorithms;
    private string[] languagesClientToServer;
    private string[] languagesServerToClient;
    private string[] macClientToServer;
    private string[] macServerToClient;
    private string[] hostKeyAlgorithms;

    // Builds the lists of supported algorithms from the configuration
    public SshKexInit(ComponentPro.Net.SecureShellConfig config, string serverVersion) {
        // Sized to 16 bytes to match the fixed-length cookie that the parsing constructor reads
        // and c_O2 writes.
        cookie = new byte[16];
        // Hands the whole cookie buffer, offset 0 and length 16, to c_DWJ.c_JWJ.
        c_DWJ.c_JWJ(cookie, 0, cookie.Length);

        ComponentPro.Net.SecureShellKeyExchangeAlgorithm allowedKex = config.c_RRK();
        ComponentPro.Net.SecureShellEncryptionAlgorithm allowedCiphers = config.EncryptionAlgorithms;

        // Used as the order argument only for the cipher lists, so it decides their output order.
        // FilterAlgorithms drops any entry that is missing from the cipher table or has already
        // been added.
        string[] cipherOrder = config.GetEncryptionAlgorithms();

        bool oldOpenSsh = false;
        bool cbc = ((config.EncryptionModes & ComponentPro.Net.SecureShellEncryptionMode.CBC) != 0);
        bool ctr = ((config.EncryptionModes & ComponentPro.Net.SecureShellEncryptionMode.CTR) != 0);
        // The match can be anywhere in the version string, so "SSH-2.0-OpenSSH_4.3" sets the flag.
        // It is only set when CTR is enabled, and it changes the cipher order only when CBC is
        // enabled as well.
        if (ctr && serverVersion.IndexOf("OpenSSH_4") >= 0)
            oldOpenSsh = true;

        // This one result gates three things: the SHA-256 group-exchange key exchange, the
        // "-sha256" host-key names and the hmac-sha2 MACs. When it is false none of them is
        // offered.
        bool sha256Supported = c_V9B.c_NXH(c_W9B.c_PPG);
        if (!sha256Supported)
        {
            // Order here is the order offered, strongest first. FilterAlgorithms keeps that order
            // and only removes entries whose flag is missing from allowedKex.
            kexAlgorithms = FilterAlgorithms(allowedKex, new string[] {
				"diffie-hellman-group-exchange-sha1",
				"diffie-hellman-group14-sha1",
				"diffie-hellman-group1-sha1"
			},
            new Enum[] {
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1,
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1,
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1
			}, null, null);

            // The preferred host-key algorithm only reorders the list. config.HostKeyAlgorithms
            // still filters it, so a preferred type that is not enabled is simply left out.
            // Certificate appears twice in the flags because two names map to it.
            switch (config.PreferredHostKeyAlgorithm) {
                case ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"ssh-rsa",
					"ssh-dss",
					"x509v3-sign-rsa",
					"x509v3-sign-dss"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate
					}, null, null);
                    break;
                case ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"x509v3-sign-rsa",
					"x509v3-sign-dss",
					"ssh-dss",
					"ssh-rsa"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA
					}, null, null);
                    break;
                default:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"ssh-dss",
					"ssh-rsa",
					"x509v3-sign-rsa",
					"x509v3-sign-dss"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate
					}, null, null);
                    break;
            }
        }
        else
        {
            // The same list as the branch above, with the SHA-256 group exchange added at the top.
            kexAlgorithms = FilterAlgorithms(allowedKex, new string[] {
				"diffie-hellman-group-exchange-sha256",
				"diffie-hellman-group-exchange-sha1",
				"diffie-hellman-group14-sha1",
				"diffie-hellman-group1-sha1"
			},
            new Enum[] {
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256,
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1,
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1,
				ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1
			}, null, null);

            // Like the switch above, but each RSA and certificate group has an extra "-sha256"
            // name placed ahead of the plain one.
            switch (config.PreferredHostKeyAlgorithm) {
                case ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"ssh-rsa-sha256@ssh.com",
					"ssh-rsa",
					"ssh-dss",
					"x509v3-sign-rsa-sha256@ssh.com",
					"x509v3-sign-rsa",
					"x509v3-sign-dss"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate
					}, null, null);
                    break;
                case ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"x509v3-sign-rsa-sha256@ssh.com",
					"x509v3-sign-rsa",
					"x509v3-sign-dss",
					"ssh-dss",
					"ssh-rsa-sha256@ssh.com",
					"ssh-rsa"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA
					}, null, null);
                    break;
                default:
                    hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
					"ssh-dss",
					"ssh-rsa-sha256@ssh.com",
					"ssh-rsa",
					"x509v3-sign-rsa-sha256@ssh.com",
					"x509v3-sign-rsa",
					"x509v3-sign-dss"
				},
                    new Enum[] {
						ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate,
						ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate
					}, null, null);
                    break;
            }
        }

        // FilterAlgorithms applies this exclusion only when its order argument is null. Every
        // cipher call below passes cipherOrder, so arcfour is left out only if
        // GetEncryptionAlgorithms returns null.
        string[] excluded = new string[] { "arcfour" };

        if (!SecuritySettings.FipsAlgorithmsOnly) {
            // With both modes enabled and a server version containing "OpenSSH_4", every CBC name
            // and the arcfour names come before every CTR name. That is the reverse of the next
            // branch.
            if (ctr && cbc && oldOpenSsh) {
                encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc",
					"twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-cbc",
					"arcfour256", "arcfour128", "arcfour",
					"aes256-ctr", "aes192-ctr", "aes128-ctr",
					"3des-ctr",
					"twofish256-ctr", "twofish192-ctr", "twofish128-ctr",
					"blowfish-ctr"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish
				}, cipherOrder, excluded);
            }
            else if (ctr && cbc) {
                // Both modes enabled for any other server: each cipher family lists its CTR names
                // before its CBC names, and arcfour comes last.
                encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"aes256-ctr", "aes192-ctr", "aes128-ctr",
					"aes256-cbc", "aes192-cbc", "aes128-cbc",
					"3des-ctr",
					"3des-cbc",
					"twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc",
					"blowfish-ctr", "blowfish-cbc",
					"arcfour256", "arcfour128", "arcfour"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4
				}, cipherOrder, excluded);
            }
            else if (cbc) {
                encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc",
					"twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-cbc",
					"arcfour256", "arcfour128", "arcfour"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish,
					ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4
				}, cipherOrder, excluded);
            }
            else if (ctr) {
                // CTR alone: there is no CBC name in this list, though the arcfour names are still
                // offered.
                encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
						"aes256-ctr", "aes192-ctr", "aes128-ctr",
						"3des-ctr",
						"twofish256-ctr", "twofish192-ctr", "twofish128-ctr",
						"blowfish-ctr",
						"arcfour256", "arcfour128", "arcfour"
					}, new Enum[] {
						ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES,
						ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES,
						ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish, ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish,
						ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish,
						ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4
					}, cipherOrder, excluded);
            }
            else {
                // Neither mode is enabled. Only the arcfour names, which carry no mode suffix, can
                // be offered.
                encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"arcfour256", "arcfour128", "arcfour"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4, ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4
				}, cipherOrder, excluded);
            }
        }
        else {
            // With FipsAlgorithmsOnly set, only CBC ciphers are candidates. If CBC is disabled the
            // list is empty, and no cipher can be agreed.
            if (cbc) {
                // When c_SZH.c_NXH(c_TZH.c_UZH) is false, only 3des-cbc is offered; when it is
                // true, the AES CBC names come first.
                if (!c_SZH.c_NXH(c_TZH.c_UZH)) {
                    encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"3des-cbc"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES
				}, cipherOrder, excluded);
                }
                else {
                    encryptionClientToServer = FilterAlgorithms(allowedCiphers, new string[] {
					"aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc"
				}, new Enum[] {
					ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.AES, ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES
				}, cipherOrder, excluded);
                }
            }
            else {
                encryptionClientToServer = new string[0];
            }
        }

        // The MAC lists use the table order (order argument null), not cipherOrder.
        // FipsAlgorithmsOnly removes the MD5 and "-96" entries.
        if (!sha256Supported) {
            if (!SecuritySettings.FipsAlgorithmsOnly) {
                macClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
					"hmac-sha1", "hmac-md5", "hmac-sha1-96", "hmac-md5-96"
				}, new Enum[] {
					ComponentPro.Net.SecureShellMacAlgorithm.SHA1, ComponentPro.Net.SecureShellMacAlgorithm.MD5, ComponentPro.Net.SecureShellMacAlgorithm.SHA1, ComponentPro.Net.SecureShellMacAlgorithm.MD5
				}, null, null);
            }
            else {
                macClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
					"hmac-sha1"
				}, new Enum[] {
					ComponentPro.Net.SecureShellMacAlgorithm.SHA1
				}, null, null);
            }
        }
        else {
            if (!SecuritySettings.FipsAlgorithmsOnly) {
                macClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
					"hmac-sha2-256", "hmac-sha2-512", "hmac-sha1", "hmac-md5", "hmac-sha1-96", "hmac-md5-96"
				}, new Enum[] {
					ComponentPro.Net.SecureShellMacAlgorithm.SHA256, ComponentPro.Net.SecureShellMacAlgorithm.SHA512, ComponentPro.Net.SecureShellMacAlgorithm.SHA1, ComponentPro.Net.SecureShellMacAlgorithm.MD5, ComponentPro.Net.SecureShellMacAlgorithm.SHA1, ComponentPro.Net.SecureShellMacAlgorithm.MD5
				}, null, null);
            }
            else {
                macClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
					"hmac-sha2-256", "hmac-sha2-512", "hmac-sha1"
				}, new Enum[] {
					ComponentPro.Net.SecureShellMacAlgorithm.SHA256, ComponentPro.Net.SecureShellMacAlgorithm.SHA512, ComponentPro.Net.SecureShellMacAlgorithm.SHA1
				}, null, null);
            }
        }

        // Every list holds all three names. EnableCompression only moves "none" from first place
        // to last, and config.MacAlgorithms-style filtering is not applied here.
        if(!config.EnableCompression){
            compressionClientToServer = new string[]{"none", "zlib", "zlib@openssh.com"};
        }else{
             compressionClientToServer = new string[]{"zlib", "zlib@openssh.com", "none"};
        }

        // An empty language list is written as an empty name list.
        languagesClientToServer = new string[0];

        // The server-to-client fields point at the same arrays as the client-to-server ones, so
        // changing an element of one changes the other.
        encryptionServerToClient = encryptionClientToServer;
        macServerToClient = macClientToServer;
        compressionServerToClient = compressionClientToServer;
        languagesServerToClient = languagesClientToServer;
    }

    /// <summary>
    /// Parses a received packet from buffer[offset, offset + count). The reads below must stay in
    /// the exact order c_O2 writes the fields.
    /// </summary>
    public SshKexInit(byte[] buffer, int offset, int count, Encoding encoding) {
        c_LUJ reader = new c_LUJ(buffer, offset, count, encoding);
        byte type = reader.c_NUJ();
        // 20 is the SSH message number for key-exchange init. Any other first byte throws before
        // any field is read.
        if (type != 20) {
            throw new ComponentPro.Net.SecureShellException(c_OUJ.c_UZF, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }
        // Reads exactly 16 bytes for the cookie, matching the size the configuration constructor
        // allocates.
        cookie = reader.c_KGK(16);
        // Ten name lists follow in fixed order: key exchange, host key, then cipher, MAC,
        // compression and language, each as client-to-server followed by server-to-client.
        kexAlgorithms = reader.c_OGK();
        hostKeyAlgorithms = reader.c_OGK();
        encryptionClientToServer = reader.c_OGK();
        encryptionServerToClient = reader.c_OGK();
        macClientToServer = reader.c_OGK();
        macServerToClient = reader.c_OGK();
        compressionClientToServer = reader.c_OGK();
        compressionServerToClient = reader.c_OGK();
        languagesClientToServer = reader.c_OGK();
        languagesServerToClient = reader.c_OGK();
        firstKexPacketFollows = reader.c_QUJ();
        // reserved uint32
        reader.c_KGK(4);
        // Called only after the four reserved bytes have been consumed.
        reader.c_MTD();
    }

    /// <summary>
    /// The outer loop runs over preferred, so the first preferred name found anywhere in supported
    /// wins. For example, preferred {"zlib","none"} and supported {"none","zlib"} gives "zlib". The
    /// result is null when there is no common name or either list is empty.
    /// </summary>
    private static string ChooseAlgorithm(string[] preferred, string[] supported) {
        for (int i = 0; i < preferred.Length; i++)
            for (int j = 0; j < supported.Length; j++)
                if (preferred[i] == supported[j])
                    return supported[j];
        return null;
    }

    /// <summary>
    /// names and flags are parallel arrays: flags[i] is the enum value that must be set in allowed
    /// for names[i] to pass. With order null, output follows names and excluded is honoured.
    /// Otherwise output follows order, and order names missing from names are dropped.
    /// </summary>
    private static string[] FilterAlgorithms(Enum allowed, string[] names, Enum[] flags, string[] order, string[] excluded) {
        // A length mismatch throws, and the message lists the names so the faulty table can be
        // found.
        if (names.Length != flags.Length)
            throw new ArgumentException(string.Format("Array length mismatch ({0}).", string.Join(",", names)));
        if (order == null)
            order = names;
        List<string> result = new List<string>();
        for (int i = 0; i < order.Length; i++) {
            string name;
            int index;
            // This is a reference comparison. It is true only when order was null and was replaced
            // by names above.
            if (order == names) {
                index = i;
                name = names[index];
                if (excluded != null && Array.IndexOf(excluded, name) >= 0)
                    continue;
            }
            else {
                name = order[i];
                index = Array.IndexOf(names, name);
                // Duplicates are removed only in this branch, so a repeated name in order is added
                // once. The excluded list is not consulted here.
                if (index < 0 || result.Contains(name))
                    continue;
            }
            // The bitwise test is done on the Int64 values of both enums. If allowed has the AES
            // flag but not RC4, the aes names pass and every arcfour name is skipped.
            if ((Convert.ToInt64(flags[index], CultureInfo.InvariantCulture) & Convert.ToInt64(allowed, CultureInfo.InvariantCulture)) == 0)
                continue;
            result.Add(name);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Like the other Get methods, this lets other's list order decide. The result is null when
    /// "none" is chosen or no name is shared.
    /// </summary>
    public string GetCompressionClientToServer(SshKexInit other) {
        string name = ChooseAlgorithm(other.compressionClientToServer, compressionClientToServer);
        return GetCompression(name);
    }
    /// <summary>
    /// The true argument marks client-to-server; GetCipherServerToClient passes false. The result
    /// is null when the constructed object's c_BRK is null.
    /// </summary>
    public c_PQK GetCipherClientToServer(SshKexInit other) {
        string name = ChooseAlgorithm(other.encryptionClientToServer, encryptionClientToServer);
        c_PQK cipher = new c_PQK(name, true);
        if (cipher.c_BRK == null)
            return null;
        return cipher;
    }
    /// <summary>
    /// The result is null when no name is shared or the chosen name is not one that CreateMac
    /// knows.
    /// </summary>
    public c_OQK GetMacClientToServer(SshKexInit other) {
        string name = ChooseAlgorithm(other.macClientToServer, macClientToServer);
        return CreateMac(name);
    }

    
    /// <summary>
    /// Returns the name only for the two zlib variants. "none", unknown names and a null name all
    /// return null; a null string falls through to default in a C# switch.
    /// </summary>
    private static string GetCompression(string name) {
        switch (name)
        {
            case "zlib":
            case "zlib@openssh.com":
                return name;
            case "none":
            default:
                return null;
        }
    }

    /// <summary>
    /// The last argument is 12 for the "-96" names, that is 96 bits, and otherwise equals the
    /// fourth argument, which matches the hash output size: 16 for MD5, 20 for SHA-1, 32 and 64 for
    /// SHA-256 and SHA-512.
    /// </summary>
    private static c_OQK CreateMac(string name) {
        switch (name) {
            case "hmac-md5": return new c_OQK(name, c_W9B.c_X9B, ComponentPro.Net.SecureShellMacAlgorithm.MD5, 16, 16);
            case "hmac-md5-96": return new c_OQK(name, c_W9B.c_X9B, ComponentPro.Net.SecureShellMacAlgorithm.MD5, 16, 12);
            case "hmac-sha1": return new c_OQK(name, c_W9B.c_Z9B, ComponentPro.Net.SecureShellMacAlgorithm.SHA1, 20, 20);
            case "hmac-sha1-96": return new c_OQK(name, c_W9B.c_Z9B, ComponentPro.Net.SecureShellMacAlgorithm.SHA1, 20, 12);
            case "hmac-sha2-256": return new c_OQK(name, c_W9B.c_PPG, ComponentPro.Net.SecureShellMacAlgorithm.SHA256, 32, 32);
            case "hmac-sha2-512": return new c_OQK(name, c_W9B.c_SPG, ComponentPro.Net.SecureShellMacAlgorithm.SHA512, 64, 64);
            default: return null;
        }
    }
    /// <summary>
    /// Negotiates the key exchange and host key together. When either has no common name, all three
    /// out values are None or null and the result is null.
    /// </summary>
    public c_VTK GetKeyExchange(SshKexInit other, out ComponentPro.Net.SecureShellKeyExchangeAlgorithm keyExchangeAlgorithm, out ComponentPro.Net.SecureShellHostKeyAlgorithm hostKeyAlgorithm, out c_U9B hashAlgorithm) {
        string kexName = ChooseAlgorithm(other.kexAlgorithms, kexAlgorithms);
        string hostKeyName = ChooseAlgorithm(other.hostKeyAlgorithms, hostKeyAlgorithms);
        if (kexName != null && hostKeyName != null) {
            // ChooseAlgorithm returns an entry from this instance's list. For an instance built
            // from configuration, all six possible names are covered, so the throw is reached only
            // when this instance was parsed and lists something else.
            switch (hostKeyName)
            {
                case "ssh-rsa":
                case "ssh-rsa-sha256@ssh.com":
                    hostKeyAlgorithm = ComponentPro.Net.SecureShellHostKeyAlgorithm.RSA;
                    break;
                case "ssh-dss":
                    hostKeyAlgorithm = ComponentPro.Net.SecureShellHostKeyAlgorithm.DSS;
                    break;
                case "x509v3-sign-rsa":
                case "x509v3-sign-dss":
                case "x509v3-sign-rsa-sha256@ssh.com":
                    hostKeyAlgorithm = ComponentPro.Net.SecureShellHostKeyAlgorithm.Certificate;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // The hash defaults to c_W9B.c_Z9B and changes to c_PPG only for the SHA-256 group
            // exchange. group stays 0 for both group-exchange names.
            c_W9B hash = c_W9B.c_Z9B; int group = 0;
            switch (kexName)
            {
                case "diffie-hellman-group1-sha1": keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1; group = 2; break;
                case "diffie-hellman-group14-sha1": keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1; group = 14; break;
                case "diffie-hellman-group-exchange-sha1": keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1; break;
                case "diffie-hellman-group-exchange-sha256": keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256; hash = c_W9B.c_PPG; break;
                default:
                    // An unknown key-exchange name returns null here, even though hostKeyAlgorithm
                    // has already been set above.
                    keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.None;
                    hashAlgorithm = null;
                    return null;
            }
            // hashAlgorithm is built for every known key exchange, but only the group-exchange
            // object (group 0) receives it. Group1 maps to 2 and group14 to 14, and both go to
            // c_Z6K.
            hashAlgorithm = new c_V9B(hash).c_Y9B();
            if (group == 0) {
                return new c_E6K(hostKeyName, hashAlgorithm);
            }
            return new c_Z6K(group, hostKeyName);
        }
        keyExchangeAlgorithm = ComponentPro.Net.SecureShellKeyExchangeAlgorithm.None;
        hostKeyAlgorithm = ComponentPro.Net.SecureShellHostKeyAlgorithm.None;
        hashAlgorithm = null;
        return null;
    }



    /// <summary>
    /// Uses the server-to-client lists, which alias the client-to-server arrays when built from
    /// configuration.
    /// </summary>
    public string GetCompressionServerToClient(SshKexInit other) {
        string name = ChooseAlgorithm(other.compressionServerToClient, compressionServerToClient);
        return GetCompression(name);
    }

    /// <summary>
    /// The false argument marks server-to-client. The null return on a missing c_BRK matches
    /// GetCipherClientToServer.
    /// </summary>
    public c_PQK GetCipherServerToClient(SshKexInit other) {
        string name = ChooseAlgorithm(other.encryptionServerToClient, encryptionServerToClient);
        c_PQK cipher = new c_PQK(name, false);
        if (cipher.c_BRK == null)
            return null;
        return cipher;
    }

    /// <summary>
    /// Uses the same CreateMac table as the client-to-server direction.
    /// </summary>
    public c_OQK GetMacServerToClient(SshKexInit other) {
        string name = ChooseAlgorithm(other.macServerToClient, macServerToClient);
        return CreateMac(name);
    }

    /// <summary>
    /// True only when all four lists are non-empty and both instances put the same names first in
    /// both the key-exchange and host-key lists; an empty list on either side gives false.
    /// </summary>
    public bool IsGuessCorrect(SshKexInit other) {
        return kexAlgorithms.Length > 0 && other.kexAlgorithms.Length > 0 &&
            hostKeyAlgorithms.Length > 0 && other.hostKeyAlgorithms.Length > 0 &&
            kexAlgorithms[0] == other.kexAlgorithms[0] && hostKeyAlgorithms[0] == other.hostKeyAlgorithms[0];
    }

    /// <summary>
    /// Writes the same fields in the same order the parsing constructor reads them. This starts
    /// with message number 20 and ends with the reserved zero uint32.
    /// </summary>
    public override void c_O2(c_J9J writer) {
        c_O2(writer, (byte)20);
        // The cookie is written with the extra true argument, unlike the name lists and other
        // fields.
        c_O2(writer, cookie, true);
        c_O2(writer, kexAlgorithms);
        c_O2(writer, hostKeyAlgorithms);
        c_O2(writer, encryptionClientToServer);
        c_O2(writer, encryptionServerToClient);
        c_O2(writer, macClientToServer);
        c_O2(writer, macServerToClient);
        c_O2(writer, compressionClientToServer);
        c_O2(writer, compressionServerToClient);
        c_O2(writer, languagesClientToServer);
        c_O2(writer, languagesServerToClient);
        // This is always false for an instance built from configuration, since only parsing sets
        // the field.
        c_O2(writer, firstKexPacketFollows);
        c_O2(writer, 0u);
    }

    /// <summary>
    /// Exposes the flag read from a peer's packet, so callers can check it alongside
    /// IsGuessCorrect.
    /// </summary>
    public bool FirstKexPacketFollows
    {
        get { return firstKexPacketFollows; }
    }

}
