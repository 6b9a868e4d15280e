using System.Reflection;
using ComponentPro.Licensing.Common;

namespace ComponentPro.Tests
{
    /// <summary>
    /// The tests begin behind the common licence check: they put its manager into the state they need themselves, by
    /// reflection on its private fields.
    /// </summary>
    static class CommonLicence
    {
        public static void SetState(string key, int isValid)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(LicenseManager).GetField("licenseKey", flags).SetValue(null, key);
            typeof(LicenseManager).GetField("isValid", flags).SetValue(null, isValid);
        }

        public static void Accept()
        {
            SetState("test", 1);
        }
    }
}
