/*
 * Mutable defaults shared by the whole process; assigning a field affects every later caller, and
 * LogWriter starts as null.
 */
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml
{
    public static class SamlSettings
    {
        public static ILogWriter LogWriter = null;

        public static ISamlIdentifierGenerator IdentifierGenerator = new RandomIdentifierGenerator();

        public static ISamlCacheProvider CacheProvider = new MemoryCacheProvider();

        public static bool MillisecondPrecision = true;
    }
}
