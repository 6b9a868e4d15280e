namespace ComponentPro.Saml
{
    /// <summary>
    /// Contains a collection of shared members that apply to both SAML 1.0 and 1.1.
    /// </summary>
    public static class SamlSettings
    {
        /// <summary>
        /// Allows a caller to provide a log writer to participate in logging.
        /// </summary>
        public static Diagnostics.ILogWriter LogWriter = null;

        /// <summary>
        /// Allows a caller to provide a custom component to generate unique SAML identifiers.  Any
        /// custom identifier generator must take the entropy rules defined in the SAML 1.0 and 1.1 specifications
        /// into account.
        /// </summary>
        public static ISamlIdentifierGenerator IdentifierGenerator = new RandomIdentifierGenerator();

        /// <summary>
        /// Allows a caller to provide a custom component to store and retrieve unique SAML identifiers.
        /// </summary>
        public static ISamlCacheProvider CacheProvider = new MemoryCacheProvider();

        /// <summary>
        /// Gets or sets whether time comparisons use millisecond precision.
        /// </summary>
        public static bool MillisecondPrecision = true;
    }
}
