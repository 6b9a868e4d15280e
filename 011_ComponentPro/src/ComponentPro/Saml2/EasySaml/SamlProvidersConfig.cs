/*
 * Pairs a local provider configuration with a collection of partner configurations and converts
 * them to and from text through SamlProvidersSerialization. The Load overloads read a file or
 * stream into a string and pass it to LoadFromString, and every Save overload writes the output of
 * SaveToString. The static constructor registers how the partner-collection interface is
 * deserialized, and the runtime runs it before the first LoadFromString for the same type
 * arguments. An internal Partner slot holds a single partner config beside the collection.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.IO;
    using System.Web;

    using ComponentPro.Saml2.EasySaml.Configuration;

    public class SamlProvidersConfig<TLocalConfig, TPartnerConfig>
        where TLocalConfig : LocalProviderConfig
        where TPartnerConfig : PartnerProviderConfig
    {
        private TLocalConfig local;
        private IProviderConfigCollection<TPartnerConfig> partners;
        private TPartnerConfig partner;

        static SamlProvidersConfig()
        {
            // Partners is declared as an interface, so the reader is told to build the concrete
            // ProviderConfigCollection<TPartnerConfig>. Static constructors run once per closed
            // generic type, so each pair of type arguments registers its own handler.
            SamlProvidersSerialization.RegisterPropertyTypeHandler<IProviderConfigCollection<TPartnerConfig>>(
                (r, t) => r.Deserialize<ProviderConfigCollection<TPartnerConfig>>());
        }

        public SamlProvidersConfig()
        {
        }

        public SamlProvidersConfig(TLocalConfig local, ProviderConfigCollection<TPartnerConfig> partners)
        {
            // These values are stored unchecked, unlike the Local and Partners setters, which
            // reject null.
            this.local = local;
            this.partners = partners;
        }

        public SamlProvidersConfig(TLocalConfig local, TPartnerConfig partner)
        {
            this.local = local;
            var partners = new ProviderConfigCollection<TPartnerConfig>();
            // The single partner is stored under its Name, so that name must be set before this
            // constructor is called.
            partners[partner.Name] = partner;
            this.partners = partners;
        }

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

        internal TPartnerConfig Partner
        {
            get { return partner; }
            set { partner = value; }
        }

        public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> Load(Stream stream)
        {
            // Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            {
                return LoadFromString(reader.ReadToEnd());
            }
        }

        public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> Load(string filePath, bool monitorChanges = true, bool reloadAppOnChanges = true)
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return Load(stream);
            }
        }

        public static SamlProvidersConfig<TLocalConfig, TPartnerConfig> LoadFromString(string content)
        {
            // Reads with the deserializing contract resolver; SaveToString uses the serializing
            // one.
            return SamlProvidersSerialization.Deserialize<SamlProvidersConfig<TLocalConfig, TPartnerConfig>>(content, ProviderConfigContractResolver.Deserializing);
        }

        public virtual string SaveToString()
        {
            return SamlProvidersSerialization.Serialize(this, ProviderConfigContractResolver.Serializing);
        }

        public virtual void Save(Stream stream)
        {
            // Disposing the writer flushes the text and closes the caller's stream.
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(SaveToString());
            }
        }

        public virtual void Save(string filePath)
        {
            // Creates the file, or overwrites it if it exists.
            using (var writer = new StreamWriter(filePath))
            {
                writer.Write(SaveToString());
            }
        }
    }
}
