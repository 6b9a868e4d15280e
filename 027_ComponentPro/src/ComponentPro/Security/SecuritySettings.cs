/*
 * Holds process-wide security switches as static fields, some answered lazily by probing the
 * runtime. ForceManagedAes and MediumTrust are plain flags, while FipsAlgorithmsOnly and
 * CanUseCryptoServiceProvider run a small cryptographic operation and cache what it reveals. Only
 * CanUseCryptoServiceProvider takes syncRoot, and it repeats its probe whenever the RSA machine
 * key store setting has changed since the last one.
 */
using System;
namespace ComponentPro.Security {
    public static partial class SecuritySettings {
        private static readonly object syncRoot = new object();
        private static bool mediumTrust;
        private static bool? forceManagedAes;
        private static bool fipsChecked;
        private static bool fipsOnly;
        private static bool? canUseCryptoServiceProvider;
        private static bool lastUseMachineKeyStore;
        public static bool ForceManagedAes {
            get {
                // An unset value is stored as false on first read, so reads return false until the
                // setter runs.
                if (!forceManagedAes.HasValue) {
                    forceManagedAes = false;
                }
                return forceManagedAes.Value;
            }
            set {
                forceManagedAes = value;
            }
        }
        public static bool FipsAlgorithmsOnly {
            get {
                // The first read runs MD5 through the CryptoServiceProvider class, which throws
                // InvalidOperationException when FIPS-only policy is enforced; that flips fipsOnly
                // to true. The setter marks the value checked, so an assigned value is never
                // overwritten by the probe.
                if (!fipsChecked) {
                    try {
                        new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(new byte[1], 0, 1);
                    } catch (InvalidOperationException) {
                        fipsOnly = true;
                    }
                    fipsChecked = true;
                }
                return fipsOnly;
            }
            set {
                fipsOnly = value;
                fipsChecked = true;
            }
        }
        internal static bool CanUseCryptoServiceProvider {
            get {
                // The cached answer is reused only while
                // RSACryptoServiceProvider.UseMachineKeyStore still matches the value seen at the
                // last probe; the same test is repeated under the lock so concurrent callers probe
                // once.
                if (!canUseCryptoServiceProvider.HasValue || lastUseMachineKeyStore != System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore) {
                    bool lockTaken = false;
                    try {
                        // The ref lockTaken overload lets the finally block release the monitor
                        // only when it was actually acquired.
                        System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                        if (!canUseCryptoServiceProvider.HasValue || lastUseMachineKeyStore != System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore) {
                            lastUseMachineKeyStore = System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore;
                            try {
                                System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                                System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
                                parameters.P = new byte[0];
                                // Importing a key with an empty P is meant to fail: a
                                // CryptographicException means the provider was reached and
                                // rejected the key, so it counts as usable, while a
                                // SecurityException means access was refused.
                                rsa.ImportParameters(parameters);
                            } catch (System.Security.Cryptography.CryptographicException) {
                                canUseCryptoServiceProvider = true;
                            } catch (System.Security.SecurityException) {
                                canUseCryptoServiceProvider = false;
                            }
                        }
                    } finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                }
                return canUseCryptoServiceProvider.Value;
            }
        }
        public static bool MediumTrust {
            get {
                return mediumTrust;
            }
            set {
                mediumTrust = value;
            }
        }
    }
}
