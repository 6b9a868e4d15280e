using ComponentPro.Licensing.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    public class LicenseTests
    {
        // Every WordDocument constructor calls UltimateLicenseManager.c_DNF first. With the blank key and data bytes
        // it ships with, the check stays in force: the expiry it reads lies in 1999, so the document is refused.
        [Fact]
        public void BlankKeyIsRefusedAsExpired()
        {
            var e = Assert.Throws<UltimateLicenseException>(() => UltimateLicenseManager.c_DNF());
            Assert.Equal(UltimateLicenseExceptionStatus.LicenseExpired, e.Status);
            Assert.True(UltimateLicenseManager.RemainingDays < 0);
        }
    }
}
