using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml2.EasySaml.Configuration;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
    /// The class that manages the SAML operations that are initiated from here.
    /// </summary>
    public class SamlManager
    {
        #region Protected methods.
		
		/// <summary>
        /// Create a new identity provider.
        /// </summary>
		/// <returns>the created identity provider.</returns>
		protected virtual SamlIdentityProvider CreateIdentityProvider()
		{
			return new SamlIdentityProvider(this);
		}

		/// <summary>
        /// Create a new service provider.
        /// </summary>
		/// <returns>the created service provider.</returns>
		protected virtual SamlServiceProvider CreateServiceProvider()
		{
			return new SamlServiceProvider(this);
		}

        #endregion
		
        #region Public properties.

		/// <summary>
		/// Get the identity provider component in this manager. The identity provider instance
		/// is created on first access.
		/// </summary>
		public virtual SamlIdentityProvider IdentityProvider
		{
			get
			{
				// The provider is created on first access without locking, so concurrent first
				// calls may each create one and the last write wins.
				if (identityProvider == null)
				{
					// Subclasses choose the concrete type by overriding CreateIdentityProvider.
					identityProvider = CreateIdentityProvider();
				}
				return identityProvider;
			}
		}

		/// <summary>
		/// Get the service provider component in this manager. The service provider instance
		/// is created on first access.
		/// </summary>
		public virtual SamlServiceProvider ServiceProvider
		{
			get
			{
				if (serviceProvider == null)
				{
					// Subclasses choose the concrete type by overriding CreateServiceProvider.
					serviceProvider = CreateServiceProvider();
				}
				return serviceProvider;
			}
		}

		/// <summary>
		/// Get the current user session manager instance.
		/// </summary>
		public ISessionManager Session
		{
            get
            {
                return sessionManager;
            }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				sessionManager = value;
			}
		}

        #endregion

        #region Private methods.

		/// <summary>
		/// Signing needs a certificate that carries its private key. A public-only certificate
		/// raises a configuration error naming its subject and serial number.
		/// </summary>
		private static void ValidateCertificate(X509Certificate2 cert)
        {
            if (! cert.HasPrivateKey)
            {
                throw new EasySamlConfigurationException(
					string.Format("The X.509 certificate with subject name {0} and serial number {1} doesn't have a private key.", 
					cert.Subject, cert.SerialNumber));
            }
        }

        private static string GetFileCacheKey(string fileName)
        {
            return string.Format("fileName={0}", fileName);
        }

        private static string GetStoreCacheKey(StoreLocation storeLocation, StoreName storeName, X509FindType findType, object findValue)
        {
            return string.Format("location={0}+name={1}+type={2}+value={3}", storeLocation, storeName, findType, findValue);
        }

        #endregion

        #region Protected methods.
		
		/// <summary>
        /// Load the X.509 certificate from a Base64 encoded string.
        /// </summary>
        /// <param name="certificateString">the Base64 encoded string that represents the X.509 certificate.</param>
        /// <param name="certificatePassword">the password to decrypt the certificate, null if the X.509 
		/// certificate file is not encrypted, or if the physical certificate file is encrypted 
        /// and this operation is not supported by the Operating System.</param>
        /// <returns>the loaded certificate.</returns>
		protected virtual X509Certificate2 LoadCertificateFromString(string certificateString, string certificatePassword)
        {
            X509Certificate2 cert = null;
            try
            {
                byte[] rawData = Convert.FromBase64String(certificateString);
                // MachineKeySet stores any private key in the machine key store rather than in the
                // user profile.
                cert = new X509Certificate2(rawData, certificatePassword, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
				throw new EasySamlException("Error loading the X.509 certificate from the configured string.", ex);
            }
            return cert;
        }

		/// <summary>
        /// Load the X.509 certificate from a file.
        /// </summary>
        /// <param name="certificateFile">the path of the file that stores the X.509 certificate.</param>
        /// <param name="certificatePassword">the password to decrypt the certificate, null if the X.509 
		/// certificate file is not encrypted, or if the physical certificate file is encrypted 
        /// and this operation is not supported by the Operating System.</param>
        /// <returns>the loaded certificate.</returns>
		protected virtual X509Certificate2 LoadCertificateFromFile(string certificateFile, string certificatePassword)
        {
            X509Certificate2 cert = null;
            // A relative path is resolved against the application base directory rather than the
            // process working directory.
            if (!Path.IsPathRooted(certificateFile))
            {
                string baseDirectory = null;
                try
                {
                    // it won't work in a shared hosting environment.
                   baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                }
                catch (Exception)
                {
                    // The working directory is used only when reading the base directory throws.
                    baseDirectory = Directory.GetCurrentDirectory();
                }

                // If neither directory is available, the path is left relative and is resolved by
                // the file API.
                if (!string.IsNullOrEmpty(baseDirectory))
                {
                    certificateFile = Path.Combine(baseDirectory, certificateFile);
                }
            }
                
            try
            {
                cert = new X509Certificate2(certificateFile, certificatePassword, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
				throw new EasySamlException(string.Format("Error loading the X.509 certificate from the file {0}.", certificateFile), ex);
            }
            return cert;
        }

		/// <summary>
        /// Load the X.509 certificate from a certificate store.
        /// </summary>
        /// <param name="storeLocation">the location of the store that contains the certificate.</param>
        /// <param name="storeName">the name of the store that contains the certificate.</param>
        /// <param name="findType">the type of the value that is used to retrieve the certificate in the store.</param>
        /// <param name="findValue">the value that represents the certificate in the store.</param>
        /// <returns>the loaded certificate.</returns>
		protected virtual X509Certificate2 LoadCertificateFromStore(StoreLocation storeLocation, StoreName storeName,
            X509FindType findType, object findValue)
        {
            X509Certificate2 cert = null;

            // The key joins location, name, find type and find value, e.g.
            // "location=LocalMachine+name=My+type=FindByThumbprint+value=AB12". Two spellings of
            // one value, such as different letter case, make two entries.
            string storeCacheKey = GetStoreCacheKey(storeLocation, storeName, findType, findValue);
            // One lock guards both the check and the insert, so callers asking for the same key at
            // once open the store only once. Hits return the same X509Certificate2 instance to
            // every caller.
            lock (certificateCache)
            {
                if (certificateCache.ContainsKey(storeCacheKey))
                {
                    cert = certificateCache[storeCacheKey];
                    return cert;
                }

                // Only a miss reaches the store, so a lookup that throws (no match or several
                // matches) caches nothing and is tried again on the next call.
                cert = FindCertificateInStore(storeLocation, storeName,
                    findType, findValue);
                certificateCache[storeCacheKey] = cert;
            }
            return cert;
        }

        private X509Certificate2 FindCertificateInStore(StoreLocation storeLocation, StoreName storeName,
            X509FindType findType, object findValue)
        {
            X509Store store = null;
            X509Certificate2 cert;
            try
            {
                store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadOnly);
                // The last argument is false, so expired or untrusted certificates are still
                // returned.
                X509Certificate2Collection certs = store.Certificates.Find(findType, findValue, false);
                // A distinguished-name search that finds nothing is retried as a subject-name
                // search with the same value. Only this find type gets a second try.
                if ((certs == null || certs.Count == 0) && findType == X509FindType.FindBySubjectDistinguishedName)
                {
                    // try to find using subject name.
                    certs = store.Certificates.Find(X509FindType.FindBySubjectName, findValue, false);
                }

                if (certs == null || certs.Count == 0)
                {
					throw new EasySamlException(string.Format("The X.509 certificate with find type: {0} and find value: {1} could not be found in the X.509 store {2}/{3}.", 
                        findType, findValue, storeLocation, storeName));
                }
                // More than one match is rejected rather than picking one, so the result never
                // depends on store order.
                if (certs.Count > 1)
                {
                    throw new EasySamlException(string.Format("Multiple X.509 certificates with find type: {0} and find value: {1} were found in the X.509 store {2}/{3}.", findType, findValue, storeLocation, storeName));
                }

                cert = certs[0];
            }
            finally
            {
                // The store is closed even when the search throws, including the not-found and
                // multiple-match cases.
                if (store != null)
                {
                    store.Close();
                }
            }

            return cert;
        }

        internal X509Certificate2 LoadCertificate(CertificateInfo certInfo)
        {
            return LoadCertificate(certInfo.CertificateString, certInfo.CertificateFile, certInfo.CertificatePassword, 
                certInfo.CertificateStoreLocation, certInfo.CertificateStoreName, certInfo.CertificateSerialNumber, 
                certInfo.CertificateThumbprint, certInfo.CertificateSubject);
        }

        /// <summary>
        /// Sources are tried in a fixed order: string, then file, then store. The first non-empty
        /// one wins, so a string hides any file or store settings.
        /// </summary>
        private X509Certificate2 LoadCertificate(string certificateString, string certificateFile, string certificatePassword,
            StoreLocation storeLocation, StoreName storeName, string serialNumber, string thumbprint, string dn)
        {
            if (!string.IsNullOrEmpty(certificateString))
            {
                return LoadCertificateFromString(certificateString, certificatePassword);
            }

            if (!string.IsNullOrEmpty(certificateFile))
            {
               return LoadCertificateFromFile(certificateFile, certificatePassword);
            }

            X509FindType? findType = null;
            object findValue = null;
            // Within the store only one find criterion is used. Serial number beats thumbprint,
            // and thumbprint beats subject name.
            if (!string.IsNullOrEmpty(serialNumber))
            {
                findType = X509FindType.FindBySerialNumber;
                findValue = serialNumber;
            }
            else if (!string.IsNullOrEmpty(thumbprint))
            {
                findType = X509FindType.FindByThumbprint;
                findValue = thumbprint;
            }
            else if (!string.IsNullOrEmpty(dn))
            {
                findType = X509FindType.FindBySubjectDistinguishedName;
                findValue = dn;
            }

            if (findType.HasValue && findValue != null)
            {
                return LoadCertificateFromStore(storeLocation, storeName, findType.Value, findValue);
            }

            // Null is returned when no source is set at all. Callers get no exception in that
            // case.
            return null;
        }

		#endregion
		
		#region private fields
		
		private SamlIdentityProvider identityProvider;
		private SamlServiceProvider serviceProvider;
		
		/// <summary>
		/// A default session manager exists from construction, so Session is never null. The setter
		/// rejects null.
		/// </summary>
		private ISessionManager sessionManager = new DefaultSessionManager();

        /// <summary>
        /// The cache is per manager instance, and entries are never removed or refreshed. A
        /// certificate replaced in the store stays cached until a new manager is created.
        /// </summary>
        private IDictionary<string, X509Certificate2> certificateCache = new Dictionary<string, X509Certificate2>();
		
		#endregion
    }

	/// <summary>
    /// The configuration of the SAML providers.
    /// </summary>
    /// <typeparam name="TLocalConfig">the type of the configuration of the local service provider</typeparam>
    /// <typeparam name="TPartnerConfig">the type of the configurations of the partner service providers.</typeparam>
	public class SamlProvidersConfig<TLocalConfig, TPartnerConfig> 
		where TLocalConfig : LocalProviderConfig
		where TPartnerConfig : PartnerProviderConfig
	{
		#region Private fields.
		
		private TLocalConfig local;
		private IProviderConfigCollection<TPartnerConfig> partners;
		private TPartnerConfig partner;

		#endregion

		/// <summary>
		/// This runs once for each closed generic type. It lets the JSON reader build an
		/// interface-typed Partners property as a concrete ProviderConfigCollection.
		/// </summary>
		static SamlProvidersConfig()
		{
			JsonHelper.RegisterFactory<IProviderConfigCollection<TPartnerConfig>>(
				new Func<JsonDeserializer, Type, IProviderConfigCollection<TPartnerConfig>>(CreatePartners));
		}

		private static IProviderConfigCollection<TPartnerConfig> CreatePartners(JsonDeserializer deserializer, Type type)
		{
			return deserializer.JsonDeserialize<ProviderConfigCollection<TPartnerConfig>>();
		}

		/// <summary>
		/// Create a new instance of the SAML providers config.
		/// </summary>
		public SamlProvidersConfig()
		{
		}

		/// <summary>
		/// Create a new instance of the SAML providers config.
		/// </summary>
		/// <param name="local">the configuration of the local service provider</param>
		/// <param name="partners">the configurations of the partner service providers.</param>
		public SamlProvidersConfig(TLocalConfig local, ProviderConfigCollection<TPartnerConfig> partners)
		{
			this.local = local;
			// Unlike the Partners setter, these constructors do not reject null.
			this.partners = partners;
		}

		/// <summary>
		/// Create a new instance of the SAML providers config.
		/// </summary>
		/// <param name="local">the configuration of the local service provider</param>
		/// <param name="partner">the configuration of the partner service provider.</param>
		public SamlProvidersConfig(TLocalConfig local, TPartnerConfig partner)
		{
			this.local = local;
			ProviderConfigCollection<TPartnerConfig> partners = new ProviderConfigCollection<TPartnerConfig>();
			// The collection is keyed by partner name, and a null partner fails here on the Name
			// access.
			partners[partner.Name] = partner;
			this.partners = partners;
		}

		/// <summary>
		/// Get or set the configuration of the local service provider.
		/// </summary>
		public virtual TLocalConfig Local
		{
			get
			{
				return local;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				local = value;
			}
		}

		/// <summary>
		/// Get or set the configurations of the partner service providers.
		/// </summary>
		public virtual IProviderConfigCollection<TPartnerConfig> Partners
		{
			get
			{
				return partners;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				partners = value;
			}
		}

		/// <summary>
		/// Partner is not set by any constructor. Its setter accepts null, unlike Local and
		/// Partners.
		/// </summary>
		internal TPartnerConfig Partner
		{
			get
			{
				return partner;
			}
			set
			{
				partner = value;
			}
		}

		#region Static methods - creation.

		/// <summary>
		/// Load the SAML providers configuration from a file.
		/// </summary>
		/// <param name="filePath">the path of the configuration file.</param>
		/// <param name="monitorChanges">not used when loading, defaults to true.</param>
		/// <param name="reloadAppOnChanges">not used when loading, defaults to true.</param>
		/// <returns>the loaded SAML providers configuration.</returns>
		public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> Load(string filePath, bool monitorChanges = true, bool reloadAppOnChanges = true)
		{
			// FileShare.ReadWrite lets the file be read while another process still has it open
			// for writing.
			using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return Load(stream);
			}
		}

		/// <summary>
		/// Load the SAML providers configuration from an IO stream.
		/// </summary>
		/// <param name="stream">the IO stream from which to read the configuration.</param>
		/// <returns>the loaded SAML providers configuration.</returns>
		public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> Load(Stream stream)
		{
			// Disposing the reader also disposes the caller's stream.
			using (StreamReader reader = new StreamReader(stream))
			{
				string content = reader.ReadToEnd();
				return LoadFromString(content);
			}
		}

		/// <summary>
		/// Load the SAML providers configuration from a string.
		/// </summary>
		/// <param name="content">the string that contains the SAML providers configuration.</param>
		/// <returns>the loaded SAML providers configuration.</returns>
		public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> LoadFromString(string content)
		{
			// Loading accepts any property casing, while saving always writes camelCase. A saved
			// file therefore loads back, but the saved text can differ in casing from a
			// hand-written one.
			return content.JsonDeserialize<SamlProvidersConfig<TLocalConfig, TPartnerConfig>>(casingConvention: CasingConvention.Any);
		}

		/// <summary>
		/// Save the SAML providers configuration to a string.
		/// </summary>
		/// <returns>the string that contains the SAML providers configuration.</returns>
		public virtual string SaveToString()
		{
			return this.ToJson(casingConvention: CasingConvention.CamelCase);
		}

		/// <summary>
		/// Save the SAML providers configuration to an IO stream.
		/// </summary>
		/// <param name="stream">the IO stream to which to save the configuration.</param>
		public virtual void Save(Stream stream)
		{
			// Disposing the writer closes the caller's stream, and the text is written as UTF-8.
			using (StreamWriter writer = new StreamWriter(stream))
			{
				string config = this.SaveToString();
				writer.Write(config);
			}
		}

		/// <summary>
		/// Save the SAML providers configuration to a file.
		/// </summary>
		/// <param name="filePath">the path of the configuration file.</param>
		public virtual void Save(string filePath)
		{
			// An existing file is overwritten, not appended to.
			using (StreamWriter writer = new StreamWriter(filePath))
			{
				string config = this.SaveToString();
				writer.Write(config);
			}
		}
		#endregion
	}
}
