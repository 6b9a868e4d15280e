/*
 * Central entry point that lazily creates the identity-provider and service-provider objects,
 * holds the session manager they keep state through, and loads X.509 certificates described by
 * configuration. LoadCertificate(CertificateInfo) picks a source in a fixed order: a base64 string
 * first, then a file, then a Windows certificate store lookup by serial number, thumbprint or
 * subject. Store lookups are cached per instance under a key built from the search inputs, while
 * string and file loads run on every call. The loading methods are virtual, so a subclass can
 * replace any source.
 */
using System;
namespace ComponentPro.Saml2.EasySaml
{
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;
    using System.Web.Configuration;

    using ComponentPro.Saml2.EasySaml.Configuration;
    using ComponentPro.Saml.Diagnostics;

    public class SamlManager
    {
        /// <summary>
        /// Created on first read of IdentityProvider through the virtual factory, then reused for
        /// the life of this manager.
        /// </summary>
        private SamlIdentityProvider identityProvider;
        /// <summary>
        /// Created on first read of ServiceProvider through the virtual factory, then reused for
        /// the life of this manager.
        /// </summary>
        private SamlServiceProvider serviceProvider;
        private ISessionManager session;
        /// <summary>
        /// Cache of store lookups keyed by the four-argument CreateFileKey; it is also the lock
        /// object for those lookups.
        /// </summary>
        private IDictionary<string, X509Certificate2> certificates = new Dictionary<string, X509Certificate2>();

        /// <summary>
        /// Creates new instance of <see cref="SamlIdentityProvider"/> to be used by <see cref="SamlManager"/>.
        /// </summary>
        protected virtual SamlIdentityProvider CreateIdentityProvider()
        {
            return new SamlIdentityProvider(this);
        }

        /// <summary>
        /// Creates new instance of <see cref="SamlServiceProvider"/> to be used by <see cref="SamlManager"/>.
        /// </summary>
        protected virtual SamlServiceProvider CreateServiceProvider()
        {
            return new SamlServiceProvider(this);
        }

        public SamlManager()
        {
            // A SessionManager backed by the ASP.NET session is installed by default. Session can
            // be replaced later but never set to null.
            Session = new SessionManager();
        }

        /// <summary>
        /// Gets the instance of the <see cref="SamlIdentityProvider"/> class. Note that this method 
        /// creates the instance the first time it is called and then returns back the created instance back to caller.
        /// Further calls to the method will return back the same instance of the <see cref="SamlIdentityProvider"/> class.
        /// </summary>
        /// <seealso cref="ComponentPro.Saml2.EasySaml.SamlManager.CreateIdentityProvider()"/>
        public virtual SamlIdentityProvider IdentityProvider
        {
            get
            {
                // The first read calls CreateIdentityProvider, so a subclass override decides the
                // concrete object returned by every later read.
                if (identityProvider == null)
                {
                    identityProvider = CreateIdentityProvider();
                }

                return identityProvider;
            }
        }

        /// <summary>
        /// Gets the instance of the <see cref="SamlServiceProvider"/> class. Note that this method 
        /// creates the instance the first time it is called and then returns back the created instance back to caller.
        /// Further calls to the method will return back the same instance of the <see cref="SamlServiceProvider"/> class.
        /// </summary>
        /// <seealso cref="ComponentPro.Saml2.EasySaml.SamlManager.CreateServiceProvider()"/>
        public virtual SamlServiceProvider ServiceProvider
        {
            get
            {
                if (serviceProvider == null)
                {
                    // The first read calls CreateServiceProvider; later reads return the same
                    // instance.
                    serviceProvider = CreateServiceProvider();
                }

                return serviceProvider;
            }
        }

        /// <summary>
        /// Gets or sets the SSO session manager.
        /// </summary>
        /// <value>The session.</value>
        public ISessionManager Session
        {
            get
            {
                return session;
            }
            set
            {
                // Refusing null lets every user of Session skip its own null check.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                session = value;
            }
        }

