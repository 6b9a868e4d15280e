/*
 * Holds the user name, password, domain, target name, allowed mechanisms and delegation flag used
 * for GSSAPI authentication, and maps the mechanism list to OID strings in c_U3K. Both
 * constructors pass null to the Mechanisms setter, which installs Kerberos followed by NTLM. As a
 * result, _mechanisms is non-null before the getter, Clone or c_U3K reads it. The Mechanisms
 * getter and setter copy arrays, so callers never hold the stored array. Clone builds a new
 * instance from the same field values and shares the stored mechanism array, which the class only
 * replaces and never edits in place.
 */
using System;

namespace ComponentPro.Net
{
    public class GssApiAuthenticationSettings : ICloneable
    {
        // MS NTLMSSP
        internal const string c_C8K = "1.3.6.1.4.1.311.2.2.10";
        // Kerberos 5 (RFC 1964)
        internal const string c_D8K = "1.2.840.113554.1.2.2";

        private string _userName;
        private string _domain;
        private string _password;
        private string _targetName;
        /// <summary>
        /// Kept non-null by both constructors; order matters, because c_U3K emits OIDs in the same
        /// order.
        /// </summary>
        private GssApiMechanism[] _mechanisms;
        private bool _credentialDelegation;

        public GssApiAuthenticationSettings Clone()
        {
            // The constructor takes user name, password, domain in that order, so these arguments
            // match its parameters rather than the field order.
            GssApiAuthenticationSettings settings = new GssApiAuthenticationSettings(_userName, _password, _domain);
            settings._targetName = _targetName;
            settings._mechanisms = _mechanisms;
            settings._credentialDelegation = _credentialDelegation;
            return settings;
        }

        #region ICloneable Members

        /// <summary>
        /// Lets ICloneable callers get the same copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Gets or sets authentication username.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// Gets or sets authentication domain.
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>
        /// Gets or sets authentication password.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Gets or sets the target name.
        /// </summary>
        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }

        /// <summary>
        /// Gets or sets the allowed mechanisms. Setting null or an empty array selects Kerberos and NTLM.
        /// </summary>
        public GssApiMechanism[] Mechanisms
        {
            // Returns a copy, so changes to the returned array do not reach these settings.
            get { return (GssApiMechanism[])_mechanisms.Clone(); }
            set
            {
                // Null and empty both fall back to the default pair, Kerberos first, so the stored
                // list is never empty.
                if (value == null || value.Length == 0)
                {
                    _mechanisms = new GssApiMechanism[] { GssApiMechanism.Kerberos, GssApiMechanism.NTLM };
                    return;
                }

                _mechanisms = (GssApiMechanism[])value.Clone();
            }
        }

        /// <summary>
        /// Builds an array parallel to _mechanisms, one OID per entry; for example {NTLM, Kerberos}
        /// gives {c_C8K, c_D8K}.
        /// </summary>
        internal string[] c_U3K()
        {
            string[] oids = new string[_mechanisms.Length];
            for (int i = 0; i < oids.Length; i++)
            {
                string oid;
                switch (_mechanisms[i])
                {
                    case GssApiMechanism.NTLM:
                        oid = c_C8K;
                        break;
                    case GssApiMechanism.Kerberos:
                        oid = c_D8K;
                        break;
                    default:
                        // Skips the assignment, so an unmapped mechanism leaves a null slot and
                        // the result length still equals the mechanism count.
                        continue;
                }

                oids[i] = oid;
            }

            return oids;
        }

        /// <summary>
        /// Gets or sets a value indicating whether credentials are delegated.
        /// </summary>
        public bool CredentialDelegation
        {
            get { return _credentialDelegation; }
            set { _credentialDelegation = value; }
        }

        public GssApiAuthenticationSettings()
        {
            // Goes through the setter so the default Kerberos and NTLM list is installed.
            Mechanisms = null;
        }

        public GssApiAuthenticationSettings(string userName, string password, string domain)
        {
            _userName = userName;
            _domain = domain;
            _password = password;
            Mechanisms = null;
        }
    }
}
