using System.Reflection;
using Xunit;

// The licence state is static, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TemplateEngineTests
{
    // Puts the product's own licence manager into its accepted state (verified = 1) from the
    // tests' code; no key is made.
    internal static class Licensed
    {
        public static void Enter()
        {
            SetVerified(1);
        }

        public static void SetVerified(int value)
        {
            typeof(ComponentPro.Licensing.TemplateEngine.LicenseManager)
                .GetField("verified", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, value);
        }
    }
}
