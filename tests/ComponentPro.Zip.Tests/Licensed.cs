using System.Reflection;
using ComponentPro.Licensing.Common;

// The archivers copy preserved items through one static buffer (ZipUtil.CopyStream), so archives are not made in
// parallel here.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Zip.Tests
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