        static private void CheckCertificateHasPrivateKey(X509Certificate2 certificate)
        {
            // Fails with a configuration exception naming the subject and serial number, so the
            // operator can tell which configured certificate lacks its key.
            if (!certificate.HasPrivateKey)
            {
                throw new EasySamlConfigurationException(string.Format("The X.509 certificate with subject name {0} and serial number {1} doesn't have a private key.", certificate.Subject, certificate.SerialNumber));
            }
        }

        static private string CreateFileKey(string fileName)
        {
            return string.Format("fileName={0}", fileName);
        }

        /// <summary>
        /// Builds the cache key from all four search inputs. For example, LocalMachine, My,
        /// FindByThumbprint and value AB12 give
        /// "location=LocalMachine+name=My+type=FindByThumbprint+value=AB12".
        /// </summary>
        static private string CreateFileKey(StoreLocation storeLocation, StoreName storeName, X509FindType findType, object findValue)
        {
            return string.Format("location={0}+name={1}+type={2}+value={3}", storeLocation, storeName, findType, findValue);
        }

        protected virtual X509Certificate2 LoadCertificateFromString(string certificateString, string certificatePassword)
        {
            X509Certificate2 certificate = null;

            try
            {
                // The string must be base64 of the certificate bytes. MachineKeySet keeps any
                // private key in the machine key store rather than a user profile. Any failure,
                // including bad base64, is wrapped in EasySamlException.
                certificate = new X509Certificate2(Convert.FromBase64String(certificateString), certificatePassword, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception e)
            {
                throw new EasySamlException("Error loading the X.509 certificate from the configured string.", e);
            }

            return certificate;
        }

        protected virtual X509Certificate2 LoadCertificateFromFile(string certificateFile, string certificatePassword)
        {
            X509Certificate2 certificate = null;

            // A relative path is resolved against the web application's root. If reading
            // HttpRuntime.AppDomainAppPath throws, the process's current directory is used
            // instead. If the chosen value is null or empty, the path stays relative.
            if (!Path.IsPathRooted(certificateFile))
            {
                string appDomainAppPath = null;
                try
                {
                    appDomainAppPath = HttpRuntime.AppDomainAppPath;
                }
                catch (Exception)
                {
                    appDomainAppPath = Directory.GetCurrentDirectory();
                }

                if (!string.IsNullOrEmpty(appDomainAppPath))
                {
                    certificateFile = Path.Combine(appDomainAppPath, certificateFile);
                }
            }

            try
            {
                certificate = new X509Certificate2(certificateFile, certificatePassword, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception e)
            {
                // The message names the resolved path, which shows where a relative name actually
                // pointed.
                throw new EasySamlException(string.Format("Error loading the X.509 certificate from the file {0}.", certificateFile), e);
            }

            return certificate;
        }

        protected virtual X509Certificate2 LoadCertificateFromStore(StoreLocation storeLocation, StoreName storeName, X509FindType findType, object findValue)
        {
            X509Certificate2 certificate = null;

            string certificateKey = CreateFileKey(storeLocation, storeName, findType, findValue);
            // The lock covers both the cache check and the store search, so concurrent callers
            // with the same key wait and then reuse one result.
            lock (certificates)
            {
                if (certificates.ContainsKey(certificateKey))
                {
                    certificate = certificates[certificateKey];

                    // A null entry counts as a miss, and the store is searched again.
                    if (certificate != null)
                    {
                        return certificate;
                    }
                }

                certificate = FindCertificateInStore(storeLocation, storeName, findType, findValue);
                // Reached only after a successful search, because FindCertificateInStore throws
                // when zero or several certificates match.
                certificates[certificateKey] = certificate;
            }

            return certificate;
        }

        private X509Certificate2 FindCertificateInStore(StoreLocation storeLocation, StoreName storeName, X509FindType findType, object findValue)
        {
            X509Certificate2 certificate = null;
            X509Store store = null;
            try
            {
                store = new X509Store(storeName, storeLocation);
                // Read-only access is enough. The finally block closes the store even when a
                // search throws.
                store.Open(OpenFlags.ReadOnly);

                // validOnly is false, so expired or untrusted certificates still match.
                X509Certificate2Collection certificates = store.Certificates.Find(findType, findValue, false);
                if (certificates == null || certificates.Count == 0)
                {
                    // A distinguished-name search that finds nothing is retried once as a looser
                    // subject-name search with the same value. Other find types get no retry.
                    if (findType == X509FindType.FindBySubjectDistinguishedName)
                    {
                        certificates = store.Certificates.Find(X509FindType.FindBySubjectName, findValue, false);
                    }
                }

                if (certificates == null || certificates.Count == 0)
                {
                    throw new EasySamlException(string.Format("The X.509 certificate with find type: {0} and find value: {1} could not be found in the X.509 store {2}/{3}.", findType, findValue, storeLocation, storeName));
                }

                // Exactly one match is required; an ambiguous search is an error rather than
                // taking the first result.
                if (certificates.Count > 1)
                {
                    throw new EasySamlException(string.Format("Multiple X.509 certificates with find type: {0} and find value: {1} were found in the X.509 store {2}/{3}.", findType, findValue, storeLocation, storeName));
                }

                certificate = certificates[0];
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }

            return certificate;
        }

        /// <summary>
        /// Returns null when no source is configured at all, leaving the caller to decide whether a
        /// certificate is required.
        /// </summary>
        private X509Certificate2 LoadCertificate(string certificateString, string certificateFile, string certificatePassword, string certificatePasswordKey, StoreLocation certificateStoreLocation, StoreName certificateStoreName, string certificateSerialNumber, string certificateThumbprint, string certificateSubject)
        {
            if (!string.IsNullOrEmpty(certificateString))
            {
                // When a password key is given, the password is read from appSettings under that
                // key and replaces certificatePassword. A missing or empty setting throws.
                if (!string.IsNullOrEmpty(certificatePasswordKey))
                {
                    certificatePassword = WebConfigurationManager.AppSettings[certificatePasswordKey];
                    if (string.IsNullOrEmpty(certificatePassword))
                    {
                        throw new EasySamlException(string.Format("The certificate password key {0} not found in web.config.", certificatePasswordKey));
                    }
                }

                return LoadCertificateFromString(certificateString, certificatePassword);
            }
            else if (!string.IsNullOrEmpty(certificateFile))
            {
                if (!string.IsNullOrEmpty(certificatePasswordKey))
                {
                    certificatePassword = WebConfigurationManager.AppSettings[certificatePasswordKey];
                    if (string.IsNullOrEmpty(certificatePassword))
                    {
                        throw new EasySamlException(string.Format("The certificate password key {0} not found in web.config.", certificatePasswordKey));
                    }
                }

                return LoadCertificateFromFile(certificateFile, certificatePassword);
            }
            else
            {
                // Only the first non-empty value among serial number, thumbprint and subject is
                // used. For example, with both a thumbprint and a subject set, the search is by
                // thumbprint only.
                X509FindType? findType = null;
                object findValue = null;

                if (!string.IsNullOrEmpty(certificateSerialNumber))
                {
                    findType = X509FindType.FindBySerialNumber;
                    findValue = certificateSerialNumber;
                }
                else if (!string.IsNullOrEmpty(certificateThumbprint))
                {
                    findType = X509FindType.FindByThumbprint;
                    findValue = certificateThumbprint;
                }
                else if (!string.IsNullOrEmpty(certificateSubject))
                {
                    findType = X509FindType.FindBySubjectDistinguishedName;
                    findValue = certificateSubject;
                }

                // With no search value, control falls through to return null; store location and
                // name alone select nothing.
                if (findType != null && findValue != null)
                {
                    return LoadCertificateFromStore(certificateStoreLocation, certificateStoreName, findType.Value, findValue);
                }
            }

            return null;
        }

        internal X509Certificate2 LoadCertificate(CertificateInfo certificateInfo)
        {
            // CertificatePasswordKey overrides CertificatePassword for string and file sources,
            // while store lookups use neither.
            return LoadCertificate(certificateInfo.CertificateString, certificateInfo.CertificateFile, certificateInfo.CertificatePassword, certificateInfo.CertificatePasswordKey, certificateInfo.CertificateStoreLocation, certificateInfo.CertificateStoreName, certificateInfo.CertificateSerialNumber, certificateInfo.CertificateThumbprint, certificateInfo.CertificateSubject);
        }
    }
}
