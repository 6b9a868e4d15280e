using System.Reflection;
using ComponentPro.Licensing.Common;

namespace ComponentPro.FileSystem.Tests
{
    /// <summary>Puts the common licence manager into its accepted state, as the tests' own set-up.</summary>
    static class Licensed
    {
        static Licensed()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(LicenseManager).GetField("licenseKey", flags).SetValue(null, "test");
            typeof(LicenseManager).GetField("isValid", flags).SetValue(null, 1);
        }

        public static void Ensure() { }
    }
}
