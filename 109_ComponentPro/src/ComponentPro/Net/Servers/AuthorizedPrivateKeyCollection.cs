/*
 * Holds at most one private key per host key algorithm, because the algorithm is worked out from
 * the key or its certificate and used as the dictionary key. Clear and Remove throw while
 * IsReadOnly is set, and only internal code can change that flag. Enumeration, Contains, Count and
 * CopyTo read the dictionary values directly and never check the flag.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Net;

namespace ComponentPro.Net.Servers
{
    partial class AuthorizedPrivateKeyCollection : ICollection<SecureShellPrivateKey>
    {
        private bool m_IsReadOnly;
        private readonly Dictionary<SecureShellHostKeyAlgorithm, SecureShellPrivateKey> m_Keys;

        internal AuthorizedPrivateKeyCollection()
        {
            m_Keys = new Dictionary<SecureShellHostKeyAlgorithm, SecureShellPrivateKey>();
        }

        public void Clear()
        {
            if (IsReadOnly) throw new InvalidOperationException("Collection is read-only while the server is running.");
            m_Keys.Clear();
        }

        public IEnumerator<SecureShellPrivateKey> GetEnumerator()
        {
            return m_Keys.Values.GetEnumerator();
        }

        public bool Contains(SecureShellPrivateKey sshPrivateKey)
        {
            if (sshPrivateKey == null) throw new ArgumentNullException("sshPrivateKey");
            // Contains scans all values instead of looking up the algorithm slot, so its cost
            // grows with Count.
            return m_Keys.ContainsValue(sshPrivateKey);
        }

        /// <summary>
        /// Keys without a certificate use their own public-key algorithm. With a certificate, Ecdsa
        /// maps to X509v3EcdsaSha2Nistp256, Dsa maps to X509v3SshDss, and every other algorithm
        /// falls back to X509v3SshRsa.
        /// </summary>
        private static SecureShellHostKeyAlgorithm GetHostKeyAlgorithm(SecureShellPrivateKey key)
        {
            var sshCert = key.Certificate;
            if (sshCert == null)
                return ((SecureShellPublicKey)key).KeyAlgorithm;
            switch (sshCert.KeyAlgorithm)
            {
                case global::ComponentPro.Security.Certificates.KeyAlgorithm.Ecdsa:
                    return SecureShellHostKeyAlgorithm.X509v3EcdsaSha2Nistp256;
                case global::ComponentPro.Security.Certificates.KeyAlgorithm.Dsa:
                    return SecureShellHostKeyAlgorithm.X509v3SshDss;
                default:
                    return SecureShellHostKeyAlgorithm.X509v3SshRsa;
            }
        }

        public bool Remove(SecureShellPrivateKey sshPrivateKey)
        {
            if (sshPrivateKey == null) throw new ArgumentNullException("sshPrivateKey");
            if (IsReadOnly) throw new InvalidOperationException("Collection is read-only while the server is running.");
            var algo = GetHostKeyAlgorithm(sshPrivateKey);
            SecureShellPrivateKey value;
            // Removal succeeds only when the slot for this key's algorithm holds a value equal to
            // it under ==. A different key stored under the same algorithm stays in place and
            // false is returned.
            return (m_Keys.TryGetValue(algo, out value)) && (sshPrivateKey == value) && (m_Keys.Remove(algo));
        }

        void ICollection<SecureShellPrivateKey>.CopyTo(SecureShellPrivateKey[] array, int arrayIndex)
        {
            m_Keys.Values.CopyTo(array, arrayIndex);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return m_Keys.Count; }
        }

        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            internal set { m_IsReadOnly = value; }
        }
    }
}
