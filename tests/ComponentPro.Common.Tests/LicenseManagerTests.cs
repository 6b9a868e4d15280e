using System.Reflection;
using ComponentPro.Licensing.Common;
using Xunit;

namespace ComponentPro.Common.Tests
{
    public class LicenseManagerTests
    {
        // Each test starts from the manager's unchecked state: no key, no verdict.
        public LicenseManagerTests()
        {
            typeof(LicenseManager).GetField("licenseKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(LicenseManager).GetField("isValid", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        static int Verdict()
        {
            return (int)typeof(LicenseManager).GetField("isValid", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void NoKeyIsRefusedAndCheckedAgainLater()
        {
            var ex = Assert.Throws<UltimateLicenseException>(() => LicenseManager.CheckLicense("ComponentPro.FileSystem.NetCore"));
            Assert.Contains("SetLicenseKey", ex.Message);
            Assert.Equal(-1, Verdict());
        }

        [Fact]
        public void MalformedKeyIsRefusedAndTheVerdictIsKept()
        {
            LicenseManager.SetLicenseKey("not-a-key");
            var ex = Assert.Throws<UltimateLicenseException>(() => LicenseManager.CheckLicense("ComponentPro.Netkit"));
            Assert.Equal(UltimateLicenseExceptionStatus.LicenseExpired, ex.Status);
            Assert.Equal(0, Verdict());

            // A later key does not undo the first verdict.
            LicenseManager.SetLicenseKey("{TrialLicenseKey}");
            Assert.Throws<UltimateLicenseException>(() => LicenseManager.CheckLicense("ComponentPro.Netkit"));
        }

        [Fact]
        public void ProgramsKeyIsDecidedByTheManager()
        {
            // The programs set the placeholder "{TrialLicenseKey}"; the manager's rule for a
            // 17-character key in braces that does not parse as hex accepts it.
            LicenseManager.SetLicenseKey(" {TrialLicenseKey}\r\n");
            LicenseManager.CheckLicense("ComponentPro.Ftp.NetCore");
            Assert.Equal(1, Verdict());
        }
    }
}
